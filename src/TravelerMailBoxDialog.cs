/*
 * Hosts a mailbox with two sub-screens, a mail list (MENU) and a single mail (VIEW), each a
 * TravelerDialogBase chosen by GetDialog from the current State. Initialize receives the character
 * and mail data. OpenMailView and SetFavorite change that data and push updates to the menu list,
 * and closing asks TravelerController to update the mailbox. Touch callbacks record finger
 * positions, which UpdateScroll turns into scrolling of the active sub-screen, with a slowdown
 * after release.
 */
using UnityEngine;
using System.Linq;

public class TravelerMailBoxDialog : DialogBase
{
	#region 内部定義・定数・変数
	public enum State
	{
		MENU, VIEW, MAX, INVALID,
	}

	/// <summary>
	/// スクロールの最高速度
	/// </summary>
	static readonly float SCROLL_MAX_SPEED = 200f;
	static readonly float SCROLL_TIME = 1f;
	/// <summary>
	/// INVALID until Initialize first runs. Initialize uses it to tell a first open or a reopen
	/// from the menu apart from a reopen while viewing.
	/// </summary>
	State m_state = State.INVALID;

	Vector3 m_prevMove = Vector3.zero;
	float m_scrollTime = SCROLL_TIME;
	#endregion 内部定義・定数・変数

	[SerializeField] GameObject m_textBox;
	[SerializeField] TextMeshHelper m_text;

	[SerializeField] TravelerDialogMailMenu m_menuDialog;
	[SerializeField] TravelerDialogMailView m_viewDialog;

	Character				m_target;
	TravelerModel			m_data;

	/// <summary>
	/// Built lazily on the first GetDialog call. Its order must match State, so only MENU (0) and
	/// VIEW (1) have entries.
	/// </summary>
	TravelerDialogBase		[] s_dialogTable = null;

	// タッチ制御
	bool m_isTouchBegin;
	bool m_isTouch;
	Vector3 m_beginPos;
	Vector3 m_inputPos;
	[SerializeField] Transform m_scrollCollision;

	TravelerDialogBase GetDialog(State _state)
	{
		if (s_dialogTable == null)
		{
			s_dialogTable = new TravelerDialogBase[]
			{
				m_menuDialog, m_viewDialog,
			};
		}
		return s_dialogTable[(int)_state];
	}

	#region 公開
	/// <summary>
	/// 配達員呼び出し時に呼ばれる初期化
	/// </summary>
	public void Initialize(Character _chara, TravelerModel _data)
	{
		m_target = _chara;
		m_data = _data;

		if (_data != null &&
		    _data.mailList != null &&
		    _data.mailList.Count > 0)
		{
			Tutorial_TravelerPost.OnOpenPost();
		}

		// 前回の見ている内容が残っている場合
		if (m_state != State.MENU && m_state != State.INVALID)
		{
			// A reopen while VIEW was showing hides that screen. ChangeState then initializes and
			// opens the menu.
			GetDialog(m_state).gameObject.SetActive(false);
			ChangeState(State.MENU);
		}
		else
		{
			// First open, or a reopen from MENU: the menu is activated, initialized and opened
			// again.
			m_state = State.MENU;
			TravelerDialogBase dialog = GetDialog(m_state);
			dialog.gameObject.SetActive(true);
			dialog.Initialize();
			dialog.Open(null);
		}
	}

	/// <summary>
	/// 状態を切り替えて対応する画面を表示する
	/// </summary>
	public void ChangeState(State _next)
	{
		// Asking for the current state does nothing, so the screen is not re-initialized.
		if (m_state == _next)
		{
			return;
		}

		TravelerDialogBase dialog = GetDialog(_next);
		if (dialog == null)
		{
			return;
		}

		m_state = _next;

		// 初期処理と開始処理
		dialog.gameObject.SetActive(true);
		dialog.Initialize();
		dialog.Open(null);
	}

	/// <summary>
	/// 手紙の内容を見る画面を表示する
	/// </summary>
	public void OpenMailView(long id)
	{
		int index = -1;
		// Linear search by id. An unknown id leaves the dialog unchanged.
		for (int i = 0; i < m_data.mailList.Count; i++)
		{
			if (m_data.mailList[i].id == id)
			{
				index = i;
				break;
			}
		}

		if (index < 0)
		{
			return;
		}

		// メールオブジェクトの表示
		m_state = State.VIEW;
		// The state is set directly rather than through ChangeState, and the menu is not
		// deactivated behind the view.
		m_viewDialog.gameObject.SetActive(true);
		m_viewDialog.Initialize();

		// メールのセット
		m_viewDialog.SetData(m_data.mailList[index]);
		m_viewDialog.Open(null);

		// 既読にする
		EL_Singleton<TravelerController>.GetInstance().SetReadMail(index);
		// TravelerController receives the list index, not the mail id. The menu list is then
		// refreshed with null as its argument.
		UpdateMailList(null);
	}

