/*
 * Hosts an embedded web view inside a dialog. OpenURL stores the address and plays the open
 * animation. StartOpen then creates the web view, sizes it by screen-fraction margins, sets
 * cookies for the API host and loads the page. The page sends messages split on "::", and the
 * first part picks a command: open an external URL, open a shop dialog after this one closes, move
 * to an island by user ID, or restore purchases. StartClose destroys the web view, so each opening
 * builds a new one.
 */
using Drarivan;
using Drarivan.Networking;
using System;
using UnityEngine;

/// <summary>
/// Each margin is a fraction of the screen size, not a pixel count.
/// </summary>
[Serializable]
public class MarginSet
{
	public float left;

	public float top;

	public float right;

	public float bottom;
}

public class WebViewDialog : DialogBase
{
	public WebViewObject m_WebViewObject;

	public MarginSet m_WebViewViewportLandscape;

	private string m_Url;

	public void OpenURL(string url)
	{
		this.m_Url = url;
		base.PlayOpenAnimation("OpenDialog", this);
	}

	/// <summary>
	/// Only stores the address; it is loaded the next time StartOpen runs.
	/// </summary>
	public void SetURL(string url)
	{
		this.m_Url = url;
	}

	protected override void StartOpen()
	{
		GameObject gameObject = new GameObject("WebViewObject");
		this.m_WebViewObject = gameObject.AddComponent<WebViewObject>();
		this.m_WebViewObject.Init(new Action<string>(this.OnEvent), string.Empty, string.Empty, string.Empty);
		// Left and right scale with screen width, top and bottom with height: left 0.1 on a
		// 1080-wide screen is 108 px. The margins are worked out once per opening.
		this.m_WebViewObject.SetMargins((int)(this.m_WebViewViewportLandscape.left * (float)Screen.width), (int)(this.m_WebViewViewportLandscape.top * (float)Screen.height), (int)(this.m_WebViewViewportLandscape.right * (float)Screen.width), (int)(this.m_WebViewViewportLandscape.bottom * (float)Screen.height));
		// The session cookie is set only when one exists; the version cookie is set every time.
		if (CookieManager.HasCookie())
		{
			this.m_WebViewObject.SetCookie(SingletonBehaviour<Credentials>.Instance.apiHost, Singleton<CookieManager>.I.getPtCookieName(), Singleton<CookieManager>.I.GetPtCookieValue());
		}
		this.m_WebViewObject.SetCookie(SingletonBehaviour<Credentials>.Instance.apiHost, "X-Apv", NetworkNative.getNativeVersionCode().ToString());
		this.m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, this.m_Url));
		this.m_WebViewObject.SetVisibility(true);
	}

	private void OnEvent(string msg)
	{
		Debug.Log("*** WebViewDialog WebView OnEvent : " + msg);
		string[] parts = msg.Split(new string[]
		{
			"::"
		}, StringSplitOptions.None);
		if (parts.Length == 0)
		{
			return;
		}
		string command = parts[0];
		if (command != null)
		{
			switch (command)
			{
			case "OpenURL":
				// Expects an argument after "OpenURL"; a bare "OpenURL" message makes parts[1]
				// throw.
				Debug.Log("OpenURL:" + parts[1]);
				Application.OpenURL(parts[1]);
				break;
			case "OpenUnityDialog":
				if (UIController.sInstance != null && GameController.sInstance != null)
				{
					// The second part is matched against dialog enum names; unknown names are only
					// logged.
					if (parts[1] == DialogName.AccessoryShopDialog.ToString())
					{
						UIController.sInstance.OpenAccessoryShopDialogAfterClose(base.name);
					}
					else if (parts[1] == DialogName.ShopDialog.ToString())
					{
						// An optional third part is passed on to the shop dialog, and an empty
						// string is passed when it is absent.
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
			case "MoveOfficialIsland":
				// The second part must be a numeric user ID, since int.Parse throws on anything
				// else. The web view dialog is closed before the request goes out.
				if (parts.Length >= 2)
				{
					UIController.CloseDialog("DialogWebView", null);
					WebRequest.sInstance.GetFriendIslandData(int.Parse(parts[1]), delegate(FriendIslandFromUserIdModel result)
					{
						FriendListDetailModel friend = new FriendListDetailModel
						{
							userId = result.friendIsland.friendDetail.userId,
							name = result.friendIsland.friendDetail.name,
							likeCount = result.friendIsland.friendDetail.likeCount,
							lv = result.friendIsland.friendDetail.lv,
							shopLv = result.friendIsland.friendDetail.shopLv,
							extendFieldLv = result.friendIsland.friendDetail.extendFieldLv,
							address = result.friendIsland.friendDetail.address
						};
						FriendIslandController.MoveIsland(result.friendIsland.friendDetail.userId.ToString(), friend, true);
					}, delegate
					{
						// On failure the background is reset only when it is dark and its flag is
						// not set.
						if (BackGroundAnimation.sInstance != null && BackGroundAnimation.sInstance.IsDark && !BackGroundAnimation.sInstance.SetBgFlag)
						{
							BackGroundAnimation.sInstance.SetBg(false, true);
						}
					});
				}
				break;
			case "restorePurchasedItem":
				Debug.Log("restorePurchasedItem");
				Native.RestorePurchasedItem(true);
				break;
			}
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
		base.CheckTouch();
	}

	protected override void StartClose()
	{
		// The reference is cleared after destruction, so a second StartClose does nothing.
		if (this.m_WebViewObject != null)
		{
			this.m_WebViewObject.SetVisibility(false);
			UnityEngine.Object.Destroy(this.m_WebViewObject);
			UnityEngine.Object.Destroy(this.m_WebViewObject.gameObject);
			this.m_WebViewObject = null;
		}
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		// The dialog is deactivated, not destroyed, so it can be opened again.
		base.gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		switch (name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
