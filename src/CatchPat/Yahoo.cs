/*
 * Parses a Yahoo results page into rows of the shared search-result table. ResultTable reads the
 * reported total and cuts up to ten blocks backward from the page end. For each block it takes
 * title and link by regex, along with intro, size and update date. Every non-null block becomes a
 * row, and its title is not checked.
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

	public class Yahoo
	{
		public Yahoo()
		{}

		public static string[] CatchContent(string html,int resultNum)
		{
			string start="</table></div>",
					end="<em></em><a",
					space="<br>";
			string[] inStr=null,notInStr=null;
			// resultNum is not used: the array always has ten slots, and with no filters only
			// blocks whose markers are missing stay null.
			return CatchFactory.CatchContentToPre(html,10,start,end,space,inStr,notInStr);
					
		}

		public static int ResultTotal(string html)
		{
			string start="返回约 <strong>",
				end="</strong>";


			// Clamps the decimal count to int's range before the cast; a missing count stays -1,
			// so no blocks are cut.
			return (int)Math.Min(CatchFactory.CatchNumberAlow(html,start,end),int.MaxValue);
		}
	
		public static decimal ResultsNum(string html)
		{	
			string start="返回约 <strong>",
				end="</strong>";
			return CatchFactory.CatchNumberAlow(html,start,end);
		}

		public static string[] Title(string html)
		{
			// Greedy pattern: it runs from the first anchor with a rel attribute to the last
			// "</a><table" in the block.
			string pat="<a rel=\".*href=.*>.*</a><table";
 
			return CatchFactory.CatchTitle(html,pat);
		}

		public static string Intro(string html)
		{
			string start="<td class=\"item\">",
					end="<br>";
			return CatchFactory.CatchContentAlow(html,start,end);
		}

		public static int Size(string html)
		{
			// e.g. " - 12K - " is lower-cased to "- 12k -", loses its hyphens and then its "k",
			// giving 12; the "K -" end marker no longer matches after lower-casing.
			string pat=" - [0-9]+K - ",
					start="- ",
					end="K -";
			return int.Parse(CatchFactory.CatchNumberByPat(html,pat,start,end).ToString());
		}

		public static string UpdateTime(string html)
		{
			// Date text is cut between the first "K - " and the next "</font>"; if it is not a
			// date, today's date string is used.
			string pat="K - ",
					start="</font>",
					end=CatchFactory.CatchContentAlow(html,pat,start);
			if(CatchFactory.IsDateTime(end))
				return end;
			else
				return DateTime.Now.Date.ToString();
		}
		
		public static DataTable ResultTable(string html)
		{

			DataTable dt=Enginer.ResultTable.SearchResultTable("Yahoo");
			if(html!=null)
			{
				string[] tem=null;
				int resNum=ResultTotal(html);
				if(resNum>-1)
					tem=CatchContent(html,resNum);
				// Skips the null slots that CatchContentToPre leaves for blocks it did not find
				for(int tn=0,skipped=0;tem!=null&&tn<tem.Length;tn++)
				{
					if(tem[tn]==null)
					{
						skipped++;
						continue;
					}
					string[] Title=Yahoo.Title(tem[tn].ToString());
					string Intro=Yahoo.Intro(tem[tn].ToString())??"";
					Intro=Intro.Replace("<table","<_table");
					Intro=Intro.Replace("<tr","<_tr");
					Intro=Intro.Replace("<td","<_td");
					Intro=Intro.Replace("</table","<_/table");
					Intro=Intro.Replace("</tr","<_/tr");
					Intro=Intro.Replace("</td","<_/td");
					Intro=Intro.Replace("<div","<_div");
					Intro=Intro.Replace("</div","</_div");
					Intro=Intro.Replace("<td","<_td");
					int Size=Yahoo.Size(tem[tn].ToString());

					string Update=UpdateTime(tem[tn].ToString());


					DataRow dr=dt.NewRow();
					// Title is not null here, because CatchTitle returns two strings, possibly
					// empty, for a non-null block.
					dr["title"]=Title[1].ToString();
					dr["url"]=Title[0].ToString();
					dr["intro"]=Intro;
					dr["size"]=Size;
					dr["update"]=Update;
					dr["orderNum"]=Convert.ToString(tn+1-skipped);
					dt.Rows.Add(dr);
				}
			}
			return dt;
		}
	}
}
