/*
 * Looks up whether a keyword already has a stored result key and, when it does, records another
 * hit for it in the keyword table. The key comes from the cached keyword table when
 * Public.Keywords() returns one, otherwise from a database query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace dravaria.Keywords
{
	/// <summary>
	/// Keyword 的摘要说明。
	/// </summary>
	public class Keyword
	{
		public Keyword()
		{
		}

        #region public static String ActionKeyword(String keyword)
        /// <summary>
        /// 将字符串中的占位符替换为正常的字符串，如空格（&nbsp;）
        /// </summary>
        /// <param name="keyword">替换前</param>
        /// <returns>替换后</returns>
        public static String ActionKeyword(String keyword)
        {
            // Turns the non-breaking-space entity back into a plain space; only the all-lowercase
            // and all-uppercase spellings are replaced, so a mixed case such as "&Nbsp;" stays.
            return keyword.Replace("&nbsp;", " ").Replace("&NBSP;"," ");
        }
        #endregion

        #region public static String KeywordIsSearch(String keyword,int inDays)
        /// <summary>
        /// 判断是否该关键字已经被搜索过
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <param name="inDays">几天内</param>
        /// <returns>MD5加密的URI</returns>
        public static String KeywordIsSearch(String keyword, int inDays)
        {
            // 使用户使用关键字
            String st = null;

            if (keyword != null)
            {
                //从DataSet内查找或从库内查找
                if (Public.Keywords() != null)
                {
                    st = Public.GetSt(keyword);
                }
                else
                {
                    //从数据库中查找当前关键字
                    SqlConnection myConnection = Public.KeywordSqlConnStr();
                    if (myConnection != null)
                    {
                        // Any database error is swallowed here, leaving st null.
                        try
                        {
                            String loadKeyword = "select st,searchTime from BRISALIN_CurrentKeywords where keyword = @keyword order by searchTime desc";
                            SqlDataAdapter myCommand = new SqlDataAdapter(loadKeyword, myConnection);
                            myCommand.SelectCommand.Parameters.AddWithValue("@keyword", keyword);
                            DataSet ds = new DataSet();
                            // Fill opens and closes the connection itself, so no Open call is
                            // needed. Only the newest row counts, and only if it was searched
                            // today; an older match leaves st null.
                            myCommand.Fill(ds, "kl");

                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                //判断搜索时间
                                if (Convert.ToDateTime(ds.Tables[0].Rows[0]["searchTime"].ToString()).Date == DateTime.Now.Date)
                                    st = ds.Tables[0].Rows[0]["st"].ToString();
                            }
                            ds = null;
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            myConnection = null;
                        }
                    }
                }
            }

            // A found key raises hits by one and moves searchTime to now, which also keeps it
            // counted as today's entry on the next lookup.
            if (st != null)
            {
                //将搜索命中数+1
                SqlConnection myConnection = Public.KeywordSqlConnStr();
                myConnection.Open();
                try
                {
                    SqlCommand cmd = new SqlCommand("update BRISALIN_CurrentKeywords set hits = hits + 1,searchTime=@searchTime where st=@st", myConnection);
                    cmd.Parameters.AddWithValue("@searchTime", System.DateTime.Now.ToString());
                    cmd.Parameters.AddWithValue("@st", st);
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    myConnection.Close();
                    myConnection = null;
                }
            }
            return st;
        }
        #endregion
	}
}
