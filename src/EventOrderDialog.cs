/*
 * Runs an event order board as a dialog. Setup loads save data into m_orderManager, writes each
 * order into m_itemList and starts in ACTIVE or WAIT depending on the remaining time. In ACTIVE
 * the player selects orders and presents items. A shortage opens a ruby-spend view that retries
 * the whole present. A finished board grants the complete bonus and ResetOrder rerolls it into
 * WAIT for termSec seconds. Update counts m_restTime down each frame and returns to ACTIVE at
 * zero, and SetState alone toggles panels, buttons and the wait meter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventOrderDialog : DialogBase
{
	private enum State
	{
		ACTIVE,
		WAIT,
		MAX,
	}
	
	[SerializeField]
	private EventBoardOrder m_orderManager = null;
	
	[SerializeField]
	private UseRubyManager m_useRubyManager = null;
	
	[SerializeField]
	private EventOrderReward m_reward = null;
	
	[SerializeField]
	private EventOrderBonus m_bonus = null;

	[SerializeField]
	private EventOrderItemList m_itemList = null;

	[SerializeField]
	private ItemStock m_itemStock = null;

	[SerializeField]
	private GameObject m_waitMeter = null;

	[SerializeField]
	private GameObject m_presentButton = null;

	[SerializeField]
	private GameObject m_resetButton = null;

	[SerializeField]
	private GameObject m_shopButton = null;

	[SerializeField]
	private TextMeshHelper m_titleText = null;

	/// <summary>
	/// Starts as ACTIVE, so a Setup with no wait leaves the panels as laid out in the scene,
	/// because SetState returns early and skips SetNextUnlock.
	/// </summary>
	private State m_state = State.ACTIVE;

	private Action<bool> m_onComplete = null;

	/// <summary>
	/// Seconds left in WAIT. It comes from the manager in Setup and from termSec in ResetOrder, and
	/// is only counted down by Update.
	/// </summary>
	private float m_restTime = 0.0f;

	public BoardOrderEventModel GetEventData()
	{
		return m_orderManager.GetEventData();
	}

	public BoardOrderEventSaveData GetSaveData()
	{
		return m_orderManager.GetSaveData();
	}

	public bool IsWaitTime()
	{
		return (m_state == State.WAIT);
	}

	public float GetWaitTime()
	{
		return m_restTime;
	}

	/// <summary>
	/// This is the same termSec that ResetOrder loads into m_restTime, so GetWaitTime divided by
	/// this gives the elapsed share; for example, 30 left of 120 is 0.25.
	/// </summary>
	public float GetWaitMaxTime()
	{
		return GetEventData().termSec;
	}

	protected override void StartOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch ();
	}
	
	protected override void FinishClose()
	{
		gameObject.SetActive (false);
	}

	private void Start()
	{
		ScreenPlacement placement = GetComponent<ScreenPlacement>();
		if (placement != null) {
			placement.m_Camera = UICamera.Get ();
			placement.Reposition();
		}
	}

	private void Update()
	{
		base.Update();

		if (m_state == State.WAIT) {
			// 待機時間
			m_restTime -= Time.deltaTime;
			// Clamping keeps GetWaitTime from going negative after a long frame; for example, 0.02
			// left minus a 0.05 delta ends at 0.
			if (m_restTime <= 0.0f) {
				m_restTime = 0.0f;

				// 営業再開
				SetState(State.ACTIVE);
			}

		}

	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		GameObject extendBoxObj;
		// Buttons are matched by GameObject name, so a renamed button in the scene simply does
		// nothing here.
		switch (iButton.name) {
		case "CloseButton":
			{
				CloseDialog();
			}
			break;
		case "PresentButton":
			{
				GivePresent();
			}
			break;
		case "ResetButton":
			{
				// The reset needs confirmation. Only OK calls ResetOrder, which rerolls the board
				// and starts the wait.
				extendBoxObj = UIController.OpenDialogEx("DialogResetOrder_Rascal");
				if( extendBoxObj != null )
				{
					EventOrderResetOrderDialog script = extendBoxObj.GetComponent<EventOrderResetOrderDialog>();
					script.Setup(
						(bool isOK) =>
					{
						if( isOK )
						{
							ResetOrder ();
						}
					}
					);
				}
			}
			break;
		case "ShopButton":
			{
				UIController.sInstance.OpenShopDialogAfterClose( name , false, string.Empty);
			}
			break;
		case "AddCount":
			{
				extendBoxObj = UIController.OpenDialogEx("DialogExtendBox_Rascal");
				if( extendBoxObj != null )
				{
					// The extension cost is read at the current unlock level minus one, so at
					// level 1 the first extendList entry is used. need is captured so that the
					// confirmed count is the one shown.
					BoardOrderEventModel.OrderExtend data = m_orderManager.GetEventData().extendList[m_orderManager.GetUnlockLevel()-1];

					int need = data.count;
					EventOrderExtendBoxDialog script = extendBoxObj.GetComponent<EventOrderExtendBoxDialog>();
					script.Setup (
						need ,
						(bool isOK) =>
					{
						if( isOK )
						{
							UnlockLevelUp(need);
						}
					}
					);
				}
			}
			break;
		}
	}

	/// <summary>
	/// The callback is stored first, so CloseDialog can report even when manager setup fails. In
	/// that case the dialog closes and the list is never built.
	/// </summary>
	public void Setup(List<BoardOrderEventSaveData> _saveData, Action<bool> _onComplete)
	{
		m_onComplete = _onComplete;

		// 受注マネージャーセットアップ
		bool ret = m_orderManager.Setup(1, _saveData);
		if (ret == false) {
			Debug.LogError("BoardOrder Event setup Failed!!");
			CloseDialog();
			return;
		}
		
		// リスト初期化
		m_itemList.Initialize(this, m_orderManager.GetUnlockLevel(), OnPressedItem);
		
		// 受注リスト
		List<BoardOrderEventSaveData.BoardInfo> orderList = m_orderManager.GetOrderList();
		for (int i = 0; i < orderList.Count; i++) {
			m_itemList.SetItem(i, (ItemList)orderList[i].itemID, orderList[i].itemCount, orderList[i].isComplete);
		}

		// ボーナス表示更新
		UpdateBonusInfo();
		
		// 受注状態
		m_restTime = m_orderManager.GetRestTime();
		// Any positive remaining time from the save resumes waiting instead of taking orders.
		SetState( (m_restTime > 0.0f) ? State.WAIT : State.ACTIVE);
	}

	/// <summary>
	/// Only zeroes the timer. The next Update reaches the zero branch and switches to ACTIVE.
	/// </summary>
	public void OnSkipTime()
	{
		m_restTime = 0.0f;
	}

	private void SetState(State _state)
	{
		// Repeated calls with the same state do nothing, so visibility work only runs on a real
		// change.
		if (m_state == _state) {
			return;
		}
		
		m_state = _state;
		
		switch (m_state) {
		// ACTIVE and WAIT flip the same six objects and the wait meter in opposite directions. A
		// new control must be added to both cases.
		case State.ACTIVE:
			{
				// パネル表示
				m_reward.gameObject.SetActive(true);
				m_bonus.gameObject.SetActive(true);
				m_itemStock.gameObject.SetActive(true);
				m_presentButton.SetActive(true);
				m_resetButton.SetActive(true);
				m_shopButton.SetActive(true);
				
				// 待機ビュー非表示
				m_waitMeter.SetActive(false);
				
				// 受注リスト全解放
				m_itemList.SetAllAwake(true);
				m_itemList.SetNextUnlock();
			}
			break;
		case State.WAIT:
			{
				// パネル非表示
				m_reward.gameObject.SetActive(false);
				m_bonus.gameObject.SetActive(false);
				m_itemStock.gameObject.SetActive(false);
				m_presentButton.SetActive(false);
				m_resetButton.SetActive(false);
				m_shopButton.SetActive(false);
				
				// 待機ビュー表示
				m_waitMeter.SetActive(true);
				
				// 受注リスト全ロック
				m_itemList.SetAllAwake(false);
			}
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// This is the only place m_onComplete is called, and it always passes false.
	/// </summary>
	private void CloseDialog()
	{
		if (m_onComplete != null) {
			m_onComplete(false);
		}

		UIController.CloseDialog (name);
	}

	/// <summary>
	/// The manager is extended first so GetUnlockLevel and GetOrderList already reflect the new
	/// level when the list and bonus are refreshed.
	/// </summary>
	private void UnlockLevelUp( int need )
	{
		// 実サーバーリクエスト
		m_orderManager.ExtendOrder();

		// リスト更新
		m_itemList.UpdateLevel(m_orderManager.GetUnlockLevel());
		
		// 受注リスト
		List<BoardOrderEventSaveData.BoardInfo> orderList = m_orderManager.GetOrderList();
		for (int i = 0; i < orderList.Count; i++) {
			m_itemList.SetItem(i, (ItemList)orderList[i].itemID, orderList[i].itemCount, orderList[i].isComplete);
		}

		// ボーナス表示更新
		UpdateBonusInfo();
	}

	/// <summary>
	/// Rows are built with a coin row first, only when the coin bonus is positive, and then every
	/// complete-bonus item in manager order. For example, 50 coins and two items give three rows.
	/// </summary>
	private void UpdateBonusInfo()
	{
		int bonusEventCoin = m_orderManager.GetBonusEventCoin();
		List<BoardOrderEventSaveData.CompleteBonus> bonusItemList = m_orderManager.GetBonusItemList();

		List<EventOrderBonus.BonusItem> itemList = new List<EventOrderBonus.BonusItem>();
		if (bonusEventCoin > 0) {
			EventOrderBonus.BonusItem coinBonus = new EventOrderBonus.BonusItem();
			coinBonus.item = ItemList.COIN;
			coinBonus.count = bonusEventCoin;
			itemList.Add (coinBonus);
		}
		foreach (BoardOrderEventSaveData.CompleteBonus bonus in bonusItemList) {
			EventOrderBonus.BonusItem itemBonus = new EventOrderBonus.BonusItem();
			itemBonus.item = (ItemList)bonus.itemID;
			itemBonus.count = bonus.itemCount;
			itemList.Add(itemBonus);
		}
		
		m_bonus.SetBonus (itemList);
	}

	/// <summary>
	/// Only a selection refreshes the reward and stock panels, and a deselect leaves them showing
	/// the last order. An index past the order list is ignored.
	/// </summary>
	private void OnPressedItem(int _idx, bool isSelect)
	{
		if (isSelect) {
			// 報酬更新
			List<BoardOrderEventSaveData.BoardInfo> orderList = m_orderManager.GetOrderList();
			if (_idx < orderList.Count) {
				m_reward.SetItem((ItemList)orderList[_idx].itemID, orderList[_idx].itemCount);
				m_reward.SetReward(orderList[_idx].coin, orderList[_idx].exp, orderList[_idx].eventCoin);
				m_itemStock.SetItem((ItemList)orderList[_idx].itemID, -1, 10);
			}
		}
	}

	/// <summary>
	/// After the check passes, every selected order is presented, the list selection is cleared,
	/// and a completed board earns its bonus and is rerolled through ResetOrder.
	/// </summary>
	private void GivePresent()
	{
		// 選択されたアイテム
		List<int> selectList = m_itemList.GetSelectIndex();
		if (selectList != null) {

			// 不足チェック
			List<int> shortageList = m_orderManager.CheckPresent(selectList);
			// Only the first shortage is handled, and its cost is required minus owned; for
			// example, needing 8 with 5 held costs 3. The ruby callback reruns GivePresent, so the
			// whole selection is checked again.
			if (shortageList != null &&
			    shortageList.Count > 0) {

				// 足りないアイテムをストック
				BoardOrderEventSaveData.BoardInfo shortageItem = m_orderManager.GetOrderList()[shortageList[0]];
				
				// コスト計算
				int cost = shortageItem.itemCount - PlayerController.GetItemCount((ItemList)shortageItem.itemID);
				
				// ルビー消費ビュー
				m_useRubyManager.Setup((ItemList)shortageItem.itemID, cost, () =>
				                       {
					GivePresent();
				} );
				
				// 不足通知
				Dictionary<string, int> param = new Dictionary<string, int>();
				param.Add("ItemId", shortageItem.itemID);
				param.Add ("NeedCount", shortageItem.itemCount);
				// Returning here consumes nothing, so one short order blocks the whole selection.
				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, param, null, ()=> m_useRubyManager.gameObject);
				
				return;
			}

			// アイテム消費
			foreach (int list in selectList) {
				m_orderManager.GivePresent(list);
			}

		}

		// 選択リストクリア
		m_itemList.GivePresents();

		// 受注完了チェック
		if (m_orderManager.IsOrderComplete()) {
			// コンプリートボーナス付与
			m_orderManager.RecvCompleteBonus();

			// 再受注して待機時間へ
			ResetOrder();
		}

	}

	/// <summary>
	/// The full termSec is loaded before the reroll and the state change, so the wait counts from
	/// the moment the board ends.
	/// </summary>
	private void ResetOrder()
	{
		// 受注時間を受注終了のタイミングからカウント開始とする
		m_restTime = m_orderManager.GetEventData().termSec;

		// リロール
		m_orderManager.Lot (true);

		// 受注リスト
		List<BoardOrderEventSaveData.BoardInfo> orderList = m_orderManager.GetOrderList();
		for (int i = 0; i < orderList.Count; i++) {
			m_itemList.SetItem(i, (ItemList)orderList[i].itemID, orderList[i].itemCount, orderList[i].isComplete);
		}

		// 待機UI表示
		SetState(State.WAIT);
	}
}
