/*
 * Runs one keyword search against several engines at once and merges their hits into a single
 * ranked list. GetResult starts background threads for the recognised engine hosts, waits a
 * bounded time, then hands whatever tables arrived to ConveResult, which scores hits with
 * checkOrder and places them in a main table or a same-site table. The fetch threads share the
 * tables array, rnTable and hYahoo on this instance, and rnTable and hYahoo are changed under
 * lock(this). ResultTable supplies the column layouts, and SaveResult writes the merged tables to
 * an XML file and records the keyword in a SQL database.
 */
using System;
using System.Data;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

namespace dravaria.Enginer
{
    /// <summary>
    /// 搜索结果类
    /// </summary>

    #region public class Result
    public class Result
    {
        /// <summary>
        /// 全部异步搜索结果汇总
        /// </summary>
        public DataView dv = null;

        /// <summary>
        /// 相同搜索结果汇总
        /// </summary>
        public DataView sv = null;

        /// <summary>
        /// 搜索结果总数
        /// </summary>
        public decimal tn = 0;

        /// <summary>
        /// 某个搜索引擎的搜索结果总数
        /// </summary>
        public DataView rn = null;

        /// <summary>
        /// 相同搜索结果数量
        /// </summary>
        public int reNum = 0;

        //Google首页地址
        public String uGoogle = null;
        //Baidu首页地址
        public String uBaidu = null;
        //Yahoo首页0地址
        public String[] uYahoo = null;
        //Yahoo首页已抓取地址数组placehold
        public int iYahoo = 0;

        //Yahoo首页2地址
        public String hYahoo = null;

        //Google抓取数量，Baidu抓取数量，Yahoo抓取数量，Yahoo重复记录
        public DataTable rnTable = null;

        //Google抓取结果表，Yahoo抓取结果表，Baidu抓取结果表
        public DataTable[] tables = null;
        
        public Result()
        {
        }

