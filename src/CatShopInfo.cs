using System;

/// <summary>
/// ネコの持ち物屋さんの情報管理セーブ用クラス.
/// </summary>
[Serializable()]
public class CatShopInfo
{
	/// <summary>
	/// ネコの持ち物屋さんの色.
	/// </summary>
	public KIND catShopColor;

	/// <summary>
	/// ネコの持ち物屋さんの種類.
	/// </summary>
	public enum KIND
	{
		/// <summary>
		/// 赤.
		/// </summary>
		RED,

		/// <summary>
		/// 緑.
		/// </summary>
		GREEN,

		/// <summary>
		/// 青.
		/// </summary>
		BLUE,

		/// <summary>
		/// ピンク.
		/// </summary>
		PINK,

		/// <summary>
		/// 個数.
		/// </summary>
		NUM,
	}
}
