/*
 * Checks how ConveResult merges per-engine tables into three tables: a main table, a table of hits
 * on a host already listed, and a one-row summary whose tCount counts URLs found by more than one
 * engine. It also checks how CheckRowInfo and checkOrder weigh single rows. Engine builds tables
 * shaped as a parser builds them, and Merge passes "zz" as the keyword every time.
 */
using System.Data;
using dravaria.Enginer;
using Xunit;

namespace dravaria.Tests
{
	public class MergeTests
	{
		// an engine's table as its parser makes it, one row a URL in rank order
		static DataTable Engine(string name,params string[] urls)
		{
			// Each row gets title "t"+i, size 1, an empty update and rank i+1 as a string.
			DataTable dt=ResultTable.SearchResultTable(name);
			for(int i=0;i<urls.Length;i++)
				dt.Rows.Add("t"+i,urls[i],"intro",1,"",(i+1).ToString());
			return dt;
		}

		static DataTable[] Merge(params DataTable[] engines)
		{
			// The result is read as index 0 for the main table, 1 for the similar hits and 2 for
			// the summary.
			return new Result().ConveResult(engines,ResultTable.NewResultTable("kw"),ResultTable.NewResultTable("SameResult"),"zz");
		}

		[Fact]
		public void OneUrlFromSeveralEnginesBecomesOneWeightedRowCountedOnce()
		{
			DataTable[] r=Merge(Engine("Google","http://a.com/1"),Engine("Yahoo","http://a.com/1"),Engine("Baidu","http://a.com/1"));
			Assert.Equal(1,r[0].Rows.Count);
			string search=r[0].Rows[0]["search"].ToString();
			Assert.Contains("Google(1)",search);
			Assert.Contains("Yahoo(1)",search);
			Assert.Contains("Baidu(1)",search);
			// The same URL at rank 1 from three engines becomes a single row of weight 2, and the
			// summary counts it once.
			Assert.Equal(2,r[0].Rows[0]["orderNum"]);
			Assert.Equal("ReSame",r[2].Rows[0]["search"]);
			Assert.Equal(1m,r[2].Rows[0]["tCount"]);
		}

		[Fact]
		public void AnotherUrlOnAListedHostGoesToTheSimilarTable()
		{
			DataTable[] r=Merge(Engine("Google","http://a.com/1","http://b.com/1"),Engine("Baidu","http://c.com/1","http://a.com/2"));
			// The main table alternates between engines in rank order. a.com/2 goes to the similar
			// table because a.com is already listed, and with no URL shared between engines tCount
			// is 0.
			Assert.Equal(new[] { "http://a.com/1", "http://c.com/1", "http://b.com/1" },Urls(r[0]));
			Assert.Equal(new[] { "http://a.com/2" },Urls(r[1]));
			Assert.Equal(0m,r[2].Rows[0]["tCount"]);
			// any title is merged like another
			DataTable engine=Engine("Yahoo","http://d.com/1");
			// A title wrapped in highlight font tags still merges into a single row.
			engine.Rows[0]["title"]="<font color=CC0033>示例</font><font color=CC0033>人名</font>课堂";
			Assert.Equal(1,Merge(engine)[0].Rows.Count);
		}

		[Fact]
		public void ASimilarUrlFromTwoEnginesListsBothOnItsOwnRow()
		{
			DataTable[] r=Merge(Engine("Google","http://a.com/1","http://x.com/1","http://a.com/2"),
				Engine("Baidu","http://y.com/1","http://z.com/1","http://a.com/2"));
			// a.com/1 keeps only its own engine. a.com/2, found third by both engines, becomes one
			// similar row naming both and is counted once.
			Assert.Equal("Google(1)",r[0].Select("url='http://a.com/1'")[0]["search"]);
			Assert.Equal(1,r[1].Rows.Count);
			Assert.Contains("Google(3)",r[1].Rows[0]["search"].ToString());
			Assert.Contains("Baidu(3)",r[1].Rows[0]["search"].ToString());
			Assert.Equal(1m,r[2].Rows[0]["tCount"]);
		}

		static string[] Urls(DataTable dt)
		{
			string[] urls=new string[dt.Rows.Count];
			for(int i=0;i<urls.Length;i++)
				urls[i]=dt.Rows[i]["url"].ToString();
			return urls;
		}

		[Fact]
		public void CheckRowInfoSwapsWhenTheNewcomerScoresHigher()
		{
			DataTable dt=ResultTable.NewResultTable("kw");
			// Rows hold title, url, intro, size, update, search and orderNum, in that order.
			DataRow fr=dt.Rows.Add("plain","http://a.com/1","i",1,"","Google(2),Baidu(4)",5);
			DataRow sr=dt.Rows.Add("zz","http://a.com/2","i",2,"","Yahoo(1)",5);
			new Result().CheckRowInfo(fr,sr,"zz");
			// sr has the keyword in its title, so fr takes sr's url and weight 15, with sr's
			// engine placed before fr's first entry. sr gets fr's old url, that first engine and
			// its rank 2 as its weight.
			Assert.Equal(new object[] { "http://a.com/2", "Yahoo(1),Google(2)", 15 },new[] { fr["url"], fr["search"], fr["orderNum"] });
			Assert.Equal(new object[] { "http://a.com/1", "Google(2)", 2 },new[] { sr["url"], sr["search"], sr["orderNum"] });
			// the lower scorer changes nothing
			new Result().CheckRowInfo(fr,dt.Rows.Add("other","http://a.com/3","i",2,"","Yahoo(2)",1),"zz");
			Assert.Equal("http://a.com/2",fr["url"]);
		}

		[Fact]
		public void CheckOrderAddsTheKeywordAndRootBonuses()
		{
			DataTable dt=ResultTable.NewResultTable("kw");
			Result r=new Result();
			// The keyword inside the bold title, matched regardless of case, earns 10 on a base of
			// 0.
			Assert.Equal(10,r.checkOrder(dt.Rows.Add("<b>ZZ</b>","http://a.com/x","i",1,"","",0),0,"zz"));
			// With the keyword in both title and intro and a bare host address, 6 is added on top
			// of the base 4.
			Assert.Equal(3+2+1+4,r.checkOrder(dt.Rows.Add("a zz","http://a.com","the zz",1,"","",0),4,"zz"));
			// An address with a trailing slash and no keyword anywhere scores 0.
			Assert.Equal(0,r.checkOrder(dt.Rows.Add("a","http://a.com/","b",1,"","",0),0,"zz"));
		}
	}
}
