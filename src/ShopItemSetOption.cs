/*
 * Places and shows two optional overlays on a shop item: a price strike sprite and a colored set
 * label. The caller activates, positions and sizes each one.
 */
using UnityEngine;


public class ShopItemSetOption : MonoBehaviour
{
	[SerializeField] GameObject m_priceStrike;
	[SerializeField] GameObject m_setLabel;
	[SerializeField] TextMeshHelper m_setLabelText;


	public void SetPriceStrike(
		Vector3 pos,
		Vector2 scale,
		Quaternion qrot)
	{
		m_priceStrike.SetActive(true);
		m_priceStrike.transform.localPosition = pos;
		m_priceStrike.transform.localRotation = qrot;
		
		exSprite sprite = m_priceStrike.GetComponent<exSprite>();
		sprite.scale = scale;
	}
	
	public void SetLabel(
		Vector3 pos,
		Vector2 scale,
		Color labelColor,
		string text)
	{
		m_setLabel.SetActive(true);
		m_setLabel.transform.localPosition = pos;
	
		exSpriteBorder sprite = m_setLabel.GetComponent<exSpriteBorder>();
		sprite.scale = scale;
		sprite.color = labelColor;
		
		// When the text is null or empty, the label keeps whatever text it showed before.
		if (!string.IsNullOrEmpty(text))
		{
			m_setLabelText.SetText(text);
		}
	}
}
