/*
 * Fills a group badge from one InitData: SetData loads the background and icon sprites by name,
 * tints the background and sets the main and label texts with their colours.
 */
using UnityEngine;

/// <summary>The badge at the head of a group of shelves: its picture, text and label with their colours.</summary>
public class CommonBadge : MonoBehaviour
{
	public class InitData
	{
		public string bgName;
		public Color bgColor = Color.white;
		public string iconName;
		public string text;
		public Color textColor = Color.black;
		public string labelText;
		public Color labelTextColor = Color.black;
	}

	public exSprite m_Background;
	public exSprite m_Icon;
	public TextMeshHelper m_Text;
	public TextMeshHelper m_LabelText;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	/// <summary>
	/// Every field of data is applied on each call, so colours left unset fall back to InitData's
	/// defaults of a white background and black texts.
	/// </summary>
	public void SetData(InitData data)
	{
		SpriteUtility.SetSpriteFromName(m_Background, data.bgName, ItemMaterialType.Default);
		m_Background.color = data.bgColor;
		SpriteUtility.SetSpriteFromName(m_Icon, data.iconName, ItemMaterialType.Default);
		m_Text.SetText(data.text);
		m_Text.SetColor(data.textColor);
		m_LabelText.SetText(data.labelText);
		m_LabelText.SetColor(data.labelTextColor);
	}
}
