namespace dravaria.SearchUrls
{
	/// <summary>
	/// SoGou 的摘要说明。
	/// </summary>
	public class SoGou
	{
		/// <summary>
		/// Empty class with only a default constructor and no state.
		/// </summary>
		public SoGou()
		{
		}
	}
}
