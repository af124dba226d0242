using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every dialog. UIController opens and closes a dialog; the dialog then runs its
/// PanelState steps in Update, one hook each: StartOpen, Open (each frame while the open animation
/// plays), FinishOpen, Opened (each frame while open; dialogs call CheckTouch there), StartClose,
/// Close (each frame while the close animation plays), FinishClose.
/// CheckTouch is the dialog's own touch path: it casts the touch through the UI camera, hands the
/// hit's ButtonManager its press/move/release (which calls ButtonReleased on the button's
/// callback; only the dialog's own buttons), passes the touch to OnTouchBegin/Move/End and drags
/// m_ScrollObj along m_ScrollState.
/// Only the forefront dialog (DialogManager) takes touches.
/// </summary>
public class DialogBase : MonoBehaviour
{
	public enum ScrollState
	{
		NONE = 0,
		WIDTH,
		HEIGHT,
	}

	/// <summary>Dialogs that web pages may ask to open ("::"-separated messages).</summary>
	public enum DialogName
	{
		ShopDialog,
		AccessoryShopDialog,
	}

	private const string OPEN_ANIMATION = "OpenDialog";
	private const string CLOSE_ANIMATION = "CloseDialog";
	private const string SCROLLER_TAG = "Scroller";

	/// <summary>The dialog opened last (null once it has closed).</summary>
	public static DialogBase sInstance;

	/// <summary>A tutorial shows this dialog: it keeps its own depth and background.</summary>
	public bool m_TutorialFlag;
	/// <summary>When another dialog opens over this one, this one waits on the stack and comes back.</summary>
	public bool IsPanelStackEnable = true;
	/// <summary>Whether the dialog darkens the screen behind it.</summary>
	public bool m_IsBackgroundVisible = true;

	public GameObject m_ScrollObj;
	public ScrollState m_ScrollState;
	/// <summary>Share of its speed a flung scroll keeps each frame.</summary>
	public float m_ReverbRate = 0.9f;
	/// <summary>Share of the way back a scroll past its limit moves each frame.</summary>
	public float m_ReturnRate = 0.9f;

	private PanelState m_State = PanelState.NONE;
	private bool m_NonAnimation;
	private Action m_CloseCallback;
	private string m_CloseAnimation = CLOSE_ANIMATION;

	private ButtonManager m_TouchButton;
	private GameObject m_TouchObj;
	private Vector3 m_PrevInputPosition;
	private Vector3 m_ScrollTouchBeganPos;
	private Vector3 m_ScrollTouchNowPos;
	private Vector3 m_ScrollObjBeganPos;
	private int m_TouchMoveCount;
	private float m_Reverb_X;
	private float m_Reverb_Y;
	private float m_Limit;
	private Coroutine m_AutoScroll;

	public static void ResetStaticValues()
	{
		sInstance = null;
	}

	#region States

	public PanelState GetState()
	{
		return m_State;
	}

	public void SetState(PanelState state)
	{
		m_State = state;
	}

	/// <summary>Starts opening (UIController.OpenDialog).</summary>
	public void StartOpenDialog(bool nonAnimation)
	{
		gameObject.SetActive(true);
		m_NonAnimation = nonAnimation;
		m_CloseCallback = null;
		sInstance = this;
		DialogManager manager = Singleton<DialogManager>.I;
		if (!manager.IsForefront(this))
		{
			manager.Open(this);
		}
		manager.StartOpenDialog(IsMoneyEnable(), m_IsBackgroundVisible, m_IsBackgroundVisible);
		TouchController.m_TouchableFlag = false;
		m_State = PanelState.START_OPEN;
	}

	/// <summary>
	/// Starts closing (UIController.CloseDialog); callback runs once the dialog has closed.
	/// closeAnimation names the clip played instead of the dialog's usual close animation.
	/// </summary>
	public void StartCloseDialog(Action callback, bool nonAnimation, string closeAnimation = CLOSE_ANIMATION)
	{
		if (m_State == PanelState.NONE || m_State == PanelState.START_CLOSE || m_State == PanelState.CLOSE || m_State == PanelState.FINISH_CLOSE)
		{
			return;
		}
		m_NonAnimation = nonAnimation;
		m_CloseAnimation = closeAnimation;
		m_CloseCallback = callback;
		m_State = PanelState.START_CLOSE;
	}

