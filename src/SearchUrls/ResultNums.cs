/*
 * Names the allowed per-page result counts; Search uses Ten.
 */
namespace dravaria.SearchUrls {
	using System.Data.SqlClient;

	using dravaria;
	using dravaria.Enginer;

	//设置最大的每页的显示结果数
	enum ResultNums {
		Ten=10,
		Twn=20,
		Thn=30,
		Ftn=50,
		Han=100
	}
}
