/*
 * Holds table rows that link a main furniture item and up to three extra furniture items to a
 * processed item, with per-level capacity, time and icon scale. GetParam finds a row by item.
 * LevelParam turns a seconds count into an hours-and-minutes string built from localized unit
 * strings. GetByteCount is a separate helper that measures the rendered width of a TextMesh.
 */
using UnityEngine;

/// <summary>
/// 03-03 スクラップ解体工場家具
/// </summary>
public class FacilityDecoCsv : DataClassBase
{
	public const int SUBDECO_MAX = 3;
	public const int LEVEL_MAX = 4;

	[SerializeField]
	private InnerClass[]	m_Param = null;						// TSV

	/// <param name="mesh">テキストメッシュ情報</param>
	/// <returns>文字サイズ</returns>
	public static float GetByteCount(TextMesh mesh)
	{
		float size = 0;
		// Only characters the font can provide at this size and style add to the width. Other
		// characters are skipped.
		foreach (char c in mesh.text) {
			CharacterInfo info;
			if (mesh.font.GetCharacterInfo(c, out info, mesh.fontSize, mesh.fontStyle)) {
				size += info.advance;
			}
		}
		// For example, advances of 10 and 12 with characterSize 0.5 give 22 × 0.5 × 0.1 = 1.1.
		return size * mesh.characterSize * 0.1f;
	}

    /// <summary>массив информации</summary>
	public InnerClass[] Param
	{
		get { return m_Param; }
	}
	/// <summary>アイテムに対応する家具情報</summary>
	public InnerClass GetParam(ItemList item)
	{
		if(m_Param == null)
		{
			return null;
		}
		// Main furniture is matched across every row before any extra furniture is checked. A row
		// whose main item matches wins over an earlier row that lists the item only as extra
		// furniture.
		for(int i = 0; i < m_Param.Length; i++)
		{
			if(m_Param[i].MainDeco == item)
			{
				return m_Param[i];
			}
		}
		// 追加家具
		for(int i = 0; i < m_Param.Length; i++)
		{
			foreach (ItemList sub in m_Param[i].GetSubDeco())
			{
				if(sub == item)
				{
					return m_Param[i];
				}
			}
		}

		// This is reached when the item is neither a main item nor an extra item in any row.
		return null;
	}
	/// <summary>
	/// 08-01 スクラップ解体工場家具の情報
	/// </summary>
	[System.Serializable]
	public class LevelParam
	{
		public int	StackCount;								// レベルにおける処理上限数 
		public int	ProductionTime;							// 1つあたりの処理時間
		/// <summary>処理時間</summary>
		public string GetProductionTime()
		{
			// ProductionTime is divided into whole minutes first, and leftover seconds are
			// dropped. For 5400, min is 90 and hour is 1, so min becomes 30 and the result is "1"
			// + HOUR + "30" + MINUTES1. Values under 60 give "0" + MINUTES1.
			int min = ProductionTime / 60;
			int hour = min / 60;
			min -= hour * 60;
			if(hour <= 0)
			{
				return min.ToString() + GameString.GetString("MINUTES1", false, true);
			}
			if(min <= 0)
			{
				return hour.ToString() + GameString.GetString("HOUR", false, true);
			}
			return hour.ToString() + GameString.GetString("HOUR", false, true) + min.ToString() + GameString.GetString("MINUTES1", false, true);
		}
		/// <summary>時間の文字列</summary>
		public static string GetTime(int time)
		{
			// This follows the same split as GetProductionTime, but applies it to any seconds
			// value passed in.
			int min = time / 60;
			int hour = min / 60;
			min -= hour * 60;
			if(hour <= 0)
			{
				return min.ToString() + GameString.GetString("MINUTES1", false, true);
			}
			if(min <= 0)
			{
				return hour.ToString() + GameString.GetString("HOUR", false, true);
			}
			return hour.ToString() + GameString.GetString("HOUR", false, true) + min.ToString() + GameString.GetString("MINUTES1", false, true);
		}
	}
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private ItemList m_MainDeco = ItemList.NONE;			// メイン家具画像名
		[SerializeField]
		private ItemList[] m_SubDeco = new ItemList[SUBDECO_MAX];		// 追加家具画像名
		[SerializeField]
		private ItemList m_ProductItem = ItemList.NONE;			// 処理物名

		[SerializeField]
		private LevelParam[] m_LevelParam = new LevelParam[LEVEL_MAX];			// LEVEL別パラメータ

		[SerializeField]
		private float m_IconSize = 1.0f;

        /// <summary>メイン家具アイテムの取得/設定</summary>
		public ItemList MainDeco
		{
			get { return m_MainDeco; }
			set { m_MainDeco = value; }
		}
		
        /// <summary>追加家具の取得</summary>
		public ItemList[] GetSubDeco()
		{
			return m_SubDeco;
		}
		
        /// <summary>追加家具の設定</summary>
		public void SetSubDeco(int index, ItemList item)
		{
			// The index is not bounds-checked against the array of SUBDECO_MAX entries.
			m_SubDeco[index] = item;
		}

        /// <summary>処理物の取得/設定</summary>
		public ItemList ProductItem
		{
			get { return m_ProductItem; }
			set { m_ProductItem = value; }
		}

        /// <summary>LVパラメータを取得する</summary>
		public LevelParam[] GetLevelParam()
		{
			return m_LevelParam;
		}
		/// <summary>LEVELパラメータ</summary>
		public LevelParam GetLevelParam(int level)
		{
			// An out-of-range level returns null rather than throwing.
			if(level < 0 || level >= m_LevelParam.Length)
			{
				return null;
			}
			return m_LevelParam[level];
		}

		public void SetLevelParam(int index, int stock, int time)
		{
			// This replaces the entry with a new object, so earlier references to the old
			// LevelParam no longer see later changes.
			m_LevelParam[index] = new LevelParam();
			m_LevelParam[index].StackCount = stock;
			m_LevelParam[index].ProductionTime = time;
		}

		/// <summary>最大レベル</summary>
		public int GetMaxLevel()
		{
			// This returns the highest valid index, not the count of levels. With the default
			// array of LEVEL_MAX entries, it returns 3.
			return m_LevelParam.Length - 1;
		}

		/// <summary>
		/// UIアイコンの表示倍率
		/// </summary>
		public float IconSize
		{
			get { return m_IconSize; }
			set { m_IconSize = value; }
		}
	}
}
