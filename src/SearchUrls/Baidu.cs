namespace dravaria.SearchUrls
{
	/// <summary>
	/// Baidu 的摘要说明。
	/// </summary>
	public class Baidu
	{
		/// <summary>
		/// Empty class with only a default constructor and no state.
		/// </summary>
		public Baidu()
		{
		}
	}
}
