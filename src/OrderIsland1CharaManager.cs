/*
 * Holds the state of each shop customer, read and written by OrderIsland1CatManager: order id,
 * fish and flower flags, looks, character, presents and event fields. Static members are shared by
 * all customers.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderIsland1CharaManager : MonoBehaviour
{
	public SoundManager.SE m_VoidId;
	public int m_OrderId = -1;
	public bool m_IsFishOrder = false;
	public bool m_IsFlowerOrder = false;
	public CatLooks m_CatLooks = null;
	public OrderIsland1Character m_Character = null;
	/// <summary>
	/// Static, so setting it affects every customer; SetCertainlyGetSpecialItem only ever sets it
	/// to true.
	/// </summary>
	public static bool m_CertainlyGetSpecialItem = false;
	public int m_RndSeed = 0;
	/// <summary>
	/// Static list shared by all customers, filled by SetLotItemList.
	/// </summary>
	public static List<ServerParameterModel.LotItem> LotItemList;
	//贈り物リスト
	public List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();	//最大値は２つ。

	// 来店者のアイテムEventID
	[System.NonSerialized]
	public EventArgument.EEventType m_OrderEventType;

	// 来店者聞く（NEVER)
	[System.NonSerialized]
	public EventArgument.ECustomerType m_CustomerType = EventArgument.ECustomerType.ECT_None;

	/// <summary>
	/// Characterのトランスフォーム取得.
	/// </summary>
	/// <returns>Character.transformが取れない場合null</returns>
	public Transform GetCharaTrans()
	{
		// Returns null when no character is assigned.
		if(m_Character == null){
			return null;
		}
		return m_Character.transform;
	}

	/// <summary>
	/// 強制的にレア贈り物リストに挙げられているアイテムの内どれかになるかどうか
	/// </summary>
	public static void SetCertainlyGetSpecialItem()
	{
		m_CertainlyGetSpecialItem = true;
	}

	/// <summary>
	/// リストシャッフル
	/// </summary>
	/// <param name="presentList"></param>
	/// <returns></returns>
	List<SpecialPresentRateParam.InnerClass> ListShuffle(List<SpecialPresentRateParam.InnerClass> presentList)
	{
		System.Random rand = new System.Random();
		// Fisher–Yates shuffle that reorders the given list in place and returns that same list.
		int i = presentList.Count;

		while (i > 1)
		{
			i--;
			int j = rand.Next(i + 1);
			SpecialPresentRateParam.InnerClass tmp = presentList[j];
			presentList[j] = presentList[i];
			presentList[i] = tmp;
		}
		return presentList;
	}
}
