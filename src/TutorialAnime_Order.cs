/*
 * Drives the order tutorial animation. It swaps between the order icon and the label, shows a
 * counter in two text meshes, and plays tap sounds.
 */
using UnityEngine;

//チュートリアルアニメーション
public class TutorialAnime_Order : TutorialAnimeBase
{
	public GameObject m_icon;			//お題アイコン
	public GameObject m_label;			//お題文字
	public TextMesh counter1;
	public TextMesh counter2;
    public TextMeshHelper title;
	
	void SetCounter(int n)
	{
		// Both counters always show the same number.
		counter2.text = counter1.text = string.Empty + n;
        title.SetTextByKeyString("NORMAL_MEMO_TITLE", true, string.Empty);
	}
	
	protected override void ResetAnimation()
	{
		base.ResetAnimation ();
		// Resetting returns to 3 with the label visible; DeactiveIcon later lowers the count to 2.
		SetCounter (3);
		m_icon.SetActive (false);
		m_label.SetActive (true);
	}
	
	void ActiveIcon()
	{
		m_icon.SetActive (true);
		m_label.SetActive (false);
		EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.PopUpTap);
	}
	
	void DeactiveIcon()
	{
		m_icon.SetActive (false);
		m_label.SetActive (true);
		SetCounter (2);
	}
	
	void PlayBasketSE()
	{
		EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.BasketTap);
	}
}