        #region public Result GetResult(String[] searchUrls, String keyword, String[] searcher, String st, Boolean ag)
        /// <summary>
        /// 根据传入的查询Url数组生成搜索结果集合
        /// </summary>
        /// <param name="searchUrls">Url数组</param>
        /// <param name="keyword">关键字</param>
        /// <returns>搜索结果集合</returns>
        public Result GetResult(String[] searchUrls, String keyword, String[] searcher, String st, Boolean ag)
        {
            // Searches every engine URL in parallel, merges what arrived within the wait, saves it
            // and returns a fresh Result. newTable is named after the keyword, and that name
            // becomes its element name when the DataSet is written as XML.
            DataTable newTable = ResultTable.NewResultTable(keyword);

            DataTable sameTable = ResultTable.NewResultTable("SameResult");

            DataView returnResults = new DataView();
            decimal tnum = 0;
            int reNum = 0;

            // When the keyword contains any of four fixed phrases, a fixed entry is added first;
            // AddItem gives it weight 1000, so under the later orderNum desc sort it stays ahead
            // of any merged hit weighing less than that.
            if (keyword.IndexOf("一家搜") > -1 || keyword.IndexOf("一家") > -1 || keyword.IndexOf("搜索") > -1 || keyword.IndexOf("壹家") > -1)
                newTable = AddItem(newTable, "http://www.sample-portal.example", "壹家搜 -- 众网寻她，还是壹家", "中文对比搜索，结果更多、更准确....", 2, DateTime.Now.Date.ToString());

            //根据Url结果生成记数表
            rnTable = ResultTable.ResultNumTable();

            // With no URLs no thread runs and the result holds only the optional fixed entry, tn 0
            // and an empty count view; searcher is then left as passed.
            if (searchUrls != null && searchUrls.Length > 0)
            {
                #region 构造线程池
                // Slot numbers are fixed by engine, not by URL position: Google writes tables[0],
                // Yahoo tables[1], Baidu tables[2]. The array therefore has the three slots
                // whatever URLs are passed. rnTable, created just above, must exist before any
                // thread starts, because each fetcher adds its count row to it.
                this.tables = new DataTable[3];

                //Url循环
                for (int i = 0; i < searchUrls.Length; i++)
                {
                    String url = searchUrls[i];
                    String domain = GetDomain(url);
                    switch (domain)
                    {
                        case "www.google.com":
                            uGoogle = url;
                            ThreadStart gs = new ThreadStart(CGoogle);
                            Thread googleThread = new Thread(gs);
                            // Background threads do not keep the process alive, and GetResult
                            // never joins them; it only polls the shared slots.
                            googleThread.IsBackground = true;
                            googleThread.Start();
                            break;
                        case "www.yahoo.com.cn":
                            // The Yahoo host gets three page URLs, the given one plus offsets b=10
                            // and b=20; uYahoo must be set before the three threads start because
                            // each reads its own index.
                            uYahoo = new String[] { url, url + "&b=10", url + "&b=20" };

                            ThreadStart ys = new ThreadStart(CYahoo);
                            Thread yahooThread = new Thread(ys);
                            yahooThread.IsBackground = true;
                            yahooThread.Start();

                            // The two extra-page threads append their HTML to hYahoo, which CYahoo
                            // joins to the first page.
                            ThreadStart ys10 = new ThreadStart(CatchYahooResultFor10);
                            Thread yahooThread10 = new Thread(ys10);
                            yahooThread10.IsBackground = true;
                            yahooThread10.Start();

                            ThreadStart ys20 = new ThreadStart(CatchYahooResultFor20);
                            Thread yahooThread20 = new Thread(ys20);
                            yahooThread20.IsBackground = true;
                            yahooThread20.Start();
                            break;
                        case "www.baidu.com":
                            uBaidu = url;
                            ThreadStart bs = new ThreadStart(CBaidu);
                            Thread baiduThread = new Thread(bs);
                            baiduThread.IsBackground = true;
                            baiduThread.Start();
                            break;
                    }
                }
                #endregion


                #region 等待线程执行完毕
                // A fixed 4-second pause comes first, then up to five checks 500 ms apart; the
                // loop ends as soon as at least two of the three slots hold a table, so the total
                // wait is between about 4 and 6.5 seconds and tables that arrive later are not
                // merged.
                Thread.Sleep(4000);

                int checkCounts = 0;
                int megacount = 0;
                // Example: one engine done by 4 s and a second at 5.2 s gives checks at about 4.0,
                // 4.5 and 5.0 s that each find one table and sleep, then a check at 5.5 s finds
                // two and exits. With a single engine URL two slots never fill, so all five checks
                // run.
                while (checkCounts < 2 && megacount < 5)
                {
                    checkCounts = 0;
                    for (int i = 0; i < tables.Length; i++)
                        if (tables[i] != null)
                            checkCounts++;
                    if (checkCounts < 2)
                        Thread.Sleep(500);
                    megacount++;
                }

                #endregion



                //将搜索到的东西放在newTable内
                DataTable[] r = ConveResult(tables, newTable, sameTable, keyword);
                // r[0] is the same newTable object filled in place, r[1] the same-site table and
                // r[2] a one-row table holding the duplicate count.
                newTable = r[0];
                sameTable = r[1];

                // Column 1 of that row is tCount, here the number of URLs that gained a second
                // source.
                reNum = int.Parse(r[2].Rows[0][1].ToString());

                #region 取各搜索结果记数中的最大值作为该关键字的大致数量

                decimal sam = 0;
                // Rows are added only by fetch threads that reached their count step, under this
                // lock, so rnTable may still be empty here and the estimate then stays 0. Only the
                // maximum is kept as the estimate: counts 1200, 5000 and 800 give tn = 5000.
                lock (this)
                {
                    decimal minT = rnTable.Rows.Count > 0 ? decimal.Parse(rnTable.Rows[0]["tCount"].ToString()) : 0;
                    decimal maxT = rnTable.Rows.Count > 0 ? decimal.Parse(rnTable.Rows[0]["tCount"].ToString()) : 0;
                    for (int z = 0; z < rnTable.Rows.Count; z++)
                    {
                        decimal a = decimal.Parse(rnTable.Rows[z]["tCount"].ToString());
                        sam += a;
                        if (a < minT)
                            minT = a;
                        if (a > maxT)
                            maxT = a;
                    }
                    tnum = maxT;
                }
                #endregion

                // searcher must have at least four entries; slots 2 and 3 are filled before
                // SaveToDisk so the saved Searcher table carries the estimate and the duplicate
                // count.
                searcher[2] = tnum.ToString();
                searcher[3] = reNum.ToString();
            }

            if (newTable != null && newTable.Rows.Count > 0)
            {
                // Nothing is saved when newTable is empty. The lock keeps late fetch threads from
                // adding to rnTable while SaveToDisk copies it.
                lock (this) { SaveResult.SaveToDisk(newTable, sameTable, rnTable, keyword, 1, searcher, st, ag); }
            }
            // The caller gets a fresh Result; the fetch state (tables, rnTable, the engine URLs
            // and hYahoo) stays on this instance.
            Result res = new Result();
            res.tn = tnum;

            if (newTable != null)
                returnResults = newTable.DefaultView;

            res.dv = returnResults;
            // dv and sv are the tables' DefaultView objects, so setting Sort here also sorts those
            // default views for any other reader of the tables.
            res.dv.Sort = "orderNum desc";

            if (sameTable != null)
                returnResults = sameTable.DefaultView;

            res.sv = returnResults;
            res.sv.Sort = "orderNum desc";

            // A copy: a fetch thread that finishes late still adds its row to rnTable.
            lock (this) res.rn = rnTable.Copy().DefaultView;
            // Sorted so the engine with the largest reported count comes first.
            res.rn.Sort = "tCount desc";

            res.reNum = reNum;

            return res;
        }
        #endregion public Result GetResult(String[] searchUrls, String keyword)


