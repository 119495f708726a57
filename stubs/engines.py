#!/usr/bin/env python3
"""Stand-in for the search engines the site asks (www.google.com, www.baidu.com,
www.yahoo.com.cn, www.sogou.com): an HTTP proxy on 127.0.0.1:8118 that answers each engine's
search URL with a page in that engine's markup, as the cutters in src/CatchPat read it.

An engine's hits for a keyword are the pages of stubs/pages.tsv that it indexes (its letter in
the engines column: G, B, Y) and whose title or intro holds the keyword, case-insensitive, in file
order; its total is their count. Sogou's page carries the titles of the matching pages as its
related keywords. Queries arrive URL-encoded in GB2312, and pages are answered in GB2312.

    python3 stubs/engines.py [--port 8118]
"""
import argparse
import csv
import http.server
import os
import re
import socketserver
from urllib.parse import parse_qs, urlsplit

PAGES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "pages.tsv")

with open(PAGES, encoding="utf-8", newline="") as f:
    pages = list(csv.DictReader(f, delimiter="\t"))


def hits(engine, keyword):
    keyword = keyword.lower()
    return [p for p in pages if engine in p["engines"]
            and (keyword in p["title"].lower() or keyword in p["intro"].lower())]


def bold(text, keyword):
    return re.sub(re.escape(keyword), lambda m: "<b>" + m.group(0) + "</b>", text,
                  flags=re.IGNORECASE) if keyword else text


def number(query, name, default):
    value = query.get(name, [""])[0]
    return int(value) if value.isdigit() else default


def head(title):
    return ('<html><head><meta http-equiv="Content-Type" content="text/html; charset=gb2312">'
            "<title>%s</title></head><body>\n" % title)


def google(query):
    keyword = query.get("q", [""])[0]
    found = hits("G", keyword)
    shown = found[:number(query, "num", 10)]
    html = head(keyword + " - Google 搜索")
    html += ("<table width=100%%><tr><td><font size=-1>约有<b>%d</b> 项符合<b>%s</b>的查询结果，"
             "以下是第 <b>1</b>-<b>%d</b> 项。</font></td></tr></table>\n"
             % (len(found), keyword, len(shown)))
    for p in shown:
        html += ('<p class=g><a href="%s" class=l>%s</a><table cellpadding=0 cellspacing=0 '
                 "border=0><tr><td class=j><font size=-1>%s<br><span class=a>%s - %sk - </span>"
                 "<nobr></nobr></font></td></tr></table>\n"
                 % (p["url"], bold(p["title"], keyword), bold(p["intro"], keyword),
                    p["url"][len("http://"):], p["size"]))
    return html + "</body></html>"


def baidu(query):
    keyword = query.get("wd", [""])[0]
    found = hits("B", keyword)
    html = head("百度搜索_" + keyword)
    html += ('<table width="100%%" border="0" cellpadding="0" cellspacing="0"><tr><td nowrap>'
             "百度一下，找到相关网页约%d篇，用时0.001秒</td></tr></table><br>\n" % len(found))
    for p in found[:number(query, "rn", 10)]:
        html += ('<table border="0" cellpadding="0" cellspacing="0"><tr><td class=f>'
                 '<a href="%s" target="_blank">%s</a><br><font size=-1>%s<br>'
                 "<font color=#008000>%s %sK %s  </font></font></td></tr></table><br>\n"
                 % (p["url"], bold(p["title"], keyword), bold(p["intro"], keyword),
                    p["url"][len("http://"):], p["size"], p["date"]))
    return html + "</body></html>"


def yahoo(query):
    keyword = query.get("p", [""])[0]
    found = hits("Y", keyword)
    start = number(query, "b", 0)
    shown = found[start:start + 10]
    html = head("雅虎搜索_" + keyword)
    html += ("<div>返回约 <strong>%d</strong> 条结果，这是第 %d-%d 条</div>\n"
             '<div id="web"><table width="100%%"><tr><td><ol>\n'
             % (len(found), start + 1, start + len(shown)))
    for p in shown:
        html += ('<li><em></em><a rel="nofollow" href="%s">%s</a><table><tr><td class="item">%s'
                 "<br><font color=#008000>%s - %sK - %s</font></td></tr></table></li>\n"
                 % (p["url"], bold(p["title"], keyword), bold(p["intro"], keyword),
                    p["url"][len("http://"):], p["size"], p["date"]))
    return html + "</ol></td></tr></table></div>\n</body></html>"


def sogou(query):
    keyword = query.get("query", [""])[0]
    found = hits("", keyword)  # every page, whichever engines index it
    related = "\\t".join(p["title"] for p in found[:10])
    return (head("搜狗搜索_" + keyword) + '<script>var keywords_string="%s";</script>\n'
            "</body></html>" % related)


ENGINES = {("www.google.com", "/search"): google, ("www.baidu.com", "/s"): baidu,
           ("www.yahoo.com.cn", "/search"): yahoo, ("www.sogou.com", "/web"): sogou}


class Proxy(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        engine = ENGINES.get((url.hostname or self.headers.get("Host", ""), url.path))
        if engine is None:
            self.send_error(502, "not reachable here")
            return
        query = parse_qs(url.query, encoding="gb2312", errors="replace")
        body = engine(query).encode("gb2312", errors="replace")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=gb2312")
        self.send_header("Content-Length", str(len(body)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(body)


class Server(socketserver.ThreadingMixIn, http.server.HTTPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8118)
    args = parser.parse_args()
    server = Server(("127.0.0.1", args.port), Proxy)
    print("search engines stand-in on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
