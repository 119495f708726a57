/*
 * Plain holder for a search type and a query URL, exposed as two read-write string properties that
 * start null and are set without checks.
 */
using System;

namespace dravaria.SearchUrls
{
	/// <summary>
	/// Yahoo 的摘要说明。
	/// </summary>
	public class Yahoo
	{
        String searchType = null;		

        String searchUrl = null;

        public Yahoo()
		{
		}

        #region public String SearchType
        /// <summary>
        /// 搜索类型
        /// </summary>
        public String SearchType
        {
            get
            {
                return searchType;
            }
            set
            {
                searchType = value;
            }
        }
        #endregion

        #region public String SearchUrl
        /// <summary>
        /// 查询URL
        /// </summary>
        public String SearchUrl
        {
            get
            {
                return searchUrl;
            }
            set
            {
                searchUrl = value;
            }
        }
        #endregion

    }
}
