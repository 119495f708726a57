namespace dravaria.SearchUrls
{
	/// <summary>
	/// Google 的摘要说明。
	/// </summary>
	public class Google
	{
		/// <summary>
		/// Empty class with only a default constructor and no state.
		/// </summary>
		public Google()
		{
		}
	}
}
