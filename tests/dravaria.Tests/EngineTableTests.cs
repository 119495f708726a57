/*
 * Hands hand-built result pages of the three engines to their parsers and checks the tables they
 * produce row by row, along with the total each engine reports. Each test also feeds in hits the
 * parser must drop, and the Yahoo test checks how many hits of one page are kept.
 */
using System;
using System.Data;
using Xunit;

namespace dravaria.Tests
{
	public class EngineTableTests
	{
		/// <summary>
		/// Compares the six columns as boxed objects, so size must come back as an int and orderNum
		/// as a string for Equal to pass.
		/// </summary>
		static void AssertRow(DataRow row,string title,string url,string intro,int size,string update,string orderNum)
		{
			Assert.Equal(new object[] { title, url, intro, size, update, orderNum },
				new[] { row["title"], row["url"], row["intro"], row["size"], row["update"], row["orderNum"] });
		}

		[Fact]
		public void GoogleRowsBreakTableTagsAndSkipHitsWithoutTitle()
		{
			string html="<b>1</b>-<b>2</b> 项，共约有<b>1,200</b> 项"
				+"<p class=g><a href=\"http://a.com/x\" class=l>A <b>kw</b></a><table cellpadding=0 cellspacing=0 border=0><tr><td class=j><font size=-1>in<td>tro<br><span class=a>a.com/x - 12k - </span><nobr></nobr></font></td></tr></table>"
				+"<p class=g><a href=\"http://b.com/\"></a><table cellpadding=0 cellspacing=0 border=0><tr><td class=j><font size=-1>b<br><span class=a>b.com/ - 3k - </span><nobr></nobr></font></td></tr></table>";
			DataTable dt=CatchPat.Google.ResultTable(html);
			Assert.Equal(1,dt.Rows.Count);
			// The title is lower-cased, with its bold highlight turned into a font tag. The stray
			// td tag in the intro is defused as <_td>. The size 12 comes from "12k" in the address
			// line, and a line with no date leaves update empty.
			AssertRow(dt.Rows[0],"a <font color=cc0033>kw</font>","http://a.com/x","in<_td>tro",12,"","1");
			// The comma in 1,200 is removed before the total is read.
			Assert.Equal(1200m,CatchPat.Google.ResultsNum(html));
		}

		[Fact]
		public void BaiduRowsTakeTheGreenAddressForBaiduLinksAndSkipHitsWithoutLink()
		{
			string html="<table width=100%><tr><td>百度一下，找到相关网页约4篇，</td></tr></table><br>"
				+"<table border=0><tr><td class=f><a href=\"http://www.baidu.com/link?u=1\" target=\"_blank\">T1</a><br><font size=-1>in<table>tro<br><font color=#008000>www.c.com/y 3K 2006-1-5  </font></font></td></tr></table><br>"
				+"<table border=0><tr><td class=f><a href=\"http://d.com/\" target=\"_blank\">T2</a><br><font size=-1>i2<br><font color=#008000>d.com/ 45K x  </font></font></td></tr></table><br>"
				+"<table border=0><tr><td class=f><a href=\"http://e.com/\" target=\"_blank\">T3</a><br><font color=#008000>e.com/ 6K 2006-1-6  </font></td></tr></table><br>"
				+"<table border=0><tr><td class=f>T4<br><font size=-1>i4<br><font color=#008000>f.com/ 2K 2006-1-7  </font></font></td></tr></table><br>";
			DataTable dt=CatchPat.Baidu.ResultTable(html);
			Assert.Equal(3,dt.Rows.Count);
			// The first hit links through a baidu.com address, so the address in the green line
			// replaces it, and that line's 2006-1-5 becomes update.
			AssertRow(dt.Rows[0],"t1","http://www.c.com/y","in<_table>tro",3,"2006-1-5","1");
			// A word that is not a date, where the date stands, gives today's date as text.
			AssertRow(dt.Rows[1],"t2","http://d.com/","i2",45,DateTime.Now.Date.ToString(),"2");
			// A hit without an intro block still yields a row, with an empty intro. The fourth hit
			// has no link and yields no row.
			AssertRow(dt.Rows[2],"t3","http://e.com/","",6,"2006-1-6","3");
			// the engine's total is above the hits on the page: they are all shown, ranked from 1
			dt=CatchPat.Baidu.ResultTable(html.Replace("约4篇","约1,230篇"));
			Assert.Equal(3,dt.Rows.Count);
			Assert.Equal("1",dt.Rows[0]["orderNum"]);
		}

		static string YahooPage(int hits)
		{
			// Builds a page with hits numbered 1 to the given count, each linking to y.com/i with
			// size 5K and date 2006-1-i.
			string html="<p>返回约 <strong>1,234</strong> 条</p><div><table><tr><td><ol>\n";
			for(int i=1;i<=hits;i++)
				html+="<li><em></em><a rel=\"nofollow\" href=\"http://y.com/"+i+"\">Y"+i+"</a><table><tr><td class=\"item\">i<div>"+i+"<br><font color=green>y.com - 5K - 2006-1-"+i+"</font></td></tr></table></li>\n";
			return html+"</ol></td></tr></table></div>";
		}

		[Fact]
		public void YahooCutsTheLastTenHits()
		{
			DataTable dt=CatchPat.Yahoo.ResultTable(YahooPage(11));
			Assert.Equal(10,dt.Rows.Count);
			// With 11 hits the first row is hit 2 at rank 1, so the cut keeps the last ten. Its
			// title runs on through the closing anchor up to the table tag.
			AssertRow(dt.Rows[0],"y2</a><table","http://y.com/2","i<_div>2",5,"2006-1-2","1");
			Assert.Equal(1234m,CatchPat.Yahoo.ResultsNum(YahooPage(1)));
			// Nine hits are all kept and ranked from 1.
			dt=CatchPat.Yahoo.ResultTable(YahooPage(9));
			Assert.Equal(9,dt.Rows.Count);
			Assert.Equal("1",dt.Rows[0]["orderNum"]);
		}
	}
}
