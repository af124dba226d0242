using System;

/// <summary>
/// 花ポイントイベントのセーブ用クラス.
/// </summary>
[Serializable()]
public class FlowerPointEventSaveModel
{
	/// <summary>
	/// ポイント所有量.
	/// </summary>
	public int point = 0;

	/// <summary>
	/// ポイント獲得総計数.
	/// </summary>
	public int count = 0;

	/// <summary>
	/// 終了時プレゼントを貰った計数
	/// (その計数で旗の発生タイミングが変わってしまうため変数名そのままにしておく).
	/// </summary>
	public int presentNum = 0;

	/// <summary>
	/// 前回のデータキー.
	/// </summary>
	public string key = string.Empty;
}
