/*
 * Runs at the start of every request, called from Global, and reads the current request URL in
 * lowercase.
 */
using System;
using System.Web;

namespace dravaria.UrlParse
{
    /// <summary>
    /// 重写URL
    /// </summary>
    public class UrlReWriter
    {
        public UrlReWriter()
        {
        }

        public static void Process()
        {
            String originalUri = System.Web.HttpContext.Current.Request.Url.ToString().ToLower();
        }
    }
}
