/*
 * Shows a captured screenshot and lets the player share it to Twitter, Facebook or LINE. SetUp
 * positions the cat and UI for the current camera and puts the texture on a small and an enlarged
 * screenshot mesh. It sizes both meshes and their frames from the screen aspect and lays out the
 * SNS buttons; a null texture shows the capture-failed view instead. Share presses go through
 * Tweet, guarded by m_PressTweetButton, and the results come back through EndTweet. SetView keeps
 * exactly one of five views active and records it in m_curType, which the back and close buttons
 * read. Tapping the frame enlarges a copy with iTween, and tapping the copy resets it.
 */
using UnityEngine;
using System.Collections;
using System;

public class ScreenShotDialog : DialogBase
{
	public enum ShareType
	{
		None,
		Twitter,
		Facebook,
		Line,
	}

	private enum ScreenShotDialogType
	{
		ViewCapture,
		Success,
		InstallFailed,
		CaptureFailed,
		TweetFailed
	}

	[SerializeField]
	private GameObject				frame					= null;				// 縮小しているスクリーンショットの枠
	[SerializeField]
	private GameObject				enlargedFrame			= null;				// 拡大したスクショ枠

	[SerializeField]
	private Vector3					enlargedPhotoPoint		= new Vector3();	// 指定スクショ拡大位置
	/// <summary>
	/// ResetScaling puts the enlarged frame back at this local position.
	/// </summary>
	[SerializeField]
	private Vector3					currentEnlargedPhotoPosition
															= new Vector3();	// 現在のスクショの描写位置

	/// <summary>
	/// Fixed height of the screenshot mesh; the width follows the screen's aspect ratio.
	/// </summary>
	private readonly float			SCREEN_SHOT_BASE_HEIGHT	= 380f;				// スクショの基準となる高さ
	/// <summary>
	/// Added to both frame dimensions after they are divided by the frame's scale.
	/// </summary>
	private readonly float			FRAME_WIDE				= 20f;				// フレームの拡大率

	/// <summary>
	/// Blocks a second share press while one is running. Cleared by EndTweet, by the early failure
	/// paths, on Open and on FinishClose.
	/// </summary>
	private bool					m_PressTweetButton		= false;		// SNSボタンが押されたかどうか

	[SerializeField]
	private GameObject				m_captureView			= null;			// キャプチャ画面のView
	[SerializeField]
	private GameObject				m_successView			= null;			// 成功画面のView
	[SerializeField]
	private GameObject				m_installFailedView		= null;			// アプリがインストールされてないViewActive
	[SerializeField]
	private GameObject				m_captureFailedView		= null;			// キャプチャ失敗時のView
	[SerializeField]
	private GameObject				m_tweetFailedView		= null;			// ツイート失敗時のView
	[SerializeField]
	private GameObject[]			m_btnSNS				= null;			// SNSのボタン

	[SerializeField]
	private MeshRenderer			m_ScreenShot			= null;			// キャプチャ結果
	[SerializeField]
	private MeshRenderer			m_enlargedScreenShot	= null;			// スクリーンショットの拡大版
	[SerializeField]
	private exSpriteBorder			m_ScreenShotFrame		= null;			// スクリーンショットの枠
	[SerializeField]
	private exSpriteBorder			m_enlargedScreenShotFrame
															= null;			// 拡大されたスクリーンショットの枠
	[SerializeField]
	private TextMeshHelper			m_TweetTopText			= null;			// ツイート画面に出るトップテキスト
	[SerializeField]
	private ScreenPlacement			m_catCtrl				= null;			// 猫を動かすためのコントローラー
	[SerializeField]
	private ScreenPlacement			m_uiCtrl				= null;			// UIを動かすためのコントローラー
	[SerializeField]
	private Transform				m_speechTarget			= null;			// 吹き出しの表示位置
	[SerializeField]
	private Transform				m_speechLeft			= null;			// 吹き出しの左側のokとかNoとか書いてある方

	/// <summary>
	/// Source for PNG encoding in the Twitter and Facebook shares; cleared on close.
	/// </summary>
	private Texture2D				m_capture				= null;			// 保存したキャプチャ
	private ScreenShotDialogType	m_curType				= ScreenShotDialogType.ViewCapture;

