/*
 * Shows event news in a native web view laid over an animated dialog. Opening runs two chained
 * iTween tweens: a slide and grow, then an elastic scale. When they finish, a coroutine waits up
 * to 15 seconds for the enableLoad flag before building the web view and loading m_Url; on timeout
 * it closes the dialog instead. The flag is reset on every open and set by SetForceLoad or
 * EnableLoadWebPage. Messages from the page arrive in OnEvent. Closing destroys the web view first
 * and then plays its own tweens.
 */
using System;
using System.Collections;
using Drarivan;
using Drarivan.Networking;
using UnityEngine;

public class EventNewsDialog : DialogBase
{
	public WebViewObject m_WebViewObject;

	/// <summary>
	/// Margins as fractions of the screen size; LoadWebPage multiplies them by Screen.width or
	/// Screen.height to get pixel insets for the web view.
	/// </summary>
	public MarginSet m_WebViewViewportLandscape;

	private string m_Url;

	private bool m_ForceLoad;

	/// <summary>
	/// Each tween drives its own child object, so iTween.Stop on one host clears only that host's
	/// tweens and both tweens can run at once.
	/// </summary>
	private GameObject _tweenHost1;

	private GameObject _tweenHost2;

	private bool _isCloseAnimationPlaying;

	/// <summary>
	/// Gate read by WaitUntilReturnRequest. StartOpen resets it on each open, so EnableLoadWebPage
	/// only has effect if it is called after StartOpen.
	/// </summary>
	private bool enableLoad;

	/// <summary>
	/// Both return true. The dialog animates itself in StartOpen and StartClose.
	/// </summary>
	protected override bool DontPlayOpenAnimation
	{
		get
		{
			return true;
		}
	}

	protected override bool DontPlayCloseAnimation
	{
		get
		{
			return true;
		}
	}

	protected override bool IsCloseAnimationPlaying
	{
		get
		{
			return _isCloseAnimationPlaying;
		}
	}

	/// <summary>
	/// Lazily created under this dialog's transform. Unity's bool check on a destroyed object is
	/// false, so the host is recreated if it was destroyed.
	/// </summary>
	private GameObject tweenHost1
	{
		get
		{
			if (!_tweenHost1)
			{
				_tweenHost1 = new GameObject("TweenHost1");
				_tweenHost1.transform.parent = base.transform;
			}
			return _tweenHost1;
		}
	}

	private GameObject tweenHost2
	{
		get
		{
			if (!_tweenHost2)
			{
				_tweenHost2 = new GameObject("TweenHost2");
				_tweenHost2.transform.parent = base.transform;
			}
			return _tweenHost2;
		}
	}

	/// <summary>
	/// Stores the address and starts opening. SetURL only stores it for the next LoadWebPage.
	/// </summary>
	public void OpenURL(string url)
	{
		m_Url = url;
		PlayOpenAnimation("OpenDialog", this);
	}

	public void SetURL(string url)
	{
		m_Url = url;
	}

	public void SetForceLoad(bool forceLoad)
	{
		m_ForceLoad = forceLoad;
	}

	protected override void StartOpen()
	{
		// Without force-load the page waits for EnableLoadWebPage, which must come after this
		// reset.
		if (m_ForceLoad)
		{
			enableLoad = true;
		}
		else
		{
			enableLoad = false;
		}
		// While the close tweens are still running, the open tweens are skipped, so
		// OpenTween2Complete never fires and no page loads for this open.
		if (!_isCloseAnimationPlaying)
		{
			base.transform.localPosition = new Vector3(0f, -1000f, base.transform.localPosition.z);
			iTween.Stop(tweenHost1);
			// Tween 1 runs 0 to 1 over 0.4 s. OpenTween1 maps it to a slide from y = -1000 to 0
			// and a scale from 0 to 0.7.
			iTween.ValueTo(tweenHost1, new Hashtable
			{
				{ "from", 0f },
				{ "to", 1f },
				{ "onupdatetarget", base.gameObject },
				{ "onupdate", "OpenTween1" },
				{ "time", 0.4f },
				{
					"easetype",
					iTween.EaseType.easeInQuad
				}
			});
			Invoke("PlayStarParticles", 0.3f);
			iTween.Stop(tweenHost2);
			// Starts after the 0.4 s delay, when tween 1 has ended. It scales from 0.7 to 1 over
			// 0.7 s, and its completion starts the wait for permission to load.
			iTween.ValueTo(tweenHost2, new Hashtable
			{
				{
					"from",
					new Vector3(0.7f, 0.7f, 1f)
				},
				{
					"to",
					new Vector3(1f, 1f, 1f)
				},
				{ "onupdatetarget", base.gameObject },
				{ "onupdate", "OpenTween2" },
				{ "oncompletetarget", base.gameObject },
				{ "oncomplete", "OpenTween2Complete" },
				{ "delay", 0.4f },
				{ "time", 0.7f },
				{
					"easetype",
					iTween.EaseType.easeOutElastic
				}
			});
		}
	}

