/*
 * Drives the running site over HTTP with GB2312-encoded queries and checks the pages it returns.
 * The tests cover the search form, a new keyword merged from every engine and shown ten hits a
 * page, repeat requests answered from the saved file, paging, the duplicates view, a forced
 * re-fetch, and the related-keywords script, both as text and as rendered by a headless browser.
 * First holds the first search page, so later tests reuse its st token and its saved file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace dravaria.Tests
{
	// the jobs, asked of the site at http://127.0.0.1:8080/ as a browser asks (test.sh starts it)
	public class SiteTests
	{
		/// <summary>
		/// Both the keyword bytes and the page text use GB2312.
		/// </summary>
		static readonly Encoding GB2312=Encoding.GetEncoding("GB2312");
		static readonly string K=HttpUtility.UrlEncode("音乐",GB2312);
		/// <summary>
		/// Lazy makes the first search run once, whichever test asks for it first.
		/// </summary>
		static readonly Lazy<string> First=new Lazy<string>(() => Get("/?k="+K));

		static string Get(string path)
		{
			// With Proxy set to null, requests go straight to the local site rather than through
			// the default proxy.
			WebClient client=new WebClient { Encoding=GB2312, Proxy=null };
			client.Headers[HttpRequestHeader.UserAgent]="Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0";
			return client.DownloadString("http://127.0.0.1:8080"+path);
		}

		static string St(string page)
		{
			// Takes the first 36-character token from an st query value, and gives "" when no link
			// carries one.
			return Regex.Match(page,"st=([0-9A-F-]{36})").Groups[1].Value;
		}

		static List<string> Found(string page,string pattern)
		{
			List<string> found=new List<string>();
			foreach(Match m in Regex.Matches(page,pattern))
				found.Add(m.Groups[1].Value);
			return found;
		}

		// the main hits' addresses, and the engines of the main and the remaining hits
		static List<string> Hits(string page) { return Found(page,"<p id=\"item\\d+\"> \n<div><a class=\"f\" href=\"([^\"]+)\""); }
		/// <summary>
		/// Reads the grey label that follows each hit, which lists the engines as Name(rank)
		/// entries separated by commas.
		/// </summary>
		static List<string> Engines(string page) { return Found(page,"</span> <span style=\"font-size:10px;color:#cccccc\">([^<]*)</span>"); }

		static string Saved(string st)
		{
			string dir=AppDomain.CurrentDomain.BaseDirectory;
			// Climbs parent folders from the test output folder until one holds src/SearchResult.
			// TrimEnd makes GetDirectoryName drop a folder rather than just the trailing slash.
			while(!Directory.Exists(Path.Combine(dir,"src","SearchResult")))
				dir=Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir,"src","SearchResult",st+".xml");
		}

		[Fact]
		public void TheHomePageShowsTheSearchForm()
		{
			string page=Get("/");
			Assert.Contains("<form action=\"/\" method=\"get\" name=\"dravaria\" onsubmit=\"return ToSearch();\"",page);
			Assert.Contains("name=\"k\"",page);
		}

		[Fact]
		public void ANewKeywordIsSearchedOnEveryEngineAndShownTenAPage()
		{
			string page=First.Value,engines=string.Join(" ",Engines(page));
			Assert.Contains("Google(",engines);
			Assert.Contains("Baidu(",engines);
			Assert.Contains("Yahoo(",engines);
			// Three engines are asked, but only ten hits appear on the first page.
			Assert.Equal(10,Hits(page).Count);
			// stubs/pages.tsv: Google and Yahoo hold the keyword 12 times, Baidu 13
			foreach(string count in new[] { "Google</b></td><td[^>]*><font color=\"#800080\">12<", "Baidu</b></td><td[^>]*><font color=\"#800080\">13<", "Yahoo</b></td><td[^>]*><font color=\"#800080\">12<" })
				Assert.Matches(count,page);
			Assert.Contains("当前筛选中重复",page);
			Assert.Contains("javascript:ViewSameReco('SITEM",page);
			// A link to page 2 carries the same st, so later pages come from the saved result.
			Assert.Contains("&st="+St(page)+"&p=2\">2</a>",page);
			// A keyword that matches nothing gives the no-result message.
			Assert.Contains("未检索到任何信息",Get("/?k=zzqx"));
			// the keyword is shown as text, wherever the page repeats it
			string quoted=Get("/?k="+HttpUtility.UrlEncode("1<2 \"x\"",GB2312));
			// A keyword holding < and quotes must appear HTML-encoded in the title, in the form
			// value and in the highlight.
			foreach(string shown in new[] { "<title>1&lt;2 &quot;x&quot;__", "value=\"1&lt;2 &quot;x&quot;\" name=\"k\"", "<font color=red>1&lt;2 &quot;x&quot;</font>" })
				Assert.Contains(shown,quoted);
		}

		[Fact]
		public void TheSameKeywordAgainIsAnsweredFromTheSavedFile()
		{
			string st=St(First.Value);
			DateTime written=File.GetLastWriteTimeUtc(Saved(st));
			string page=Get("/?k="+K);
			Assert.Equal(st,St(page));
			// An unchanged write time shows the file was read, not written again.
			Assert.Equal(written,File.GetLastWriteTimeUtc(Saved(st)));
		}

		[Fact]
		public void TheSecondPageShowsTheHitsFromTheEleventhOn()
		{
			// both pages from the saved file: hits of equal weight keep one order there
			string pages="/?k="+K+"&st="+St(First.Value)+"&p=";
			List<string> first=Hits(Get(pages+"1")),second=Hits(Get(pages+"2"));
			Assert.Equal(10,first.Count);
			Assert.NotEmpty(second);
			foreach(string url in second)
				Assert.DoesNotContain(url,first);
		}

		[Fact]
		public void TheDuplicatesViewListsOnlyHitsOfSeveralEngines()
		{
			Assert.NotEqual("",St(First.Value));	// the keyword is searched and saved first
			// r=1 switches to the duplicates view, where every engine label must list several
			// engines separated by commas.
			List<string> engines=Engines(Get("/?k="+K+"&r=1"));
			Assert.NotEmpty(engines);
			Assert.All(engines,search => Assert.Contains(",",search));
		}

		[Fact]
		public void SearchingAgainFetchesAnewAndRewritesTheFile()
		{
			string st=St(First.Value);
			DateTime written=File.GetLastWriteTimeUtc(Saved(st));
			// ag=1 with an existing st fetches again under the same token, and the file's write
			// time moves forward.
			Assert.Equal(st,St(Get("/?k="+K+"&ag=1&st="+st)));
			Assert.True(File.GetLastWriteTimeUtc(Saved(st))>written);
			// an st of the right length is handed on in the page links as a query value
			string odd=HttpUtility.UrlEncode("12345678-1234-1234-1234-123456789\" x");
			// An st of 36 characters that contains a quote and a space appears URL-encoded in the
			// paging links.
			Assert.Contains("&st="+odd+"&p=2\">2</a>",Get("/?k=linux&ag=1&st="+odd));
		}

		[Fact]
		public void TheRelatedKeywordsAreHandedToThePage()
		{
			string script=Get("/setKeyword.aspx?k="+K);
			// Related keywords arrive tab-separated in a script string that is passed to
			// SetKeyword on the top window.
			Assert.Contains("var keywords_string=\"听听音乐网 - 在线音乐试听\\t流行音乐排行榜 - 听听音乐网\\t",script);
			Assert.Contains("window.top.SetKeyword(keywords);",script);
			// An empty k gives an empty body.
			Assert.Equal("",Get("/setKeyword.aspx?k="));
		}

		[Fact]
		public void TheScriptsShowTheRelatedKeywordsAsLinksInABrowser()
		{
			Assert.NotEqual("",St(First.Value));	// a saved keyword answers at once
			string profile=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString());
			// A throwaway profile and a ten-second virtual time budget let the page scripts run
			// before --dump-dom prints the DOM.
			ProcessStartInfo start=new ProcessStartInfo("chromium","--headless --no-sandbox --disable-gpu --disable-quic --no-first-run "
				+"--disable-background-networking --disable-component-update --disable-sync --user-data-dir="+profile
				+" --virtual-time-budget=10000 --dump-dom http://127.0.0.1:8080/?k="+K)
				{ UseShellExecute=false, RedirectStandardOutput=true, StandardOutputEncoding=Encoding.UTF8 };
			string dom;
			using(Process chromium=Process.Start(start))
			{
				// Standard output is read to the end before WaitForExit, so a full pipe cannot
				// keep the browser from exiting.
				dom=chromium.StandardOutput.ReadToEnd();
				chromium.WaitForExit();
			}
			Assert.Contains("<div id=\"related\" class=\"KeywordView\">相关搜索：",dom);
			Assert.Contains("onclick=\"return SearchKeyword(this);\">听听音乐网 - 在线音乐试听</a>",dom);
		}
	}
}
