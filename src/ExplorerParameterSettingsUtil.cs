using System.Collections.Generic;

/// <summary>
/// The explorer's draws: the scoop an order brings (LotOrderScoop), one of the explorer's tools of the
/// item table (ShopType.EXPLORERTOOL), each as likely; and what a trip may find (GetExploringFinds).
/// </summary>
public class ExplorerParameterSettingsUtil
{
	private static ExplorerParameterSettingsUtil m_Instance = null;

	private List<ItemList> m_Scoops = null;

	private ExplorerParameterSettingsUtil()
	{
	}

	public static ExplorerParameterSettingsUtil I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new ExplorerParameterSettingsUtil();
			}
			return m_Instance;
		}
	}

	/// <summary>One scoop (NONE, 0 when the table has none).</summary>
	public Pair<ItemList, int> LotOrderScoop()
	{
		if (m_Scoops == null)
		{
			m_Scoops = new List<ItemList>();
			foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.Param)
			{
				if (param.ShopType == ShopType.EXPLORERTOOL)
				{
					m_Scoops.Add(param.ObjectName);
				}
			}
		}
		if (m_Scoops.Count == 0)
		{
			return new Pair<ItemList, int>(ItemList.NONE, 0);
		}
		return new Pair<ItemList, int>(m_Scoops[UnityEngine.Random.Range(0, m_Scoops.Count)], 1);
	}

	/// <summary>
	/// What the explorer may find on a trip, each as likely: the flower seeds of the item table (it holds no
	/// other finds).
	/// </summary>
	public List<ItemList> GetExploringFinds()
	{
		List<ItemList> finds = new List<ItemList>();
		foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.Param)
		{
			if (param.ShopType == ShopType.FLOWERSEED)
			{
				finds.Add(param.ObjectName);
			}
		}
		return finds;
	}
}
