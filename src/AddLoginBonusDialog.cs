/*
 * Shows a login bonus item icon when the dialog starts opening, and closes itself when the object
 * named ColliderBox is released.
 */
using UnityEngine;
using GameDefine;

public class AddLoginBonusDialog : DialogBase {
    public exSprite    m_ItemIcon;
    public TextMesh    m_ItemName;
    public LoginBonusModel m_LoginBonusModel;
    public int          m_IconSpriteIndex;
    public exAtlas      m_MainAtlas;

    protected override void StartOpen()
    {
        Debug.Log("STARTOPENADDLOGINBONUS");
        // m_IconSpriteIndex doubles as the item type: it is cast to LoginBonusDialog.ItemType here
        // and used below as the sprite index in the icon's current atlas.
        SetIconSprite((LoginBonusDialog.ItemType)m_IconSpriteIndex);
    }

    protected override void Open() {
    }

    protected override void FinishOpen() {
    }

    protected override void Opened() {
        CheckTouch();
    }

    protected override void StartClose() {
    }
    protected override void Close() {
    }

    protected override void FinishClose() {
        gameObject.SetActive(false);
    }

    public void ButtonPressed(ButtonManager iButton) {
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        Debug.Log("RELEASED BUTTON : " + iButton.name);
        string name = iButton.name;
        if (name == null)
        {
            return;
        }
        // Releases on any object other than ColliderBox are ignored.
        if (name != "ColliderBox")
        {
            return;
        }
        UIController.CloseDialog(base.name, null);
    }

    private void SetIconSprite(LoginBonusDialog.ItemType itemType)
    {
        // For the CATID type, the icon keeps whatever sprite it already had.
        if (itemType != LoginBonusDialog.ItemType.CATID)
        {
            Debug.Log("INDEX : " + m_IconSpriteIndex);
            m_ItemIcon.SetSprite(m_ItemIcon.atlas, m_IconSpriteIndex);
        }
    }
    

    private void BackButtonLogic()
    {
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
