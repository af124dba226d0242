/*
 * Shows the extended cruise ship's icon, with a sprite and scale chosen from the cruise ship level
 * that MapController reports for index 1. SetIcon, which UISet calls, cancels any pending load,
 * assigns the sprite and starts a high-priority dynamic load with the MeshRenderer hidden. Update
 * then polls every third frame and turns the renderer back on once the sprite has loaded and the
 * dynamic atlas confirms its blit. The icon therefore stays invisible until that polling succeeds.
 */
using UnityEngine;

public class ExtendCruiseShipIconManager : MonoBehaviour {
	/// <summary>延長遊覧船アイコン</summary>
	public exSprite	m_ExtendCruiseShipIcon;

	/// <summary>延長遊覧船を使ったマップ情報を詰めておく</summary>
	static public Vector2[] ExtendCruiseShipIconScale = new Vector2[] {
		new Vector2(2, 2),
		new Vector2(2, 2),
		new Vector2(2, 2),
		new Vector2(2, 2),
		new Vector2(2, 2),
	};
	
	/// <summary>延長遊覧船アイコンのセット</summary>
	public void UISet() {
		this.SetIcon();
	}

	/// <summary>アイコンの当たり判定を削除</summary>
	public void DissableButton() {
		Collider col = this.GetComponent<Collider>();
		if (col != null) {
		 	col.enabled = false;
		}
		ButtonManager btn = this.GetComponent<ButtonManager>();
		if (btn != null) {
			btn.enabled = false;
		}
	}

	/// <summary>延長遊覧船は場所によって表示しない</summary>
	public void SetHide() {

	}

	/// <summary>延長遊覧船アイコンが表示できるまで更新</summary>
	void Update() {
		exSprite spr = this.m_ExtendCruiseShipIcon;
		// Checking only when frameCount is a multiple of 3 spreads the load polling out, so the
		// check runs on a third of the frames.
		if( 0 == Time.frameCount%3 ) {
			if(	spr.IsLoadComplete() &&
		 		DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( spr ) ) {
					
				spr.GetComponent<Renderer>().enabled = true;
			}
		}
	}

	/// <summary>延長遊覧船アイコンのセット</summary>
	public void SetIcon() {
		// アイコン表示情報のセット
		CruiseShipInfo.KIND iconLv = MapController.GetCruiseShipLevel(1);
		Vector2 scale = Vector2.one;
		// NONE falls back to index 0 so that the scale lookup below has a valid slot; any other
		// level uses its enum value as the index.
		int levelIndex = iconLv != CruiseShipInfo.KIND.NONE ? (int)iconLv: 0;

		string spriteName = string.Empty;
		switch(iconLv) {
		
		case CruiseShipInfo.KIND.NONE:
			// 使われるはずがない
			spriteName = "secondship1_2_item";
			break;
			
		case CruiseShipInfo.KIND.LEVEL_01:
			// 使われるはずがない
			spriteName = "secondship1_2_item";
			break;
			
		case CruiseShipInfo.KIND.LEVEL_02:
			spriteName = "secondship1_item";
			break;
		case CruiseShipInfo.KIND.LEVEL_03:
			spriteName = "secondship2_item";
			break;
		case CruiseShipInfo.KIND.LEVEL_04:
			spriteName = "secondship3_item";
			break;
		case CruiseShipInfo.KIND.LEVEL_05:
			spriteName = "secondship3_item";
			break;
		}
		
		// 表示の準備
		exSprite spr = m_ExtendCruiseShipIcon;
		exAtlas	atlas = spr.atlas;
		
		// The scale array has five entries, so levelIndex must stay between 0 and 4 for this
		// lookup.
		spr.scale = ExtendCruiseShipIconScale[levelIndex];

		// Any earlier load is cancelled first, so that a load still running for the previous
		// sprite cannot finish after the new one is assigned.
		spr.CancelLoad();
		spr.SetSprite(atlas, atlas.GetIndexByName(spriteName), false);
		spr.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
		// The icon is hidden here and is shown again only by Update, once loading and blitting are
		// both reported complete.
		spr.GetComponent<MeshRenderer>().enabled = false;
	}
}
