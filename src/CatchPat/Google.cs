/*
 * Parses a Google results page into rows of the shared search-result table. ResultTable reads how
 * many results the page lists and cuts that many blocks forward from each "<p class=g>" marker.
 * From each block it extracts link and title, intro and size, and it always leaves the update
 * column empty. Parsing stops at the first block that could not be cut.
 */
namespace dravaria.CatchPat
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class Google
	{
		public Google()
		{
		}
		public static string[] CatchContent(string html,int resultNum)
		{
			string start="<p class=g>",
				end="</nobr></font></td></tr></table>";
			
			return CatchFactory.CatchContentToAlow(html,resultNum,start,end,"",null,null);
		}

		public static int ResultTotal(string html)
		{	
			string pat="-<b>[0-9]{1,2}</b>",
				start="-<b>",
				end="</b>";
			// Reads one or two digits from the first "-<b>N</b>"; e.g. "-<b>10</b>" gives 10, and
			// no match gives 0, so no blocks are read.
			return int.Parse(CatchFactory.CatchNumberByPat(html,pat,start,end).ToString());
		}

		public static decimal ResultsNum(string html)
		{	
			string start="约有<b>",
				end="</b>";
			return CatchFactory.CatchNumberAlow(html,start,end);
		}

		public static string[] Title(string html)
		{
			string start="<a ",
				end="</a>";
			string tem=CatchFactory.CatchContentAlow(html,start,end);
			return CatchFactory.ParseHref(tem);
		}
		public static string Intro(string html)
		{
			// Tries the table-cell layout first, then a plain "<br><font size=-1>" prefix.
			string start="<table cellpadding=0 cellspacing=0 border=0><tr><td class=j><font size=-1>",
				end="<br>";
			string intro=CatchFactory.CatchContentAlow(html,start,end);
			if(intro==null)
			{
				start="<br><font size=-1>";
				end="<br>";
				intro=CatchFactory.CatchContentAlow(html,start,end);
			}
			return intro;
		}
		public static int Size(string html)
		{
			// Needs a lower-case "k" after one or two digits at a word boundary; e.g. "15k -"
			// gives 15.
			string pat="\\b[0-9]{1,2}k -",
				start="-",
				end="-";
			return int.Parse(CatchFactory.CatchNumberByPat(html,pat,start,end).ToString());
		}
		public static string UpdateTime(string html)
		{
			string pat="K ",
				start="  </font>",
				end=CatchFactory.CatchContentAlow(html,pat,start);
			if(CatchFactory.IsDateTime(end))
				return end;
			else
				return "";
		}
		public static DataTable ResultTable(string html)
		{
			DataTable dt=Enginer.ResultTable.SearchResultTable("Google");
			if(html!=null)
			{
				string[] tem=null;
				int resNum=ResultTotal(html);
				if(resNum>-1)
					tem=CatchContent(html,resNum);
				// The loop ends at the first null slot, so blocks after a missing one are not
				// read.
				for(int tn=0;tem!=null&&tn<tem.Length&&tem[tn]!=null;tn++)
				{
					
					string[] Title=Google.Title(tem[tn].ToString());
					// Intro is empty when neither marker is found.
					string Intro=Google.Intro(tem[tn].ToString())??"";

					Intro=Intro.Replace("<table","<_table");
					Intro=Intro.Replace("<tr","<_tr");
					Intro=Intro.Replace("<td","<_td");
					Intro=Intro.Replace("</table","<_/table");
					Intro=Intro.Replace("</tr","<_/tr");
					Intro=Intro.Replace("</td","<_/td");
					Intro=Intro.Replace("<div","<_div");
					Intro=Intro.Replace("</div","</_div");
					Intro=Intro.Replace("<td","<_td");

					
					int Size=Google.Size(tem[tn].ToString());
					
					string Update="";

					// Rows need a non-empty title; the URL is stored as found, with no scheme
					// added.
					if((Title!=null)&&(Title[1]!=null) &&(Title[1].ToString()!=""))
					{ 
						DataRow dr=dt.NewRow();
						dr["title"]=Title[1].ToString();
						dr["url"]=Title[0].ToString();
						dr["intro"]=Intro;
						dr["size"]=Size;
						dr["update"]=Update;
						dr["orderNum"]=Convert.ToString(tn+1);
						dt.Rows.Add(dr);
					}
				}
			}

			return dt;
		}
	}
}
