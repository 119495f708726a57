namespace dravaria.SearchUrls
{
	/// <summary>
	/// IAsk 的摘要说明。
	/// </summary>
	public class IAsk
	{
		/// <summary>
		/// Empty class with only a default constructor and no state.
		/// </summary>
		public IAsk()
		{
		}
	}
}
