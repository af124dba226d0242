using System.Collections;
using UnityEngine;

/// <summary>
/// The boot scene's owner (sInstance): the title with its logo, the opening story and the terms, up to the
/// island. It asks the server for its time, whose reply also names this device's user (PlayerController's
/// user id; 0 while the device has no account). With no account (m_IsFirstPlay) the terms are shown
/// (AgreementDialog), whose agree button creates the account (WebRequest.CreateUserData) and whose
/// advanced button takes over an existing one (ModelChangeDialog, which clears m_IsFirstPlay); both end
/// in WebRequest.m_CreateFlag. A first play then tells the picture story. Meanwhile the island scene
/// loads under the title, held back, as FriendIslandSwitch does; it wakes when the fall into the island
/// starts, and once the fall is over the title goes and QuitBootScene is set: until then the island runs
/// under the title (GameController.IsStartBoot) without its own BGM, sounds or touches.
/// CheckTouch is the boot screen's touch path (AgreementDialog calls it each frame): it hands the button
/// under the touch its press and release (not a dialog's: DialogBase.CheckTouch does), and a tap on the logo
/// to the logo.
/// </summary>
public class BootController : MonoBehaviour
{
	private const string GAME_SCENE = "game_newIsland";

	public static BootController sInstance;
	public static bool QuitBootScene;
	public static bool m_IsFirstPlay;

	/// <summary>The title's camera (the object "TitleCamera").</summary>
	public Camera m_Camera;
	public Logo m_logo;
	public Opening m_opening;
	public AgreementDialog m_AgreementDialog;

	private AsyncOperation m_LoadOperation;
	private ButtonManager m_TouchButton;

	private void Awake()
	{
		sInstance = this;
		QuitBootScene = false;
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	private void Start()
	{
		m_LoadOperation = Application.LoadLevelAdditiveAsync(GAME_SCENE);
		m_LoadOperation.allowSceneActivation = false;
		StartCoroutine(_Boot());
	}

	private IEnumerator _Boot()
	{
		// サーバー時間 (the first ask sends the request)
		while (ServerStatusController.GetServerTime() == 0)
		{
			yield return null;
		}

		m_IsFirstPlay = PlayerController.GetUserId() <= 0;
		if (m_IsFirstPlay)
		{
			// 利用規約
			m_AgreementDialog.gameObject.SetActive(true);
			m_AgreementDialog.OpenAnimation();
			while (!WebRequest.sInstance.m_CreateFlag)
			{
				yield return null;
			}
			m_AgreementDialog.gameObject.SetActive(false);
		}

		m_logo.gameObject.SetActive(false);
		if (m_IsFirstPlay)
		{
			// 絵本
			m_opening.SetupPictureStory();
			m_opening.PlayPictureStory();
			while (m_opening.IsPictureStoryPlaying)
			{
				yield return null;
			}
		}

		// 隕石: the island wakes under the fall
		m_opening.SetupFall();
		m_opening.PlayFall(m_IsFirstPlay);
		m_LoadOperation.allowSceneActivation = true;
		while (!m_LoadOperation.isDone || m_opening.IsFalling)
		{
			yield return null;
		}

		Destroy(m_opening.gameObject);
		m_opening = null;
		Destroy(m_logo.gameObject);
		Destroy(m_AgreementDialog.gameObject);
		QuitBootScene = true;
		TouchController.m_TouchableFlag = true;
	}

	/// <summary>
	/// From the LINE matching menu opened on the title: the game starts on the friend's island.
	/// </summary>
	public void GameStartLineMatching(string userId, FriendListDetailModel friendDetail)
	{
		StopAllCoroutines();
		FriendIslandController.MoveIsland(userId, friendDetail, false);
	}

	public void CheckTouch()
	{
		TouchPhase phase;
		Vector3 screenPos;
		if (!_GetInput(out phase, out screenPos))
		{
			return;
		}
		RaycastHit hit;
		bool isHit = Physics.Raycast(m_Camera.ScreenPointToRay(screenPos), out hit);
		ButtonManager button = isHit ? hit.transform.GetComponent<ButtonManager>() : null;
		if (button != null && button.GetComponentInParent<DialogBase>() != null)
		{
			// A dialog opened over the terms (taking over an account, the web view) takes its own buttons' touches.
			button = null;
		}

		switch (phase)
		{
		case TouchPhase.Began:
			m_TouchButton = button;
			if (button != null)
			{
				button.OnTouchBeginCallBack();
			}
			else if (isHit && hit.transform.IsChildOf(m_logo.transform))
			{
				m_logo.TapChara(hit.transform.gameObject);
			}
			break;

		case TouchPhase.Moved:
			if (button != null && button == m_TouchButton)
			{
				button.OnTouchMoveCallBack();
			}
			break;

		case TouchPhase.Ended:
			// A button is released only where it was pressed.
			if (button != null && button == m_TouchButton)
			{
				button.OnTouchEndCallBack();
			}
			m_TouchButton = null;
			break;
		}
	}

	private bool _GetInput(out TouchPhase phase, out Vector3 screenPos)
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			phase = touch.phase;
			screenPos = touch.position;
			return true;
		}
		screenPos = Input.mousePosition;
		phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : TouchPhase.Ended;
		return Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0);
	}
}
