using UnityEngine;

/// <summary>
/// A row of the present box (PresentBoxDialog): the item's icon, how many, the message, and the
/// button that takes the present (its ButtonNo is the row).
/// </summary>
public class PresentBoxItem : MonoBehaviour
{
	public exSprite m_ItemIcon;
	public TextMeshHelper m_CountText;
	public TextMeshHelper m_MessageText;
	public ButtonManager m_AcceptButton;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	public void SetData(PresentListModel.Present present, int row, GameObject dialog)
	{
		SpriteUtility.SetItemDynamicSprite(m_ItemIcon, present.item);
		m_CountText.SetText("x" + present.itemCount);
		m_MessageText.SetText(present.message);
		m_AcceptButton.name = "AcceptButton";
		m_AcceptButton.ButtonNo = row;
		m_AcceptButton.CallBackClass = dialog;
	}
}
