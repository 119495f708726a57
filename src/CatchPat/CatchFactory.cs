/*
 * Provides the string-cutting helpers the engine parsers use: finding text between a start and an
 * end marker, once or repeatedly, pulling numbers and links out of such snippets, and testing a
 * snippet against lists of required or forbidden substrings. All methods are static and keep no
 * state. When a marker is missing they return null, -1 or 0, depending on the method, and callers
 * check for those values.
 */
namespace dravaria.CatchPat
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Text.RegularExpressions;

	/// <summary>
	///	用于搜索结果的截取
	/// </summary>
	public class CatchFactory
	{
		public CatchFactory()
		{}
		/// <summary>
		/// 由开始字符串 向前 查找结束字符串.start,end，与它们相差的字符串 须含有 inStr字符串、不含 notInStr字符串
		/// </summary>
		/// <param name="html">截取的字符串</param>
		/// <param name="resultNum">返回数组的大小</param>
		/// <param name="start">开始字符串</param>
		/// <param name="end">结束字符串</param>
		/// <param name="space">附加在结果后的字符串</param> 
		/// <param name="inStr">返回的结构中必须包含的字符串</param> 
		/// <param name="notInStr">返回的结构中不能包含的字符串</param> 
		/// <returns>一个截取字符串数组</returns>
		public static string[] CatchContentToPre(string html,int resultNum,string start,string end,string space,
												string[] inStr,string[] notInStr)
		{
			string[] str=null;
			if((html!=null)&&(start!=null)  &&(end!=null))
			{
				// One slot per wanted block; slots stay null when fewer blocks exist or a block
				// fails the filters.
				str=new string[resultNum];

				int endi;
				// Walks backward from the last start marker. After the first block, startN becomes
				// the end marker just found, so later blocks run from one end marker back to the
				// one before it; the loop stops after resultNum blocks or when no end marker
				// remains.
				for(int startN=html.LastIndexOf(start), stn=0;startN>-1 &&stn<resultNum;stn++,startN=endi)
					//始终没有找到start
				{
					endi=html.LastIndexOf(end,startN);
					if(endi>-1)
					{
						// The filters test the block with its start marker included, but the
						// stored string stops before it. Blocks fill from the last slot down, so
						// the array keeps page order; e.g. resultNum 3 with two blocks found fills
						// slots 1 and 2 and leaves slot 0 null.
						string temi=html.Substring(endi,(startN+start.Length-endi))+space;
						if(InStr(temi,inStr)&&NotInStr(temi,notInStr))
							str[resultNum-1-stn]=html.Substring(endi,(startN-endi))+space;
					}
				}
			}
			return str;
		}

		/// <summary>
		/// 由开始字符串 向后 查找结束字符串.start,end，与它们相差的字符串 须含有 inStr字符串、不含 notInStr字符串
		/// </summary>
		/// <param name="html">截取的字符串</param>
		/// <param name="resultNum">返回数组的大小</param>
		/// <param name="start">开始字符串</param>
		/// <param name="end">结束字符串</param>
		/// <param name="space">附加在结果后的字符串</param> 
		/// <param name="inStr">返回的结构中必须包含的字符串</param> 
		/// <param name="notInStr">返回的结构中不能包含的字符串</param> 
		/// <returns>一个截取字符串数组</returns>
		public static string[] CatchContentToAlow(string html,int resultNum,string start,string end,string space,
			string[] inStr,string[] notInStr)
		{
			string[] str=null;
			if((html!=null)&&(start!=null)  &&(end!=null))
			{
				str=new string[resultNum];

				int endi;
				// Walks forward; start is searched for only once, and each later block begins
				// start.Length characters past the previous end marker and runs to the next end
				// marker.
				for(int startN=html.IndexOf(start), stn=0;startN>-1 &&stn<resultNum;stn++,startN=endi)
					//始终没有找到start
				{
					endi=html.IndexOf(end,startN+start.Length);
					if(endi>-1)
					{
						// Here the filters see exactly the stored text, markers excluded, and slot
						// stn follows page order.
						string temi=html.Substring(startN+start.Length,endi-startN-start.Length)+space;
						if(InStr(temi,inStr)&&NotInStr(temi,notInStr))
							str[stn]=temi;
					}
				}

			}
			return str;
		}

		public static string CatchContentAlow(string html,string start,string end)
		{
			  string str=null;
			  if((html!=null)&&(start!=null)  &&(end!=null))
			  {
			
				int startN=html.IndexOf(start);
				if(startN>-1)
				{
					// Only the first start marker counts, and the end is searched after it.
					int endi=html.IndexOf(end,startN+start.Length);
					if((endi>-1)&&(endi>startN))
					{
						str=html.Substring(startN+start.Length,endi-startN-start.Length);
						//去除标签b
						str=str.Replace("<b>","<font color=cc0033>").Replace("</b>","</font>");
					}
				}
			  }
			return str;
		}
		
		//--------核查是否在字符串中------
		public static  bool InStr(string html,string[] instr)
		{
			bool isInStr=false;
			if((html!=null)&&(instr!=null))
			{
				// One match is enough, and setting i past the end stops the loop. A null snippet
				// or null list counts as a match, while an empty list gives false.
				for(int i=0;i<instr.Length;i++)
					if(html.IndexOf(instr[i].ToString())>-1)
					{
						isInStr=true;
						i=instr.Length;
					}
			}
			else isInStr=true;
			return isInStr;
		}

		public static bool NotInStr(string html,string[] notinstr)
		{
			bool isNotInStr=true;
			if((html!=null)&&(notinstr!=null))
			{
				// True unless some listed substring occurs; a null snippet or null list gives
				// true, so a null list rejects nothing.
				for(int i=0;i<notinstr.Length;i++)
					if(html.IndexOf(notinstr[i].ToString())>-1)
					{
						isNotInStr=false;
						i=notinstr.Length;
					}
			}
			return isNotInStr;
		}

		//返回从start开始，end结束之间的数字
		public static decimal CatchNumberAlow(string html,string start,string end)
		{
			decimal tem=-1;
			if((html!=null)&&(start!=null)  &&(end!=null))
			{
				int startN=html.IndexOf(start);
				if(startN>-1)
				{
					int endi=html.IndexOf(end,startN);
					if((endi>-1)&&(endi>startN))
					{
						// Drops "约" and commas so grouped figures parse; e.g. "1,234,000" becomes
						// 1234000.
						string temS=html.Substring(startN+start.Length,endi-startN-start.Length).Replace("约","").Replace(",","");

						// The pattern needs at least one non-zero digit, so "0" or an empty cut
						// leaves the result at -1.
						if(Regex.IsMatch(temS,"^[0-9]*[1-9][0-9]*$"))
							tem=decimal.Parse(temS);
					}
				}
			}
			return tem;
		}
		//根据pat数字
		public static decimal CatchNumberByPat(string html,string pat,string start,string end)
		{
			decimal tem=0;
			if((html!=null)&&(pat!=null))
			{
				// Only the first match of pat is used; no match yields an empty string, which
				// fails the digit check and leaves 0.
				string temS=Regex.Match(html,pat).ToString();

				if(temS!=null)
					//去除干扰字符
					temS=temS.ToLower().Trim().Replace(start.Trim(),"").Replace(end.Trim(),"").Trim().Replace("k","");
				if((temS!=null)&&Regex.IsMatch(temS,"^[0-9]*[1-9][0-9]*$"))
					tem=decimal.Parse(temS);
			}
			return tem;
		}

		//根据pat查找
		public static string[] CatchTitle(string html,string pat)
		{
			string[] tem=null;
			if((html!=null)&&(pat!=null))
			{
				string temS=Regex.Match(html,pat,RegexOptions.IgnoreCase).ToString();
				// With no match, ParseHref receives an empty string and returns two empty strings.
				tem=ParseHref(temS);
			}
			return tem;
		}

		//解析出网址和title
		public static string[] ParseHref(string html)
		{
			string[] tem=null;
			if(html!=null)
			{
				tem=new string[2];
				// Slot 0 holds the first http address found, as written, and slot 1 the text after
				// the first '>', taken from lower-cased input, so titles come back lower-case.
				tem[0]=Regex.Match(html,@"http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?",RegexOptions.IgnoreCase).ToString();
				tem[1]=Regex.Match(html.ToLower(),">[\\s\\S]*").ToString();
				if(tem[1]!=null&&tem[1].ToString().Length>0)
				{
					tem[1]=tem[1].ToString().Substring(1,tem[1].ToString().Length-1);
					tem[1]=tem[1].ToString().Replace("<b>","<font color=cc0033>").Replace("</b>","</font>");
				}
			}
			return tem;
		}

		//判断字符串是否为日期时间
		public static bool IsDateTime(string datetime)
		{
			bool tem=false;
			if(datetime!=null)
				if(Regex.IsMatch(datetime,@"\d{4}年\d{1,2}月\d{1,2}日")||Regex.IsMatch(datetime,@"\d{4}-\d{1,2}-\d{1,2}"))
					tem=true;
			return tem;
		}

		
	}
}
