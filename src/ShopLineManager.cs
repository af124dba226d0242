/*
 * Runs the shop's customer line: cats arrive, wait in a row of fixed slots, take item orders and
 * leave. Update builds up time and, about once a second, admits a new visitor when a timestamp in
 * m_CatWaitTimeList has come due. _SetVisitor then reuses an idle cat or creates one, gives it a
 * walking path on the first map and an order, and moves it from m_WaitCats to m_VisitCats, whose
 * index is its slot. AddItem counts items placed against m_SelectOrderId; once every slot is
 * filled it takes the items, grants presents, exp and money, and returns the cat to the idle pool.
 * Each frame a one-time check may also strip event presents when the event is off or over its cap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopLineManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The static members MaxVisitorCount, GetSearchTargetCats, CalcEventPresentCount
	/// and IsEventPresentFull read through it, so they need an awakened instance.
	/// </summary>
	public static ShopLineManager sInstance;

	[SerializeField]
	private Vector3 m_ForSpawnPos;

	[SerializeField]
	private Vector3 m_ForTurnPos;

	/// <summary>
	/// Returns m_ForTurnPos. _SetVisitor treats a character standing exactly here as past the turn
	/// and leaves that waypoint out of its path.
	/// </summary>
	public Vector3 TutorialSpawnPos
	{
		get { return this.m_ForTurnPos; }
	}

	[SerializeField]
	private Vector3 m_BackSpawnPos;

	[SerializeField]
	private Vector3 m_BackTurnPos;

	[SerializeField]
	private OrderIsland1CatManager m_OrderCatPrefab;

	[SerializeField]
	private OrderIsland1Character m_OrderCharacterPrefab;

	[SerializeField]
	private GameObject m_OrderCharacterOptionPrefab;

	[SerializeField]
	private List<Vector3> m_VisitorPosition = new List<Vector3>();

	[SerializeField]
	private List<Vector3> m_VisitorPrePosition = new List<Vector3>();

	/// <summary>
	/// Every cat manager ever created. The shown code only appends to it, so its count also serves
	/// as a unique suffix for names.
	/// </summary>
	public List<OrderIsland1CatManager> m_AllCats;

	/// <summary>
	/// Idle pool. _SetVisitor moves a cat out of it; ClearCat and ByeBye move a cat back.
	/// </summary>
	public List<OrderIsland1CatManager> m_WaitCats;

	/// <summary>
	/// Cats in the line, in slot order. Removing one shifts the later cats forward, and UpformLine
	/// then walks them to their new slots.
	/// </summary>
	public List<OrderIsland1CatManager> m_VisitCats;

	/// <summary>
	/// Arrival times from GameController.GetAfterTime, one per free slot. UpdateAfterOneSec keeps
	/// its length equal to the number of free slots.
	/// </summary>
	public List<long> m_CatWaitTimeList = new List<long>();

	/// <summary>
	/// The customer whose order is open. SetClearCat and ClearCat find it in m_AllCats by comparing
	/// object references.
	/// </summary>
	public OrderIsland1CharaManager m_SelectCat;

	public GameObject m_ExpObj;

	public GameObject m_MoneyObj;

	private float m_DeltaTime;

	/// <summary>
	/// Written by SetClearCat just before CreateExp reads it into the exp star.
	/// </summary>
	private int m_ClearOrderId;

	public int m_SelectOrderId;

	private Transform m_CachedOptionList;

	/// <summary>
	/// Base line size per shop level. Level 2 gives 7, for example; a level outside 0–4 throws when
	/// indexed.
	/// </summary>
	private int[] m_MaxNormalVisitorCount = new int[] {
		3,
		5,
		7,
		9,
		11
	};

	/// <summary>
	/// Items placed so far per order slot. AddItem and IsCompleate compare only indices 0–2 with
	/// the order.
	/// </summary>
	private int[] m_SetItemCount = new int[4];

	private OrderList m_OrderList
	{
		get
		{
			return GameController.sInstance.m_OrderList;
		}
	}

	private void Awake()
	{
		sInstance = this;
	}

	private void Update()
	{
		m_DeltaTime += Time.deltaTime;
		// Resets to zero instead of subtracting one second, so any time beyond one second is
		// dropped and ticks run slightly longer than a second.
		if (1.0f < m_DeltaTime) {
			m_DeltaTime = 0.0f;
			this.UpdateAfterOneSec ();
		}
		// Called every frame, but the guards inside it let the validation run only once.
		this.ValidateEventCustomerByApi ();
	}

	private void UpdateAfterOneSec(){
		// Acts only at player level 5 or higher and when the line has room; count is the number of
		// free slots.
		if (this._HasVisitorUnlocked () && this.m_VisitCats.Count < MaxVisitorCount ()) {
			int count = MaxVisitorCount () - this.m_VisitCats.Count;
			// With one timestamp per free slot, at most one visitor is admitted per tick: the
			// first entry whose GetDiffTime is positive.
			if(count == this.m_CatWaitTimeList.Count){
				for(int i = 0;i < this.m_CatWaitTimeList.Count;i++){
					if(0L < GameController.GetDiffTime(this.m_CatWaitTimeList[i])){
						this.SetVisitor ();
						if(0 < this.m_CatWaitTimeList.Count){
							// Removes every entry equal to the minimum, not the entry that fired.
							// [100,100,200] becomes [200], so on the next tick the list is shorter
							// than the free slots and the branch below refills it.
							this.m_CatWaitTimeList = 
								this.m_CatWaitTimeList
								.Where(_ => _ != this.m_CatWaitTimeList.Min())
								.ToList();
						}
						// The first-map branch is empty, so the line list UI is refreshed only on
						// other maps.
						if (PlayerController.sInstance.IsFirstMap()) {
						} else {
							UIController.UpdateOrderLineList ();
						}
						break;
					}
				}
			}else if(count > this.m_CatWaitTimeList.Count){
				// Fills the missing entries with staggered times. With one entry and three free
				// slots, i=1 and i=2 add GetAfterTime(3) and GetAfterTime(6).
				for (int i = this.m_CatWaitTimeList.Count; i < count; i++) {
					this.m_CatWaitTimeList.Add (GameController.GetAfterTime (3 * i));
				}
			} else {
				// More pending times than free slots: drops times from the end. The counter stops
				// the loop after m_AllCats.Count+1 removals.
				int notFoundRemoveCount = 0;

				while(count < this.m_CatWaitTimeList.Count){
					this.m_CatWaitTimeList.RemoveAt (this.m_CatWaitTimeList.Count -1);
					notFoundRemoveCount++;

					if (notFoundRemoveCount > this.m_AllCats.Count) {
						break;
					}
				}
			}
		}
	}

	public static int MaxVisitorCount()
	{
		bool isTutorialEnded = false;
		if(PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP){
			isTutorialEnded = TutorialController.IsTutorialEnd("FishingOrderComplete");
		} else{
			// On other maps the unlock comes from FishingController. The null check gives false
			// when that controller is absent from the scene.
			isTutorialEnded = (FishingController.sInstance != null) && (FishingController.sInstance.IsUnlockFishOrder());
		}
		int maxCount = sInstance.m_MaxNormalVisitorCount[ShopLevelController.GetShopLevel ()];
		if(isTutorialEnded || 4 <= FishingController.GetLevel()){
			maxCount += FishingController.GetFishingOrderLimit();
		}
		return maxCount;
	}

	private bool _HasVisitorUnlocked()
	{
		return 5 <= PlayerController.GetLevel () && 0 <= ShopLevelController.GetShopLevel ();
	}

	OrderIsland1CatManager _SetVisitor(Vector3? startPos, int orderId, bool skipLineStart, CatLooks looks, List<OrderShopModel.SpecialPresent> specialPresents, bool isOnline)
	{
		// Guards the slot lists indexed with m_VisitCats.Count below, so the new cat's slot index
		// is always in range.
		if (this.m_VisitorPosition.Count <= this.m_VisitCats.Count) {
			Debug.LogWarning ("Cat count is more than max count.");
			return null;
		}

		OrderIsland1CatManager cat = this.GetWaitDefaultStateCat ();

		List<Vector3> path = new List<Vector3> ();
		// On the first map the path depends on where the character stands now. A given startPos,
		// such as a loaded visitor's saved spot, is applied first and then decides the branch.
		if (PlayerController.sInstance.IsFirstMap ()) {
			if (startPos.HasValue) {
				cat.m_StartPos = startPos.Value;
				cat.m_Character.transform.localPosition = startPos.Value;
			}

			// A character at the origin starts part way from spawn toward the turn, by the line's
			// fill ratio. With 2 of 7 slots taken it starts 2/7 of the way, then walks turn,
			// pre-position, slot.
			if (cat.m_Character.transform.localPosition == Vector3.zero) {
				Vector3 startPoint = Vector3.Lerp (this.m_ForSpawnPos, this.m_ForTurnPos, (float)this.m_VisitCats.Count / (float)MaxVisitorCount ());
				cat.m_StartPos = startPoint;
				cat.m_Character.transform.localPosition = startPoint;
				path.Add (this.m_ForTurnPos);
				path.Add (this.m_VisitorPrePosition [this.m_VisitCats.Count]);

				path.Add (this.m_VisitorPosition [this.m_VisitCats.Count]);
			} else if (cat.m_Character.transform.localPosition == this.m_VisitorPosition [this.m_VisitCats.Count]) {
				path.Add (cat.m_Character.transform.localPosition);
			} else if (cat.m_Character.transform.localPosition == this.TutorialSpawnPos) {
				path.Add (this.m_VisitorPrePosition [this.m_VisitCats.Count]);
				path.Add (this.m_VisitorPosition [this.m_VisitCats.Count]);
			} else if (skipLineStart) {
				Vector3 startPoint = Vector3.Lerp (this.m_VisitorPrePosition [this.m_VisitCats.Count], this.m_ForTurnPos, (float)this.m_VisitCats.Count / (float)MaxVisitorCount ());
				cat.m_StartPos = startPoint;
				cat.m_Character.transform.localPosition = startPoint;
				path.Add (this.m_VisitorPrePosition [this.m_VisitCats.Count]);
				path.Add (this.m_VisitorPosition [this.m_VisitCats.Count]);
			} else {
				// Default: a full walk from m_ForSpawnPos through the turn to the slot.
				Vector3 startPoint = this.m_ForSpawnPos;
				cat.m_StartPos = startPoint;
				cat.m_Character.transform.localPosition = startPoint;
				path.Add (this.m_ForTurnPos);
				path.Add (this.m_VisitorPrePosition [this.m_VisitCats.Count]);
				path.Add (this.m_VisitorPosition [this.m_VisitCats.Count]);
			}
		} else if(PlayerController.sInstance.IsSecondMap() && startPos.HasValue){
			cat.m_StartPos = startPos.Value;
		}

		// Order kinds are tried in this order: fishing first, then flower bed, then a normal
		// order.
		if (orderId == -1)
		{
			if (Island1OrderUtil.sInstance.IsFishingOrder())
			{
				cat.SetCatParam (Island1OrderUtil.sInstance.GetFishOrderId (), path, looks, specialPresents, isOnline);
			}
			else if (Island1OrderUtil.sInstance.IsFlowerBedOrder())
			{
				cat.SetCatParam (Island1OrderUtil.sInstance.GetReceptionFlowerBedOrderId (), path, looks, specialPresents, isOnline);
			}
			else
			{
				cat.SetCatParam (Island1OrderUtil.sInstance.GetOrderId (), path, looks, specialPresents, isOnline);
			}
		}
		else
		{
			cat.SetCatParam (orderId, path, looks, specialPresents, isOnline);
		}
		// Appending makes this cat's index equal to the slot used for its path above.
		this.m_VisitCats.Add (cat);
		this.m_WaitCats.Remove (cat);

		// As in UpdateAfterOneSec, the line list UI is updated only off the first map.
		if(PlayerController.sInstance.IsFirstMap()){
		} else{
			UIController.UpdateOrderLineList ();
		}
		return cat;
	}

	private OrderIsland1CatManager GetWaitDefaultStateCat()
	{
		OrderIsland1CatManager returnCat = null;
		// Only the first map reuses idle cats, and only those back in WAITDEFAULT. Other maps
		// always build a new one.
		if (PlayerController.sInstance.IsFirstMap ()) {
			foreach (OrderIsland1CatManager cat in this.m_WaitCats) {
				if (cat.m_Character.CharaState == OrderIsland1Character.State.WAITDEFAULT) {
					returnCat = cat;
					break;
				}
			}
		}
		if (returnCat == null) {
			returnCat = this.GenerateNewVisitor ();
			// A new cat goes into both lists; _SetVisitor then moves it from the waiting list to
			// the visiting list.
			this.m_WaitCats.Add (returnCat);
			this.m_AllCats.Add (returnCat);
		}
		return returnCat;
	}

	private OrderIsland1CatManager GenerateNewVisitor()
	{
		OrderIsland1CatManager newCatManager = Instantiate (this.m_OrderCatPrefab);
		newCatManager.transform.parent = this.transform;
		// The suffix is the current m_AllCats count, which gives each created cat a distinct name.
		// ByeBye relies on this, because it matches cats by name.
		newCatManager.transform.name = newCatManager.transform.name.Replace ("(Clone)", "_" + this.m_AllCats.Count);
		newCatManager.transform.localScale = Vector3.one;
		newCatManager.transform.localPosition = Vector3.zero;
		// Only the first map builds the walking character and its option child; elsewhere
		// m_Character is not assigned here.
		if (PlayerController.sInstance.IsFirstMap ()) {
			OrderIsland1Character orderCharacter = Instantiate (this.m_OrderCharacterPrefab);
			GameObject cachedOption = Instantiate (this.m_OrderCharacterOptionPrefab);
			orderCharacter.m_OptionList = cachedOption.transform;
			cachedOption.transform.parent = orderCharacter.transform;
			cachedOption.transform.localPosition = Vector3.zero;

			orderCharacter.transform.parent = newCatManager.transform;
			orderCharacter.transform.name = orderCharacter.transform.name.Replace ("(Clone)", "_" + this.m_AllCats.Count);
			orderCharacter.transform.localScale = Vector3.one;
			orderCharacter.transform.localPosition = this.m_BackSpawnPos;

			newCatManager.m_Character = orderCharacter;
			orderCharacter.m_CatManager = newCatManager;
		}

		return newCatManager;
	}

	public OrderIsland1CatManager SetVisitor()
	{
		return _SetVisitor(null, -1, false, null, null, false);
	}

	public OrderIsland1CatManager SetVisitor(int orderId)
	{
		return _SetVisitor(null, orderId, false, null, null, false);
	}

	public OrderIsland1CatManager SetVisitor(Vector3 startPos, int orderId)
	{
		return _SetVisitor(startPos, orderId, false, null, null, false);
	}

	public OrderIsland1CatManager SetVisitor(Vector3 startPos, int orderId, bool skipLineStart, CatLooks looks, List<OrderShopModel.SpecialPresent> specialPresents, bool isOnline = false)
	{
		return _SetVisitor(startPos, orderId, skipLineStart, looks, specialPresents, isOnline);
	}

	/// <summary>The visitors in the line, in their order, as the save keeps them.</summary>
	public List<OrderShopModel.VisitorData> GetVisitorSaveData()
	{
		// Saved in line order, so loading restores the same slot order.
		return this.m_VisitCats.Select (cat => cat.GetSaveData ()).ToList ();
	}

	/// <summary>The saved visitors come back: each to the place it stood at, with its order, looks and presents.</summary>
	public void LoadVisitors(List<OrderShopModel.VisitorData> visitors)
	{
		// Each saved cat is re-added through SetVisitor with its saved position. A cat saved in
		// its slot therefore takes the single-point path and stays put.
		foreach (OrderShopModel.VisitorData data in visitors) {
			CatLooks looks = new CatLooks (data.CatColor, data.OptionList, data.FlowerColor);
			this.SetVisitor (new Vector3 (data.x, data.y, data.z), data.OrderId, false, looks, data.SpecialItems, data.IsOnline);
		}
	}

	private void SetClearCat(int exp, int orderId)
	{
		OrderIsland1CatManager cat = null;
		foreach (OrderIsland1CatManager manager in this.m_AllCats) {
			if (manager == this.m_SelectCat) {
				cat = manager;
				break;
			}
		}
		if(cat == null){
			return;
		}

		if (PlayerController.sInstance.IsFirstMap ()) {
			// Steps the character off the line by (1,-1,-1) before it walks the exit path.
			cat.m_Character.transform.localPosition = cat.m_Character.transform.localPosition + new Vector3 (1, -1, -1);
			List<Vector3> path = new List<Vector3>();
			path.Add (cat.m_Character.transform.localPosition);
			path.Add (this.m_BackTurnPos);
			path.Add (this.m_BackSpawnPos);
			cat.m_Character.SetCharaParam (OrderIsland1Character.State.CLEARMOTION, path);
		}

		m_ClearOrderId = orderId;

		// On the first map the exp is carried by a flying star from CreateExp; elsewhere it is
		// added at once as dummy exp and the display is refreshed.
		if (PlayerController.sInstance.IsFirstMap ()) {
			this.CreateExp (exp, cat.transform);
		}else{
			PlayerController.AddDummyExperience(exp);
			UIController.UpdateDisplayExp();
		}
		if (PlayerController.sInstance.IsFirstMap ()) {
			this.UpformLine();
		}

		// Counts both the cats in line and the pending arrivals, so the pending list never grows
		// past MaxVisitorCount. A cleared cat is replaced after GetAfterTime(3).
		int totalCount = this.m_VisitCats.Count + this.m_CatWaitTimeList.Count;
		if (totalCount < MaxVisitorCount ()) {
			this.m_CatWaitTimeList.Add (GameController.GetAfterTime (3));
		}
	}

	public void ClearCat()
	{
		foreach (OrderIsland1CatManager manager in this.m_AllCats) {
			if (manager == this.m_SelectCat) {
				this.m_WaitCats.Add (manager);
				this.m_VisitCats.Remove (manager);
				return;
			}
		}
	}

	public void ByeBye(OrderIsland1CharaManager manager)
	{
		OrderIsland1CatManager cat = null;
		foreach (OrderIsland1CatManager tmpCat in this.m_AllCats) {
			if (tmpCat.name == manager.name) {
				cat = tmpCat;
				break;
			}
		}
		if(cat == null){
			return;
		}

		if (PlayerController.sInstance.IsFirstMap ()) {
			cat.m_Character.transform.localPosition = cat.m_Character.transform.localPosition + new Vector3 (1, -1, -1);
			List<Vector3> path = new List<Vector3>();
			path.Add (cat.m_Character.transform.localPosition);
			path.Add (this.m_BackTurnPos);
			path.Add (this.m_BackSpawnPos);
			manager.m_Character.SetCharaParam (OrderIsland1Character.State.BYEBYEMOTION, path);
		}

		if(cat != null){
			this.m_WaitCats.Add (cat);
			this.m_VisitCats.Remove (cat);

			int totalCount = this.m_VisitCats.Count + this.m_CatWaitTimeList.Count;
			if (totalCount < MaxVisitorCount()) {
				// A dismissed customer is replaced far later than a served one: GetAfterTime(300)
				// against 3 in SetClearCat.
				this.m_CatWaitTimeList.Add (GameController.GetAfterTime (300));
			}
		}
		if (PlayerController.sInstance.IsFirstMap ()) {
			this.UpformLine ();
		}
	}

	public void ByeByeAllCat()
	{
		// Each ByeBye call must remove the head of m_VisitCats for the loop to advance. This
		// happens when its name is found in m_AllCats.
		while(0 < this.m_VisitCats.Count){
			ByeBye (this.m_VisitCats [0]);
		}
	}

	public void UpformLine()
	{
		for (int i = 0; i < this.m_VisitCats.Count; i++) {
			List<Vector3> path = new List<Vector3>();
			OrderIsland1CatManager cat = this.m_VisitCats[i];
			if (cat.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP) {
				// A cat already in its slot gets no new motion.
				if (cat.m_Character.transform.localPosition != this.m_VisitorPosition [i]) {
					path.Add (cat.m_Character.transform.localPosition);
					path.Add (this.m_VisitorPosition [i]);
					cat.m_Character.SetCharaParam (OrderIsland1Character.State.MOVESTART, path);
				}
			} else {
				cat.m_Character.AddTargetPos (m_VisitorPosition [i], true);
			}
		}
	}

	private void CreateExp(int expPoint, Transform cat)
	{
		GameObject obj = Instantiate (this.m_ExpObj);
		obj.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		// Converts the cat's world position to the screen with the main camera, then back to world
		// with the UI camera, so the star starts over the cat on the UI layer.
		Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint (cat.position);
		obj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(pos.x,pos.y,0.0f));
		// Fixes local z at -6 so the star draws in front of the gauge.
		obj.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, -6.0f);
		obj.GetComponent<UIExpStarAnimation>().m_AddExpPoint = expPoint;
		obj.GetComponent<UIExpStarAnimation>().m_OrderFlag = true;
		obj.GetComponent<UIExpStarAnimation>().m_OrderId = m_ClearOrderId;
	}

	public void SelectOrder(int id)
	{
		this.m_SelectOrderId = id;
	}

	public bool AddItem(int orderNum, ItemList item, int count = 1)
	{
		OrderList.InnerClass order = this.m_OrderList.Param[this.m_SelectOrderId];
		switch (orderNum) {
		case 0:
			if (order.OrderCount_0 <= this.m_SetItemCount [orderNum]) {
				return false;
			}
			break;
		case 1:
			if (order.OrderCount_1 <= this.m_SetItemCount [orderNum]) {
				return false;
			}
			break;
		case 2:
			if (order.OrderCount_2 <= this.m_SetItemCount [orderNum]) {
				return false;
			}
			break;
		}

		// For an order that needs 3 of item A and nothing else, the third call makes the counts
		// [3,0,0] and the order completes.
		this.m_SetItemCount [orderNum] += count;
		UIController.sInstance.GetShopOrderDialog().AddItemCount(orderNum, this.m_SetItemCount[orderNum]);

		// The completion order matters. Items are taken, counts are reset for the next order, and
		// presents are granted, which returns the dialog close delay. The clear animation runs
		// while the cat is still in m_VisitCats, before ClearCat removes it.
		if (this.IsCompleate (order)) {
			if (order.Order_0 != ItemList.NONE) {
				// Takes the order's required count, not the placed count, from the player's
				// inventory.
				PlayerController.AddItemCount (order.Order_0, -order.OrderCount_0);
				OrderCountEventController.I.AddOrderItemCount (order.Order_0, order.OrderCount_0);
				MissionController.I.AddCount (MissionType.ORDERITEM, (int)order.OrderCount_0, order.Order_0);
			}
			if (order.Order_1 != ItemList.NONE) {
				PlayerController.AddItemCount (order.Order_1, -order.OrderCount_1);
				OrderCountEventController.I.AddOrderItemCount (order.Order_1, order.OrderCount_1);
				MissionController.I.AddCount (MissionType.ORDERITEM, (int)order.OrderCount_1, order.Order_1);
			}
			if (order.Order_2 != ItemList.NONE) {
				PlayerController.AddItemCount (order.Order_2, -order.OrderCount_2);
				OrderCountEventController.I.AddOrderItemCount (order.Order_2, order.OrderCount_2);
				MissionController.I.AddCount (MissionType.ORDERITEM, (int)order.OrderCount_2, order.Order_2);
			}
			ResetItemCount ();
			float delay = AddPresent ();
			SetJalrizoClearAnimation (delay);
			//クエスト達成回数カウント
			AchievementController.sInstance.CountUp("TOTAL_CLEAR_ORDER", 1);
			MissionController.I.AddCount (MissionType.ORDER, 1, -1);

			int exp = GetOrderExp ();
			// The campaign exp applies only when the event is on, the player has reached its
			// level, and the bonus covers all orders or this one.
			if (EventController.IS_ORDER_REWARD_EXP_BONUS_ENABLE
			    && EventController.ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL <= PlayerController.GetLevel ()) {
				if (EventController.IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM
				    || EventController.IsOrderRewardExpBonusEvent (m_SelectOrderId)) {
					exp = GetCampaignOrderExp ();
				}
			}
			PlayerController.AddExperience (exp);

			// When the coin event covers this order, GetCampaignOrderMoney replaces the normal
			// amount.
			int addMoney = (!EventController.IsCoinEventEnable (m_SelectOrderId)) ?
				GetOrderMoney () : GetCampaignOrderMoney ();
			PlayerController.AddMoney (addMoney, false, "ShopLineManager::AddItem");
			if(addMoney != 0){
				WebRequest.sInstance.sendGetMoneyActionLog(addMoney, "OrderId:" + this.m_SelectOrderId, "none");
			}
			this.ClearCat ();
			// Runs after ClearCat, and m_SelectCat still refers to the served cat.
			TutorialController.OnClearOrder (this.m_SelectCat);
			if (this.m_OrderList.IsFishingOrder (this.m_SelectOrderId)) {
				Tutorial_FishingOrderComplete.OnFinishFishingOrder ();
			}
		}
		return true;
	}

	private bool IsCompleate(OrderList.InnerClass selectOrder)
	{
		// Complete when every slot has at least its required count. Slots that require 0 are
		// already met at 0.
		if (selectOrder.OrderCount_0 > this.m_SetItemCount [0]
			|| selectOrder.OrderCount_1 > this.m_SetItemCount [1]
			|| selectOrder.OrderCount_2 > this.m_SetItemCount [2]) {
			return false;
		}
		return true;
	}

	public void ResetItemCount()
	{
		for (int i = 0; i < this.m_SetItemCount.Length; i++) {
			this.m_SetItemCount [i] = 0;
		}
	}

	private float AddPresent()
	{
		int presentIndex = 0;
		// A delay of 4 seconds when no present is shown, and 8 when one is.
		float delay = 4.0f;
		List<Pair<ItemList,int>> eventPresentLog = new List<Pair<ItemList, int>>();
		OrderIsland1CharaManager targetCat = m_SelectCat.GetComponent<OrderIsland1CharaManager>();
		foreach (OrderShopModel.SpecialPresent param in targetCat.m_SpecialItemList) {
			// While this static flag is set, the first list entry grants one ENERGY_LIMITED and
			// one CATAROG_TICKET, clears the flag and ends the loop. A cat with an empty list
			// never reaches this check.
			if (OrderIsland1CharaManager.m_CertainlyGetSpecialItem) {
				for (int i = 0; i < 2; i++) {
					ItemList item = i == 0 ? ItemList.ENERGY_LIMITED : ItemList.CATAROG_TICKET;

					GameObject specialItem = (GameObject)Instantiate (Resources.Load ("UISpecialItem"));
					specialItem.transform.parent = UIController.sInstance.GetShopOrderDialog ().transform;
					specialItem.transform.localPosition = Vector3.zero;
					specialItem.GetComponent<UISpecialItemManager> ().SetItem (item, 1, i, targetCat.m_OrderId);
					UIController.sInstance.GetShopOrderDialog ().m_SpecialItems.Add (specialItem);
					ItemUtility.AddItem (item, 1);
				}
				delay = 8.0f;
				OrderIsland1CharaManager.m_CertainlyGetSpecialItem = false;
				break;
			} else if (null != param && param.ItemId != -1) {
				ItemList item = GameController.sInstance.m_ItemList.Param [param.ItemId].ObjectName;
				// Halloween 2015 items are neither shown nor granted while that event is off.
				if(ItemGetCountEventUtil.IsHalloween2015Item(item) && !ItemGetCountEventUtil.IsHalloween2015EventEnable()){
					Debug.Log("@@@ Not adds " + item);
					continue;
				}

				ItemList addItem = item;
				ItemListParam.InnerClass itemParam = GameController.GetItemParam (item);
				if (itemParam != null && itemParam.ShopType == ShopType.PUZZLE_PIECE) {
					PuzzleParam puzzlePieceParams = GameController.sInstance.GetPuzzleParam ();
					foreach (PuzzleParam.Param p in puzzlePieceParams.Params) {
						// A puzzle piece the player already holds enough of is shown as an
						// exchange piece; the grant uses the original item, which AddItemCount
						// converts.
						if (p.pieceID == item && PlayerController.GetItemCount(item) >= p.divCnt) {
							addItem = ItemList.PUZZLE_EXCHANGE_PIECE;
							break;
						}
					}
				}

				int itemCount = param.ItemCount;
				GameObject specialItem = (GameObject)Instantiate (Resources.Load ("UISpecialItem"));
				specialItem.transform.parent = UIController.sInstance.GetShopOrderDialog ().transform;
				specialItem.transform.localPosition = Vector3.zero;
				// presentIndex counts only the shown presents and sets each one's position in the
				// dialog.
				specialItem.GetComponent<UISpecialItemManager> ().SetItem (addItem, itemCount, presentIndex, targetCat.m_OrderId);
				UIController.sInstance.GetShopOrderDialog ().m_SpecialItems.Add (specialItem);

				int eventId = GameController.GetEventId(item);
				switch(eventId){
				// Event currencies add to both the item and its running total, and refresh the
				// on-screen counter when there is one. Other items go through ItemUtility.AddItem.
				case (int)EventArgument.EEventType.EET_Funassyi:
					PlayerController.AddItemCount (item, itemCount);//個別
					PlayerController.AddItemCount (ItemList.PEARFUNASSYITOTAL, itemCount); //総量
					if (EventCurrencyCounterManager.sInstance != null) {
						EventCurrencyCounterManager.sInstance.SetEventCurrencyText (PlayerController.GetItemCount (ItemList.PEARFUNASSYI));
					}
					break;
				case (int)EventArgument.EEventType.EET_PKids:
					PlayerController.AddItemCount (item, itemCount);
					PlayerController.AddItemCount (ItemList.PKIDSCOINTOTAL, itemCount);
					if (EventCurrencyCounterManager.sInstance != null) {
						EventCurrencyCounterManager.sInstance.SetEventCurrencyText (PlayerController.GetItemCount (ItemList.PKIDSCOIN));
					}
					break;
				default:
					ItemUtility.AddItem (item, itemCount);
					break;
				}

				eventPresentLog.Add(new Pair<ItemList, int>(item, itemCount));

				delay = 8.0f;
				presentIndex++;
			}
		}
		// Only presents granted in the branch above are logged and counted for item-count events;
		// the guaranteed pair is not.
		if (0 < eventPresentLog.Count) {
			WebRequest.sInstance.sendGetItemByOrderActionLog (eventPresentLog);
			foreach (Pair<ItemList,int> item in eventPresentLog) {
				ItemGetCountEventUtil.AddItemGetCount (item.Key, item.Value);
			}
			ItemGetCountEventUtil.SendItemGetCountDate ();
		}
		return delay;
	}

	public void ClearOrderFieldAction()
	{
		int exp = GetOrderExp ();
		if (EventController.IS_ORDER_REWARD_EXP_BONUS_ENABLE
		    && EventController.ORDER_REWARD_EXP_BONUS_ENABLE_LEVEL <= PlayerController.GetLevel ()) {
			if (EventController.IS_ORDER_REWARD_EXP_BONUS_ALL_ITEM
			    || EventController.IsOrderRewardExpBonusEvent (m_SelectOrderId)) {
				exp = GetCampaignOrderExp ();
			}
		}

		this.SetClearCat (exp, this.m_SelectOrderId);
	}

	public int GetOrderExp()
	{
		return this.m_OrderList.Param [this.m_SelectOrderId].ExperiencePoint;
	}

	public int GetCampaignOrderExp()
	{
		OrderList param = this.m_OrderList;
		OrderIsland1CharaManager cat = ShopOrderDialog.sInstance.GetOrderCat ();

		// Seeding the shared Random with the cat's m_RndSeed makes the same cat give the same
		// bonus on every call. This also resets the global Random state for other callers.
		UnityEngine.Random.seed = cat.m_RndSeed;
		float sccam = UnityEngine.Random.Range (EventController.MIN_EXP_BONUS_RATE, EventController.MAX_EXP_BONUS_RATE);
		int exp = GetOrderExp ();
		// Rounds the bonus up: exp 100 at rate 0.123 gives 100+ceil(12.3)=113.
		int result = exp + Mathf.CeilToInt (exp * sccam);
		return result;
	}

	public int GetOrderMoney()
	{
		return this.GetOrderMoney (this.m_SelectOrderId);
	}

	public int GetOrderMoney(int orderId)
	{
		// Base money plus the enhancement bonus. A base of 200 at magnification 0.15 gives
		// 200+30=230.
		return this.m_OrderList.Param [orderId].Money + this.GetEnhanceBonusMoney (orderId);
	}

	public int GetCampaignOrderMoney()
	{
		OrderIsland1CharaManager cat = ShopOrderDialog.sInstance.GetOrderCat ();

		UnityEngine.Random.seed = cat.m_RndSeed;
		// Uses the same seeding as GetCampaignOrderExp, so the displayed and granted campaign
		// coins match for one cat.
		float sccam = UnityEngine.Random.Range (EventController.COIN_INCREASE_MIN_RATE, EventController.COIN_INCREASE_MAX_RATE);
		int coin = GetOrderMoney ();
		return coin + Mathf.CeilToInt (coin * sccam);
	}

	public int GetEnhanceBonusMoney(int orderId)
	{
		// The bonus is rounded up from magnification times base money.
		return Mathf.CeilToInt (FacilityEnhanceUtil.GetIsland1OrderMagnification (orderId) * this.m_OrderList.Param [orderId].Money);
	}

	public int GetCampaignEnhanceBonusMoney(int orderId)
	{
		OrderIsland1CharaManager cat = ShopOrderDialog.sInstance.GetOrderCat ();

		// Applies the campaign coin rate to the enhancement bonus alone, seeded by the cat as
		// above.
		UnityEngine.Random.seed = cat.m_RndSeed;
		float sccam = UnityEngine.Random.Range (EventController.COIN_INCREASE_MIN_RATE, EventController.COIN_INCREASE_MAX_RATE);
		int coin = GetEnhanceBonusMoney (orderId);
		return coin + Mathf.CeilToInt (coin * sccam);
	}

	public int GetOrderDifficulty(int orderId)
	{
		return this.m_OrderList.Param [orderId].Difficulty;
	}

	public void ByeByeFieldAction()
	{
	}

	public Transform GetOrderCharacterOption()
	{
		// Built once and parked at x=-10000, far outside the view, then shared by every caller.
		if (m_CachedOptionList == null) {
			m_CachedOptionList = Instantiate (this.m_OrderCharacterOptionPrefab).transform;
			m_CachedOptionList.parent = this.transform;
			m_CachedOptionList.transform.position = new Vector3 (-10000, 0, 0);
		}

		return m_CachedOptionList;
	}

	public void GetCustomer(List<OrderIsland1CatManager> list)
	{
		// Appends idle cats first, then the line, without clearing the caller's list.
		list.AddRange (this.m_WaitCats);
		list.AddRange (this.m_VisitCats);
	}

	OrderIsland1CatManager GetVisitCat(int OrderId)
	{
		foreach (OrderIsland1CatManager i in m_VisitCats) {
			if (i.m_OrderId == OrderId) {
				return i;
			}
		}
		return null;
	}

	void SetJalrizoClearAnimation(float closeDialogDelay) {
		// AddItem calls this before ClearCat, so the served cat is still in m_VisitCats.
		OrderIsland1CatManager selectCat = GetVisitCat (m_SelectOrderId);
		if (selectCat == null) {
			Debug.LogError (selectCat == null);
			return;
		}
		UIController.sInstance.GetShopOrderDialog().SetClearAnimation(selectCat.m_CustomerType, closeDialogDelay, m_SelectOrderId);
	}

	private void ValidateEventCustomerByApi() {
		LogCustomer ();

		// Does nothing until the API result has arrived. Setting the validated flag before the
		// work makes the work run only once.
		if (EventController.m_is_received_jalrizo_coin_api == false) {
			return;
		}
		
		if (EventController.m_is_validated_jalrizo_coin_by_api == true) {
			return;
		}
		
		EventController.m_is_validated_jalrizo_coin_by_api = true;
		
		this.ValidateEventPresent ();
		
		// 1シーンで一回だけ
		UpdateOrderEventTypeByPresent ();
	}

	private void ValidateEventPresent()
	{
		// With the event off, event presents are removed from all cats.
		if ( ! EventController.IsJalrizoCoinEventEnable() ) {
			// 見逃し
			DelEventPresent (true);
			return;
		}

		if ( ! EventFunction.m_LimitEventOrderCount ) {
			// 規制範囲外
			return;
		}

		// Over the cap, event presents are removed from every cat, not only the excess ones.
		if (CalcEventPresentCount () > EventFunction.m_EventOrderMaxCount) {
			// 数量オーバー
			DelEventPresent (true);
		}
		return;
	}

	void DelEventPresent(bool all_del)
	{
		foreach ( OrderIsland1CatManager cat in sInstance.m_AllCats) {
			cat.DelEventPresent (true);
		}
		return;
	}

	// 調べる対象の客
	private static List<OrderIsland1CatManager> 
		GetSearchTargetCats()
	{
		// The first map checks every cat and skips the idle ones later; the second map checks the
		// line only. Any other map gets an empty list, so the count is 0.
		List<OrderIsland1CatManager> retCats = new List<OrderIsland1CatManager>();
		if(PlayerController.sInstance.GetMapType() ==  MAP_TYPE.FIRST_MAP){
			retCats = sInstance.m_AllCats;
		}else if(PlayerController.sInstance.GetMapType() ==  MAP_TYPE.SECOND_MAP){
			retCats = sInstance.m_VisitCats;
		}
		return retCats;
	}
	
	// ショップのイベント予定数量チェック
	private static int CalcEventPresentCount()
	{
		int cnt = 0;

		OrderIsland1CatManager calcCat = null;
		// Counts cats, not items: a cat with several event presents counts once, because of the
		// break.
		foreach ( OrderIsland1CatManager cat in GetSearchTargetCats()) {
			if (PlayerController.sInstance.GetMapType() ==  MAP_TYPE.FIRST_MAP
			    && cat.m_Character.m_CharaState == OrderIsland1Character.State.WAITDEFAULT) {
				continue;
			}

			foreach ( OrderShopModel.SpecialPresent it in cat.m_SpecialItemList ) {
				ItemList itemEnum = (ItemList)it.ItemId;
				if (itemEnum == ItemList.NONE) {
					continue;
				}
				ItemListParam.InnerClass item = ItemFunction.GetItem (itemEnum);
				// Only items with a nonzero EventId count.
				if (item.EventId != 0) {
					// eventIDがなければ対象ではない
					cnt += 1;
					break;
				}
			}
		}
		return cnt;
	}

	public static bool IsEventPresentFull()
	{
		if ( ! EventController.IsJalrizoCoinEventEnable() ) {
			return false;
		}
		if ( ! EventFunction.m_LimitEventOrderCount ) {
			// 規制範囲外
			return false;
		}
		// Full once the count reaches the cap. Stripping in ValidateEventPresent needs the count
		// to exceed it: with a cap of 3, a count of 3 blocks new event presents but keeps the
		// existing ones.
		if (CalcEventPresentCount () < EventFunction.m_EventOrderMaxCount) {
			return false;
		}
		return true;
	}

	public static bool IsEventPresentFull(ItemList itemEnum)
	{
		// Only items of the same event as CynolorEventCurrency are blocked by the cap.
		if (CynolorEventCurrency.IsSameEventItem (itemEnum) 
		    && IsEventPresentFull ()) {
			return true;
		}
		return false;
	}

	private void UpdateOrderEventTypeByPresent()
	{
		// Refreshes each cat's event order type after its presents may have been stripped.
		foreach ( OrderIsland1CatManager cat in sInstance.m_AllCats) {
			cat.UpdateOrderEventTypeByPresent ();
		}
	}

	private void LogCustomer()
	{
	}

}