	private static readonly float	SPEECH_LEFT_OFFSET_Y				= 130f;		// 吹き出し位置の調整
	/// <summary>
	/// With three buttons the x positions are -380, -140 and 100; with two they are -280 and -40.
	/// </summary>
	private static readonly float	SNS_THREE_BUTTON_OFFSET_X			= -380f;	// SNSの3つボタンで表示される場合の開始地点
	private static readonly float	SNS_TWO_BUTTON_OFFSET_X				= -280f;	// SNSの2つボタンで表示される場合の開始地点
	private static readonly float	SNS_BUTTON_INTERNAL					= 240f;		// ボタン同士の間隔


    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "ButtonBack":
            case "CloseButton":
                {
                    // From the two failure views, back or close returns to the capture view so the
                    // player can retry, instead of closing the dialog.
                    if (m_curType == ScreenShotDialogType.TweetFailed ||
                        m_curType == ScreenShotDialogType.InstallFailed)
                    {
                        SetView(ScreenShotDialogType.ViewCapture);
                    }
                    else
                    {
                        UIController.CloseDialogNonAnimation(name);
                    }
                    break;
                }
            case "ButtonTweet":  // twitterへ投稿する
                {
                    if (!m_PressTweetButton)
                    {
                        m_PressTweetButton = true;
                        Tweet(ShareType.Twitter);
                    }
                    break;
                }
            case "ButtonFacebook":
                {
                    if (!m_PressTweetButton)
                    {
                        m_PressTweetButton = true;
                        Tweet(ShareType.Facebook);
                    }
                    break;
                }
            case "ButtonLine":
                {
                    if (!m_PressTweetButton)
                    {
                        m_PressTweetButton = true;
                        Tweet(ShareType.Line);
                    }
                    break;
                }
            case "Frame":
                {
                    // Started by name, so renaming ScreenShotScaling breaks this call without a
                    // compile error.
                    StartCoroutine("ScreenShotScaling");
                    break;
                }
            case "EnlargedFrame":
                {
                    ResetScaling();
                    break;
                }
        }
    }

	protected override void Open() {
		m_PressTweetButton = false;
	}

	protected override void FinishOpen() {
	}

	protected override void Opened() {
		CheckTouch();
	}

	protected override void StartClose() {
	}

	protected override void Close() {
	}

	/// <summary>
	/// Releases the capture and its texture links and unlocks dialogs through IsLockDialog. It also
	/// clears the guard so the next open starts clean.
	/// </summary>
	protected override void FinishClose() {
		m_PressTweetButton = false;
		gameObject.SetActive(false);
		m_capture = null;
		m_ScreenShot.material.mainTexture = null;
		m_enlargedScreenShot.material = null;
		UIController.sInstance.IsLockDialog = false;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// 登録する文章とキャプチャの画像をセット
	/// </summary>
	public void SetUp(Texture2D texture)
	{
		// カメラの状態を取得
		UnityEngine.Camera cam = UICamera.Get();

		// 猫の位置を再セット
		m_catCtrl.m_Camera = cam;
		// UIの位置を再セット
		m_uiCtrl.m_Camera = cam;
		// 猫の位置を再セット
		m_catCtrl.Reposition();
		// UIの位置を再セット
		m_uiCtrl.Reposition();

		// 吹き出しの位置調整
		m_speechLeft.position = new Vector3(	m_speechLeft.position.x,
												m_speechTarget.position.y + SPEECH_LEFT_OFFSET_Y,
												m_speechLeft.position.z);

		// A null texture returns before the texture, sizing and button layout steps, so those keep
		// their previous state.
		if (texture == null) {
			SetView(ScreenShotDialogType.CaptureFailed);
			return;
		}

		m_capture = texture;

		// 画像をスクリーンショットに適応
		m_ScreenShot.material.mainTexture = texture;
		// Both meshes use the small screenshot's material, so they show the same texture.
		m_enlargedScreenShot.material = m_ScreenShot.material;

		// 画像の比率計算
		float height = SCREEN_SHOT_BASE_HEIGHT;
		// For a 1920x1080 screen, width = 1920 / 1080 * 380 ≈ 675.6 and height = 380.
		float width = ((float)Screen.width / (float)Screen.height) * SCREEN_SHOT_BASE_HEIGHT;

		// スクリーンショットの画面を調整
		m_ScreenShot.transform.localScale = new Vector3(width, height, 1f);
		// The enlarged mesh is one unit larger on each axis than the small one.
		m_enlargedScreenShot.transform.localScale = new Vector3(width + 1, height + 1, 1f);

		// Both frame dimensions are divided by the x scale. With a scale of 2, the width becomes
		// 675.6 / 2 + 20 = 357.8.
		float scale = m_ScreenShotFrame.scale.x;

		m_ScreenShotFrame.width = width / scale + FRAME_WIDE;
		m_ScreenShotFrame.height = height / scale + FRAME_WIDE;
		m_enlargedScreenShotFrame.width = width / scale + FRAME_WIDE;
		m_enlargedScreenShotFrame.height = height / scale + FRAME_WIDE;

		// ツイート画面に出るのメッセージ
		m_TweetTopText.SetTextByKeyString("TWITTER_CONFIRM_TOP_TEXT", true, string.Empty);

		// キャプチャ画像表示
		SetView(ScreenShotDialogType.ViewCapture);

		//FB機能が有効ならFBボタンを含めて表示し、無効ならFBボタンを隠して他のボタンを詰める。
		if( FunctionController.I.HasPrefsAccessorFunction( FunctionType.FB_FUNCTION ) )
		{
			//FB表示
			for( int i = 0; i < m_btnSNS.Length; i++ )
			{
				m_btnSNS[i].SetActive( true );
				// Buttons are placed in array order, 240 apart starting at -380, whatever their
				// names.
				m_btnSNS[i].transform.localPosition = new Vector3( SNS_THREE_BUTTON_OFFSET_X + (SNS_BUTTON_INTERNAL * i), m_btnSNS[i].transform.localPosition.y, m_btnSNS[i].transform.localPosition.z );
			}
		}
		else
		{
			//FB非表示
			int visibleButtonIndex = 0;
			// visibleButtonIndex counts only the shown buttons, so the rest pack from -280 with no
			// gap where Facebook was.
			for( int i = 0; i < m_btnSNS.Length; i++ )
			{
				if( m_btnSNS[i].name.Contains( "Facebook" ) )
				{
					m_btnSNS[i].SetActive( false );
				}
				else
				{
					m_btnSNS[i].SetActive( true );
                    m_btnSNS[i].transform.localPosition = new Vector3(SNS_TWO_BUTTON_OFFSET_X + (SNS_BUTTON_INTERNAL * visibleButtonIndex), m_btnSNS[i].transform.localPosition.y, m_btnSNS[i].transform.localPosition.z);
					++visibleButtonIndex;
				}
			}
		}
	}

	// スクリーンが拡大する
	public IEnumerator ScreenShotScaling() {
        // Waits for the end of the frame before swapping the frames and again before tweening, so
        // the enlarged frame is active for a frame before the tweens start.
        yield return new WaitForEndOfFrame();

        float enlargedPhotoWidth	= 2f;
		float enlargedPhotoHeight	= 2f;

		enlargedFrame.SetActive(true);
		frame.SetActive(false);

		yield return new WaitForEndOfFrame();

		// Both tweens run for 0.5 seconds. The move uses local coordinates, and the scale target
		// is 2 on x and y.
		iTween.MoveTo(enlargedFrame, iTween.Hash("x", enlargedPhotoPoint.x, "y", enlargedPhotoPoint.y, "time", 0.5f, "islocal", true));
        iTween.ScaleTo(enlargedFrame, iTween.Hash("x", enlargedPhotoWidth, "y", enlargedPhotoHeight, "time", 0.5f));
	}

	// スクリーンを元のサイズへ戻す
	public void ResetScaling() {

		frame.SetActive(true);

		// スクリーンの移動中だった場合は、消滅させる
		if (enlargedFrame.transform.GetComponent<iTween>() != null) {
			iTween[] iTweens = enlargedFrame.transform.GetComponents<iTween>();

			foreach(iTween item in iTweens) {
				Destroy(item);
			}
		}

		enlargedFrame.transform.localPosition	= currentEnlargedPhotoPosition;
		enlargedFrame.transform.localScale		= new Vector3(1f,1f,1f);

		enlargedFrame.SetActive(false);
	}

	/// <summary>
	/// 選択したSNSへ投稿を行う
	/// </summary>
	/// <param name="type"></param>
	public void Tweet(ShareType type) {
		switch (type) {
			case ShareType.Twitter:
				try {
					string tweettext		= SetTweetText();
					byte[] takeScreenShot	= m_capture.EncodeToPNG();

					// The callback is set before the native call, so a result reported later still
					// reaches EndTweet.
					Singleton<NativeReceiver>.I.OnScreenShotShareSNS	= EndTweet;
					var errorCode = Native.ShareTwitter(tweettext, takeScreenShot);
					// A missing app shows the install-failed view directly and clears the guard,
					// without going through EndTweet.
					if (errorCode == Native.ErrorCode.NOT_INSTALL) {
						SetView (ScreenShotDialogType.InstallFailed);
						m_PressTweetButton = false;
						return;
					}else if (errorCode != Native.ErrorCode.SUCCESS) {
						EndTweet(false);
					}
				}catch(UnityException e) {	// 画像が取れなかった場合
					Debug.LogError("Tweet error: " + e.Message);
					SetView(ScreenShotDialogType.CaptureFailed);
					m_PressTweetButton = false;
				}
				break;
			case ShareType.Facebook:
				PostFacebook();
				// The guard is cleared as soon as the post starts, so a login or share may still
				// be pending when another press is accepted.
				m_PressTweetButton = false;
				break;
			case ShareType.Line:
				{
					// LINE shares the image file at Native.GetImagePath, not m_capture. Success is
					// reported right after the send call, without waiting for a result.
					var filePath = Native.GetImagePath();

					if (!System.IO.File.Exists(filePath)) {
						EndTweet(false);
						return;
					}
					LineShare.SendImageByLine( filePath );
					EndTweet(true);
				}
				break;
			default:
				EndTweet(false);
				break;
		}
	}

	/// <summary>
	/// twitter共有が終わった後に呼ぶコールバック用
	/// </summary>
	private void EndTweet(bool isSuccess) {
		m_PressTweetButton = false;
		if (!isSuccess) {
			SetView(ScreenShotDialogType.TweetFailed);
		}else{
			// Only successful shares are tracked, and all three networks use this same page path.
			Native.TrackPageView("/sns/TwitterDialy");	// SNSを失敗した場合は記録しない
			SetView(ScreenShotDialogType.Success);
		}
	}

	/// <summary>
	/// 画面の状態をセットする
	/// </summary>
	/// <param name="type">View type.</param>
	private void SetView(ScreenShotDialogType type) {
		// Exactly one view stays active; m_curType records which one for the back and close
		// handling.
		m_captureView.SetActive		(type == ScreenShotDialogType.ViewCapture);
		m_successView.SetActive		(type == ScreenShotDialogType.Success);
		m_installFailedView.SetActive(type == ScreenShotDialogType.InstallFailed);
		m_captureFailedView.SetActive(type == ScreenShotDialogType.CaptureFailed);
		m_tweetFailedView.SetActive	(type == ScreenShotDialogType.TweetFailed);
		m_curType = type;
	}

	/// <summary>
	/// ツイートする文章を設定する
	/// </summary>
	/// <returns>ツイートするテキスト</returns>
	private string SetTweetText() {
		// The TWITTERDAIRY_TEXT0 string is used as a format, with the TWITTER_DEFAULT_TEXT string
		// as its first argument.
		return string.Format(GameString.GetString("TWITTERDAIRY_TEXT0", false, true), GameString.GetString("TWITTER_DEFAULT_TEXT", false, true));
	}

	/// <summary>
	/// Facebookに投稿する場合はこれを呼び出します。
	/// </summary>
	private void PostFacebook() {
		// When the player is not logged in, the login handlers are replaced rather than added to,
		// so repeated calls do not stack. After a successful login this method runs again, and a
		// failed login reports a failed share.
		if (!Facebook.Unity.FB.IsLoggedIn) {
			FacebookManager.Instance.CallOnLoggdIn = null;
			FacebookManager.Instance.CallOnLoggdIn += PostFacebook;
			FacebookManager.Instance.OnLoginFail = null;
			FacebookManager.Instance.OnLoginFail += (string error, string result) => {
				EndTweet(false);
				return;
			};
			FacebookManager.Login();
			return;
		}

		// Posted with an empty caption; the result arrives in OnSharePictureCallback.
		FacebookManager.Instance.SharePicture(string.Empty, m_capture.EncodeToPNG(), OnSharePictureCallback);
	}

	private void OnSharePictureCallback(Facebook.Unity.IGraphResult result) {
		// A null result or any non-null Error counts as a failed share; everything else counts as
		// success.
		if (result == null) {
			UnityEngine.Debug.LogError("OnSharePictureCallback result is NULL");
			EndTweet(false);
			return;
		}

		if (result.Error != null) {
			UnityEngine.Debug.LogError("OnSharePictureCallback error: " + result.Error);
			EndTweet(false);
			return;
		}

		UnityEngine.Debug.Log("OnSharePictureCallback success!!!");
		EndTweet(true);
	}
}
