using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building the cats visit for fun, such as the accessory shop. Its advertising balloon
/// (AmuseAdBalloonManager) flies while the server runs an event balloon
/// (EventController.IS_EVENT_BALLOON_ENABLE) and the building stands open; the balloon is kept off
/// while a newly bought building is still being placed.
///
/// Seam with the island's tap handling (TouchController): a tap on the building calls OnTap().
/// </summary>
public class AmuseBuildingManager : MonoBehaviour
{
	[SerializeField]
	private AmuseAdBalloonManager m_AdBalloon;
	/// <summary>The accessory shop's screen: the accessories on sale offered one by one.</summary>
	public const string SHOP_DIALOG_NAME = "DialogAccessorySpeech";

	[SerializeField]
	private string m_DialogName = SHOP_DIALOG_NAME;

	private ObjectManager m_ObjectManager;
	private bool m_Placing = false;

	void Awake()
	{
		m_ObjectManager = GetComponent<ObjectManager>();
	}

	void Update()
	{
		if (m_Placing && m_ObjectManager != null && m_ObjectManager.IsFixed())
		{
			m_Placing = false;
		}
		if (m_AdBalloon != null)
		{
			m_AdBalloon.SetVisible(!m_Placing && EventController.IS_EVENT_BALLOON_ENABLE);
		}
	}

	/// <summary>
	/// The building was bought and is being placed.
	/// </summary>
	public void PurchaseSet()
	{
		m_Placing = true;
	}

	/// <summary>
	/// The building was turned over. It keeps no points of its own: its parts, the balloon too,
	/// turn with it as children (ObjectManager.TurnChilds).
	/// </summary>
	public void ObjectTurn()
	{
	}

	public void OnTap()
	{
		OpenShop(m_DialogName);
	}

	/// <summary>
	/// Opens the accessory shop's screen with the accessories on sale (AccessoryManager's sales lists), one by one;
	/// nothing opens while none is on sale.
	/// </summary>
	public static void OpenShop(string dialogName)
	{
		AccessoryManager manager = EL_Singleton<AccessoryManager>.GetInstance();
		AccessoryManager.SalesList sales = manager.m_SalesList;
		List<WearAccessoryInfo> accessoryInfos = new List<WearAccessoryInfo>();
		foreach (List<string> names in new List<string>[] { sales.Head, sales.Eye, sales.Mouth, sales.BodyUp, sales.BodyDown })
		{
			foreach (string name in names)
			{
				ResourceRequest request = manager.GetWearAccessoryInfo(GameController.GetItemNameByName(name));
				if (request != null && request.asset is WearAccessoryInfo)
				{
					accessoryInfos.Add((WearAccessoryInfo)request.asset);
				}
			}
		}
		if (accessoryInfos.Count == 0)
		{
			return;
		}
		UIController.GetDialog<AccessorySpeechDialog>(dialogName).SetUp(accessoryInfos, delegate { }, delegate { }, delegate { });
		UIController.OpenDialog(dialogName);
	}
}
