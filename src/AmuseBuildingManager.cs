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
	[SerializeField]
	private string m_DialogName = "DialogAccessoryShop";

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
		UIController.OpenDialog(m_DialogName);
	}
}
