/*
 * Downloads web pages over HTTP and returns their text decoded as GB2312. GetHtml sends a
 * browser-like request with a five-second timeout and returns the string "error" on any failure.
 * CatchBody uses a two-second timeout without keep-alive and returns the body, or null when the
 * request fails before the body is read.
 */
namespace dravaria.Enginer
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Web;

	public class Catcher
	{
		public Catcher(){}
		#region GetHtml

		public string GetHtml(string url)
		{
			System.Net.HttpWebRequest httpWebRequest = (System.Net.HttpWebRequest)WebRequest.Create(url);
			httpWebRequest.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
			httpWebRequest.UserAgent = "Mozilla/4.0+(compatible;+MSIE+6.0;+Windows+NT+5.2;+SV1;+.NET+CLR+1.1.4322;+Alexa+Toolbar)";
			httpWebRequest.Timeout=5000;// 指定超时时间为五秒钟
			HttpWebResponse httpWebResponse = null;
			try 
			{
				httpWebResponse = (HttpWebResponse)
					httpWebRequest.GetResponse();
				System.IO.Stream answerStream=httpWebResponse.GetResponseStream();
				// The body is decoded as GB2312 whatever charset the response declares.
				StreamReader answerStreamReader=new StreamReader(answerStream, System.Text.Encoding.GetEncoding("GB2312"));
				string bufftemp=answerStreamReader.ReadToEnd();
				answerStreamReader.Close();
				answerStream.Close();
				httpWebResponse.Close();
				return bufftemp;
			} 
			catch
			{
				// Closing the response closes its stream too.
				if(httpWebResponse!=null)
					httpWebResponse.Close();
				// Callers must compare against this literal; a page whose body is exactly "error"
				// looks the same.
				return "error";
			}
				
		}//---------GetHtml-------------

		#endregion

		#region CatchBody 获取指定网页内容（使用URL进行指定）
		public string CatchBody(string url)
		{	
			string buffStr=null;
			System.IO.Stream answerStream = null;
			StreamReader answerStreamReader = null;
			HttpWebResponse httpWebResponse = null;
			HttpWebRequest httpWebRequest=null;
			
		
			try
			{

				httpWebRequest=(System.Net.HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
				httpWebRequest.Timeout=2000;// 指定超时时间为两秒钟
				httpWebRequest.KeepAlive = false;
				httpWebResponse = (HttpWebResponse)
					httpWebRequest.GetResponse();

				answerStream=httpWebResponse.GetResponseStream();
				answerStreamReader=new StreamReader(answerStream, System.Text.Encoding.GetEncoding("GB2312"));
				buffStr=answerStreamReader.ReadToEnd();
				answerStream.Close();
				answerStreamReader.Close();
				httpWebResponse.Close();
				httpWebRequest=null;
				// This throw moves control to the catch block after the body is read; buffStr
				// still holds the body, so the method returns it.
				throw (new Exception(buffStr.ToString()));
			}
			catch
			{
				// Closes whatever was opened before the failure; the finally block then closes the
				// same objects again.
				if(answerStream!=null)
					answerStream.Close();
				if(answerStreamReader!=null)
					answerStreamReader.Close();
				if(httpWebResponse!=null)
					httpWebResponse.Close();

				httpWebRequest=null;
			}
			finally
			{
				if(answerStream!=null)
					answerStream.Close();
				if(answerStreamReader!=null)
					answerStreamReader.Close();
				if(httpWebResponse!=null)
					httpWebResponse.Close();

				httpWebRequest=null;
			}
			// Null when the request or the read failed.
			return buffStr;

		
		}//CatchBody
		#endregion
	}
}
