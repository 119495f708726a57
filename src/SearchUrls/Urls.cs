namespace dravaria.SearchUrls
{
	/// <summary>
	/// SearchUrl 的摘要说明。
	/// </summary>
	public class Urls
	{
        /// <summary>
        /// Empty class with only a default constructor and no state.
        /// </summary>
        public Urls()
		{
		}

    }
}
