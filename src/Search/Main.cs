/*
 * Renders the search results page for a query-string request. Page_Load validates k, p, st, ag and
 * r. Search then either reads a saved result set by its 36-character id or fetches live results
 * from several web engines through Result.GetResult. It pages the main view, nests same-domain
 * similar items under each hit, builds the per-engine report and page links, and hands everything
 * to OutHTML, which writes the whole page and ends the response. The id carries through page links
 * and the re-search link, so later requests reuse the same stored results.
 */
namespace dravaria.Search {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Text;
	using System.Text.RegularExpressions;

	using dravaria.SearchUrls;
	using dravaria.Enginer;

	using dravaria.CatchPat;

	public class Main : System.Web.UI.Page {
		private void Page_Load(object sender, System.EventArgs e) {
			string keyword=null;
			int currentPage=1;
			string smt="";//设置一个全局变量定义当前检索的时间，以便于保证“查看相似功能”的查询条目的时间和原结果查询条目的时间一致

			bool ag=false;
			bool re=false;

			// r=1 turns on show-all-duplicates mode, which the report's duplicate link uses.
			object reQueryString=Request.QueryString["r"];
			if(reQueryString!=null && reQueryString.Equals("1")) {
				re=true;
			}
			
			object stQueryString=Request.QueryString["st"];
			// 36 is the length of a hyphenated GUID string, the form Search creates for new result
			// ids. Any other value is ignored and the search counts as new.
			if(stQueryString!=null && stQueryString.ToString().Trim().Length==36) {
				smt=stQueryString.ToString();
			}
			object pageObj=Request.QueryString["p"];
			if(pageObj!=null && pageObj.ToString().Length<=2 && Regex.IsMatch(pageObj.ToString(),"^[0-9]*[1-9][0-9]*$")) {	//对p参数的值进行限定，要求其必须为不超过两位的正整数
				// For example, p=07 gives page 7, while p=0, p=00 and p=100 all keep page 1.
				currentPage=int.Parse(pageObj.ToString());
			}

			object agObj=Request.QueryString["ag"];
			if(agObj!=null && agObj.ToString().Equals("1")) {
				ag=true;
			}

			// A forced re-search needs an existing id to reuse, so ag is dropped when st is not 36
			// characters long.
			if(ag && smt.Length!=36) {
				ag=false;
			}
			
			if(Request.QueryString["k"]!=null && Request.QueryString["k"].ToString().Trim()!="") {
				string userAgent=Request.ServerVariables["HTTP_USER_AGENT"]??"";

				// IndexOf must be greater than zero, so the marker has to appear after the first
				// character of the user agent. Those agents get UTF-8 decoding; all others get
				// GB2312, matching the page's GB2312 form.
				if(userAgent.ToLower().IndexOf("http://www.google.com/")>0 || userAgent.ToLower().IndexOf("msnbot/")>0) {
					keyword=HttpUtility.UrlDecode(Request.QueryString["k"].ToString(),System.Text.Encoding.UTF8);
				} else {
					keyword=HttpUtility.UrlDecode(Request.QueryString["k"].ToString(),System.Text.Encoding.GetEncoding("GB2312"));
				}
				// When k is missing or blank, no search runs and nothing is written.
				Search(keyword,currentPage,smt,ag,re);
			}
			
		}
		//st:搜索对应的ST 为空 表示是新搜索 否则 表示要在原来的结果中重新搜索
		private void Search(string keyword,int currentPage,string st,bool ag,bool re) {
			keyword=Keywords.Keyword.ActionKeyword(keyword);	//去除一对（""或''）号
			// Unless a re-search is forced, an earlier id for this keyword returned by
			// KeywordIsSearch replaces the st passed in, so a repeated query reuses stored
			// results.
			if(!ag) {
				string stString=Keywords.Keyword.KeywordIsSearch(keyword,3);
				if(stString!=null && stString.Length==36) {
					st=stString.ToString();
				}
			}
			int startTime=DateTime.Now.Second*1000+DateTime.Now.Millisecond;//计算时间
			decimal useTime;

			string md5s=null;	//设置版本或会话标识
			// md5s is the id of this result set: either the reused st or a new uppercase GUID. The
			// GUID is also 36 characters, so later links pass the st check.
			if(st.Length==36) {
				md5s=st;
			}
			else {
				md5s=System.Guid.NewGuid().ToString().ToUpper();
			}
			
			int psize=(int)ResultNums.Ten;			//设置每一页中显示的结果数
			// Only the first two slots are filled here: the client address, and a line joining
			// time, user agent and raw URL.
			string[] log=new string[4];
			log[0]=Request.UserHostAddress.ToString();
			log[1]=System.DateTime.Now.ToString()+"/"+Request.ServerVariables["HTTP_USER_AGENT"]+"/"+Request.RawUrl;

			string keyword_google="http://www.google.com/search?hl=zh-CN&num=70&lr=&newwindow=1&q="+Server.UrlEncode(keyword);
			string keyword_yahoo="http://www.yahoo.com.cn/search?ei=GB2312&fr=fp-tab-web-ycn&p="+Server.UrlEncode(keyword)+"&meta=vl%3Dlang_zh-CN%26vl%3Dlang_zh-TW";
			string keyword_baidu="http://www.baidu.com/s?lm=0&rn=70&si=&ie=gb2312&ct=0&cl=0&wd="+Server.UrlEncode(keyword);

			string[] allSearch=new string[3];
			// Slots are filled out of order: Google at 0, Baidu at 1, Yahoo at 2.
			allSearch[0]=keyword_google;
			allSearch[2]=keyword_yahoo;
			allSearch[1]=keyword_baidu;

			string OutString="";
			int resultAll=0;
			decimal catchAllUsertime=0;
			int sameNumAboutSearch=0;

			//检索
			dravaria.Enginer.Result res;
			res=null;
			dravaria.Enginer.Result result=new dravaria.Enginer.Result();

			// A known id without ag reads the saved result from disk. A new search or a forced
			// re-search fetches live, passing ag and md5s.
			if(st.Length==36 && !ag) {	//检索翻页功能的时候 从文件中读取 
				res=ReadResultFromDisk.GetResult(st,0,keyword);
			}
			else {
				res=result.GetResult(allSearch,keyword,log,md5s,ag);
			}
			// dv is the main list, sv the similar items and rn the per-engine counts used by the
			// report.
			DataView resultView=res.dv;
			DataView sameDataView=res.sv;
			DataView rnDataView=res.rn;

			if(resultView==null || resultView.Count==0) {
				OutString="<div style=\"font-size:14px;font-weight:BOLD\">抱谦！未检索到任何信息，请检查关键字并重试！</div>";
			}

			//计算时间
			int endTime=DateTime.Now.Second*1000+DateTime.Now.Millisecond;
			int resultTime=endTime-startTime;
			useTime=decimal.Parse(resultTime.ToString());

			//对结果进行分页
			if(resultView!=null && resultView.Count>0) {
				// Totals are taken before any rows are deleted, so paging sees the full list;
				// resultAll minus sameNumAboutSearch equals the main view's whole length.
				resultAll=resultView.Count+sameDataView.Count;
				catchAllUsertime=res.tn;
				sameNumAboutSearch=sameDataView.Count;

				// For example, page 3 at ten per page starts at index 20.
				int firstBeginPageItemIndex=(currentPage-1)*psize;	//当前页开始的条目的索引地址

				
				//从视图中把无关项删除 减少资源处理量
				if(currentPage>1 && st.Length>5 && firstBeginPageItemIndex<resultView.Count && !re) {
					// Deleting the leading rows makes the requested page start at index 0, so the
					// loop below always reads from the top. This runs only from page 2 onward with
					// a stored id, when the start lies inside the view and show-all mode is off.
					for(int i=0;i<firstBeginPageItemIndex;i++) {
						resultView.Delete(0);
					}
				}

				if(re) {
					// Show-all mode renders the whole view on one page.
					psize=resultView.Count;
				}
				for(int i=0;i<psize && i<resultView.Count;i++) {
					DataRowView drv=resultView[i];
					// Columns used: 0 title, 1 URL, 2 summary, 3 size shown with K, 4 and 5 extra
					// text, and 6 an order marker written into an HTML comment. URLs over 45
					// characters are cut to 45 plus dots for display only.
					string srurl=drv[1].ToString();
					if(srurl.Length>45) {
						srurl=srurl.Substring(0,45)+"....";
					}
					string title=drv[0].ToString();
					
					//如果不是可以重排序的视图 忽略原来的顺序


					if(!re || (re && drv[5].ToString().IndexOf(",")>-1)) {

						// In show-all mode only rows whose column 5 contains a comma are written;
						// otherwise every row of the page is written.
						OutString+="<!-- "+drv[6].ToString()+" -->\n<p id=\"item"+i+"\"> \n";
						OutString+="<div><a class=\"f\" href=\""+drv[1].ToString()+"\" target=\"_blank\">"+title+"</a></div>\n";
			
						OutString+="<div><span class=\"a\">"+drv[2].ToString()+"</span></div>\n";
						

						OutString+="<div><span class=\"burl\">"+srurl+" - "+drv[3].ToString()+"K - "+drv[4].ToString()+"</span> <span style=\"font-size:10px;color:#cccccc\">"+drv[5].ToString()+"</span></div>\n\n";

					
						//判断是否要输出相似项
						string sourceDomain=result.GetDomain(srurl).ToLower();
						bool haveSame=false;
						string sameItemStr=null;
						int numAbout=0;
						for(int dtp=0;dtp<sameDataView.Count;dtp++) {
							if(sameDataView[dtp][1].ToString().ToLower().StartsWith("http://"+sourceDomain+"/")) {
								drv=sameDataView[dtp];
								if(!haveSame) {
									haveSame=true;
								}
								srurl=drv[1].ToString();
								if(srurl.Length>45) {
									srurl=srurl.Substring(0,45)+"....";
								}
								title=drv[0].ToString();
								// sameItemStr starts null; in C#, appending to a null string
								// treats it as empty.
								sameItemStr+="<!-- ITEM_ORDER:"+drv[6].ToString()+" -->\n"+"<p class=\"SSDI\">";
								sameItemStr+="<div><a class=\"f\" href=\""+drv[1].ToString()+"\" target=\"_blank\">"+title+"</a></div>\n";
							
								sameItemStr+="<div class=\"a\">"+drv[2].ToString()+"</div>\n";
							

								sameItemStr+="<div><span class=\"burl\">"+srurl+" - "+drv[3].ToString()+"K - "+drv[4].ToString()+"</span>\uE5E5<span style=\"font-size:10px;color:#cccccc\">"+drv[5].ToString()+"</span></div>\n";
					
								sameItemStr+="</p>\n\n";	//</p>

								numAbout++;
							}
						}

						//相似内容
						if(sameItemStr!=null && numAbout>0) {
							string displayStr="none";
							// Only the first hit's similar group starts expanded. The others start
							// hidden, and the link calls ViewSameReco in the page script with the
							// group's element id.
							if(i==0) {
								displayStr="block";
							}
							OutString+="<div>"+"[<a href=\"javascript:ViewSameReco('SITEM"+i+"');\" class=\"SameRecoLink\">显示相似内容 "+numAbout.ToString()+" 项</a>]"+"</div>\n";
							OutString+="<div class=\"SDI\" id=\"SITEM"+i+"\" style=\"display:"+displayStr+"\">\n\n";
							OutString+=sameItemStr;
							OutString+="</div>\n\n";
						}

						OutString+="</p>\n\n";	//</p>
					}
				}

			}


			//显示剩余项
			if(re && sameDataView!=null && sameDataView.Count>0) {
				// Show-all mode then appends each similar row whose column 5 has a comma, marked
				// with an asterisk after the title. Their ids reuse the index i, so they can
				// repeat ids used above.
				for(int i=0;i<sameDataView.Count;i++) {
					DataRowView drv=sameDataView[i];
			

					//如果不是可以重排序的视图 忽略原来的顺序
					if(drv[5].ToString().IndexOf(",")>-1) {
						string srurl=drv[1].ToString();
						if(srurl.Length>45) {
							srurl=srurl.Substring(0,45)+"....";
						}
						string title=drv[0].ToString();
	
						OutString+="<!-- "+drv[6].ToString()+" -->\n<p id=\"item"+i+"\"> \n";
						OutString+="<div><a class=\"f\" href=\""+drv[1].ToString()+"\" target=\"_blank\">"+title+"</a><font size=3>*</font></div>\n";
			
						OutString+="<div><span class=\"a\">"+drv[2].ToString()+"</span></div>\n";
						OutString+="<div><span class=\"burl\">"+srurl+" - "+drv[3].ToString()+"K - "+drv[4].ToString()+"</span> <span style=\"font-size:10px;color:#cccccc\">"+drv[5].ToString()+"</span></div>\n\n";
						OutString+="</p>\n\n";	

					}
				}
			}

			// Page links count only the main list and pass md5s as st, so the next page is read
			// from disk. In show-all mode psize is the whole list, but the links are left out
			// there.
			string pageLink="<p><div align=\"center\" style=\"font-size:14.8px;letter-spacing:2px;\">"+CreatePagesLink(keyword,md5s,resultAll-sameNumAboutSearch,sameNumAboutSearch,psize,currentPage)+"</div></p>";
			string srr=CreateSearchResultReport(res.rn,res.reNum,keyword);

			if(re==false) {
				OutString+=pageLink;
			}

			// The keyword is passed with two underscores appended. OutHTML keeps them in the title
			// and strips them elsewhere. catchAllUsertime, the tn value from the result, is shown
			// as the approximate total.
			OutHTML(OutString,keyword+"__",resultAll,useTime,catchAllUsertime.ToString(),sameNumAboutSearch,srr,md5s);
			
		}
		//生成报告
		private string CreateSearchResultReport(System.Data.DataView rnResult,int reNum,string keyword) {
			string reportHeadStr="\r\n<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"162\" id=\"table1\">\r\n\t<tr>\r\n\t\t<td colspan=\"3\" bgcolor=\"#E9D7BC\"><b>检索结果报告</b></td>\r\n\t</tr>";
			string reportFootStr="\r\n</table>";
			string reportBodyStr="";
			for(int i=0;rnResult!=null && i<rnResult.Count;i++) {
				// Each rn row gives an engine name in column 0 and its count in column 1. Both -1
				// and 0 show No Data with a help link.
				string results=rnResult[i][1].ToString();
				if(results.Equals("-1")) results="0";	//-1表示超时或访问错误
				
				if(results.Equals("0")) {
					results="<font size=\"1\">No Data</font>[<a href=\"javascript:NoDataAlert();\">？</a>]";
				}
				else {
					results="<font color=\"#800080\">"+results+"</font>";
				}
				// The arrow links to the same query on that engine through ReSearchUrl, which
				// yields an empty href for an unknown name.
				reportBodyStr+="<tr><td bgcolor=\"#ECF0E6\" class=\"R_SearchName\"><b>"+rnResult[i][0].ToString()+"</b></td><td bgcolor=\"#E2E2D6\" align=\"center\" class=\"R_SearchNums\">"+results+"</td><td bgcolor=\"#DDD6BD\" align=\"center\"><a href=\""+this.ReSearchUrl(rnResult[i][0].ToString(),keyword)+"\" class=\"ToReSearch\" target=\"_blank\">=&gt;</a></td>";
			}
			// The duplicate count links back with r=1, which switches Page_Load to show-all mode.
			reportBodyStr+="<tr><td bgcolor=\"#ECF0E6\" colspan=\"3\">当前筛选中重复 <a href=\"/?k="+Server.UrlEncode(keyword)+"&r=1\" class=\"ReSameLink\" title=\"显示所有重复结果\">"+Convert.ToString(reNum)+"</a> 项</td></tr>";

			return reportHeadStr+reportBodyStr+reportFootStr;
		}
		//输出页面
		private void OutHTML(string result,string keyword,int rn,decimal useTime,string totalNum,int sameResults,string reports,string sst) {
			// Appended to the re-search link together with st=sst, so that request keeps the same
			// id but fetches live results.
			string agPar="&ag=1";	//强制查询参数

			// result and reports are inserted unchanged. rn is the number of listed results, and
			// totalNum is the approximate total.
			string pageHTML="\r\n\r\n<html>\r\n\r\n<head>\r\n<meta http-equiv=\"Content-Language\" content=\"zh-cn\">\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">\r\n<meta name=\"description\" content=\"中文元搜索，整合Google/Yahoo/百度/中搜/搜狗搜索结果，更全、更准确！\">\r\n<meta name=\"keywords\" content=\"网页、网址、文档、音乐、MP3、娱乐、新闻、黄页、产品库\">\r\n<title>"+Server.HtmlEncode(keyword)+"壹家搜(Beta) -- 众网寻她，还是壹家</title>\r\n<style>\r\nbody,td{line-height:120%;font-family:Arial;font-size:12px}\r\na:link,.w,a.w:link,.w a:link{color:#00c}\r\na:visited,.fl:visited{color:#551a8b}\r\na:active,.fl:active{color:#f00}\r\n.allkey{color:#CC0033}\r\n.t{font-size:14.8px;}\r\n.a{font-size:12px}\r\n.f{font-size:14.8px;line-height:150%}\r\n.burl{font-size:12px;color:green}\r\n.SDI{padding-left:35px;border:#cccccc 1px dotted;padding-top:4px;padding-right:4px;padding-bottom:4px;background-color:#F8F8F3;}\r\n.SSDI{padding-left:35px;};\r\n.KeywordInput{font-size:14px;height:25;width:378;}\r\n.KeywordInputTd{padding-left:13px;}\r\n.DirName{font-size:14px;}\r\n.DirNameSpace{font-size:14px;}\r\n.KeywordView{font-size:14.8;letter-spacing:1px;padding-left:10px;}\r\n.ResultList{padding-left:15px;padding-right:10px;line-height:120%;}\r\n.ResultInfo{padding-right:8px;}\r\n.R_SearchName{color:green;}\r\n</style>\r\n<script language=\"javascript\" src=\"js/search.js\"></script>\r\n</head>\r\n\r\n<body topmargin=\"0\" leftmargin=\"0\" rightmargin=\"0\" bottommargin=\"0\" marginwidth=\"0\" marginheight=\"0\">\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" id=\"table1\">\r\n\t<tr>\r\n\t\t<td height=\"100\" bgcolor=\"#D19E65\" width=\"229\" align=\"center\">\r\n\t\t<img border=\"0\" src=\"images/logo3.jpg\" width=\"164\" height=\"80\"></td>\r\n\t\t<td height=\"100\" bgcolor=\"#D19E65\">\r\n\t\t<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" id=\"table2\">\r\n\t\t\t<tr>\r\n\t\t\t\t<td>　</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td><!-- \r\n\t\t\t\t<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"400\" id=\"table3\">\r\n\t\t\t\t\t<tr>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">网页</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirNameSpace\">|</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">网址</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirNameSpace\">|</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">音乐</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirNameSpace\">|</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">比购</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirNameSpace\">|</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">黄页</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirNameSpace\">|</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">产品</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirNameSpace\">|</td>\r\n\t\t\t\t\t\t<td align=\"center\" class=\"DirName\">知识</td>\r\n\t\t\t\t\t</tr>\r\n\t\t\t\t</table> -->\r\n\t\t\t\t</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td class=\"KeywordInputTd\"><form action=\"/\" method=\"get\" name=\"dravaria\" onsubmit=\"return ToSearch();\" ID=\"Form1\"><input type=\"text\" value=\""+Server.HtmlEncode(keyword.Replace("__",""))+"\" name=\"k\" size=\"56\" class=\"KeywordInput\"> <input type=\"image\" align=\"absmiddle\" border=\"0\" src=\"Images/searchIcon.gif\" width=\"69\" height=\"25\"><br><span style=\"color:red\" id=\"loading\"></span></form></td>\r\n\t\t\t</tr>\r\n\t\t</table>\r\n\t\t</td>\r\n\t</tr>\r\n</table>\r\n\r\n<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" id=\"table4\">\r\n\t<tr>\r\n\t\t<td height=\"35\" class=\"KeywordView\">您正在检索的是 <b><font color=red>"+Server.HtmlEncode(keyword.Replace("__",""))+"</font></b> ，点此进行 <a href=\"/?k="+Server.UrlEncode(keyword.Replace("__",""))+agPar+"&st="+Server.UrlEncode(sst)+"\"><img onclick=\"ToSearch();\" border=\"0\" align=\"absmiddle\" src=\"Images/againSearch.gif\" title=\"再次检索后，结果可能更令你满意，但您需要等待少许时间！\"></a> <span style=\"font-size:12px;\">（再次检索后，结果可能更令你满意，但您需要等待少许时间）</span>。</td>\r\n\t</tr>\r\n</table>\r\n<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" id=\"table5\">\r\n\t<tr>\r\n\t\t<td height=\"25\" bgcolor=\"#E9D7BC\" align=\"right\" class=\"ResultInfo\">检索到符合条件的结果约 <b>"+totalNum+"</b> 项，为您筛选至第 <b>"+rn.ToString()+"</b> 项，相似结果 <b>"+sameResults.ToString()+"</b> 项，处理耗时平均 <b>4</b> 秒左右</td>\r\n\t</tr>\r\n</table>\r\n\r\n<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" id=\"table7\">\r\n\t<tr>\r\n\t\t<td height=\"8\"></td>\r\n\t</tr>\r\n</table>\r\n<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" id=\"table6\">\r\n\t<tr>\r\n\t\t<td valign=\"top\" class=\"ResultList\"><!-- <p>因搜索源的变动，本站整理出的结果会有问题，正在升级中....</p> --><p align=\"right\">[ <a href=\"javascript:ViewAllSame(true);\">展开全部相似</a> ][ <a href=\"javascript:ViewAllSame(false);\">关闭全部相似</a> ]</p>"+result+"</td>\r\n\t\t<td width=\"170\" style=\"border-left: 1px solid #E9D7BC;padding: 0\" valign=\"top\" height=\"230\" align=\"center\">"+reports+"<br /><script language=\"javascript\">ShowResultRightAdv();</script></td>\r\n\t</tr>\r\n</table>\r\n\r\n<table border=\"0\" cellpadding=\"2\" cellspacing=\"1\" width=\"100%\" id=\"table8\">\r\n\t<tr>\r\n\t\t<td>　</td>\r\n\t</tr>\r\n</table>\r\n<hr color=\"#996600\" size=\"1\">\r\n<div align=center style=\"font-size:12px;\"><a href=mailto:search@dravaria.example>DravaRia.example</a> &copy; 2005 ，网站中使用的google、yahoo和百度商标所有权归原作者和单位所有</div>\r\n<div style=\"display:none\"><script language=\"javascript\" type=\"text/javascript\" src=\"http://js.d.s35.51.la/YOUR_SITE_ID.js\"></script></div>\r\n</body>\r\n\r\n</html>\r\n\r\n\r\n\t\t\t";
			Response.Write(pageHTML);

			// Response.End stops the request once the page is written, so no later page output
			// follows.
			Response.End();				//结束其输出

		}

