/*
 * Same flow as the seed animation, but with astragalus as the item and a starting count of 4.
 * Reset hides the images and the popup, and each Action reveals one image with a use effect and
 * counts down.
 */
using UnityEngine;

public class TutorialAnime_Seed2: TutorialAnimeBase
{
	public GameObject[] m_Texture;	// アイテム画像
	public GameObject m_Popup;		// アイテムポップアップ
	public GameObject m_Icon;		// 餌アイコン
	public GameObject m_PopupIcon;	// 餌アイコン
	public TextMesh m_WheatCounter1;	// カタログ中のカウンター
	public TextMesh m_WheatCounter2;	// ポップアップ中のカウンター

	[SerializeField]
	private GameObject useItemSpritePrefab;
	
	int counter = 4;
	
	protected override void ResetAnimation()
	{
		base.ResetAnimation ();
		for(int i=0; i<(int)m_Texture.Length; i++)
		{
			// 画像無効化
			m_Texture[i].SetActive(false);
		}
		
		// カウンター初期化
		counter = 4;
		// Both text meshes are written from counter, so they show 4 after a reset.
		m_WheatCounter2.text = m_WheatCounter1.text = string.Empty + counter;
		
		// ポップアップ無効化
		m_Popup.SetActive(false);
		m_Icon.SetActive(false);
		m_PopupIcon.SetActive(true);
	}
	
	// アニメーションイベント
	private void Action(int i)
	{
		// i must be a valid index into m_Texture.
		GameObject obj = m_Texture[i];
		obj.SetActive(true);

		this.CreateUseItemAnimation(obj.transform.position, ItemList.ASTRAGALUS, obj.transform);
		// Pre-decrement shows the new value: from 4 the first Action shows 3, then 2.
		m_WheatCounter2.text = m_WheatCounter1.text = string.Empty + (--counter);
	}
	
	// アニメーションイベント
	private void ActiveWheatIcon()
	{
		// Shows the catalog icon, hides the popup icon, then plays the tap sound.
		m_Icon.SetActive(true);
		m_PopupIcon.SetActive(false);
		
		// 効果音
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
	}
}