	public bool IsOpening()
	{
		return m_State != PanelState.NONE && gameObject.activeInHierarchy;
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		switch (m_State)
		{
		case PanelState.START_OPEN:
			StartOpen();
			if (!DontPlayOpenAnimation && !m_NonAnimation)
			{
				PlayOpenAnimation(OPEN_ANIMATION, this);
			}
			m_State = PanelState.OPEN;
			break;

		case PanelState.OPEN:
			Open();
			if (!_IsAnimationPlaying(OPEN_ANIMATION))
			{
				m_State = PanelState.FINISH_OPEN;
			}
			break;

		case PanelState.FINISH_OPEN:
			FinishOpen();
			TutorialController.OnFinishOpenDialog(name);
			if (m_State == PanelState.FINISH_OPEN)
			{
				m_State = PanelState.OPENED;
			}
			break;

		case PanelState.OPENED:
			Opened();
			break;

		case PanelState.START_CLOSE:
			// The base's own routines stop before the dialog's close begins.
			if (m_AutoScroll != null)
			{
				StopCoroutine(m_AutoScroll);
				m_AutoScroll = null;
			}
			m_TouchButton = null;
			m_TouchObj = null;
			if (Singleton<DialogManager>.I.IsForefront(this))
			{
				Singleton<DialogManager>.I.StartCloseDialog();
			}
			StartClose();
			if (!DontPlayCloseAnimation && !m_NonAnimation)
			{
				PlayOpenAnimation(m_CloseAnimation, this);
			}
			m_State = PanelState.CLOSE;
			break;

		case PanelState.CLOSE:
			Close();
			if (!IsCloseAnimationPlaying)
			{
				m_State = PanelState.FINISH_CLOSE;
			}
			break;

		case PanelState.FINISH_CLOSE:
			_FinishCloseDialog();
			break;
		}
	}

