/*
 * Serves a small HTML page that fetches Sogou's result page for the query parameter k, pulls out
 * the value that page assigns to keywords_string, and passes the split list to SetKeyword in the
 * top-level window through an inline script.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using System.Text;

namespace dravaria
{
	/// <summary>
	/// SetKeyword 的摘要说明。
	/// </summary>
	public class SetKeyword : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
            //获得URL 参数
            object k = Request.QueryString["k"];
            // A missing or blank k, or an empty fetch, produces an empty response.
            if (k != null && k.ToString().Trim() != "")
            {
                dravaria.Enginer.Catcher cr = new dravaria.Enginer.Catcher();
                // The query is URL-encoded before it is placed in the request URL.
                string body =cr.CatchBody("http://www.sogou.com/web?query="+Server.UrlEncode(k.ToString())+"&sogouhome=&shuru=shou");

                if (body != null && body.Trim() != "")
                {
                    //获得搜索框中热字
                    string startString = "var keywords_string=\"";
                    string endString = "\"";
                    string keywords = CatchPat.CatchFactory.CatchContentAlow(body, startString, endString);

                    HttpResponse hs = Response;

                    hs.Write("<html><head>\n");

                    hs.Write("<script language=\"javascript\"><!--\n");

                    hs.Write("var keywords=new Array();\n");
                    // The scraped text goes through EncodeJsString so it stays one double-quoted
                    // script string; the script then splits it on tab characters.
                    hs.Write("var keywords_string=\"" + EncodeJsString(keywords) + "\";\n");

                    hs.Write("keywords=keywords_string.split('\\t');\n");
                    hs.Write("window.top.SetKeyword(keywords);");
                    hs.Write("//--></script>\n");


                    hs.Write("</head></html>");
                }
            }

            Response.End();
		}

		/// <summary>
		/// 将抓取的字符串内容编码后写入双引号脚本字符串，保留其中已有的转义序列
		/// </summary>
		private static string EncodeJsString(string value)
		{
			// Escapes text for a double-quoted script string while passing through backslash pairs
			// already present: a backslash followed by a letter, digit or backslash is copied with
			// that character, so "\t" stays a tab escape for the later split, and any other
			// backslash is dropped, so \" becomes a quote escaped by the next step. Quotes, angle
			// brackets, ampersands, line breaks and the two Unicode line separators are written as
			// escapes.
			if (value == null)
				return "";
			StringBuilder sb = new StringBuilder(value.Length);
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c == '\\')
				{
					if (i + 1 < value.Length && (char.IsLetterOrDigit(value[i + 1]) || value[i + 1] == '\\'))
					{
						sb.Append(c).Append(value[i + 1]);
						i++;
					}
					continue;
				}
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\'': sb.Append("\\'"); break;
					case '<': sb.Append("\\x3C"); break;
					case '>': sb.Append("\\x3E"); break;
					case '&': sb.Append("\\x26"); break;
					case '\r': sb.Append("\\r"); break;
					case '\n': sb.Append("\\n"); break;
					case '\u2028': sb.Append("\\u2028"); break;
					case '\u2029': sb.Append("\\u2029"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		#region(生成代码)
		override protected void OnInit(EventArgs e)
		{
			// 
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			// 
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
