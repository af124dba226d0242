/*
 * Shows a traveler character's island, with a like button, a button to travel to that island and a
 * hint panel. Initialize must run first, since it stores the character, reads its TravelerParam
 * and sets the text and the like icon. A like sends a request and locks closing and the icon until
 * the answer arrives or the reward delay ends; any reward is then shown through LateAction. The
 * completion callback runs when closing starts.
 */
using Drarivan;
using UnityEngine;

public class OtherTravelerDialog : DialogBase
{
	private enum ButtonType
	{
		GotoIslandBtn,
		LikeBtn,
		ShowHintBtn,
		HideHintBtn
	}

	[SerializeField]
	private TextMeshHelper m_text;

	[SerializeField]
	private exSprite m_likeIcon;

	[SerializeField]
	private BoxCollider m_likeIconCollider;

	[SerializeField]
	private EllipsoidParticleEmitter m_particle;

	private Character m_target;

	private System.Action m_onComplete;

	private TravelerParam m_targetParam;

	[SerializeField]
	private GameObject m_HintUI;

	/// <summary>
	/// Casts the character's SubParam to TravelerParam and its model to TravelerCharaModel. The
	/// island name is wrapped in a color tag, and the speech's second argument is empty.
	/// </summary>
	public void Initialize(Character _chara, System.Action _onComplete)
	{
		m_target = _chara;
		m_onComplete = _onComplete;
		m_targetParam = (TravelerParam)m_target.SubParam;
		TravelerCharaModel travelerCharaModel = (TravelerCharaModel)m_targetParam.GetParam();
		SetLikeIcon(m_targetParam.CanLike());
		m_text.SetText(string.Format(GameString.GetString("TRAVELER_SPEECH"), "<color=#FA4C65>" + travelerCharaModel.islandName + "</color>", string.Empty));
	}