	private void _FinishCloseDialog()
	{
		m_State = PanelState.NONE;
		DialogManager manager = Singleton<DialogManager>.I;
		// A dialog closed while others stood over it stays on the stack until they close: then it
		// is passed over.
		if (manager.IsForefront(this))
		{
			manager.FinishCloseDialog();
			while (manager.ForefrontPanel != null && !manager.ForefrontPanel.IsOpening())
			{
				manager.FinishCloseDialog();
			}
		}
		if (sInstance == this)
		{
			sInstance = manager.ForefrontPanel;
		}
		if (manager.ForefrontPanel == null)
		{
			TouchController.m_TouchableFlag = true;
		}
		FinishClose();
		Action callback = m_CloseCallback;
		m_CloseCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	#endregion

	#region Hooks

	protected virtual void StartOpen()
	{
	}

	protected virtual void Open()
	{
	}

	protected virtual void FinishOpen()
	{
	}

	protected virtual void Opened()
	{
	}

	protected virtual void StartClose()
	{
	}

	protected virtual void Close()
	{
	}

	protected virtual void FinishClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>Whether the money displays show in front of this dialog.</summary>
	public virtual bool IsMoneyEnable()
	{
		return false;
	}

	public virtual void ButtonReleased(ButtonManager iButton)
	{
	}

	/// <summary>Brings the dialog's list of waiting customers up to date; false when it has none.</summary>
	public virtual bool UpdateOrderLine()
	{
		return false;
	}

	protected virtual void OnTouchBegin(Vector3 pos, RaycastHit obj)
	{
	}

	protected virtual void OnTouchMove(Vector3 pos, RaycastHit obj)
	{
	}

	protected virtual void OnTouchEnd(Vector3 pos, RaycastHit obj)
	{
	}

	protected virtual bool DontPlayOpenAnimation
	{
		get { return false; }
	}

	protected virtual bool DontPlayCloseAnimation
	{
		get { return false; }
	}

	protected virtual bool IsCloseAnimationPlaying
	{
		get { return _IsAnimationPlaying(m_CloseAnimation); }
	}

	/// <summary>Plays the named clip of the dialog's Animation (none without art).</summary>
	protected void PlayOpenAnimation(string animationName, DialogBase dialog)
	{
		Animation animation = dialog.GetComponent<Animation>();
		if (animation != null && animation.GetClip(animationName) != null)
		{
			animation.Play(animationName);
		}
	}

	private bool _IsAnimationPlaying(string animationName)
	{
		Animation animation = GetComponent<Animation>();
		return animation != null && animation.IsPlaying(animationName);
	}

	#endregion

	#region Touch

	/// <summary>
	/// The forefront dialog's touch: buttons get their press, move and release; the dialog gets
	/// OnTouchBegin/Move/End (at the UI camera's world point); a press on an object tagged
	/// "Scroller" drags m_ScrollObj and flings it on release.
	/// </summary>
	protected virtual void CheckTouch()
	{
		DialogManager manager = Singleton<DialogManager>.I;
		if (manager != null && !manager.IsForefront(this))
		{
			return;
		}
		TouchPhase phase;
		Vector3 screenPos;
		if (!_GetInput(out phase, out screenPos))
		{
			return;
		}
		Camera camera = UIController.sInstance.m_UICamera;
		RaycastHit hit;
		bool isHit = Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit);
		Vector3 pos = camera.ScreenToWorldPoint(screenPos);

		switch (phase)
		{
		case TouchPhase.Began:
			m_TouchObj = isHit ? hit.transform.gameObject : null;
			m_TouchButton = isHit ? _GetOwnButton(hit.transform) : null;
			m_ScrollTouchBeganPos = pos;
			m_ScrollTouchNowPos = pos;
			m_TouchMoveCount = 0;
			m_Reverb_X = 0f;
			m_Reverb_Y = 0f;
			if (m_ScrollObj != null)
			{
				m_ScrollObjBeganPos = m_ScrollObj.transform.localPosition;
			}
			if (m_TouchButton != null)
			{
				m_TouchButton.OnTouchBeginCallBack();
			}
			if (isHit)
			{
				OnTouchBegin(pos, hit);
			}
			break;

		case TouchPhase.Moved:
		case TouchPhase.Stationary:
			m_ScrollTouchNowPos = pos;
			m_TouchMoveCount++;
			if (_IsScrolling())
			{
				Vector3 move = pos - m_ScrollTouchBeganPos;
				Vector3 local = m_ScrollObj.transform.localPosition;
				if (m_ScrollState == ScrollState.WIDTH)
				{
					local.x = m_ScrollObjBeganPos.x + move.x;
				}
				else
				{
					local.y = m_ScrollObjBeganPos.y + move.y;
				}
				m_ScrollObj.transform.localPosition = local;
			}
			if (m_TouchButton != null && phase == TouchPhase.Moved)
			{
				m_TouchButton.OnTouchMoveCallBack();
			}
			if (isHit)
			{
				OnTouchMove(pos, hit);
			}
			break;

		case TouchPhase.Ended:
			if (_IsScrolling() && m_TouchMoveCount != 0)
			{
				m_Reverb_X = (m_ScrollTouchNowPos.x - m_ScrollTouchBeganPos.x) / m_TouchMoveCount;
				m_Reverb_Y = (m_ScrollTouchNowPos.y - m_ScrollTouchBeganPos.y) / m_TouchMoveCount;
			}
			// A button is released only where it was pressed.
			ButtonManager button = isHit ? _GetOwnButton(hit.transform) : null;
			if (button != null && button == m_TouchButton)
			{
				button.OnTouchEndCallBack();
			}
			m_TouchButton = null;
			m_TouchObj = null;
			if (isHit)
			{
				OnTouchEnd(pos, hit);
			}
			break;
		}
	}

	/// <summary>The button hit, if it is one of this dialog's.</summary>
	private ButtonManager _GetOwnButton(Transform hit)
	{
		ButtonManager button = hit.GetComponent<ButtonManager>();
		return (button != null && hit.IsChildOf(transform)) ? button : null;
	}

