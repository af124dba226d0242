/*
 * Seed tutorial animation. Reset hides every item image and the popup, and sets both counters to
 * 8. Each Action step reveals one image, plays a wheat use effect on it, and counts down.
 */
using UnityEngine;

public class TutorialAnime_Seed : TutorialAnimeBase
{
	public GameObject[] m_Texture;	// アイテム画像
	public GameObject m_Popup;		// アイテムポップアップ
	public GameObject m_WheatIcon;		// 餌アイコン
	public GameObject m_PopupWheatIcon;	// 餌アイコン
	public TextMesh m_WheatCounter1;	// カタログ中のカウンター
	public TextMesh m_WheatCounter2;	// ポップアップ中のカウンター

	[SerializeField]
	private GameObject useItemSpritePrefab;

	int counter = 8;
	
	protected override void ResetAnimation()
	{
		base.ResetAnimation ();
		for(int i=0; i<(int)m_Texture.Length; i++)
		{
			// 画像無効化
			m_Texture[i].SetActive(false);
		}

		// カウンター初期化
		counter = 8;
		// The literal "8" must match the counter value set above.
		m_WheatCounter2.text = m_WheatCounter1.text = "8";

		// ポップアップ無効化
		m_Popup.SetActive(false);
		m_WheatIcon.SetActive(false);
		m_PopupWheatIcon.SetActive(true);
	}

	// アニメーションイベント
	private void Action(int i)
	{
		// i must be a valid index into m_Texture.
		GameObject obj = m_Texture[i];
		obj.SetActive(true);
		
		this.CreateUseItemAnimation(obj.transform.position, ItemList.WHEAT, obj.transform);
		// Pre-decrement shows the new value. After a reset the first Action shows 7 and the second
		// shows 6.
		m_WheatCounter2.text = m_WheatCounter1.text = string.Empty + (--counter);
	}

	// アニメーションイベント
	private void ActiveWheatIcon()
	{
		// Swaps the popup's icon for the catalog wheat icon and plays the popup tap sound.
		m_PopupWheatIcon.SetActive(false);
		m_WheatIcon.SetActive(true);

		// 効果音
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
	}
}