        //将搜索到的结果转换为规定格式
        #region public DataTable[] ConveResult(DataTable[] tables, DataTable newTable, DataTable sameTable, String keyword)
        public DataTable[] ConveResult(DataTable[] tables, DataTable newTable, DataTable sameTable, String keyword)
        {
            // Merges the engine tables into nt, which is the caller's newTable changed in place,
            // and into sameTable, and counts URLs that gained a second source. Each valid hit
            // first becomes a temp row with an inverted rank weight and a "name(orderNum)" source
            // tag; temp rows are then visited best first. A hit with a url already in nt is merged
            // into that row, a hit whose host prefixes an nt url may swap places with it and the
            // leftover page is merged into or added to sameTable, and any other hit becomes a new
            // nt row.
            DataTable[] dts = new DataTable[3];

            DataTable nt = newTable;

            DataTable rn = ResultTable.ResultNumTable();

            DataRow sct = rn.NewRow();

            int sameNum = 0;

            if (tables != null && tables.Length > 0)
            {
                #region 获得DataTable的最大行数
                // maxOrderNum is the longest engine table's row count; AddResultToTempTable
                // subtracts each row's own orderNum from it, so lower orderNum values get higher
                // weights.
                int maxOrderNum = 0;
                foreach (DataTable dt in tables)
                    if (dt != null && dt.Rows.Count > maxOrderNum)
                        maxOrderNum = dt.Rows.Count;
                #endregion

                DataTable tempTable = ResultTable.NewResultTable("temp");

                #region 将搜索结果存放到数据集内
                foreach (DataTable dt in tables)
                {
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr["title"] != null
                                && dr["title"].ToString() != ""
                                && Regex.IsMatch(dr["url"].ToString(), @"http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?"))//符合URL格式
                            {
                                DataRow newTemp = tempTable.NewRow();

                                tempTable.Rows.Add(
                                    AddResultToTempTable(dr, newTemp, dt.TableName, maxOrderNum)
                                    );
                            }
                        }
                    }
                }
                #endregion

                #region 将临时的Table内容(数据集合)送到结果集内

                DataView tempView = tempTable.DefaultView;
                // Visiting the highest weights first lets the best-ranked hit of a site claim its
                // place in nt before lower hits from the same site arrive.
                tempView.Sort = "orderNum desc";

                foreach (DataRowView drv in tempView)
                {
                    DataRow temp = drv.Row;

                    // isSame records the outcome: 1 adds the hit to nt, 0 means it was merged into
                    // an nt row, -1 adds it to sameTable, -2 means it was merged into a sameTable
                    // row.
                    int isSame = 1;

                    #region 判断所有的记录


                    for (int ro = 0; ro < nt.Rows.Count; ro++)
                    {
                        #region 如果匹配URL，则相加
                        // Exact url match, compared case-sensitively.
                        if (nt.Rows[ro]["url"].ToString().Equals(temp["url"].ToString()))
                        {
                            // sameNum grows only when the matched row had a single source (no
                            // comma yet), so a url reported by three engines is counted once.
                            if (nt.Rows[ro]["search"].ToString().IndexOf(",") == -1)
                                sameNum++;

                            #region 开始计算权重
                            int reOrder = 0;
                            // New weight is the incoming hit's keyword bonuses plus the stored
                            // weight plus 1. Example: a stored weight of 12 and a hit whose title
                            // and intro contain the keyword (3 + 2) give 5 + 12 + 1 = 18.
                            reOrder += checkOrder(temp, reOrder, keyword);

                            reOrder += int.Parse(nt.Rows[ro]["orderNum"].ToString());
                            reOrder++;
                            nt.Rows[ro]["orderNum"] = reOrder;
                            #endregion

                            #region 如果搜索来源不重复，则添加搜索来源

                            // down is the engine name before "(", e.g. "X" from "X(4)"; the stored
                            // source list is searched for it as a plain substring, so an engine
                            // already listed is not appended again.
                            string down = temp["search"].ToString().Substring(0, temp["search"].ToString().IndexOf("("));

                            if (nt.Rows[ro]["search"].ToString().IndexOf(down) == -1)
                                nt.Rows[ro]["search"] = nt.Rows[ro]["search"].ToString() + "," + temp["search"].ToString();
                            #endregion

                            isSame = 0;
                            // Setting ro to the row count ends the scan once continue runs the
                            // loop increment.
                            ro = nt.Rows.Count;//跳出循环
                            continue;
                        }
                        #endregion
                        #region 否则，追加结果集

                        else if (nt.Rows[ro]["url"].ToString().ToLower().IndexOf("http://" + GetDomain(temp["url"].ToString()).ToLower()) == 0)
                        {

                            //如果数据库的网站不在结果表内
                            DataRow[] newRows = CheckRowInfo(nt.Rows[ro], temp, keyword);


                            bool updateSite = false;
                            if (nt.Rows[ro]["url"].ToString() != newRows[0]["url"].ToString())
                            {
                                nt.Rows.RemoveAt(ro);
                                nt.Rows.InsertAt(newRows[0], ro);

                                //更新main资料
                                temp = newRows[1];
                                updateSite = true;
                            }

                            // The scan over nt continues after this branch, so a later exact match
                            // can still set isSame to 0.
                            isSame = -1;
                            // Looks for the same-site page already in sameTable and merges it
                            // there by the same weight rule as the exact-match case.
                            for (int dr = 0; !updateSite && dr < sameTable.Rows.Count; dr++)
                            {
                                if (sameTable.Rows[dr]["url"].ToString().Equals(temp["url"].ToString()))
                                {


                                    if (sameTable.Rows[dr]["search"].ToString().IndexOf(",") == -1)
                                        sameNum++;
                                    //计算权重

                                    int reOrder = 0;
                                    reOrder += checkOrder(temp, reOrder, keyword);
                                    reOrder += int.Parse(sameTable.Rows[dr]["orderNum"].ToString());
                                    reOrder++;
                                    sameTable.Rows[dr]["orderNum"] = reOrder;
                                    isSame = -2;

                                    #region 如果搜索来源不重复，则添加搜索来源
                                    string down = temp["search"].ToString().Substring(0, temp["search"].ToString().IndexOf("("));

                                    if (sameTable.Rows[dr]["search"].ToString().IndexOf(down) == -1)
                                        sameTable.Rows[dr]["search"] = sameTable.Rows[dr]["search"].ToString() + "," + temp["search"].ToString();
                                    #endregion

                                    //跳出
                                    dr = sameTable.Rows.Count;
                                }
                            }
                        }
                        #endregion
                    }

                    #endregion

                    // Only an unmatched hit is copied; merged hits (0 or -2) need nothing more.
                    if (isSame == 1)
                        nt = CopyResultToNewTable(nt, temp, keyword);
                    if (isSame == -1)
                        sameTable = CopyResultToNewTable(sameTable, temp, keyword);
                }