	private bool _IsScrolling()
	{
		return m_ScrollObj != null && m_ScrollState != ScrollState.NONE && m_TouchObj != null && m_TouchObj.tag == SCROLLER_TAG;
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
		if (Input.GetMouseButtonDown(0))
		{
			phase = TouchPhase.Began;
			m_PrevInputPosition = screenPos;
			return true;
		}
		if (Input.GetMouseButtonUp(0))
		{
			phase = TouchPhase.Ended;
			return true;
		}
		if (Input.GetMouseButton(0))
		{
			phase = (m_PrevInputPosition == screenPos) ? TouchPhase.Stationary : TouchPhase.Moved;
			return true;
		}
		phase = TouchPhase.Canceled;
		return false;
	}

	#endregion

	#region Scroll

	/// <summary>The far end of the scroll: x in [limit, 0] for WIDTH, y in [0, limit] for HEIGHT.</summary>
	protected void SetLimit(float limit)
	{
		m_Limit = limit;
	}

	/// <summary>Carries a flung scroll on, slowing it each frame.</summary>
	protected void UpdateReverb()
	{
		if (m_ScrollObj == null || m_TouchObj != null)
		{
			return;
		}
		Vector3 local = m_ScrollObj.transform.localPosition;
		if (m_ScrollState == ScrollState.WIDTH)
		{
			local.x += m_Reverb_X;
			m_Reverb_X *= m_ReverbRate;
		}
		else if (m_ScrollState == ScrollState.HEIGHT)
		{
			local.y += m_Reverb_Y;
			m_Reverb_Y *= m_ReverbRate;
		}
		m_ScrollObj.transform.localPosition = local;
	}

	/// <summary>Eases a scroll that went past its ends back inside them.</summary>
	protected void OverLimitCheck()
	{
		if (m_ScrollObj == null || m_TouchObj != null)
		{
			return;
		}
		Vector3 current = m_ScrollObj.transform.localPosition;
		Vector3 target = current;
		if (m_ScrollState == ScrollState.WIDTH)
		{
			target.x = Mathf.Clamp(current.x, Mathf.Min(m_Limit, 0f), 0f);
		}
		else if (m_ScrollState == ScrollState.HEIGHT)
		{
			target.y = Mathf.Clamp(current.y, 0f, Mathf.Max(m_Limit, 0f));
		}
		if (target != current)
		{
			m_ScrollObj.transform.localPosition = Vector3.Lerp(current, target, m_ReturnRate);
		}
	}

	/// <summary>
	/// Scrolls m_ScrollObj until the world point target sits at the dialog's centre (plus offset along
	/// the scroll), inside the limits, then calls onFinish.
	/// </summary>
	protected void StartAutoScroll(Vector3 target, float offset, Action onFinish)
	{
		if (m_AutoScroll != null)
		{
			StopCoroutine(m_AutoScroll);
		}
		m_AutoScroll = StartCoroutine(_AutoScroll(target, offset, onFinish));
	}

	private IEnumerator _AutoScroll(Vector3 target, float offset, Action onFinish)
	{
		if (m_ScrollObj != null)
		{
			Transform scroll = m_ScrollObj.transform;
			Vector3 local = scroll.localPosition;
			Vector3 goal = local;
			Vector3 diff = transform.position - target;
			if (m_ScrollState == ScrollState.WIDTH)
			{
				goal.x = Mathf.Clamp(local.x + diff.x + offset, Mathf.Min(m_Limit, 0f), 0f);
			}
			else if (m_ScrollState == ScrollState.HEIGHT)
			{
				goal.y = Mathf.Clamp(local.y + diff.y + offset, 0f, Mathf.Max(m_Limit, 0f));
			}
			while (Vector3.Distance(scroll.localPosition, goal) > 0.5f)
			{
				scroll.localPosition = Vector3.Lerp(scroll.localPosition, goal, 0.2f);
				yield return null;
			}
			scroll.localPosition = goal;
		}
		m_AutoScroll = null;
		if (onFinish != null)
		{
			onFinish();
		}
	}

	#endregion
}
