using UnityEngine;

/// <summary>
/// One bonus item of an event order: its icon, count and background colour.
/// </summary>
public class SpecialItem : MonoBehaviour
{
	[SerializeField]
	private	ItemIconSprite		m_Icon;
	[SerializeField]
	private	TextMeshHelper		m_Count;
	[SerializeField]
	private	exSprite			m_Background;

	public void SetItem(ItemList item, Color color, int count)
	{
		if (m_Icon != null)
		{
			m_Icon.SetSprite(item);
		}
		if (m_Count != null)
		{
			m_Count.SetText("×" + Util.Number2StringComma(count));
		}
		if (m_Background != null)
		{
			m_Background.color = color;
		}
	}
}