                #endregion
            }

            // The duplicate count goes back as one ReSame row in a new count table, which
            // GetResult reads at column 1.
            sct["search"] = "ReSame";
            sct["tCount"] = sameNum;
            rn.Rows.Add(sct);
            dts[2] = rn;
            dts[0] = nt;
            dts[1] = sameTable;
            return dts;
        }
        #endregion


        //将结果复制到新的Table内
        #region public DataTable CopyResultToNewTable(DataTable newTable, DataRow temp, String keyword)
        /// <summary>
        /// 将结果复制到新的Table内
        /// </summary>
        /// <param name="newTable"></param>
        /// <param name="temp"></param>
        /// <returns></returns>
        public DataTable CopyResultToNewTable(DataTable newTable, DataRow temp, String keyword)
        {
            // Copies the six data columns and sets the weight to the hit's weight plus
            // checkOrder's keyword bonuses; e.g. weight 7 with the keyword in title (3) and intro
            // (2) and a url with no path (1) becomes 13. The row is added to the passed table,
            // which is also returned.
            DataTable nt = newTable;

            DataRow newR = nt.NewRow();
            newR["title"] = temp["title"];
            newR["url"] = temp["url"];
            newR["intro"] = temp["intro"];
            newR["size"] = temp["size"];
            newR["update"] = temp["update"];
            newR["search"] = temp["search"];

            newR["orderNum"] = checkOrder(newR, int.Parse(temp["orderNum"].ToString()), keyword);

            nt.Rows.Add(newR);
            return nt;
        }
        #endregion


        //计算结果的排序权重
        #region public int checkOrder(DataRow row, int reOrder, String keyword)
        /// <summary>
        /// 计算结果的排序权重
        /// </summary>
        /// <param name="row">结果行</param>
        /// <param name="reOrder">初始权重</param>
        /// <param name="keyword">关键字</param>
        /// <returns>权重</returns>
        public int checkOrder(DataRow row, int reOrder, String keyword)
        {
            int res = reOrder;

            if (Regex.Replace(row["title"].ToString().ToLower(), @"<.+?>", "").Equals(keyword.ToLower()))
                res += 10;
            else if (Regex.Replace(row["title"].ToString().ToLower(), @"<.+?>", "").IndexOf(keyword.ToLower()) > -1)
                res += 3;
            if (Regex.Replace(row["intro"].ToString().ToLower(), @"<.+?>", "").IndexOf(keyword.ToLower()) > -1)
                res += 2;

            string ssu = row["url"].ToString().Replace("http://", "");
            if (ssu.IndexOf("/") == -1)
                res += 1;

            return res;
        }
        #endregion


        //获得URL主页
        #region public String GetDomain(String url)

        /// <summary>
        /// 获得URL主页
        /// </summary>
        /// <param name="url">网址</param>
        /// <returns>主页</returns>
        public String GetDomain(String url)
        {
            String r = null;

            if (url != null)
            {
                String[] u = url.ToLower().Replace("http://", "").Split('/');

                r = u[0];
            }

            return r;
        }

        #endregion


        //将搜索开始的响应作为结果添加到结果集合内
        #region public DataTable AddItem(DataTable newTable, String url, String title, String intro, int size, String update)

        /// <summary>
        /// 添加项目
        /// </summary>
        /// <param name="newTable">DataTable</param>
        /// <param name="url">url</param>
        /// <param name="title">标题</param>
        /// <param name="intro">简介</param>
        /// <param name="size">大小</param>
        /// <param name="update">更新时间</param>
        /// <returns>newTable</returns>
        public DataTable AddItem(DataTable newTable, String url, String title, String intro, int size, String update)
        {
            // The empty search value means CheckRowInfo, which needs a "(...)" tag, leaves this
            // row as it is, while weight 1000 keeps it ahead in orderNum desc order.
            DataTable nt = newTable;

            DataRow newR = nt.NewRow();
            newR["title"] = title;
            newR["url"] = url;
            newR["intro"] = intro;
            newR["size"] = size;
            newR["update"] = update;
            newR["search"] = "";
            newR["orderNum"] = 1000;

            nt.Rows.Add(newR);

            return nt;
        }
        #endregion

        #region public DataRow[] CheckRowInfo(DataRow fr, DataRow sr)

        /// <summary>
        /// Decides which of two pages from the same host keeps the main-table slot. fr is the main
        /// row and must carry a source tag such as "A(3)"; without ")" both rows come back
        /// unchanged. Both are scored with checkOrder on their own weight, and when sr scores
        /// higher their contents are swapped in place, the returned array holding the same two row
        /// objects.
        /// </summary>
        public DataRow[] CheckRowInfo(DataRow fr, DataRow sr, String keyword)
        {
            if (fr["search"] != null && fr["search"].ToString().IndexOf(")") > -1)
            {

                int frOrder = checkOrder(fr, int.Parse(fr["orderNum"].ToString()), keyword);
                int srOrder = checkOrder(sr, int.Parse(sr["orderNum"].ToString()), keyword);

                // count is the number inside the first parentheses of fr's source list:
                // "A(3),B(5)" gives 3; Int32.Parse throws if that text is not a number.
                int count = Int32.Parse(fr["search"].ToString().Substring(fr["search"].ToString().IndexOf("(") + 1, fr["search"].ToString().IndexOf(")") - fr["search"].ToString().IndexOf("(") - 1));

                if (srOrder > frOrder)
                {
                    #region 将值存储
                    // drTempRow is a detached snapshot (NewRow without Add) that holds fr's old
                    // values while fr is overwritten.
                    System.Data.DataTable oDataTable = fr.Table;
                    System.Data.DataRow drTempRow = oDataTable.NewRow();
                    foreach (System.Data.DataColumn odcColumn in oDataTable.Columns)
                    {
                        drTempRow[odcColumn] = fr[odcColumn];
                    }

                    String from = fr["search"].ToString().Substring(0, fr["search"].ToString().IndexOf("("));
                    #endregion





                    fr["title"] = sr["title"];
                    fr["url"] = sr["url"];
                    fr["intro"] = sr["intro"];
                    fr["size"] = sr["size"];
                    fr["update"] = sr["update"];
                    fr["search"] = sr["search"];

                    // When fr had several sources, its first tag is kept after sr's tag: sr "C(1)"
                    // and old fr "A(3),B(5)" give "C(1),A(3)".
                    if (drTempRow["search"].ToString().IndexOf(",") > -1)
                        fr["search"] = fr["search"].ToString() + "," + drTempRow["search"].ToString().Substring(0, drTempRow["search"].ToString().IndexOf(","));

                    // fr takes sr's score, keyword bonuses included.
                    fr["orderNum"] = srOrder;


                    sr["title"] = drTempRow["title"];
                    sr["url"] = drTempRow["url"];
                    sr["intro"] = drTempRow["intro"];
                    sr["size"] = drTempRow["size"];
                    sr["update"] = drTempRow["update"];
                    // The displaced page keeps only its first source name with the parsed rank,
                    // e.g. "A(3)".
                    sr["search"] = from + "(" + count.ToString() + ")";
                    // sr's weight becomes its former rank.
                    sr["orderNum"] = count;
                }
            }

            return new DataRow[] { fr, sr };
        }
        #endregion


        #region public DataRow AddResultToTempTable(DataRow resultRow, DataRow tempRow, String searchName)
        /// <summary>
        /// Builds the temp row: the source tag is the engine table's name with the row's orderNum
        /// in parentheses, and the weight is maxOrderNum minus that orderNum. Example: with
        /// maxOrderNum 10, orderNum 1 gives weight 9 and orderNum 10 gives 0. The row is returned
        /// unattached and ConveResult adds it.
        /// </summary>
        public DataRow AddResultToTempTable(DataRow resultRow, DataRow tempRow, String searchName, int maxOrderNum)
        {
            tempRow["title"] = resultRow["title"];

            tempRow["url"] = resultRow["url"];
            tempRow["intro"] = resultRow["intro"];
            tempRow["size"] = resultRow["size"];
            tempRow["update"] = resultRow["update"];

            tempRow["search"] = searchName + "(" + resultRow["orderNum"].ToString() + ")";

            tempRow["orderNum"] = maxOrderNum - int.Parse(resultRow["orderNum"].ToString());

            return tempRow;
        }
        #endregion


        #region private void CGoogle()
        /// <summary>
        /// 抓取Google
        /// </summary>
        private void CGoogle()
        {
            // Runs on its own thread: fetches the Google URL, parses a non-null body into slot 0,
            // then adds Google's reported count to rnTable; the count row is added even when the
            // fetch returns null.
            Catcher c = new Catcher();
            String body = c.CatchBody(this.uGoogle);
            if (body != null)
                tables[0] = CatchPat.Google.ResultTable(body);

            // rnTable is shared with the other fetch threads and GetResult, so it is changed
            // under this lock.
            lock (this)
            {
                DataRow rnRow = rnTable.NewRow();
                rnRow["tCount"] = CatchPat.Google.ResultsNum(body);
                rnRow["search"] = "Google";
                rnTable.Rows.Add(rnRow);
            }

            Thread.CurrentThread.Abort();
        }


        #endregion

        #region private void CBaidu()
        /// <summary>
        /// 抓取百度
        /// </summary>
        private void CBaidu()
        {
            // Same steps as CGoogle for slot 2, except that the parse into tables[2] also happens
            // inside the lock.
            Catcher c = new Catcher();
            String body = c.CatchBody(this.uBaidu);
            lock (this)
            {
                DataRow rnRow = rnTable.NewRow();
                if (body != null)
                    tables[2] = CatchPat.Baidu.ResultTable(body);
                rnRow["tCount"] = CatchPat.Baidu.ResultsNum(body);
                rnRow["search"] = "Baidu";
                rnTable.Rows.Add(rnRow);
            }

            Thread.CurrentThread.Abort();
        }
        #endregion

        #region private void CYahoo()
        /// <summary>
        /// 抓取Yahoo
        /// </summary>
        private void CYahoo()
        {
            // Joins the first result page to the extra pages gathered in hYahoo and parses them as
            // one table into slot 1; uYahoo[iYahoo] is the page fetched here.
            Catcher c = new Catcher();
            String body = c.CatchBody(this.uYahoo[iYahoo]);
            // If neither extra page has arrived yet, a 2-second pause gives them time; pages
            // arriving after the concatenation are left out, and their order in hYahoo follows
            // whichever fetch finishes first.
            if (hYahoo == null)
                Thread.Sleep(2000);
            String html = body + hYahoo;
            if (html != null)
                tables[1] = CatchPat.Yahoo.ResultTable(html);
            lock (this)
            {
                DataRow rnRow = rnTable.NewRow();
                // The count comes from the combined HTML rather than from the first page alone.
                rnRow["tCount"] = CatchPat.Yahoo.ResultsNum(html);

                rnRow["search"] = "Yahoo";
                rnTable.Rows.Add(rnRow);
            }

            Thread.CurrentThread.Abort();
        }
        #endregion

        #region private void CatchYahooResultFor10()
        /// <summary>
        /// 抓取Yahoo结果未10的界面
        /// </summary>
        private void CatchYahooResultFor10()
        {
            // Fetches the b=10 page and appends it to hYahoo for CYahoo.
            Catcher c = new Catcher();
            this.AddYahooHtml(c.CatchBody(uYahoo[1]));
        }
        #endregion

        #region private void CatchYahooResultFor20()
        /// <summary>
        /// 抓取Yahoo结果为20的界面
        /// </summary>
        private void CatchYahooResultFor20()
        {
            // Fetches the b=20 page and appends it to hYahoo for CYahoo.
            Catcher c = new Catcher();
            this.AddYahooHtml(c.CatchBody(uYahoo[2]));
        }
        #endregion

        #region private void AddYahooHtml(String html)
        /// <summary>
        /// Appends under lock(this) so the two page threads cannot interleave their updates;
        /// appending null adds nothing, since string concatenation treats null as empty.
        /// </summary>
        private void AddYahooHtml(String html)
        {
            lock (this) { this.hYahoo += html; }
        }
        #endregion

    }
    #endregion

    /// <summary>
    /// ResultTable 的摘要说明。
    /// </summary>

    #region public class ResultTable
    public class ResultTable
    {
        public ResultTable()
        {
        }

        #region public static DataTable NewResultTable(String tableName)
        /// <summary>
        /// 新的结果集
        /// Title	       标题
        /// Url	       Url
        /// Intro	     介绍
        /// Size	     大小
        /// Update	   更新时间
        /// search     搜索来源
        /// orderNum   排序权重
        /// </summary>
        /// <returns>返回新的结果集</returns>
        public static DataTable NewResultTable(String tableName)
        {
            // 创建新的 DataTable
            DataTable newTable = new DataTable(tableName);

            // The seven columns are read by name throughout Result; size and orderNum are Int32,
            // so sorting by "orderNum desc" is numeric and size takes an integer value.
            DataColumn tc = new DataColumn("title");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("url");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("intro");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("size");
            tc.DataType = Type.GetType("System.Int32");
            newTable.Columns.Add(tc);

            tc = new DataColumn("update");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("search");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("orderNum");
            tc.DataType = Type.GetType("System.Int32");
            newTable.Columns.Add(tc);

            return newTable;
        }
        #endregion


        #region  public static DataTable SearchResultTable(String tableName)
        /// <summary>
        /// 存放结果
        /// Title	       标题
        /// Url	       Url
        /// Intro	     介绍
        /// Size	     大小
        /// Update	   更新时间
        /// orderNum   权重
        /// </summary>
        /// <returns>返回新的结果集</returns>
        public static DataTable SearchResultTable(String tableName)
        {
            // 创建新的 DataTable
            DataTable newTable = new DataTable(tableName);

            // Same layout without the search column, and orderNum is stored as a string here, so
            // sorting on it compares text rather than numbers.
            DataColumn tc = new DataColumn("title");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("url");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("intro");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("size");
            tc.DataType = Type.GetType("System.Int32");
            newTable.Columns.Add(tc);

            tc = new DataColumn("update");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("orderNum");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);
            return newTable;
        }
        #endregion

        #region public static DataTable ResultNumTable()
        /// <summary>
        /// 搜索结果数量表
        /// search     搜索来源
        /// tCount     总记录
        /// </summary>
        /// <returns>搜索结果数量表</returns>
        public static DataTable ResultNumTable()
        {
            // 创建新的 DataTable
            DataTable newTable = new DataTable("SearchCounts");

            // Holds one row per engine with its name and reported total; tCount is decimal, and
            // GetResult parses it back from its string form.
            DataColumn tc = new DataColumn("search");
            tc.DataType = Type.GetType("System.String");
            newTable.Columns.Add(tc);

            tc = new DataColumn("tCount");
            tc.DataType = Type.GetType("System.Decimal");
            newTable.Columns.Add(tc);

            return newTable;
        }
        #endregion
    }
    #endregion


    /// <summary>
    /// 存储表到磁盘
    /// </summary>

    #region public class SaveResult
    public class SaveResult
    {
        public SaveResult()
        {
        }

        #region public static String SaveToDisk(DataTable table, DataTable sameTable, DataTable rnTable, String keyword, int pageNum, String[] searcher, String st, Boolean ag)

        /// <summary>
        /// 将表存储到xml内
        /// </summary>
        /// <param name="table">newTable</param>
        /// <param name="keyword">关键字</param>
        /// <param name="pageNum">页数</param>
        /// <returns>存储的结果</returns>
        public static String SaveToDisk(DataTable table, DataTable sameTable, DataTable rnTable, String keyword, int pageNum, String[] searcher, String st, Boolean ag)
        {
            // Writes the merged results to resultFolder plus st plus ".xml" only when Public.GetSt
            // finds no entry for the keyword or ag is true, st naming the file. The returned
            // string is "OK" on every path.
            String res = "OK";

            if (table != null && keyword != null)
            {
                //判断关键字是否存储到数据库内
                String _st = Public.GetSt(keyword);
                if (_st == null || ag)
                {
                    String path = Public.resultFolder + st + ".xml";

                    // Any earlier file for the same st is deleted first, so a forced rerun
                    // replaces it.
                    if (File.Exists(path))
                        File.Delete(path);

                    DataTable searchTable = new DataTable("Searcher");

                    // searcher becomes a one-row table with columns col0, col1 and so on; every
                    // entry must be non-null because ToString is called on each.
                    for (int i = 0; i < searcher.Length; i++)
                    {
                        DataColumn sr = new DataColumn("col" + i);
                        sr.DataType = Type.GetType("System.String");
                        searchTable.Columns.Add(sr);
                    }

                    DataRow searchRow = searchTable.NewRow();

                    for (int i = 0; i < searcher.Length; i++)
                        searchRow[i] = searcher[i].ToString();

                    searchTable.Rows.Add(searchRow);

                    #region 生成保存的数据集
                    DataSet ds = new DataSet();
                    // Copies are added because a DataTable can belong to only one DataSet, and the
                    // live tables stay in use by the caller.
                    ds.Tables.Add(table.Copy());
                    ds.Tables.Add(sameTable.Copy());
                    ds.Tables.Add(rnTable.Copy());
                    ds.Tables.Add(searchTable);
                    #endregion

                    #region 将数据集转换存储到XML中
                    StreamWriter sw = null;
                    try
                    {
                        // The SQL record is written only after the XML file is closed, so a
                        // database failure leaves the result file in place and lands in the catch
                        // below.
                        sw = new StreamWriter(path);
                        ds.WriteXml(sw);
                        sw.Close();

                        //将结果存储到数据库内
                        SaveToSQL(keyword, st, ag, _st);
                    }
                    catch (Exception ex)
                    {
                        // A failure writes the DataSet plus an ERROR table holding the exception
                        // message to a separate "Err" file named by the current time in the same
                        // folder; an exception during that write leaves this method.
                        DataTable et = new DataTable("ERROR");

                        DataColumn emsg = new DataColumn("msg");
                        emsg.DataType = Type.GetType("System.String");
                        et.Columns.Add(emsg);

                        searchRow = et.NewRow();
                        searchRow["msg"] = ex.Message.ToString();

                        et.Rows.Add(searchRow);

                        ds.Tables.Add(et);

                        // Colons and slashes are not allowed in file names, so they are replaced in
                        // the time stamp.
                        string errorpath = "Err " + DateTime.Now.ToString().Replace(":", "_").Replace("/", "_");
                        if (sw != null)
                            sw.Close();
                        sw = new StreamWriter(Public.resultFolder + errorpath + ".xml");
                        ds.WriteXml(sw);
                        sw.Close();
                    }
                    finally
                    {
                        // ds.Clear empties only the copied tables; closing sw again after an
                        // earlier Close is harmless.
                        ds.Clear();
                        if (sw != null)
                            sw.Close();
                    }
                    #endregion
                }

            }
            //返回xml文件
            return res;
        }
        #endregion

        #region public static String SaveToSQL(String keyword, String st, Boolean ag, String _st)

        /// <summary>
        /// 将结果存储到数据库内
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <param name="st">md5码</param>
        /// <param name="ag">强制</param>
        /// <param name="_st">当前DataSet中是否存在</param>
        /// <returns></returns>
        public static String SaveToSQL(String keyword, String st, Boolean ag, String _st)
        {
            // Records a searched keyword; nothing happens when Public.KeywordSqlConnStr returns
            // null. A row is inserted when _st is null, or when the cached keyword table exists
            // but is empty, and the cached table gets a matching row only when it exists and _st
            // is null.
            String res = "OK";

            System.Data.SqlClient.SqlConnection myConnection = Public.KeywordSqlConnStr();

            if (myConnection != null)
            {
                myConnection.Open();
                try
                {
                    //库内如果没有相关记录则插入新的纪录，否则更新记录
                    String sql = null;

                    System.Data.SqlClient.SqlCommand cmd = null;

                    //目前时间
                    String nowTime = DateTime.Now.ToString();

                    if (_st == null || (Public.Keywords() != null && Public.Keywords().Rows.Count == 0))
                    {
                        //插入数据库中
                        sql = "insert into BRISALIN_CurrentKeywords (keyword,st,searchTime) values (@keyword,@st,@searchTime)";
                        cmd = new System.Data.SqlClient.SqlCommand(sql, myConnection);
                        cmd.Parameters.AddWithValue("@keyword", keyword ?? "");
                        cmd.Parameters.AddWithValue("@st", st ?? "");
                        cmd.Parameters.AddWithValue("@searchTime", nowTime);
                        cmd.ExecuteNonQuery();
                    }

                    if (Public.Keywords() != null && _st == null)
                    {
                        //插入当前DataSet
                        DataRow dr = Public.keywords.NewRow();
                        dr[0] = keyword;
                        dr[1] = st;
                        dr[2] = nowTime;
                        Public.keywords.Rows.Add(dr);
                    }
                }
                catch (Exception ex)
                {
                    // The rethrown exception carries only the message; SaveToDisk catches it and
                    // writes it into its error file.
                    throw new Exception(ex.Message.ToString());
                }
                finally
                {
                    myConnection.Close();
                }
            }

            return res;
        }
        #endregion

        /// <summary>
        /// 将字符串的":"转换掉
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public static string ReplaceKeyword(string keyword)
        {
            // Example: "a:b" becomes "a_.._b".
            return keyword.Replace(":", "_.._");
        }
    }
    #endregion
}
