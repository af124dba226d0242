using System;
using System.Collections.Generic;

/// <summary>
/// 配達共通のセーブ用クラス.
/// </summary>
[Serializable()]
public class OrderCommonSaveModel
{
	/// <summary>
	/// 豪華客船がアンロック済みかどうか.
	/// </summary>
	public bool isCruiseShipUnlocked = false;

	/// <summary>
	/// 第2注文ラインがアンロック済みかどうか.
	/// </summary>
	public bool isSecondOrderLineUnlocked = false;

	/// <summary>
	/// お客さんリスト.
	/// </summary>
	public List<int> welcomeList = new List<int>();
}
