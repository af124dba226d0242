/*
 * Shows a dialog with a flower's image and its localized name. SetItem loads the sprite and picks
 * a text size from the name's length. SetCallback stores an action. The close button asks
 * UIController to close the dialog, and FinishClose then hides the object and runs the stored
 * action once.
 */
using UnityEngine;

public class NewFlowerDialog : DialogBase
{
	public TextMeshHelper m_NameText;
	public exSprite m_FlowerSprite;
	public System.Action m_OnClose;

	/*********************************************
		書き換えメソッド
	 *********************************************/
	// ItemListから、花のデータをセットする。
	public void SetItem(ItemList item)
	{
		// 花の画像
		m_FlowerSprite.CancelLoad();
		// Any pending load was cancelled just above, so the new sprite is assigned at HIGH
		// priority and then loaded at IMMEDIATE priority.
		SpriteUtility.SetItemDynamicSprite(m_FlowerSprite, item, DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
		m_FlowerSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
		
		// 花の名前をセットする。リソースになければ定義名
		string iText = GameString.GetString(item.ToString() + "_r");
		// 改行数調査用の値
		int rowCheck = (Property.LanguageIndex == Property.LANGUAGES.EN)? 14: 7;
		// For Japanese, a line break goes before the first "(", and the size test uses that
		// position. If there is no "(", IndexOf gives -1, so the size is 8. For other languages
		// the whole length is tested.
		if(iText != null)
		{
			int checkIndex = 0;
			if(Property.LanguageIndex == Property.LANGUAGES.JP)
			{
				checkIndex = iText.IndexOf("(");
				if(checkIndex >= 0)
				{
					iText = iText.Insert(checkIndex, "\n") + "";
				}
			}
			else
			{
				checkIndex = iText.Length;
			}
			// Example: in Japanese, "(" at index 9 is not below 7, so the size is 7.
			m_NameText.GetComponent<TextMesh>().characterSize = (checkIndex < rowCheck)? 8: 7;
		}
		else
		{
			// Without a "_r" resource, the plain key is tried, then the raw ToString text.
			iText = GameString.GetString(item.ToString());
			if(iText == null)
			{
				iText = item.ToString();
			}
			// An English name of exactly 14 characters fails 14 < 14, so it gets size 7.
			m_NameText.GetComponent<TextMesh>().characterSize = (iText.Length < rowCheck)? 8: 7;
		}

		m_NameText.SetText(iText);
	}
	
	// コールバックをセットする。
	public void SetCallback(System.Action onClose)
	{
		this.m_OnClose = onClose;
	}
	
	// ボタンが押下されたら呼び出される。
	// @param	iButton	[i] 押下されたボタン。
	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		switch(name)
		{
		case "CloseButton":
			{
				UIController.CloseDialog(base.name);
			}
			break;
		}
	}
	
	protected override void Open()
	{

	}
	
	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}
	
	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		this.gameObject.SetActive(false);
		if(this.m_OnClose != null)
		{
			this.m_OnClose();
			// Cleared so the callback fires once per SetCallback.
			this.m_OnClose = null;
		}
	}
	
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
