/*
 * Shows the shop icon for a shop level, with an option object, scale, background position and
 * sprite chosen by that level. UISet passes the highest shop level plus one. SetIcon first
 * deactivates every option object, then applies the per-level table entries for levels 0 to 4,
 * picks one of three atlas sprites and commits the sprite. Level 5 lies outside the tables: it
 * shows no option item and reuses the scale and background position of index 3. SetHide only
 * deactivates the option objects.
 */
using UnityEngine;

public class ExtendShopIconManager : MonoBehaviour {
	/// <summary>店アイコン</summary>
	public exSprite		m_ExtendShopIcon;
	/// 店レベルオプション
	public GameObject[]	m_OptionItem = new GameObject[5];

	public GameObject m_ShopBg;

	/// <summary>ExtendShopIconManagerを使ったマップ情報を詰めておく</summary>
	Vector3[] m_ExtendShopIconPosition = new Vector3[] {
		new Vector3(-15, 0, -1),
		new Vector3(-15, 0, -1),
		new Vector3(-25, 0, -1),
		new Vector3(-45, 0, -1),
		new Vector3(-60, 0, -1),
	};

	/// <summary>ExtendShopIconManagerを使ったマップ情報を詰めておく</summary>
	Vector2[] m_ExtendShopIconScale = new Vector2[] {
		new Vector2(0.8f, 0.8f),
		new Vector2(0.8f, 0.8f),
		new Vector2(0.7f, 0.7f),
		new Vector2(0.7f, 0.7f),
		new Vector2(0.6f, 0.6f),
	};
    private Vector3[] m_ShopBgPosition = new Vector3[] {
        new Vector3(50, 75, 1),
        new Vector3(50, 75, 1),
        new Vector3(35, 65, 1),
        new Vector3(35, 65, 1),
        new Vector3(35, 60, 1),
	};
	
	/// <summary>店設置のセット</summary>
	public void UISet() {
		// The +1 makes the displayed level the one after the current maximum.
		this.SetIcon( ShopLevelController.GetMaxShopLevel() + 1);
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

	/// <summary>店の非表示</summary>
	public void SetHide() {

		// Every entry of m_OptionItem must be assigned, or SetActive fails here.
		for(int i=0; i<m_OptionItem.Length; i++){
			m_OptionItem[i].SetActive(false);
		}
	}
	
	/// <summary>店レベルに応じて表示テクスチャを変える</summary>
	public void SetIcon(int shopLevel) {
		int i;
		for(i=0; i<m_OptionItem.Length; i++){
			m_OptionItem[i].SetActive(false);
		}
		
		// Levels outside 0 to 4 skip the table lookups, so none of the option items stays active.
		if(0 <= shopLevel && shopLevel < m_ExtendShopIconScale.Length) {
			m_OptionItem[shopLevel].SetActive(true);
			m_ExtendShopIcon.scale = m_ExtendShopIconScale[shopLevel];
		    m_ShopBg.transform.localPosition = m_ShopBgPosition[shopLevel];
		}

		// Levels 0 and 1 share the first sprite, levels 2 and 3 the second, and levels 4 and 5 the
		// third; other levels keep the current sprite.
		switch(shopLevel){
        case 0:
       	case 1:
			m_ExtendShopIcon.SetSprite(m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop0"), false);
			break;
        case 2:
       	case 3:
			m_ExtendShopIcon.SetSprite(m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop1"), false);
			break;
        case 4:
			m_ExtendShopIcon.SetSprite(m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop2"), false);
			break;
        case 5:
			m_ExtendShopIcon.SetSprite(m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName("OrderShop2"), false);
	        // Level 5 has no table entry, so it borrows the scale and background position of index
	        // 3.
	        m_ExtendShopIcon.scale = m_ExtendShopIconScale[3];
		    m_ShopBg.transform.localPosition = m_ShopBgPosition[3];
			break;
		}

		// Commits the sprite and scale changes made above.
		m_ExtendShopIcon.Commit();
	}
}