		//获得关键字
		private string GetKeywords(string keyword) {
			// Fetches a result page and returns the text between the marker var keywords_string="
			// and the next quote, as CatchFactory.CatchContentAlow extracts it. An empty fetch
			// returns an empty string.
			string keyword_sogou="http://www.sogou.com/web?query="+Server.UrlEncode(keyword.ToString())+"&num=2&sogouhome=&shuru=shou";
			Enginer.Catcher Catcher=new Enginer.Catcher();
			string sougouHTMLstring=Catcher.CatchBody(keyword_sogou);
			string kwString="";
			if(sougouHTMLstring!=null && sougouHTMLstring.Trim()!="") {
				string kwBegin="var keywords_string=\"";
				string kwEnd="\"";
				kwString=CatchFactory.CatchContentAlow(sougouHTMLstring,kwBegin,kwEnd);
			}

			return kwString;
		}
		//设置颜色关键字
		private string SetKeyword(string keyword,string[] keywords,string kwColor) {
			// Applies CheckKeyword for each term in order, so later terms run on text that already
			// holds earlier tags. A null or empty list returns the text unchanged.
			if(keywords!=null && keywords.Length>0) {
				for(int i=0;i<keywords.Length;i++) {
					keyword=CheckKeyword(keyword,keywords[i].ToString(),kwColor);
				}
			}
			return keyword;
		}
		//查看关键字
		private string CheckKeyword(string keyword,string kw,string kwColor) {
			string oldSign=null;
			// Matches are found in a lowercased copy made once at the start. The text at each
			// offset is wrapped, along with every identical occurrence through Replace, in a font
			// tag of class allkey with the given colour, and the search resumes after the match.
			string regPattern=keyword.ToLower();
			int keyLeng=kw.Length;
			int sl=regPattern.IndexOf(kw);
			while(sl>-1) {
				oldSign=keyword.Substring(sl,keyLeng);
				keyword=keyword.Replace(oldSign,"<font class=\"allkey\" color=\""+kwColor+"\">"+oldSign+"</font>");
				sl=regPattern.IndexOf(kw,sl+keyLeng);
			}
			return keyword;
		}
		//创建分页链接
		private string CreatePagesLink(string keyword,string searchDateTime,int resultNum,int sameNum,int pageSize,int currentPage) {
			// This is ceiling division. 23 results at 10 per page leave remainder 3, giving 2+1=3
			// pages; 20 gives exactly 2; 0 gives no pages and an empty string.
			int psize=resultNum%pageSize;
			int pages=0;
			if(psize==0) {
				pages=resultNum/pageSize;
			}
			else {
				pages=resultNum/pageSize+1;
			}
			string OutString="";
			if(pages>0) {
				OutString+="结果分页：";
			}
			for(int i=1;i<=pages;i++) {
				// The current page is plain text. Other pages link with the same keyword and id
				// plus p, which Page_Load accepts only up to two digits.
				if(i==currentPage) {
					OutString+=i+" ";
				}
				else {
					OutString+="[<a href=\"/?k="+Server.UrlEncode(keyword)+"&st="+Server.UrlEncode(searchDateTime)+"&p="+i+"\">"+i+"</a>] ";
				}
			}
			return OutString;
		}
		//链接至其它搜索引擎得到当前关键字的搜索结果
		private string ReSearchUrl(string sn,string keyword) {
			string keyword_google="http://www.google.com/search?hl=zh-CN&num=10&lr=&newwindow=1&q="+Server.UrlEncode(keyword);
			string keyword_yahoo="http://www.yahoo.com.cn/search?ei=GB2312&fr=fp-tab-web-ycn&p="+Server.UrlEncode(keyword)+"&meta=vl%3Dlang_zh-CN%26vl%3Dlang_zh-TW";
			string keyword_baidu="http://www.baidu.com/s?lm=0&rn=10&si=&ie=gb2312&ct=0&cl=0&wd="+Server.UrlEncode(keyword);


			// Engine names compare case-insensitively. The Google and Baidu links ask for ten
			// results, unlike the seventy requested in Search.
			if(sn.ToLower()=="google") {
				return keyword_google;
			}
			else if(sn.ToLower()=="baidu") {
				return keyword_baidu;
			}
			else if(sn.ToLower()=="yahoo") {
				return keyword_yahoo;
			}
			else {
				return "";
			}
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent hooks Page_Load to Load before base.OnInit runs, so the handler is
		/// in place when the page raises Load.
		/// </summary>
		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);	
		}
		#endregion
	}
}