	public override void ButtonReleased(ButtonManager _btn)
	{
		// While a like is pending, every button, close included, is ignored.
		if (!m_canClose)
		{
			return;
		}
		if (_btn.name == "CloseButton" && m_canClose)
		{
			CloseDialog();
			return;
		}
		// Buttons other than close are matched by ButtonNo, so their values must follow the order
		// of ButtonType, starting from 0 for GotoIslandBtn.
		ButtonType buttonNo = (ButtonType)_btn.ButtonNo;
		switch (buttonNo)
		{
		case ButtonType.GotoIslandBtn:
		{
			TravelerCharaModel tempParam = (TravelerCharaModel)m_targetParam.GetParam();
			// Asks before leaving. On yes it moves to the island by its ID with a detail model
			// holding the island name and like count; on no it does nothing.
			UIController.OpenYesNoDialog2(string.Format(GameString.GetString("TRAVELER_CHECK_GO"), "<color=#FA4C65>" + tempParam.islandName + "</color>"), GameString.GetString("GO_YES"), GameString.GetString("GO_NO"), delegate
			{
				FriendListDetailModel friendListDetailModel = new FriendListDetailModel();
				friendListDetailModel.name = tempParam.islandName;
				friendListDetailModel.likeCount = (int)tempParam.likeCount;
				FriendIslandController.MoveIsland(tempParam.islandID.ToString(), friendListDetailModel, false);
			}, delegate
			{
			});
			break;
		}
		case ButtonType.LikeBtn:
			// At the like limit, only a caution is shown near the icon.
			if (!m_targetParam.CanLike())
			{
				ShowLikeLimit();
				break;
			}
			// Closing and the like icon are locked until the answer comes, or with a reward until
			// its delay finishes.
			m_canClose = false;
			m_particle.gameObject.SetActive(true);
			m_likeIconCollider.enabled = false;
			{
				TravelerCharaModel travelerCharaModel = (TravelerCharaModel)m_targetParam.GetParam();
				WebRequest.sInstance.ReqTravelerGood(travelerCharaModel.id, delegate(System.Collections.Generic.List<Drarivan.Models.ItemRewardModel> data)
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.TRAVELER_LIKE);
					// On success the like is recorded and the icon is switched to the sprite that
					// matches whether another like is allowed.
					m_targetParam.SetLike();
					SetLikeIcon(m_targetParam.CanLike());
					if (data != null && data.Count > 0)
					{
						// The first reward is shown after a 1.5 s delay, so the particle effect
						// can play. With no reward, the icon and the dialog are unlocked at
						// once.
						StartCoroutine(LateAction(1.5f, data[0]));
					}
					else
					{
						m_likeIconCollider.enabled = true;
						m_particle.gameObject.SetActive(false);
						m_canClose = true;
					}
					m_target.SetStateParam(CharacterState_GotoUI.ActionType.Good);
				}, delegate(Error error)
				{
					// On failure the icon is restored to its likable sprite and closing is
					// unlocked.
					UIController.OpenNetworkErrorDialog();
					m_particle.gameObject.SetActive(false);
					SetLikeIcon(true);
					m_likeIconCollider.enabled = true;
					m_canClose = true;
				});
			}
			break;
		case ButtonType.ShowHintBtn:
			m_HintUI.SetActive(true);
			break;
		case ButtonType.HideHintBtn:
			m_HintUI.SetActive(false);
			break;
		}
	}

	private void ShowLikeLimit()
	{
		TouchController.sInstance.CreateUICaution(m_likeIcon.transform, GameString.GetString("TRAVELER_LIKE_LIMIT_TEXT"), new Color(0.11f, 0.32f, 0.36f, 1f), LIKE_DISABLE_POS);
	}

	/// <summary>
	/// Offset passed to the like-limit caution.
	/// </summary>
	private readonly Vector3 LIKE_DISABLE_POS = new Vector3(295f, 50f, 0f);

	private bool m_canClose = true;

	/// <summary>
	/// After the delay, unlocks the dialog and the icon, then shows the reward. A treasure item is
	/// added to the player's count, and the dictionary is updated, only when the treasure dialog's
	/// callback runs.
	/// </summary>
	private System.Collections.IEnumerator LateAction(float _time, Drarivan.Models.ItemRewardModel _item)
	{
		yield return new WaitForSeconds(_time);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart);
		m_canClose = true;
		m_likeIconCollider.enabled = true;
		m_particle.gameObject.SetActive(false);
		if (EL_Singleton<TravelerController>.GetInstance().IsTreasureItem(_item.item))
		{
			string text = string.Format(GameString.GetString("TRAVELER_PRESENT_TREASURE"), GameString.GetString(ItemNameCache.ToStringCache(_item.item)));
			UIController.OpenGetTreasure(_item.item, text, delegate
			{
				PlayerController.AddItemCount(_item.item, _item.itemCount);
				EL_Singleton<TravelerController>.GetInstance().UpdateDictionary();
				Tutorial_TravelerDictionary.OnGetDictionaryItem();
			});
		}
		else
		{
			string text = string.Format(GameString.GetString("TRAVELER_GET_ITEM"), GameString.GetString(ItemNameCache.ToStringCache(_item.item)));
			UIController.OpenGetItemDialog(_item.item, text);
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

	public void CloseDialog()
	{
		UIController.CloseDialog(name);
	}

	/// <summary>
	/// Runs the callback from Initialize when closing starts, not after the dialog is hidden.
	/// </summary>
	protected override void StartClose()
	{
		if (m_onComplete != null)
		{
			m_onComplete();
		}
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// Picks the "Suteki_before" sprite when a like is possible and "Suteki_after" otherwise, both
	/// from the icon's own atlas.
	/// </summary>
	private void SetLikeIcon(bool isEnable)
	{
		if (isEnable)
		{
			m_likeIcon.SetSprite(m_likeIcon.atlas, m_likeIcon.atlas.GetGUIDByName("Suteki_before"));
		}
		else
		{
			m_likeIcon.SetSprite(m_likeIcon.atlas, m_likeIcon.atlas.GetGUIDByName("Suteki_after"));
		}
	}
}
