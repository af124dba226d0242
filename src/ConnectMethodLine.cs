/*
 * Shows an invitation dialog that shares a link built from the player's user id through LINE, a
 * Facebook feed post or the clipboard. Start takes the id from PlayerController and, if it is not
 * positive, fetches it from the server; success shows the LINE panel and failure shows the retry
 * panel. m_TouchOKFlag keeps button handling off while that request is pending. When the Facebook
 * function is enabled, the Facebook button is shown and the buttons are laid out in three slots
 * instead of two.
 */
using UnityEngine;
using ex2D;
using ex2D.Toon;
using Facebook.Unity;

public class ConnectMethodLINE : DialogBase
{
	public GameObject LineObjects;

	public GameObject RetryObjects;

	public GameObject m_LineButton;

	public GameObject m_CopyButton;

	public GameObject m_FacebookButton;

	/// <summary>
	/// User id put into every invitation URL; zero or negative means it is not known yet and must
	/// be fetched.
	/// </summary>
	private int m_UserId;

	/// <summary>
	/// Gates CheckTouch in Update; it is set true on both the success and the failure path so the
	/// dialog never stays untouchable.
	/// </summary>
	private bool m_TouchOKFlag;

	// Use this for initialization
	protected override void Start()
	{
		base.Start();

		m_UserId = PlayerController.GetUserId();

		// With no valid local id, touches stay disabled until the server callback sets the flag.
		if (m_UserId <= 0)
		{
			GetUserId();
		}
		else
		{
			m_TouchOKFlag = true;

			LineObjectsUISet();
		}

		Debug.Log(m_UserId);

		// Only x is changed and y and z are kept: with Facebook the buttons sit at -150, 120 and
		// 270 (copy, LINE, Facebook), without it at -90 and 190 (copy, LINE).
		if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.FB_FUNCTION))
		{
			m_FacebookButton.SetActive(true);
			m_CopyButton.transform.localPosition = new Vector3(-150, m_CopyButton.transform.localPosition.y, m_CopyButton.transform.localPosition.z);
			m_LineButton.transform.localPosition = new Vector3(120, m_LineButton.transform.localPosition.y, m_LineButton.transform.localPosition.z);
			m_FacebookButton.transform.localPosition = new Vector3(270, m_FacebookButton.transform.localPosition.y, m_FacebookButton.transform.localPosition.z);
		}
		else
		{
			m_FacebookButton.SetActive(false);
			m_CopyButton.transform.localPosition = new Vector3(-90, m_CopyButton.transform.localPosition.y, m_CopyButton.transform.localPosition.z);
			m_LineButton.transform.localPosition = new Vector3(190, m_LineButton.transform.localPosition.y, m_LineButton.transform.localPosition.z);
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
		if (m_TouchOKFlag)
		{
			CheckTouch();
		}

		// Escape is checked outside the touch flag, so the dialog can be closed even while the id
		// request is pending.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Close();
		}
	}

	/// <summary>
	/// Asynchronous; exactly one of the two callbacks decides which panel appears.
	/// </summary>
	public void GetUserId()
	{
		WebRequest.sInstance.GetUserData((UserMyModel result) =>
		{
			SuccessAction(result);
		},
		() =>
		{
			FailedActtion();
		},
		false);
	}

	public void SuccessAction(UserMyModel result)
	{
		// The fetched id replaces m_UserId and is used for all later invitation links.
		m_UserId = result.my.id;

		if (PlayerController.GetUserId() <= 0)
		{
		}

		m_TouchOKFlag = true;

		LineObjectsUISet();
	}

	/// <summary>
	/// Touches are re-enabled so the retry button shown here can be pressed.
	/// </summary>
	public void FailedActtion()
	{
		m_TouchOKFlag = true;

		RetryObjectsUISet();
	}

	public void LineObjectsUISet()
	{
		Debug.Log("userId:" + m_UserId);

		LineObjects.SetActive(true);
		RetryObjects.SetActive(false);
	}

	public void RetryObjectsUISet()
	{
		LineObjects.SetActive(false);
		RetryObjects.SetActive(true);
	}

	public void PostLine()
    {
		// Argument 0 of the template is the LINE-type invitation URL and argument 1 is the fixed
		// download address.
		string postStr = string.Format(GameString.GetString("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl(m_UserId.ToString(),MatchingType.Line),"http://download.example/download/qrcode/");
		Debug.Log("poststr:"+ postStr);
		Native.PostLine(postStr);
	}

	public void PostFacebook()
	{
		// When logged out, PostFacebook registers itself as the login callback, clearing earlier
		// handlers first so that it runs once; after login it re-enters and takes the posting
		// branch.
		if (!FB.IsLoggedIn)
		{
			FacebookManager.Instance.CallOnLoggdIn = null;
			FacebookManager.Instance.CallOnLoggdIn += PostFacebook;
			FacebookManager.Instance.OnLoginFail = null;
			FacebookManager.Instance.OnLoginFail += (string error, string result) =>
			{
			};
			FacebookManager.Login();
		}
		else
		{
			string linkCaption = GameString.GetString("FRIEND_ISLAND_FACEBOOK_INVITE_CAPTION");
			string linkName = GameString.GetString("FRIEND_ISLAND_FACEBOOK_INVITE_NAME");
			string picUrl = GameString.GetString("FRIEND_ISLAND_FACEBOOK_INVITE_PIC_URL");
			string linkUrl = LINEMatching.GetInvitationUrl(m_UserId.ToString(),MatchingType.Facebook);
			string linkDescription = GameString.GetString("FRIEND_ISLAND_FACEBOOK_INVITE_DESCRIPTION");

			FacebookManager.Instance.Feed(linkCaption, linkName, picUrl, linkUrl, linkDescription, OnFeedShereCallBack);

			Debug.Log("linkCaption:" + linkCaption + ", linkName: " + linkName +", picUrl: " + picUrl + ", linkUrl: " + linkUrl + ", linkDescription: " + linkDescription);
		}
	}

	/// <summary>
	/// Only logs the outcome: a null result or a non-null Error is logged as an error, anything
	/// else as success.
	/// </summary>
	void OnFeedShereCallBack(Facebook.Unity.IShareResult result)
	{
		if (result == null)
		{
			Debug.LogError("OnSharePictureCallback result is NULL");
			return;
		}

		if (result.Error != null)
		{
			Debug.LogError("OnSharePictureCallback error: " + result.Error);
			return;
		}

		Debug.Log("OnSharePictureCallback success!!!");
	}

	protected override void StartOpen()
	{
		MoveFriendIslandDialog.SetCatPosition(gameObject.transform.position.z, -5.0f);
	}

	/// <summary>
	/// Restores the cat position that StartOpen shifted, then hides the dialog.
	/// </summary>
	protected override void FinishClose()
	{
		MoveFriendIslandDialog.ResetCatPosition();

		gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "LINEButton":
				PostLine();
				break;

			case "FBButton":
				PostFacebook();
				break;

			case "CopyButton":

				Debug.Log("copy");

				// Uses the same template as PostLine, but with a MatchingType.None URL; the text
				// is copied to the clipboard and confirmed with an OK dialog.
				string postStr = string.Format(GameString.GetString("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl(m_UserId.ToString(),MatchingType.None), "http://download.example/download/qrcode/");
				Native.CopyText(postStr);

				UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("FRIEND_INVITE_COPY_TEXT"));
					break;

			case "RetryButton":
				// Touches stay off until the new request resolves, which blocks repeated retries
				// in the meantime.
				m_TouchOKFlag = false;
				GetUserId();
				break;

			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	private void CheckInstallLine()
	{
		m_LineButton.SetActive(Native.checkInstallPackage("jp.naver.line.android"));
	}
}
