/*
 * Shows a reward dialog with an item image and count, then pays out the reward when the dialog is
 * closed. SetItemInfo copies the item and count from a RockManager, sizes the image and count
 * background, and starts every child Animation. StartOpen disables the close collider, so
 * CloseButton presses are ignored until FinishEffects enables it again. On close, a coin reward is
 * added through PlayerController and a ruby reward reloads user data from WebRequest; then the
 * dialog closes and the cracker particles stop.
 */
using UnityEngine;

public class RockStarItemDialog : DialogBase
{

	public ItemIconSprite m_ItemSprite;	//ファイナルロック報酬の画像
	public Transform m_Crackers;	//クラッカー
	public BoxCollider m_CloseButton;	//クローズ可能にするかどうか
	public TextMeshHelper	m_ItemCountFont;	//アイテム数
	public exSpriteBorder	m_ItemCountBg;	//アイテム数の背景

	/// <summary>
	/// Set by SetItemInfo and read when the dialog closes, so SetItemInfo has to run before closing
	/// is enabled.
	/// </summary>
	private ItemList	m_Item;	//アイテム
	private int			m_ItemCount;	//アイテムの個数



	//--------------------------------------------
	//ロード後に表示しないエフェクトをCreateMeshしておく変数
	//--------------------------------------------
	[SerializeField]
	exSprite[] m_LoadSprites;

	/// <summary>
	/// Runs at the start of each open, so closing is locked again every time the dialog reopens.
	/// </summary>
	protected override void StartOpen()
	{
		//クローズ不可にしておく
		m_CloseButton.enabled = false;

		//エフェクトをCreateMeshしておく
		for(int i = 0;i < m_LoadSprites.Length;i++) { m_LoadSprites[i].CreateMeshIfNeeded(); }
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}


	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
		    case "CloseButton":
                {
                    // The collider's enabled flag is the close gate; any press before
                    // FinishEffects does nothing.
                    if(m_CloseButton.enabled)
                    {

                        // Only COIN and RUBY get a reward step here; any other item just closes
                        // the dialog.
                        switch(m_Item)
                        {
                            case ItemList.COIN:         //獲得したアイテムがコインかルビーかで処理を分ける
                                PlayerController.AddDummyMoney(m_ItemCount, true);
                                break;
                            case ItemList.RUBY:
                                WebRequest.sInstance.GetUserData(null, null, true);
                                break;

                        }


                        UIController.CloseDialog(name);
                        //クラッカー停止
                        HideClackerParticle();
                    }

                }
                break;
		}
	}

	public void SetItemInfo(RockManager rockStar)
	{
		m_Item = rockStar.m_RockStarItem;
		m_ItemCount = rockStar.m_RockStarItemCount;

		m_ItemCountFont.SetText(m_ItemCount.ToString());


		// The width grows by 20 for each digit past two. A count of 5 gives 120 + (1 - 2) * 20 =
		// 100, and 1234 gives 120 + 2 * 20 = 160.
		m_ItemCountBg.width = 120 + ((m_ItemCount.ToString().Length - 2) * 20 );

		//アイテム画像（大）
		m_ItemSprite.GetComponent<exSprite>().color = new Color(1,1,1);

		//アイテムを表示
		switch(m_Item)
		{
		    case ItemList.PINWHEELYELLOW:
		    case ItemList.PINWHEELORANGE:
		    case ItemList.PINWHEELRED:
		    case ItemList.PINWHEELPINK:
		    case ItemList.PINWHEELLIGHTPINK:
		    case ItemList.PINWHEELPURPLE:
		    case ItemList.PINWHEELBLUE:
		    case ItemList.PINWHEELLIGHTBLUE:
		    case ItemList.PINWHEELGREEN:
		    case ItemList.PINWHEELWHITE:
			    {
				    m_ItemSprite.SetSprite(m_Item,new Vector2(250,250));
			    }
			    break;
		    default:
			    {
				    m_ItemSprite.SetSprite(m_Item,new Vector2(300,300));
			    }
			    break;
		}

		m_ItemSprite.SetSprite(m_Item);

		//アニメーション設定
		StartAnimation(transform);
	}

	/// <summary>
	/// Re-enables the close collider that StartOpen disabled; until this runs, the CloseButton case
	/// in ButtonReleased ignores presses.
	/// </summary>
	public void FinishEffects()
	{
		m_CloseButton.enabled = true;
	}
		
	private void ShowClackerParticle()
	{
        UIController.sInstance.ShowClackerParticle(null);
	}

	private void HideClackerParticle()
	{
		UIController.sInstance.HideClackerParticle();
	}

	/// <summary>
	/// Walks the whole hierarchy under obj depth-first. Every descendant with an Animation plays
	/// its default clip by name, unless it is already playing.
	/// </summary>
	public void StartAnimation(Transform obj)
	{
		//再帰的にアニメーションをスタート
		foreach (Transform n in obj) {


			if (n.GetComponent<Animation> () != null) {
				AnimationClip a = n.GetComponent<Animation>().clip;

				if(n.GetComponent<Animation>().isPlaying != true) { n.GetComponent<Animation>().Play(a.name); }
			}

			StartAnimation (n);
		}
	}

	private void PlayDrumroll()
	{
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLLSHORT, -1);
	}

	/// <summary>
	/// Returns false, so this dialog counts as one that does not spend money.
	/// </summary>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
