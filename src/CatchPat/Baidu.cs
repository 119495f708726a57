/*
 * Turns a Baidu results page into rows of the shared search-result table. ResultTable reads the
 * reported result count and cuts the page into per-result blocks with CatchContent. From each
 * block it takes the link and title, intro, size and update text through the other static methods,
 * all built on CatchFactory's marker searches. Blocks with no usable link or title are dropped,
 * and the table's columns come from Enginer.ResultTable.
 */
namespace dravaria.CatchPat
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;

	public class Baidu
	{
		public Baidu()
		{
			
		}

		public static string[] CatchContent(string html,int resultNum)
		{
			// The first block runs from the last "<table " before the last "</table><br>" up to
			// that marker; any block containing a notInStr entry is left as null.
			string start="</table><br>";
			string end="<table ";
			string space="";
			string[] inStr=null,notInStr={"http://post.baidu.com","http://zhidao.baidu.com",
											  "http://mp3.baidu.com","http://image.baidu.com",
											  "$bdDSURL$","http://www.baidu.com/search/jiqiao.html",
											  "百度一下，找到相关网页"};
			return CatchFactory.CatchContentToPre(html,resultNum,start,end,space,inStr,notInStr);
		}
	
		public static int ResultTotal(string html)
		{	
			string start="百度一下，找到相关网页";
			string end="篇，";
			decimal num=CatchFactory.CatchNumberAlow(html,start,end);
			// Caps the count at 50, which also sizes the array CatchContent returns; e.g. a
			// reported 1,234,000 becomes 1234000 in CatchNumberAlow and then 50 here, while a
			// missing count stays -1.
			if(num>50)
				num=50;
			return int.Parse(num.ToString());
		}
	
		public static decimal ResultsNum(string html)
		{	
			string start="百度一下，找到相关网页";
			string end="篇，";
			return CatchFactory.CatchNumberAlow(html,start,end);
		}

		public static string[] Title(string html)
		{
			string start="<a href";
			string end="</a>";
			string tem=CatchFactory.CatchContentAlow(html,start,end);
			return CatchFactory.ParseHref(tem);
		}

		public static string Intro(string html)
		{
			string start="<br><font size=-1>";
			string end="<br>";
			string intro=CatchFactory.CatchContentAlow(html,start,end);
			return intro;
		}

		public static int Size(string html)
		{
			// Uses the first run of digits followed by "K "; e.g. "12K " is lower-cased and loses
			// "-" and "k", giving 12, and no match gives 0.
			string pat="[0-9]+K ";
			string start="-";
			string end="-";
			return int.Parse(CatchFactory.CatchNumberByPat(html,pat,start,end).ToString());
		}

		public static string UpdateTime(string html)
		{
			string pat="K ";
			string start="  </font>";
			// end holds the text between the first "K " and the next "  </font>", or null.
			string end=CatchFactory.CatchContentAlow(html,pat,start);
			if(CatchFactory.IsDateTime(end))
				return end;
			else
				return DateTime.Now.Date.ToString();
		}

		public static DataTable ResultTable(string html)
		{
			DataTable dt=Enginer.ResultTable.SearchResultTable("Baidu");
			if(html!=null)
			{
				string[] tem=null;
				int resNum=ResultTotal(html);
				if(resNum>-1)
					tem=CatchContent(html,resNum);
				// Skips the null slots; CatchContentToPre fills the array from its end, so a
				// rejected or missing block leaves a null at the front or in between.
				for(int tn=0,skipped=0;tem!=null&&tn<tem.Length;tn++)
				{
					if(tem[tn]==null)
					{
						skipped++;
						continue;
					}
					
					string[] Title=Baidu.Title(tem[tn].ToString());
					string Intro=Baidu.Intro(tem[tn].ToString())??"";
					// Inserts an underscore into table, row, cell and div tag openings so the
					// intro keeps none of these tags; e.g. "<td>" becomes "<_td>" and "</div>"
					// becomes "</_div>".
					Intro=Intro.Replace("<table","<_table");
					Intro=Intro.Replace("<tr","<_tr");
					Intro=Intro.Replace("<td","<_td");
					Intro=Intro.Replace("</table","<_/table");
					Intro=Intro.Replace("</tr","<_/tr");
					Intro=Intro.Replace("</td","<_/td");
					Intro=Intro.Replace("<div","<_div");
					Intro=Intro.Replace("</div","</_div");
					Intro=Intro.Replace("<td","<_td");
					int Size=Baidu.Size(tem[tn].ToString());
					
					// When the found link contains baidu.com past its first character, the URL is
					// taken instead from the green-font text up to the next space.
					if(Title!=null&&Title[0].IndexOf("baidu.com")>0)
						Title[0]=CatchFactory.CatchContentAlow(tem[tn].ToString(),"<font color=#008000>"," ");

					string Update=UpdateTime(tem[tn].ToString());

					if((Title!=null)&&(Title[1]!=null)&&(Title[0]!=null)&&(Title[0].ToString()!=""))
					{
						if(Title[0].IndexOf("http://")==-1)
							Title[0]="http://"+Title[0];
						DataRow dr=dt.NewRow();
						dr["title"]=Title[1].ToString();
						dr["url"]=Title[0].ToString();
						dr["intro"]=Intro;
						dr["size"]=Size;
						dr["update"]=Update;
						// orderNum is the 1-based position among the cut blocks, not a count of rows
						// added.
						dr["orderNum"]=Convert.ToString(tn+1-skipped);
						dt.Rows.Add(dr);
					}
				}
			}
			return dt;
		}
	}
}
