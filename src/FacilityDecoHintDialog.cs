/*
 * Hint dialog that shows a facility's main furniture and extra furniture sprites. SetHelp looks up
 * the facility row, starts a dynamic load for each sprite and hides it. Opened then polls the
 * pending list and shows each sprite once its load and atlas blit are done. Closing deactivates
 * the dialog object.
 */
using UnityEngine;

/// <summary>
/// ASSイベント施設のヒント画面
/// </summary>
public class FacilityDecoHintDialog : DialogBase 
{
	public exSprite MainDecoSprite;								// 施設の完成図
	public exSprite[] SubDecoSprite;								// 追加家具

	/// <summary>
	/// Sprites still waiting to be shown. SetHelp adds to this list, and Opened removes entries as
	/// each sprite finishes.
	/// </summary>
	private System.Collections.Generic.List<exSprite> m_SpriteLoad = new System.Collections.Generic.List<exSprite>();					// ロードリスト

	/// <summary>
	/// ダイアログの開始
	/// </summary>
	protected override void StartOpen()
	{
		
	}

	/// <summary>
	/// ダイアログの開き中
	/// </summary>
	protected override void Open()
	{
		
	}

	/// <summary>
	/// ダイアログの開き終わり
	/// </summary>
	protected override void FinishOpen()
	{
		
	}

	/// <summary>
	/// ダイアログの開いた後
	/// </summary>
	protected override void Opened()
	{
		// タッチ
		CheckTouch();
		
		// 画像をロードしたら有効にする
		for (int i = 0; i < m_SpriteLoad.Count; i++) 
		{
			// Because of short-circuit evaluation, NotifyBlitComplete is only asked about sprites
			// whose load has finished.
			if (m_SpriteLoad[i].IsLoadComplete() &&
			    DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_SpriteLoad[i])) 
			{
				m_SpriteLoad[i].GetComponent<Renderer>().enabled = true;
				m_SpriteLoad.RemoveAt(i);
				// This steps back after RemoveAt so the element that shifted into slot i is not
				// skipped.
				i--;
			}
		}

	}

	/// <summary>
	/// ダイアログの終了開始
	/// </summary>
	protected override void StartClose()
	{
		
	}

	/// <summary>
	/// ダイアログの終了中
	/// </summary>
	protected override void Close()
	{
		
	}

	/// <summary>
	/// ダイアログの終了後
	/// </summary>
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	//ボタンから手を離した
	public override void ButtonReleased(ButtonManager iButton)
	{
		// The button is matched by its GameObject name. The dialog is closed by its own name.
		if ("CloseButton" == iButton.name)
		{
			UIController.CloseDialog(name, null);
		}
	}

	/// <summary>
	/// イベント施設情報を表示する
	/// </summary>
	public void SetHelp(ItemList item)
	{
		FacilityDecoCsv.InnerClass csv = GameController.GetFacilityDecoParam(item);
		if(csv == null)
		{
			// An item with no facility row leaves the sprites exactly as they were.
			return;
		}

		

		if(MainDecoSprite != null)
		{
			// Any pending load is cancelled before the new item's sprite is assigned and loaded.
			MainDecoSprite.CancelLoad();
			SpriteUtility.SetItemSprite3(MainDecoSprite, csv.MainDeco, ItemMaterialType.Default);
			MainDecoSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL3D);  // メインデッコ
            MainDecoSprite.GetComponent<Renderer>().enabled = false;
			m_SpriteLoad.Add(MainDecoSprite);
		}
		if(SubDecoSprite != null)
		{
			ItemList[] li = csv.GetSubDeco();
			// Only as many sprites as both the dialog and the row provide are filled. Extra sprite
			// slots keep their previous content.
			for(int i = 0; i < SubDecoSprite.Length && i < li.Length; i++)
			{
				SubDecoSprite[i].CancelLoad();
				SpriteUtility.SetItemSprite3(SubDecoSprite[i], li[i], ItemMaterialType.Default);
				SubDecoSprite[i].LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL3D);  // 追加家具
                SubDecoSprite[i].GetComponent<Renderer>().enabled = false;
				m_SpriteLoad.Add(SubDecoSprite[i]);
			}
		}
		
	}


	/// <summary>
	/// 課金ダイアログを表示できるかどうか
	/// </summary>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
