/*
 * Holds shop layout rows. Each row names the islands it applies to and gives a category, badge and
 * label texts with their types, a parts file name and the items to display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Drarivan.Models;

public class ShopLayoutParam : DataClassBase
{
	[SerializeField]
	private InnerClass[] m_Param;

	/// <summary>
	/// The property has no setter, but it returns the array itself, so rows stay editable through
	/// it.
	/// </summary>
	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		public int id;

		[SerializeField]
		public List<int> islandIds;

		/// <summary>部分表示フラグ</summary>
		[SerializeField]
		public bool partial;

		/// <summary>ショップのカテゴリ種別</summary>
		[SerializeField]
		public string categoryType;
		
		/// <summary>バッジ表示テキスト </summary>
		[SerializeField]
		public string badge;
		
		/// <summary>バッジ種別</summary>
		[SerializeField]
		public string badgeType;
		
		/// <summary>ラベル表示テキスト </summary>
		[SerializeField]
		public string label;
		
		/// <summary>ラベル種別</summary>
		[SerializeField]
		public string labelType;
		
		/// <summary>パーツファイル名</summary>
		[SerializeField]
		public string fileName;

		/// <summary>表示アイテム </summary>
		[SerializeField]
		public List<StoreBuildingCategoryItemModel> items;
	}
}