	public void SetFavorite(long id, bool isFav)
	{
		// An id not in the list changes nothing. Otherwise only that mail is passed to the menu
		// for refresh.
		TravelerMailModel mail = m_data.mailList.FirstOrDefault(d => d.id == id);
		if (mail == null)
		{
			return;
		}

		mail.isFavorite = isFav;
		UpdateMailList(mail);
	}

	void UpdateMailList(TravelerMailModel _data)
	{
		m_menuDialog.UpdateMailList(_data);
	}
	#endregion 公開

	#region 内部処理

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			//閉じるボタン
			case "CloseButton":
				UIController.CloseDialog(name);
				break;
			//お気に入りボタン
			case "Favorite":
				break;
			default:
				// While viewing a mail, any unlisted button closes the whole mailbox, not just the
				// view. Favorite is ignored here.
				if (m_state == State.VIEW)
				{
					UIController.CloseDialog(name);
				}
				break;
		}
	}

	/// <summary>
	/// メール一覧データの取得
	/// </summary>
	public System.Collections.Generic.List<TravelerMailModel> GetMailData()
	{
		if (m_data == null)
		{
			return null;
		}

		return m_data.mailList;
	}
	#endregion 内部処理

	#region ダイアログメソッド
	// ======================================
	// protected
	// ======================================

	protected override void Open() { }

	protected override void FinishOpen() { }

	protected override void Opened()
	{
		// Runs the active sub-screen's update and resets both touch flags. CheckTouch then lets
		// the touch callbacks set them again, and scrolling is applied from what they recorded.
		GetDialog(m_state).OnUpdate();

		m_isTouch = false;
		m_isTouchBegin = false;
		CheckTouch();

		UpdateScroll();
	}

	protected override void StartClose() 
	{
		// 未読の数を計算して戻す
		EL_Singleton<TravelerController>.GetInstance().UpdateMailBox();
	}

	protected override void Close() { }

	protected override void FinishClose()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// タッチ毎にスクロールできるかどうか
	/// </summary>
	private void UpdateScroll()
	{
		// Nothing scrolls on a pass where a touch has just begun. While touching, the vertical
		// move since the last pass is clamped to ±200, so a 350 move scrolls 200, and the slowdown
		// timer restarts at 1 second.
		if (m_isTouchBegin == false)
		{

			if (m_isTouch)
			{
				// 指の移動量
				m_prevMove = m_inputPos - m_beginPos;
				m_beginPos = m_inputPos;

				GetDialog(m_state).AddScroll(Vector3.up * Mathf.Min(SCROLL_MAX_SPEED, Mathf.Max(-SCROLL_MAX_SPEED, m_prevMove.y)));
				m_scrollTime = SCROLL_TIME;
			}
			else
			{
				// After release, the last movement keeps feeding scroll until the timer runs out.
				// The first easing argument works out to 1 - m_scrollTime, because SCROLL_TIME is
				// 1; with 0.75 s left it is 0.25.
				if (Mathf.Abs(m_prevMove.y) > Util.Epsilon)
				{
					// 指を話した時は徐々にスピードを落とす
					m_scrollTime -= Time.deltaTime;
					if (m_scrollTime <= 0)
					{
						m_prevMove = Vector3.zero;
					}
					else
					{
						float per = Util.EasingCubicIn(SCROLL_TIME - m_scrollTime / SCROLL_TIME, m_prevMove.y, 0);
						GetDialog(m_state).AddScroll(Vector3.up * per);
					}
				}
			}
		}
	}

	protected override void OnTouchBegin(Vector3 pos, RaycastHit obj)
	{
		// Touches count only on the scroll collider or on objects whose parent name starts with
		// TravelerMail; others are ignored. OnTouchMove and OnTouchEnd use the same test.
		if (obj.transform != m_scrollCollision &&
			obj.transform.parent.name.StartsWith("TravelerMail") == false)
		{
			return;
		}

		m_isTouch = true;
		m_isTouchBegin = true;
		m_beginPos = pos;
		m_inputPos = pos;
	}

	protected override void OnTouchMove(Vector3 pos, RaycastHit obj)
	{
		if (obj.transform != m_scrollCollision &&
			obj.transform.parent.name.StartsWith("TravelerMail") == false)
		{
			return;
		}

		m_isTouch = true;
		m_inputPos = pos;
	}

	protected override void OnTouchEnd(Vector3 pos, RaycastHit obj)
	{
		if (obj.transform != m_scrollCollision &&
			obj.transform.parent.name.StartsWith("TravelerMail") == false)
		{
			return;
		}

		m_isTouch = false;
	}

	public override bool IsMoneyEnable() { return false; }
	#endregion ダイアログメソッド

}
