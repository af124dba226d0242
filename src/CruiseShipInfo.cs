using System;

/// <summary>
/// 豪華客船の情報管理セーブ用クラス.
/// </summary>
[Serializable()]
public class CruiseShipInfo
{
	/// <summary>
	/// 豪華客船のレベル.
	/// </summary>
	public KIND cruiseShipLevel;

	/// <summary>
	/// 豪華客船の種類.
	/// </summary>
	public enum KIND
	{
		/// <summary>
		/// 未購入.
		/// </summary>
		NONE = -1,

		/// <summary>
		/// LEVEL1.
		/// </summary>
		LEVEL_01,

		/// <summary>
		/// LEVEL2.
		/// </summary>
		LEVEL_02,

		/// <summary>
		/// LEVEL3.
		/// </summary>
		LEVEL_03,

		/// <summary>
		/// 最大レベル.
		/// </summary>
		MAX = LEVEL_03,

		/// <summary>
		/// LEVEL4.
		/// </summary>
		LEVEL_04,

		/// <summary>
		/// LEVEL5.
		/// </summary>
		LEVEL_05,

		/// <summary>
		/// 個数.
		/// </summary>
		NUM,
	}
}
