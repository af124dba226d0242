using System;
using UnityEngine;

/// <summary>
/// おさかな図鑑 達成受け取りダイアログ.
/// </summary>
public class CustomerBookAchieveAcceptDialog : DialogBase
{
	#region enum

	/// <summary>
	/// Accept and AcceptFirst differ only in message text; both show the reward image and play the
	/// reward sound.
	/// </summary>
	public enum Type
	{
		Accept,
		AcceptFirst,
		Exist,
		NetworkError,
	}

	#endregion //enum

	private TextMeshHelper m_Message;
	private GameObject m_AcceptObject;
	private GameObject m_ExistObject;
	private GameObject m_NetworkErrorObject;
	private Action m_OnFinishClose;

	/// <summary>
	/// Start open.
	/// </summary>
	protected override void StartOpen()
	{
	}

	/// <summary>
	/// Open.
	/// </summary>
	protected override void Open()
	{
	}

	/// <summary>
	/// Finish open.
	/// </summary>
	protected override void FinishOpen()
	{
	}

	/// <summary>
	/// Opened this instance.
	/// </summary>
	protected override void Opened()
	{
		// Touch is only checked in the fully opened state, so buttons ignore taps during open and
		// close animations.
		this.CheckTouch();
	}

	/// <summary>
	/// Start close.
	/// </summary>
	protected override void StartClose()
	{
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	protected override void Close()
	{
	}

	/// <summary>
	/// Finish close.
	/// </summary>
	protected override void FinishClose()
	{
		// The callback runs before deactivating, letting the caller react once the dialog has
		// finished closing.
		if (this.m_OnFinishClose != null)
		{
			this.m_OnFinishClose();
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Buttons the released.
	/// </summary>
	/// <param name="iButton">I button.</param>
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
		}
	}

	/// <summary>
	/// SetUp.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="onFinish">On finish.</param>
	public void SetUp(Type type, Action onFinish)
	{
		if (this.m_Message == null)
		{
			this.m_Message = this.transform.FindChild("MessageText").GetComponent<TextMeshHelper>();
		}

		if (this.m_AcceptObject == null)
		{
			this.m_AcceptObject = this.transform.FindChild("AchieveAccept").gameObject;
		}

		if (this.m_ExistObject == null)
		{
			this.m_ExistObject = this.transform.FindChild("AchieveExist").gameObject;
		}

		if (this.m_NetworkErrorObject == null)
		{
			this.m_NetworkErrorObject = this.transform.FindChild("AchieveNetworkError").gameObject;
		}

		// Replaces any earlier callback; null means nothing runs on close.
		this.m_OnFinishClose = onFinish;

		// 報酬獲得文言変更.
		string messageKeyString;
		switch (type)
		{
			case Type.Accept:
			{
				messageKeyString = "NYANKODIC_CLEAR";
				break;
			}
			case Type.AcceptFirst:
			{
				messageKeyString = "NYANKODIC_CLEAR_FIRST";
				break;
			}
			case Type.Exist:
			{
				messageKeyString = "FISHING_ACHIEVE_EXIST";
				break;
			}
			// Any value other than the three above, NetworkError included, shows the error
			// message.
			default:
			{
				messageKeyString = "FISHING_ACHIEVE_ERROR";
				break;
			}
		}
		this.m_Message.SetTextByKeyString(messageKeyString);
		this.m_AcceptObject.SetActive(type == Type.Accept || type == Type.AcceptFirst);		// 獲得画像.
		this.m_ExistObject.SetActive(type == Type.Exist);									// 前獲得済み画像.
		// Exactly one image group is visible for any given type.
		this.m_NetworkErrorObject.SetActive(type == Type.NetworkError);						// 通信エラー画像.

		// 報酬受け取りSE.
		if (type == Type.Accept || type == Type.AcceptFirst)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet);
		}
	}

	/// <summary>
	/// Is money enable.
	/// </summary>
	/// <returns><c>true</c>, if money enable was ised, <c>false</c> otherwise.</returns>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
