/*
 * Dialog for a broken rod. SetUp sets the rod's broken image and stores a callback, and the close
 * button asks UIController to close the dialog. FinishClose runs the callback once, clears it and
 * hides the object.
 */
using UnityEngine;
using System;

public class FishingBrokenDialog : DialogBase {
	
	//直ったときのアイコン差し替え部のｺﾝﾎﾟｰﾈﾝﾄ
	[SerializeField]
	private exSprite m_RodIcon;
	
	//テキストメッシュ?
	[SerializeField]
	private TextMeshHelper m_Price;

	//直す時に再生する音のＳＥ
	[SerializeField]
	private SoundManager.SE m_OpenSE;

	[SerializeField]
	private exAtlas m_Atlas;

	private ItemList m_RodItem = ItemList.NONE;
	
	private Action m_Callback;

	#region DialogStart/Close

	protected override void StartOpen(){
		
	}
	
	protected override void Open(){
		
	}
	
	protected override void FinishOpen(){
		
	}
	
	protected override void Opened(){
		// Touch handling starts only after opening has finished.
		this.CheckTouch();
	}
	
	protected override void StartClose(){
		
	}

	protected override void Close(){
		
	}
	
	protected override void FinishClose(){
		m_RodItem = ItemList.NONE;
		if(m_Callback != null){
			m_Callback();
			m_Callback = null;
		}
		gameObject.SetActive(false);
	}
	#endregion

	//クリックしたときのそれぞれのアクション
	public override void ButtonReleased(ButtonManager iButton){
		switch(iButton.name){
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			//釣り壊れ訴求
			if(!TutorialController.IsTutorialEnd("FishingRepairRod")){
				// Until the rod-repair tutorial has finished, closing also notifies it.
				Tutorial_FishingRepairRod.OnCloseCaution();
			}
			return;
	    }
	}

	//釣り竿情報系の初期化
	public void SetUp(ItemList rod, Action callback){
		// With NONE, the icon keeps its previous sprite, but the callback is still stored.
		if(rod != ItemList.NONE){
			SpriteUtility.SetSpriteFromName(m_RodIcon, FishingController.GetRodParam(rod).BreakImageKey, ItemMaterialType.Default);
		}
		m_Callback = callback;
	}

	//SEを返す
	public SoundManager.SE GetSE(){
		return m_OpenSE;
	}
	public override bool IsMoneyEnable(){
		return false;
	}

}