	/// <summary>
	/// Messages from the page take the form command::arg::arg. For example,
	/// "OpenUnityDialog::ShopDialog::x" splits into three parts. An unknown command is ignored.
	/// </summary>
	private void OnEvent(string msg)
	{
		Debug.Log("*** EventNewsDialog WebView OnEvent : " + msg);
		string[] parts = msg.Split(new string[1] { "::" }, StringSplitOptions.None);
		if (parts.Length == 0)
		{
			return;
		}
		string command = parts[0];
		if (command == null)
		{
			return;
		}
		switch (command)
		{
		case "MoveOfficialIsland":
			if (parts.Length >= 2)
			{
				UIController.CloseDialog("DialogEventNews");
				// parts[1] must be an integer string, or int.Parse throws. On success, the friend
				// detail fields are copied into a FriendListDetailModel for the island move.
				WebRequest.sInstance.GetFriendIslandData(int.Parse(parts[1]), delegate(FriendIslandFromUserIdModel result)
				{
					FriendListDetailModel friendListDetailModel = new FriendListDetailModel();
					friendListDetailModel.userId = result.friendIsland.friendDetail.userId;
					friendListDetailModel.name = result.friendIsland.friendDetail.name;
					friendListDetailModel.likeCount = result.friendIsland.friendDetail.likeCount;
					friendListDetailModel.lv = result.friendIsland.friendDetail.lv;
					friendListDetailModel.shopLv = result.friendIsland.friendDetail.shopLv;
					friendListDetailModel.extendFieldLv = result.friendIsland.friendDetail.extendFieldLv;
					friendListDetailModel.address = result.friendIsland.friendDetail.address;
					FriendIslandController.MoveIsland(result.friendIsland.friendDetail.userId.ToString(), friendListDetailModel, true);
				}, delegate
				{
					// On failure, the background is reset only if it is still dark and its flag is
					// not yet set.
					if ((bool)BackGroundAnimation.sInstance && BackGroundAnimation.sInstance.IsDark && !BackGroundAnimation.sInstance.SetBgFlag)
					{
						BackGroundAnimation.sInstance.SetBg(false, true);
					}
				});
			}
			break;
		case "OpenURL":
			Debug.Log("OpenURL:" + parts[1]);
			// Opens the address in the device's browser, not in this web view.
			Application.OpenURL(parts[1]);
			break;
		case "OpenUnityDialog":
			if (UIController.sInstance != null && GameController.sInstance != null)
			{
				if (parts[1] == DialogName.AccessoryShopDialog.ToString())
				{
					UIController.sInstance.OpenAccessoryShopDialogAfterClose(base.name);
				}
				else if (parts[1] == DialogName.ShopDialog.ToString())
				{
					// A third part, when present and non-empty, is passed on to the shop.
					// Otherwise an empty string is passed.
					if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
					{
						UIController.sInstance.OpenShopDialogAfterClose(base.name, true, parts[2]);
					}
					else
					{
						UIController.sInstance.OpenShopDialogAfterClose(base.name, true, string.Empty);
					}
				}
				else
				{
					Debug.LogError("@@@ WebViewDialog wasn't supported method of " + parts[1]);
				}
			}
			break;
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

	protected override void StartClose()
	{
		// The native view is hidden, its component and object are destroyed, and the field is
		// cleared, so the next LoadWebPage builds a fresh one.
		if (m_WebViewObject != null)
		{
			m_WebViewObject.SetVisibility(false);
			UnityEngine.Object.Destroy(m_WebViewObject);
			UnityEngine.Object.Destroy(m_WebViewObject.gameObject);
			m_WebViewObject = null;
		}
		_isCloseAnimationPlaying = true;
		iTween.Stop(tweenHost1);
		// The closing squash scales from 1 to (0.9, 1.4) over 0.2 s. After that the second tween
		// slides down to y = -1000 over 0.2 s, keeping the current z.
		iTween.ValueTo(tweenHost1, new Hashtable
		{
			{ "from", Vector3.one },
			{
				"to",
				new Vector3(0.9f, 1.4f, 1f)
			},
			{ "onupdatetarget", base.gameObject },
			{ "onupdate", "CloseTween1" },
			{ "time", 0.2f },
			{
				"easetype",
				iTween.EaseType.easeOutCubic
			}
		});
		float z = base.transform.localPosition.z;
		iTween.Stop(tweenHost2);
		iTween.ValueTo(tweenHost2, new Hashtable
		{
			{
				"from",
				new Vector3(0f, 0f, z)
			},
			{
				"to",
				new Vector3(0f, -1000f, z)
			},
			{ "onupdatetarget", base.gameObject },
			{ "onupdate", "CloseTween2" },
			{ "delay", 0.2f },
			{ "time", 0.2f },
			{
				"easetype",
				iTween.EaseType.easeInCubic
			}
		});
		Invoke("PlayStarParticles", 0.2f);
		// IsCloseAnimationPlaying stays true until this callback runs 0.3 s later. Until then,
		// StartOpen skips its tweens.
		Invoke("OnCloseAnimationStop", 0.3f);
		WebRequest.sInstance.GetPresentList(null, null);
		// Force-load lasts for one open only.
		m_ForceLoad = false;
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		TutorialLine.StopTutorialByNews = false;
		base.gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(base.name);
		}
	}

	/// <summary>
	/// Starts at zero scale so nothing shows until OpenTween1 grows it.
	/// </summary>
	private void OnEnable()
	{
		base.transform.localScale = new Vector3(0f, 0f, 1f);
	}

	public void LoadWebPage()
	{
		m_WebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		m_WebViewObject.Init(OnEvent, string.Empty, string.Empty, string.Empty);
		// For example, with Screen.width 1920 and left 0.1, the left margin is (int)(192.0) = 192
		// px.
		m_WebViewObject.SetMargins((int)((float)Screen.width * m_WebViewViewportLandscape.left), (int)((float)Screen.height * m_WebViewViewportLandscape.top), (int)((float)Screen.width * m_WebViewViewportLandscape.right), (int)((float)Screen.height * m_WebViewViewportLandscape.bottom));
		if (CookieManager.HasCookie())
		{
			// Cookies are scoped to the API host. The session cookie is set only when one exists;
			// the X-Apv cookie always carries the native version code.
			m_WebViewObject.SetCookie(SingletonBehaviour<Credentials>.Instance.apiHost, Singleton<CookieManager>.I.getPtCookieName(), Singleton<CookieManager>.I.GetPtCookieValue());
		}
		m_WebViewObject.SetCookie(SingletonBehaviour<Credentials>.Instance.apiHost, "X-Apv", NetworkNative.getNativeVersionCode().ToString());
		m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, m_Url));
		m_WebViewObject.SetVisibility(true);
	}

	private void OpenTween1(float t)
	{
		float z = base.transform.localPosition.z;
		base.transform.localPosition = Vector3.Lerp(new Vector3(0f, -1000f, z), new Vector3(0f, 0f, z), t);
		base.transform.localScale = Vector3.Lerp(new Vector3(0f, 0f, 1f), new Vector3(0.7f, 0.7f, 1f), t);
	}

	private void OpenTween2(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	private void OpenTween2Complete()
	{
		StartCoroutine(WaitUntilReturnRequest());
	}

	/// <summary>
	/// Adds Time.deltaTime each frame until enableLoad is set or t reaches 15. For example, at 60
	/// fps the timeout comes after about 900 frames.
	/// </summary>
	private IEnumerator WaitUntilReturnRequest()
	{
		float t = 0f;
		float TimeOut = 15f;
		while (t < TimeOut && !enableLoad)
		{
			t += Time.deltaTime;
			yield return null;
		}
		// Timeout is checked first, so if the flag turns on in the same frame that t reaches 15,
		// the dialog still closes.
		if (TimeOut <= t)
		{
			Debug.Log("Time Out !!");
			UIController.CloseDialog(base.name);
			yield break;
		}
		Debug.Log("Success Return request. So Load Page!!");
		LoadWebPage();
	}

	private void CloseTween1(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	private void CloseTween2(Vector3 pos)
	{
		base.transform.localPosition = pos;
	}

	private void OnCloseAnimationStop()
	{
		_isCloseAnimationPlaying = false;
	}

	private void PlayStarParticles()
	{
		// Each call makes a new particle instance, which is destroyed 2 seconds later.
		ParticleSystem particleSystem = (ParticleSystem)UnityEngine.Object.Instantiate(ResUtils.LoadResource("Prefabs/DialogNewsStarParticles", typeof(ParticleSystem)));
		particleSystem.Play();
		UnityEngine.Object.Destroy(particleSystem.gameObject, 2f);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// Lets a waiting WaitUntilReturnRequest load the page on its next frame.
	/// </summary>
	public void EnableLoadWebPage()
	{
		enableLoad = true;
		Debug.Log("Let enable to load web page");
	}
}
