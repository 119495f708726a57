using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using dravaria.Enginer;
using Xunit;

namespace dravaria.Tests
{
	// needs both stand-ins: SQL Server on 127.0.0.1:1433, the engines on 127.0.0.1:8118
	public class SearchTests
	{
		// the engines' addresses as Main.Search builds them, the result folder and the proxy set
		static string[] Urls(string keyword,string st)
		{
			string k=HttpUtility.UrlEncode(keyword,Encoding.GetEncoding("GB2312"));
			WebRequest.DefaultWebProxy=new WebProxy("http://127.0.0.1:8118");
			Public.resultFolder=Directory.CreateDirectory(Path.Combine(Path.GetTempPath(),st)).FullName+"/";
			return new[] { "http://www.google.com/search?hl=zh-CN&num=70&lr=&newwindow=1&q="+k,
				"http://www.baidu.com/s?lm=0&rn=70&si=&ie=gb2312&ct=0&cl=0&wd="+k,
				"http://www.yahoo.com.cn/search?ei=GB2312&fr=fp-tab-web-ycn&p="+k+"&meta=vl%3Dlang_zh-CN%26vl%3Dlang_zh-TW" };
		}

		static string Engines(Result res)
		{
			string engines="";
			foreach(System.Data.DataView view in new[] { res.dv, res.sv })
				for(int i=0;i<view.Count;i++)
					engines+=view[i]["search"];
			return engines;
		}

		[Fact]
		public void AKeywordIsFetchedFromTheThreeEnginesMergedAndSaved()
		{
			string keyword="电影",st=Guid.NewGuid().ToString().ToUpper();

			Result res=new Result().GetResult(Urls(keyword,st),keyword,new[] { "127.0.0.1", "log", null, null },st,false);

			string engines=Engines(res);
			int several=0;
			foreach(System.Data.DataView view in new[] { res.dv, res.sv })
				for(int i=0;i<view.Count;i++)
					if(view[i]["search"].ToString().IndexOf(",")>-1)
						several++;
			Assert.Contains("Google(",engines);
			Assert.Contains("Baidu(",engines);
			Assert.Contains("Yahoo(",engines);
			// stubs/pages.tsv: each engine indexes 11 pages that hold the keyword
			Assert.Equal(3,res.rn.Count);
			for(int i=0;i<res.rn.Count;i++)
				Assert.Equal(11m,res.rn[i]["tCount"]);
			Assert.True(several>0);
			Assert.Equal(several,res.reNum);
			Assert.True(File.Exists(Public.resultFolder+st+".xml"));
		}

		[Fact]
		public void ASearchOnFewerEnginesAnswersWithWhatTheyFound()
		{
			string keyword="下载",st=Guid.NewGuid().ToString().ToUpper();
			string[] urls=Urls(keyword,st);
			// Baidu writes its own slot, past the two addresses asked
			string engines=Engines(new Result().GetResult(new[] { urls[0], urls[1] },keyword,new[] { "127.0.0.1", "log", null, null },st,false));
			Assert.Contains("Google(",engines);
			Assert.Contains("Baidu(",engines);
			// no engine is asked, so none has counted its hits when the wait ends
			Result none=new Result().GetResult(new[] { "http://www.example.com/" },keyword,new[] { "127.0.0.1", "log", null, null },st,false);
			Assert.Empty(none.dv);
			Assert.Equal(0m,none.tn);
		}
	}
}
