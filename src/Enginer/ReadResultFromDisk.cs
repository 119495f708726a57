/*
 * Loads a saved search result from an XML file under Public.resultFolder and rebuilds it as sorted
 * views on a Result. GetResult copies the keyword table, an optional SameResult table and the
 * SearchCounts table into fresh tables, then reads totals from the searcher table. Any failure is
 * swallowed, leaving the Result partly filled.
 */
namespace dravaria.Enginer
{
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class ReadResultFromDisk
	{
		public ReadResultFromDisk()
		{
		}

		public static Result GetResult(string st,int startNum,string keyword)
		{
			Result res=new Result();
			try
			{
				string searchFile=Public.resultFolder+st+".xml";
				DataSet ds=new DataSet();
				ds.ReadXml(searchFile);
								
				// The file's table is named after the keyword; size and orderNum are parsed to
				// int, so a non-numeric value ends the load.
				DataTable dt=ResultTable.NewResultTable(keyword); 
				DataTable dtTem=ds.Tables[keyword];
				for(int i=0;i<dtTem.Rows.Count;i++)
				{
					DataRow drDTem=dtTem.Rows[i];
					DataRow dr=dt.NewRow();
					dr["title"]=drDTem["title"];
					dr["url"]=drDTem["url"];
					dr["intro"]=drDTem["intro"];
					dr["size"]=int.Parse(drDTem["size"].ToString());
					dr["update"]=drDTem["update"];
					dr["search"]=drDTem["search"];
					dr["orderNum"]=int.Parse(drDTem["orderNum"].ToString());
					dt.Rows.Add(dr);
				}
				dtTem=null;
											
				DataTable sameDt=ResultTable.NewResultTable("sameResult");  
				// SameResult is read only when the file holds more than three tables.
				if(ds.Tables.Count>3)
				{
					dtTem=ds.Tables["SameResult"];
					for(int i=0;i<dtTem.Rows.Count;i++)
					{
						DataRow drDTem=dtTem.Rows[i];
						DataRow dr=sameDt.NewRow();
						dr["title"]=drDTem["title"];
						dr["url"]=drDTem["url"];
						dr["intro"]=drDTem["intro"];
						dr["size"]=int.Parse(drDTem["size"].ToString());
						dr["update"]=drDTem["update"];
						dr["search"]=drDTem["search"];
						dr["orderNum"]=int.Parse(drDTem["orderNum"].ToString());
						sameDt.Rows.Add(dr);
					}
				}
				DataTable resNum=ResultTable.ResultNumTable(); 
				dtTem=ds.Tables["SearchCounts"];
				for(int i=0;i<dtTem.Rows.Count;i++)
				{
					DataRow drDTem=dtTem.Rows[i];
					DataRow dr=resNum.NewRow();
					dr["search"]=drDTem["search"];
					dr["tCount"]=decimal.Parse(drDTem["tCount"].ToString());
					resNum.Rows.Add(dr);
				}

				DataView dv=dt.DefaultView;
				res.dv=dv;
				// Views sort with the highest orderNum, or the highest tCount, first.
				res.dv.Sort="orderNum desc";
				res.sv=sameDt.DefaultView;
				res.sv.Sort="orderNum desc";
				res.rn=resNum.DefaultView;
				res.rn.Sort="tCount desc";

				DataTable dt1=ds.Tables["searcher"].Copy();
				// The total comes from column 2 and reNum from column 3 of the searcher table's
				// first row.
				res.tn=decimal.Parse(dt1.Rows[0][2].ToString());
				res.reNum=int.Parse(dt1.Rows[0][3].ToString());
			}
			catch
			{
			}
			return res;
		}
	}
}
