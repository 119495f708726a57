/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace dravaria.CatchPat
{
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class ResultPro
	{
		public ResultPro()
		{
		}
	}
}
