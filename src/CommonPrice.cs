using UnityEngine;

/// <summary>The price under an icon: what it costs (item and count), or "sold out".</summary>
public class CommonPrice : MonoBehaviour
{
	public ItemIconSprite m_PriceIcon;
	public TextMeshHelper m_PriceText;
	public GameObject m_SoldOut;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	public void SetPrice(ItemList item, int price)
	{
		m_PriceIcon.SetSprite(item);
		m_PriceText.SetText(Util.Number2StringComma(price));
	}

	public void SetSoldout(bool isSoldOut)
	{
		m_SoldOut.SetActive(isSoldOut);
		m_PriceText.gameObject.SetActive(!isSoldOut);
	}
}
