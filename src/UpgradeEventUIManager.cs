using UnityEngine;

/// <summary>
/// The upgrade event counter of the island screen (UI/DefaultUI/UIUpgradeEvent): while an upgrade
/// event runs its Objects show the item the event's building needs (SetItem, from the building's
/// UpgradeEventManager) and how many the player has of how many (SetCount, again whenever the count
/// changes).
/// </summary>
public class UpgradeEventUIManager : MonoBehaviour
{
	private const string COUNT_ANIMATION = "UIUpgradeEventCount";

	public static UpgradeEventUIManager sInstance;

	/// <summary>The item shown; the buildings may set it before the screen is up.</summary>
	private static UpgradeEventItemData s_Item;

	public GameObject m_Objects;
	public exSprite m_ItemIcon;
	public TextMeshHelper m_CountText;
	public Animation m_CountAnimation;

	public static void SetItem(UpgradeEventItemData item)
	{
		s_Item = item;
		if (sInstance != null)
		{
			SpriteUtility.SetItemDynamicSprite(sInstance.m_ItemIcon, (ItemList)item.itemId);
			sInstance.SetCount(false);
		}
	}

	/// <summary>
	/// Shows the count again; isChanged plays the counter's animation.
	/// </summary>
	public void SetCount(bool isChanged)
	{
		if (s_Item == null)
		{
			return;
		}
		m_CountText.SetText(PlayerController.GetItemCount((ItemList)s_Item.itemId) + "/" + s_Item.itemCount);
		if (isChanged)
		{
			m_CountAnimation.Play(COUNT_ANIMATION);
		}
	}

	private void Awake()
	{
		sInstance = this;
		UIController.MakePlaceholder(this);
	}

	private void Start()
	{
		if (s_Item != null)
		{
			SetItem(s_Item);
		}
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	private void Update()
	{
		m_Objects.SetActive(s_Item != null && EventController.sInstance != null && EventController.sInstance.IsUpgradeEvent());
	}
}
