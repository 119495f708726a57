/*
 * Exercises the keyword store in SQL Server and the result files on disk. SaveToSQL records a
 * keyword with its st token. KeywordIsSearch returns the token of a keyword saved today and raises
 * its hit count, but returns null for one backdated a day. SaveToDisk writes the merged tables,
 * and ReadResultFromDisk reads them back sorted by weight. Sql runs a single scalar query with @st
 * bound, and @searchTime too when it is given.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using dravaria.Enginer;
using Xunit;

// the tests share the keyword cache, the result folder and the stand-ins
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dravaria.Tests
{
	// needs the SQL Server stand-in on 127.0.0.1:1433 (test.sh starts it with a fresh database)
	public class StoreTests
	{
		static object Sql(string sql,string st,string searchTime=null)
		{
			// The connection is disposed when the query returns.
			using(SqlConnection conn=Public.KeywordSqlConnStr())
			{
				conn.Open();
				SqlCommand cmd=new SqlCommand(sql,conn);
				cmd.Parameters.AddWithValue("@st",st);
				if(searchTime!=null)
					cmd.Parameters.AddWithValue("@searchTime",searchTime);
				return cmd.ExecuteScalar();
			}
		}

		[Fact]
		public void KeywordsSavedTodayAreFoundAgainAndCounted()
		{
			string today="今天"+Guid.NewGuid().ToString("N"),yesterday="昨天"+Guid.NewGuid().ToString("N");
			string st=Guid.NewGuid().ToString().ToUpper(),oldSt=Guid.NewGuid().ToString().ToUpper();
			// Clearing the cached keyword table before saving and again after backdating makes
			// later reads load the rows from the database again.
			Public.keywords=null;
			SaveResult.SaveToSQL(today,st,false,null);
			SaveResult.SaveToSQL(yesterday,oldSt,false,null);
			// Moves the second keyword's search time back one day.
			Sql("update BRISALIN_CurrentKeywords set searchTime=@searchTime where st=@st",oldSt,DateTime.Now.AddDays(-1).ToString());
			Public.keywords=null;

			Assert.Equal(st,Keywords.Keyword.KeywordIsSearch(today,3));
			// A successful lookup raises hits to 1, while the keyword found too old keeps 0.
			Assert.Equal(1,Sql("select hits from BRISALIN_CurrentKeywords where st=@st",st));
			Assert.Null(Keywords.Keyword.KeywordIsSearch(yesterday,3));
			Assert.Equal(0,Sql("select hits from BRISALIN_CurrentKeywords where st=@st",oldSt));
			// The old keyword's row stays in the keyword table, even though it is no longer
			// answered.
			Assert.Single(Public.Keywords().Select("st='"+st+"'"));
			Assert.Single(Public.Keywords().Select("st='"+oldSt+"'"));
		}

		[Fact]
		public void ASavedSearchIsReadBackSortedByWeight()
		{
			string keyword="磁盘"+Guid.NewGuid().ToString("N"),st=Guid.NewGuid().ToString().ToUpper();
			// A fresh folder keeps this result file apart from the other tests' files.
			Public.resultFolder=Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString())).FullName+"/";
			DataTable table=ResultTable.NewResultTable(keyword),same=ResultTable.NewResultTable("SameResult"),counts=ResultTable.ResultNumTable();
			table.Rows.Add("a","http://a.com/","i",1,"","Google(2)",3);
			table.Rows.Add("b","http://b.com/","i",2,"","Google(1),Baidu(1)",7);
			same.Rows.Add("c","http://a.com/c","i",3,"","Baidu(2)",1);
			counts.Rows.Add("Google",1200m);
			counts.Rows.Add("Baidu",50m);
			SaveResult.SaveToDisk(table,same,counts,keyword,1,new[] { "127.0.0.1", "log", "1200", "1" },st,false);

			Result res=ReadResultFromDisk.GetResult(st,0,keyword);
			// The row of weight 7 comes before the row of weight 3, although it was added second.
			Assert.Equal(new object[] { "http://b.com/", "Google(1),Baidu(1)", 7, "http://a.com/" },
				new[] { res.dv[0]["url"], res.dv[0]["search"], res.dv[0]["orderNum"], res.dv[1]["url"] });
			Assert.Equal("http://a.com/c",res.sv[0]["url"]);
			Assert.Equal(new object[] { "Google", 1200m, "Baidu", 50m },new[] { res.rn[0][0], res.rn[0][1], res.rn[1][0], res.rn[1][1] });
			// tn and reNum come back as 1200 and 1.
			Assert.Equal(1200m,res.tn);
			Assert.Equal(1,res.reNum);
			// An st with no saved file gives a result with a null dv rather than an exception.
			Assert.Null(ReadResultFromDisk.GetResult(Guid.NewGuid().ToString(),0,keyword).dv);
		}
	}
}
