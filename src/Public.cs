/*
 * Shared static helpers for the search site: a cache of previously searched keywords loaded from
 * SQL Server on first use, a lookup that returns a keyword's result id only when it was searched
 * today, and text-encoding conversions between the platform default, UTF-8 and GB2312. Keywords()
 * triggers the load, and GetSt calls it before reading the static field directly. A failed load
 * leaves the cache null, so a later call queries the database again.
 */
namespace dravaria {
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Data.OleDb;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	using System.Web;

	using dravaria.Enginer;

	public class Public {
		public Public() {
		}
		/// <summary>
		/// Shared by every request in the process and filled once by Keywords(); nothing here
		/// reloads it, so rows added to the table later are not seen.
		/// </summary>
		public static DataTable keywords=null;	//检索过的关键字记录
		public static string resultFolder=null;	//抓取到的页面

		//加载表
		public static DataTable Keywords() {
			if(keywords==null) {
				keywords=LoadKeywordsFromSQL();
			}
			return keywords;
		}
		//获得是否存在这个关键字，存在则返回ST，不存在则返回NULL
		public static string GetSt(string keyword) {
			string st=null;
			if(Keywords()!=null) {

				// Scans every row. The last case-insensitive match dated today wins, and a match
				// from an earlier day leaves st unchanged, so a keyword seen only on past days
				// yields null.
				for(int i=0;i<keywords.Rows.Count;i++) {
					DataRow drow=keywords.Rows[i];
					if(drow["keyword"].ToString().ToLower()==keyword.ToLower()) {
						//一天内 如果不是同一天 不使用
						if(Convert.ToDateTime(drow["searchTime"].ToString()).Date==DateTime.Now.Date) {
							st=drow["st"].ToString();
						}
					}
				}
			}
			return st;
		}

		//中文转码成Unicode字符集
		public static string GetUnicodeString(string sValue) {

			Encoding Enc_Source= Encoding.Default;
			Encoding Enc_Dest = Encoding.UTF8; 

			// When the platform default is already UTF-8, the input is returned untouched, even
			// before the null check.
			if(Enc_Source==Enc_Dest) 
				return sValue; 
			if(sValue == null || sValue.Length == 0) 
				return sValue; 
			byte[] bytUnicode = Enc_Source.GetBytes(sValue); 
			// After conversion each UTF-8 byte becomes its own char, so a multi-byte character
			// turns into several chars, one per byte, rather than decoded text.
			byte[] bytAscii = Encoding.Convert(Enc_Source, Enc_Dest, bytUnicode); 
			char[] chrAscii = new char[bytAscii.Length]; 
			for(int i = 0; i < bytAscii.Length; i++)
				chrAscii[i] =   (char)bytAscii[i]; 
			return new string(chrAscii); 
		
		}

		// 判断文件编码
		public static Encoding GetFileFormat(Stream st) {
			Encoding Ed=Encoding.GetEncoding("gb2312");

			// A non-seekable stream is not read at all and gets GB2312, since the bytes could not
			// be put back.
			if(st.CanSeek) {
				// 取内容开头的3字节
				byte[] nId=new byte[4];
				st.Read(nId,0,4);

				// Only the first three of the four bytes read are compared with the UTF-8 byte
				// order mark EF BB BF. Any other start, including a short stream, keeps GB2312.
				if(nId[0]==0xEF && nId[1]==0xBB && nId[2]==0xBF) {
					Ed=Encoding.UTF8;
				}
				// 倒回头
				st.Seek(0,SeekOrigin.Begin);
			}
			return Ed;
		}

		//标准的转码
		public static string getGB2312(string UTF8Code) {
			Encoding encGB=Encoding.GetEncoding("gb2312");
			Encoding encU8=Encoding.UTF8;
			byte[] utf8code=encU8.GetBytes(UTF8Code);
			
			// Characters that GB2312 cannot encode are replaced by the encoder's fallback during
			// Convert before the bytes are decoded back to text.
			byte[] GB=Encoding.Convert(encU8,encGB,utf8code);

			char[] c=encGB.GetChars(GB);
			return new string(c);
		}
		//创建数据库连接字符串
		public static SqlConnection KeywordSqlConnStr() {

			//设置连接数据库的字符串
			string connStr="Data Source=127.0.0.1;Initial Catalog=DRAVARIA_KEYWORDS;User Id=sa;Password=YOUR_PASSWORD;";
			// Returned unopened; the caller opens and closes it.
			SqlConnection conn=new SqlConnection(connStr);
			return conn;
		}

		//创建关键字表格
		public static DataTable KeywordTable() {
			// Builds a new empty two-column schema on each call. The local name hides the static
			// cache field, which this method does not touch.
			DataTable keywords=new DataTable("keywords");	//创建一个表取名为keywords
			DataColumn column=new DataColumn("keyword");	//创建一列名为keyword
			column.DataType=System.Type.GetType("System.String");//这个列的类型为字符串类型
			keywords.Columns.Add(column);	//加入这列

			//下一列
			column=new DataColumn("st");
			column.DataType=System.Type.GetType("System.String");//这个列的类型为字符串类型
			keywords.Columns.Add(column);	//加入这列

			return keywords;
		}

		//获得SQL控库的点击记录
		private static DataTable LoadKeywordsFromSQL() {
			DataTable SQLKeyword=null;
			SqlConnection conn=KeywordSqlConnStr();


			// Open runs outside the try, so a connection failure propagates to the caller instead
			// of returning null.
			if(conn!=null) {
				//打开关联
				conn.Open();
				try {
					string strSQL="select keyword,st,searchTime from EJERY_CurrentKeywords";
					SqlDataAdapter da=new SqlDataAdapter(strSQL,conn);
					DataSet ds=new DataSet();	//填充
					da.Fill(ds,"keywords");
					// The copy outlives the closed connection. A query or fill error is swallowed
					// and leaves the result null.
					SQLKeyword=ds.Tables[0].Copy();
				}
				catch {
				}
				finally {
					conn.Close();
				}
			}
			return SQLKeyword;
		}
	}
}
