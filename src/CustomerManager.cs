/*
 * Keeps the second island's order customers in step on three levels: pending orders in the static
 * customerData list, spawned Customer characters in m_CustomerList, and arrival timestamps in
 * m_CustomerWaitTimeList for order slots that are still free. Each second OneSecTimerAction
 * compares free slots with queued timestamps, and GenerateCustomer turns a due timestamp into an
 * order. On the second map, Update spawns queued orders from m_CreateGameList one at a time, at
 * least a second apart. AddItem counts delivered items into the open order; completing it pays
 * rewards and calls ByeBye, which drops the order and queues a refill timestamp. Customer part
 * textures are loaded and unloaded under a reference count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

// お客さん管理クラス
public class CustomerManager : MonoBehaviour
{
	/// <summary>
	/// Accumulates Time.deltaTime in Update; once it passes one second it is set back to zero
	/// (dropping any overshoot) and OneSecTimerAction runs.
	/// </summary>
	private	float	m_OnSecTimer;
	/// <summary>
	/// Reference count for the part textures: they are assigned only when the count goes from 0 to
	/// 1, and unloaded when it falls back to 0 or on a forced release.
	/// </summary>
	private int		m_RefCustomerPartsTex = 0;
	/// <summary>
	/// Seconds until Update may spawn the next queued order; set to 1 after each spawn and clamped
	/// at zero while counting down.
	/// </summary>
	private float	m_WaitTime = 0;
	/// <summary>
	/// While true, Update spawns nothing from m_CreateGameList, but it still hands over first
	/// customers and runs the one-second timer.
	/// </summary>
	private bool	m_Lock = false;

	/// <summary>
	/// Set in Awake; HideResume, GetCustomerList, BeginWork and EndWork dereference it without a
	/// null check, so they need Awake to have run.
	/// </summary>
	public	static CustomerManager	sInstance = null;

	public	CustomerCatSetting	customerSettingData;

	/// <summary>
	/// Filled once in Awake from customerSettingData.Param; Dictionary.Add throws if two entries
	/// share a CustomerId.
	/// </summary>
	private	Dictionary<Customer.CUSTOMER_ID, CustomerCatSetting.InnerClass> m_CustomerDictionary = new Dictionary<Customer.CUSTOMER_ID, CustomerCatSetting.InnerClass>();
	public	GameObject	characterPrefab;
	public	bool	m_IsCruiseShipUnlocked;
	public	bool	m_IsSecondOrderLineUnlocked;
	/// <summary>
	/// Characters made by CreateGame; only Release removes them, so a character stays listed after
	/// ByeBye until it is released.
	/// </summary>
	private List<Customer> m_CustomerList = new List<Customer>();
	/// <summary>
	/// Static, so pending orders outlive this component; its Count is compared with
	/// GetCustomerMaxCount to find free order slots.
	/// </summary>
	public  static	List<OrderShopModel.CustomerData> customerData = new List<OrderShopModel.CustomerData>();
	/// <summary>
	/// Keyed by param, or by the customer itself for the AccessoryShop state (see _HideResume).
	/// </summary>
	private Dictionary<object, Customer> m_WorkingCharaList = new Dictionary<object, Customer>();

	public	Material	CustomerParts1Mat;
	public	Material	CustomerParts2Mat;
	public	Material	CustomerParts3Mat;
	public	Material	CustomerParts4Mat;

	//--- 退店位置 ---//
	public	GameObject	CenterParkEntrancePosition;
	public	GameObject	CenterParkExitPosition;
	public	GameObject	PortEntrancePosition;
	public	GameObject	PortExitPosition;

	[SerializeField] private GameObject	m_UIExpPrefab;

	public static bool EnabledSE = true;

	/// <summary>
	/// Customers whose first order has arrived; Update passes them to WelComeManager on the second
	/// map, and GetWelcomeList carries them into save data.
	/// </summary>
	private List<Customer.CUSTOMER_ID> m_FirstCustomerList = new List<Customer.CUSTOMER_ID>();

	/// <summary>
	/// Orders still waiting for a character; Update takes them from the head only.
	/// </summary>
	private List<OrderShopModel.CustomerData> m_CreateGameList = new List<OrderShopModel.CustomerData>();

	[SerializeField] private Transform		m_WorkingBox = null;
	[SerializeField] private Transform		m_FreeBox = null;
	[SerializeField] private Transform		m_WaitBox = null;
	[SerializeField] private Transform		m_EventBox = null;
	[SerializeField] private CustomerLotController m_lotController = null;
	
	/// <summary>
	/// Due times from GameController.GetAfterTime for free order slots; an entry counts as due once
	/// GameController.GetDiffTime of it is above zero.
	/// </summary>
	public List<long> m_CustomerWaitTimeList = new List<long>();

	public CustomerLotController LotContoller{
		get { return m_lotController; }
	}

	/// <summary>
	/// True when the serialized flag is set or when the opening tutorial reports the ship unlocked;
	/// the setter writes only the flag.
	/// </summary>
	public bool IsCruiseShipUnlocked {
		get {
			if(m_IsCruiseShipUnlocked){
				return true;
			}
			if(Tutorial_Island2_Opening1.sInstance != null && Tutorial_Island2_Opening1.sInstance.IsCruiseShipUnlocked () ){
				return true;
			}
			return false;
		}
		set {
			m_IsCruiseShipUnlocked = value;
		}
	}

	/// <summary>
	/// Does nothing when no instance exists yet.
	/// </summary>
	public static void LoadCustomerPartsTexture()
	{
		if (sInstance != null) {
			sInstance.loadCustomerPartsTexture ();
		}
	}
	
	public static void ReleaseCustomerPartsTexture()
	{
		if (sInstance != null) {
			sInstance.releaseCustomerPartsTexture(false);
		}
	}

	/// <summary>
	/// Forwards with isEnableSameParamWork true, so a param that is already registered is skipped
	/// instead of added twice.
	/// </summary>
	public static void HideResume(CharacterState state, Customer chara, object param)
	{
		sInstance._HideResume (state, chara, param, true);
	}

	private Customer _HideResume(CharacterState state, Customer chara, object param, bool isEnableSameParamWork)
	{
		this._HideResume (chara, state, param, isEnableSameParamWork);
		return chara;
	}
	/// <summary>
	/// The ContainsKey guard checks param, while the AccessoryShop case stores under chara; when
	/// the guard is off or the keys differ, Dictionary.Add throws on a key that is already present.
	/// </summary>
	public void _HideResume(Customer chara, CharacterState state, object param, bool isEnableSameParamWork)
	{
		if (isEnableSameParamWork && this.m_WorkingCharaList.ContainsKey (param)) {
			return;
		}
		//--- 焼肉屋かどうか ---//
		bool isYakiniku = false;
		if (state == CharacterState.AccessoryShop) {
			isYakiniku = true;
		}
		if (isYakiniku) {
			m_WorkingCharaList.Add (chara, chara);
		} else {
			m_WorkingCharaList.Add (param, chara);
		}
	}

	private Customer _Resume(CharacterState state, object param, bool checkAlreadyWorking = false)
	{
		Vector3	pos = Vector3.zero;
		if (param is GameObject) {
			pos = (param as GameObject).transform.position;
		}
		return null;
	}

	/// <summary>
	/// Indexes UNLOCK_CUSTOMER_COUNT by cruise ship level; with missing save data it logs and
	/// returns 0, which leaves no free slots in OneSecTimerAction and stops ByeBye from queuing
	/// refills.
	/// </summary>
	public static int GetCustomerMaxCount(){
		if(SaveDataManager.GetSaveData().m_secondIslandData == null||SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo == null){
			Debug.LogError("Invalid savedata.");
			return 0;
		}
		return Island2Settings.UNLOCK_CUSTOMER_COUNT[(int)SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo.cruiseShipLevel];
	}

	/// <summary>
	/// Must run before CreateGame or GetCustomerSetting, which both read m_CustomerDictionary.
	/// </summary>
	private void Awake()
	{
		sInstance = this;
		foreach( var param in customerSettingData.Param ){
			m_CustomerDictionary.Add( param.CustomerId ,param );
		}
	}

	public List<Customer> GetCustomer()
	{
		return m_CustomerList;
	}

	// 同じ客がいるかの確認
	private bool CheckSameCustomer(OrderShopModel.CustomerData data)
	{
		// A null entry counts as a duplicate, so Update never spawns from it.
		if (data == null) {
			return true;
		}
		for(int i=0; i<m_CustomerList.Count; i++){
			if (m_CustomerList[i].CustomerId == data.CustomerId) {
				return true;
			}
		}
		return false;
	}

	private void Update()
	{
		// Without island data the whole frame is skipped, including Character.UpdateInactiveChara
		// and the one-second timer.
		if ( SaveDataManager.GetSaveData().m_secondIslandData == null ) {
			return;
		}

		//2アイランド限定
		if( PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP  ) {
			// Spawning waits for WelComeManager to be ready and for SetLock(false).
			if( Singleton<WelComeManager>.I.IsReady() && !m_Lock ) {
				if (m_CreateGameList.Count > 0) { // 現状はオーダーで同じ猫ちゃんが来た場合、表示できない
					// The countdown runs only while something is queued, so after a quiet spell
					// the first order can spawn almost at once.
					m_WaitTime -= Time.deltaTime;
					
					if( m_WaitTime <= 0 ) {
						m_WaitTime = 0;
					}
					
					// If the head order's customer id already has a character, the queue stalls at
					// that entry until Release removes that character; later entries wait behind
					// it.
					if (!CheckSameCustomer (m_CreateGameList[0])) {
						if( m_WaitTime <= 0 ) {
							CreateGame(m_CreateGameList[0].CustomerId, Customer.INITAILIZE_TYPE.GAME_SHIP, m_CreateGameList[0].OrderId);
							m_CreateGameList.RemoveAt(0);
							// Spawns are at least one second apart: e.g. three queued orders spawn
							// over roughly two seconds of frames.
							m_WaitTime = 1;
						}
					}
				}
			}

			// Off the second map these ids keep piling up here and are still saved through
			// GetWelcomeList.
			if( m_FirstCustomerList.Count > 0) {
				foreach (Customer.CUSTOMER_ID id in m_FirstCustomerList) {
					Singleton<WelComeManager>.I.RegistFirstCustomer(id);
				}

				m_FirstCustomerList.Clear();
			}
		}

		Character.UpdateInactiveChara();

		m_OnSecTimer += Time.deltaTime;
		// Fires strictly after more than 1.0 s has built up.
		if(m_OnSecTimer>1.0f){
			m_OnSecTimer = 0.0f;
			OneSecTimerAction();
		}
	}

	/// <summary>
	/// Consumes the animation flag: a frame with the flag set starts the loop if needed and clears
	/// the flag, and the next frame without it stops the sound, so the loop lasts only while the
	/// flag is raised every frame.
	/// </summary>
	private void _PlayRunningSE()
	{
		//--- 走行時のSE ---//
		if(CharacterAnimeManager.PlayRunningSE&&CharacterAnimeManager.IsEnabledPlaySE()){
			SoundManager	soundManager = EL_Singleton<SoundManager>.GetInstance();
			if( !soundManager.IsPlayingSE(SoundManager.SE.Running) && EnabledSE ){
				soundManager.PlayLoop( SoundManager.SE.Running, -1 );	
			}
			// アニメーションシステム側のフラグはいったんFALSE
			CharacterAnimeManager.PlayRunningSE = false;
		}else{
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Running);
		}
	}

	public static List<Customer> GetCustomerList()
	{
		return sInstance.GetCustomer();
	}

	/// <summary>
	/// Static and shared by every instance; tracks characters between BeginWork and EndWork.
	/// </summary>
	private static List<Customer> m_workingList = new List<Customer>();

	// おしごと中！！
	public static void BeginWork(Customer chara, CharacterState state, object param, bool resumed)
	{
		// Only game-spawned customers are moved to the working box; other kinds keep their parent.
		if (chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_CENTERPARK ||
			chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_SHIP) {
			chara.transform.parent = sInstance.m_WorkingBox.transform;
		}

		// Characters in the Purchase state are never added, and a second BeginWork for the same
		// one only logs a warning.
		if (chara.State != CharacterState.Purchase) {
			if (!m_workingList.Contains (chara)) {
				m_workingList.Add (chara);
			} else {
				Debug.LogWarning ("Drarivan OverWork... [" + chara.m_NId + " - " + chara.m_NName + "]");
			}
		}
		//　猫数管理
		UIController.SetCatCount();
	}
	
	// おしごと終了！！
	public static void EndWork(Customer chara, CharacterState state)
	{
		if (chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_CENTERPARK ||
			chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_SHIP) {
			chara.transform.parent = sInstance.m_FreeBox.transform;
		}

		// Purchase characters pass this check even when absent, and Remove then does nothing; any
		// other absent character only logs an error.
		if (m_workingList.Contains (chara) || chara.State == CharacterState.Purchase) {
			m_workingList.Remove (chara);
		} else {
			Debug.LogError ("Lazy Drarivan... [" + chara.m_NId + " - " + chara.m_NName + "]");
		}
		
		//　猫数管理
		UIController.SetCatCount();
	}

	//お客様新規登場、号外配る!くらいなイベントみたいな・・
	//四パターン用に姿が複数必要、を想定した登場
	public Customer CreateNewCustomer( Customer.CUSTOMER_ID customerId, int orderId, int number, int max ){
		if(max==0){
			max = 1;
		}
		Customer customer = CreateGame(customerId,Customer.INITAILIZE_TYPE.EVENT_NEWCUSTOMER, orderId);//non-active
		if( customer != null ) {
			Vector3 defaultPos = CruiseShipManager.sInstance.GetPortOutGo();
			// z is overwritten with PORT_OUT before the offsets are applied.
			defaultPos.z = CruiseShipManager.PORT_OUT;
			defaultPos.x += (max/2)*0.8f;//FitNumberのMAXの半分を起点に
			defaultPos.y -= (max/2)*0.4f;
			defaultPos.z -= (max/2)*1f;
			defaultPos.x -= number*0.8f;
			defaultPos.y += number*0.4f;
			defaultPos.z += number*1f;
			customer.NewCustomerPos = defaultPos;
		}
		return customer;
	}

	// canvasに入る前の関数
	public Customer CreateGame( Customer.CUSTOMER_ID customerId, Customer.INITAILIZE_TYPE initializeType, int orderId )
	{
		// Each failure logs and returns null; after instantiation the new object is destroyed so
		// no stray instance is left behind.
		if (characterPrefab == null) {
			Debug.LogError ("CreateGame Error");
			return null;
		}
		
		GameObject newGo =  GameObject.Instantiate(characterPrefab); 
		if(newGo==null){
			Debug.LogError("CreateGame Error");
			return null;
		}
		newGo.transform.name = customerId.ToString();
	
		Customer customer = newGo.GetComponent<Customer>();
		if(customer==null){
			Debug.LogError("CreateGame Error");
			Destroy(newGo);
			return null;
		}
		
		// ユーザー作成用かコンフィグから作るか
		CustomerCatSetting.InnerClass config = GetCustomerSetting ( customerId );
		if(config==null){
			Debug.LogError("CreateGame Error "+customerId);
			Destroy(newGo);
			return null;
		}
		// 移動させる
		customer.transform.parent = m_WaitBox;

		// セットアップ
		if( !customer.Setup ( config, initializeType, orderId, false ) ){
			Debug.LogError ("CreateGame Error");
			Destroy (newGo);
			return null;
		}

		// Starts hidden; the character's own state logic has to show it.
		customer.CurrentVisible (false, false);

		// 作成したキャラクターリストに入れる
		m_CustomerList.Add(customer);
	
		return customer;
	}

	//すでに同一のお客様がいるかどうかを確認
	private bool IsSameCustomer( Customer.CUSTOMER_ID customerId )
	{
		foreach( Customer customer in m_CustomerList ){
			if( customer.CustomerId == customerId ){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first character with this id, or null when none is spawned.
	/// </summary>
	public Customer GetCustomerID( Customer.CUSTOMER_ID customerId )
	{
		foreach( Customer customer in m_CustomerList ){
			if( customer.CustomerId == customerId ){
				return customer;
			}
		}
		return null;
	}

	/// <summary>
	/// Appends to the welcome list without clearing it, so calling this twice duplicates the ids.
	/// </summary>
	public void Load( CustomerInfo _info, List<int> _welcomeList){
		m_lotController.Load( _info );
		
		foreach (int id in _welcomeList) {
			m_FirstCustomerList.Add ((Customer.CUSTOMER_ID)id);
		}
	}
	
	public CustomerInfo GetSaveData(){
		return m_lotController.GetSaveData();
	}

	/// <summary>
	/// Local ids come first, then ids WelComeManager holds that are not already present; duplicates
	/// inside m_FirstCustomerList itself are kept.
	/// </summary>
	public List<int> GetWelcomeList(){
		List<int> _list = new List<int> ();
		foreach (Customer.CUSTOMER_ID id in m_FirstCustomerList) {
			_list.Add ((int)id);
		}
		if (Singleton<WelComeManager>.I != null) {
			foreach (Customer.CUSTOMER_ID id in Singleton<WelComeManager>.I.GetCustomerList()) {
				if(!_list.Contains((int)id)){
					_list.Add ((int)id);
				}
			}
		}
		return _list;
	}

	public bool HasNewCustomer(){
		return (m_FirstCustomerList.Count > 0) || (Singleton<WelComeManager>.I != null && Singleton<WelComeManager>.I.GetCustomerList().Count > 0);
	}

	public bool IsCustomerWaitingWelcome(Customer.CUSTOMER_ID customerId){
		return m_FirstCustomerList.Contains (customerId);
	}

	/// <summary>
	/// Rebuilds characters for saved orders as GAME_CENTERPARK customers. Orders whose customer
	/// still awaits a welcome get no character, and ids missing from the settings are skipped
	/// before CreateGame is tried.
	/// </summary>
	public void SaveDataLoad()
	{
		//--- データチェック ---//
		if(customerData==null)return;
		//--- データロード ---//
		List<int> welcomeList = GetWelcomeList ();
		foreach(OrderShopModel.CustomerData param in customerData){
			if( welcomeList.Contains((int)param.CustomerId )){
				// 登場予告の客は出現させない, but the player lose orders.
				continue;
			}
			CustomerCatSetting.InnerClass config = null;
			if (!m_CustomerDictionary.TryGetValue( param.CustomerId, out config)) {
				continue;
			}
			Customer customer = CreateGame( param.CustomerId, Customer.INITAILIZE_TYPE.GAME_CENTERPARK, param.OrderId);
		}
	}

	public CustomerCatSetting.InnerClass GetCustomerSetting( Customer.CUSTOMER_ID customerId )
	{
		CustomerCatSetting.InnerClass config = null;
		if ( !m_CustomerDictionary.TryGetValue(customerId, out config ) ) {
			return null;
		}		
		return config;
	}

	//--- 事前に猫情報を追加 ---//
	public void ForceUpdateVisitor(bool stopAtFirst = true){
		// With stopAtFirst true, this stops after the first arrival that is due. With stopAtFirst false, it
		// generates an order for every due entry.
		for(int ii=0; ii<m_CustomerWaitTimeList.Count; ii++){
			// When GenerateCustomer succeeds, it replaces m_CustomerWaitTimeList with a copy
			// without its earliest times, so the loop carries on over the shorter list from the
			// next index.
			if(GameController.GetDiffTime(m_CustomerWaitTimeList[ii])>0){
				GenerateCustomer();
				if(stopAtFirst){
					return;
				}
			}
		}
	}

	private void OneSecTimerAction(){
		//施設未解放の場合はチェック行わない
		if(!m_IsSecondOrderLineUnlocked){
			return;
		}
		// GetCustomerMaxCount is read again below, so a level change between the two calls is
		// possible only in theory.
		if(customerData.Count<GetCustomerMaxCount()){
			// エリア予定空き数と、予定人数が一致した場合
			int	freeSlots = GetCustomerMaxCount() - customerData.Count;
			// With one timestamp per free slot, at most one due arrival is turned into an order
			// per second.
			if(freeSlots == m_CustomerWaitTimeList.Count){
				ForceUpdateVisitor();
			}else if(freeSlots > m_CustomerWaitTimeList.Count) {
				for(int ii=m_CustomerWaitTimeList.Count ; ii < freeSlots; ii++ ){
					// Each missing slot is staggered three time units apart, counted from its
					// index. For example, with two entries already queued and freeSlots = 4, the new
					// ones are due at GetAfterTime(6) and GetAfterTime(9).
					m_CustomerWaitTimeList.Add(GameController.GetAfterTime(3 * ii));
				}
			}else{
				//freeSlots値が増減するのはないので、ここはスルー
				int sleeper = 0;
				// More timestamps than free slots: drop the latest ones from the end. The loop
				// also stops after customerData.Count + 1 removals; e.g. with no orders at all,
				// only one entry goes per tick.
				while(freeSlots < m_CustomerWaitTimeList.Count){
					m_CustomerWaitTimeList.RemoveAt(m_CustomerWaitTimeList.Count-1);
					sleeper ++;
					if(sleeper > customerData.Count){
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike GenerateCustomer, this skips the welcome list, the order count and the spawn queue;
	/// the caller spawns the character with TutorialGenerateCustomer. serifKey is used only when
	/// orderId is given.
	/// </summary>
	public OrderShopModel.CustomerData TutorialGenerateOrder( 
		int orderId = -1,
		Customer.CUSTOMER_ID customerId = Customer.CUSTOMER_ID.NONE,
		int nyanCoinCount=-1,
		List<OrderShopModel.SpecialPresent> specialPresents=null,
		bool isOnline=false,
		string serifKey="" )
	{
		OrderShopModel.CustomerData manager = new OrderShopModel.CustomerData();
		SetUpCustomerData (manager, null, orderId, customerId, nyanCoinCount, specialPresents, isOnline, serifKey);
		customerData.Add (manager);
		return manager;
	}

	public Customer TutorialGenerateCustomer (OrderShopModel.CustomerData data)
	{
		return CreateGame( data.CustomerId, Customer.INITAILIZE_TYPE.GAME_SHIP, data.OrderId);
	}

	//キャラを新規追加
	public bool GenerateCustomer( int orderId = -1,
	                             Customer.CUSTOMER_ID customerId = Customer.CUSTOMER_ID.NONE,
	                             int nyanCoinCount=-1,
	                             List<OrderShopModel.SpecialPresent> specialPresents=null,
	                             bool isOnline=false )
	{
		OrderShopModel.CustomerData manager = new OrderShopModel.CustomerData();
		// 必須条件がそろってない場合はspを生成しない
		if (!SetUpCustomerData (manager, null, orderId, customerId, nyanCoinCount, specialPresents, isOnline)) {
			return false;
		}
		customerData.Add (manager);

		// A returned count of 1 marks this customer's first order.
		int custom_order_cnt = CustomerBookManager.sInstance.AddWelcomeOrderCount(manager.CustomerId);
		if(custom_order_cnt == 1 
		   && manager.CustomerId != Customer.CUSTOMER_ID.PATTERN006){
			//--- はじめてのオーダー ---//
			m_FirstCustomerList.Add (manager.CustomerId);
		}

		//2アイランド限定
		if( PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP  ) {
			// Only the second map queues characters. A first order goes to WelComeManager instead
			// of the spawn queue, except PATTERN006, which is queued and never welcomed.
			if(custom_order_cnt != 1){
				m_CreateGameList.Add(manager);
			} else if (manager.CustomerId == Customer.CUSTOMER_ID.PATTERN006) {
				// 4柄ミイラだけは例外的に出す
				m_CreateGameList.Add(manager);
			}
		}

		UIController.UpdateOrderLineList();
		return true;
	}

	/// <summary>
	/// Checks only orders that are pending now, not past visits.
	/// </summary>
	public bool HasVisited(Customer.CUSTOMER_ID customerId){
		return 0 < customerData.Select(c => c.CustomerId).Where(c => c == customerId).Count();
	}

	private bool IsSummonTutorialEnable(){
		//チュートリアルが終了していない かつ
		//"ソウタ"GET済みで かつ
		//"ソウタ"からオーダー発注済みで かつ
		//"ソウタ"がお店に来店済み
		if(!TutorialController.IsTutorialEnd("Island2Start5") &&
		   	m_lotController.IsUnlocked(Customer.CUSTOMER_ID.CELEB001) &&
		   	m_lotController.GetOrderCount(Customer.CUSTOMER_ID.CELEB001) == 0 &&
			!HasVisited(Customer.CUSTOMER_ID.CELEB001)
		   ){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fills manager either by lottery (orderId −1) or from the given ids, then uses up one arrival
	/// timestamp. Returns false only when the lottery finds no customer, before the timestamp list
	/// is touched. startPos is not read.
	/// </summary>
	private bool SetUpCustomerData( OrderShopModel.CustomerData manager,
	                               Vector3? startPos,
	                               int orderId=-1,
	                               Customer.CUSTOMER_ID customerId=Customer.CUSTOMER_ID.NONE,
	                               int nyanCoinCount=-1,
	                               List<OrderShopModel.SpecialPresent> specialPresents=null,
	                               bool isOnline=false,
	                               string serifKey=""
	                               ){

		if(orderId == -1){

			// While the tutorial condition holds, CELEB001 is forced even if a customerId was
			// passed.
			if(IsSummonTutorialEnable()){
				//チュートリアル条件を満たしていたら、カーちゃんを強制生成
				manager.CustomerId = Customer.CUSTOMER_ID.CELEB001;
			} else if(customerId == Customer.CUSTOMER_ID.NONE){
				// The lottery is given the ids of all pending orders.
				manager.CustomerId = (Customer.CUSTOMER_ID)m_lotController.LotteryNewCustomer(customerData.Select(t => t.CustomerId).ToList());
				if (manager.CustomerId == Customer.CUSTOMER_ID.NONE) {
					return false;
				}
			} else {
				manager.CustomerId = customerId;
			}
			manager.OrderId = OrderUtilIsland2.sInstance.GetOrderId (manager.CustomerId);
			if (specialPresents == null) {
				SetSpecialItem (manager);
			} else {
				manager.SpecialItems = specialPresents;
			}

			if(nyanCoinCount == -1){
				manager.NyanCoinCount = CustomerUtil.LotNyanCoinCount(manager.CustomerId, manager.OrderId); //いかんこにするという意図
			} else {
				manager.NyanCoinCount = nyanCoinCount;
			}
			manager.IsOnline = isOnline;

			// Random lines only in this branch; the explicit branch takes serifKey as passed.
			manager.SerifKey = CustomerUtil.GetRandomSerif(manager.CustomerId, manager.OrderId);
		
		} else {
			manager.OrderId = orderId;
			manager.CustomerId = customerId;
			if (specialPresents == null) {
				SetSpecialItem (manager);
			} else {
				manager.SpecialItems = specialPresents;
			}
			if(nyanCoinCount == -1){
				manager.NyanCoinCount = CustomerUtil.LotNyanCoinCount(manager.CustomerId, manager.OrderId); //いかんこにするという意図
			} else {
				manager.NyanCoinCount = nyanCoinCount;
			}
			manager.IsOnline = isOnline;
			manager.SerifKey = serifKey;
		}

		//オーダー枠が一つ空いたので、猫様を追加
		if(0<m_CustomerWaitTimeList.Count){
			// Drops every entry equal to the earliest time; e.g. [10, 20, 10] becomes [20].
			m_CustomerWaitTimeList = m_CustomerWaitTimeList.Where(c => c != m_CustomerWaitTimeList.Min()).ToList();
		}

		return true;
	}

	/// <summary>
	/// Orders with no present get a placeholder with ItemId −1, which AddPresent skips.
	/// </summary>
	private void SetSpecialItem( OrderShopModel.CustomerData data ){
		OrderUtilIsland2.sInstance.SetOrderPresentItem (data);
		if ( data.SpecialItems.Count == 0 ) {
			data.SpecialItems.Add(new OrderShopModel.SpecialPresent{ ItemId = -1, ItemCount = 0 });
		}
	}

	/// <summary>
	/// orderId is used directly as an index into OrderListIsland2.Param.
	/// </summary>
	public int GetOrderMoney(int orderId){
		return GameController.sInstance.OrderListIsland2.Param[orderId].Money;
	}

	int GetExp(int orderId){
		return GameController.sInstance.OrderListIsland2.Param[orderId].ExperiencePoint;
	}

	//さようなら、お客様
	public void ByeBye( OrderShopModel.CustomerData manager, bool isSuccess=true ){
		//キャラをまず削除
		Customer customer = GetCustomerID( manager.CustomerId );
		if ( customer != null ) {
			if( isSuccess ) {
				customer.OrderSuccessFlag = true;
				// A customer still waiting in line gets that state's Exit before the switch to
				// OrderSuccess.
				if( customer.State == CharacterState.Customer_WaitLine && customer.CurrentState != null ){
					customer.CurrentState.Exit();
				}
				customer.ChangeState( CharacterState.Customer_OrderSuccess );
			}else{
				customer.OrderCancel();
			}

		}

		customerData.Remove(manager);

		int waitingCount = customerData.Count;
		if(waitingCount < GetCustomerMaxCount()){
			if ( isSuccess ) {
				m_CustomerWaitTimeList.Add (GameController.GetAfterTime (3));
			} else {
				m_CustomerWaitTimeList.Add (GameController.GetAfterTime (300));
			}
		}
	}

	public void ByeByeAllCat()
	{
		// Each ByeBye removes index 0, so the loop ends; each cancel may also queue a 300-unit
		// refill.
		while(0<customerData.Count){
			ByeBye(customerData[0], false);
		}
	}

	public List<int> GetVisitingOrderIdList()
	{
		return customerData.Select (cat => cat.OrderId).ToList();
	}
	
	private List<Customer.CUSTOMER_ID> GetVisitingCustomerIdList()
	{
		return customerData.Select (cat => cat.CustomerId).ToList();
	}

	public OrderShopModel.CustomerData GetCustomerData(Customer.CUSTOMER_ID customerId)
	{
		foreach (OrderShopModel.CustomerData data in customerData) {
			if (data.CustomerId == customerId) {
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// Picks the pending order whose character has the lowest Island2StackInfoIndex, skipping
	/// orders with no character. An index of −1 resets minIndex but keeps the earlier result, so
	/// indices 2, −1, 5 in that order give the order whose character has index 5.
	/// </summary>
	public OrderShopModel.CustomerData CurrentCustomerData(){

		int minIndex = -1; // Island2StackInfoIndexの最小の添字
		OrderShopModel.CustomerData resultData = null;
		if(customerData == null) {
			return null;
		}
		if(customerData.Count <= 0) {
			return null;
		}
		foreach (OrderShopModel.CustomerData data in customerData) {
			Customer customer = GetCustomerID(data.CustomerId);

			if(customer==null){
				continue;
			} else if(customer.Island2StackInfoIndex < minIndex || minIndex == -1) {
				minIndex = customer.Island2StackInfoIndex;
				if(minIndex != -1) {
					resultData = data;
				}
			}
		}
		return resultData;
	}
	/// <summary>
	/// Acts only on characters in m_CustomerList; customerData and m_workingList are left as they
	/// are. Unity destroys the GameObject at the end of the frame.
	/// </summary>
	public bool Release(Customer customer)
	{
		bool	sFlag = false;
		for(int ii=0;ii<this.m_CustomerList.Count;ii++){
			if(this.m_CustomerList[ii]==customer){
				sFlag = true;
				break;
			}
		}
		if(!sFlag){
			return false;
		}

		// リストから削除
		if (this.m_CustomerList.Contains(customer)) {
            this.m_CustomerList.Remove(customer);
		}

		customer.Release();
	
		// GameObject自体を削除
		UnityEngine.Object.Destroy (customer.gameObject);

		return true;
	}
	
	/// <summary>
	/// True when every slot's delivered count meets its requirement.
	/// </summary>
	private bool IsCompleate(OrderListIsland2.InnerClass selectOrder)
	{
		for (int i = 0, max = selectOrder.GetItemCount (); i < max; ++i) {
			if (selectOrder.GetOrderItemCount (i) > m_SetItemCount [i]) {
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Delivered counts per slot of the open order, four slots in all; cleared by ResetItemCount
	/// and after each completed order.
	/// </summary>
	private int[] m_SetItemCount = new int[4];

	public void ResetItemCount()
	{
		for( int ii=0;ii<this.m_SetItemCount.Length;ii++){
			this.m_SetItemCount [ii] = 0;
		}
	}

	/// <summary>
	/// Adds each real present to the inventory and shows it in the order dialog. Returns 4 when
	/// there are no presents and 8 when there is at least one.
	/// </summary>
	private float AddPresent(OrderShopModel.CustomerData cat)
	{
		int itemCount = 0;
		float animationTime = 4;

		List<Pair<ItemList, int>> getItemList = new List<Pair<ItemList, int>>();

		foreach(OrderShopModel.SpecialPresent present in cat.SpecialItems){
			if(present == null || present.ItemId == -1){
				continue;
			}
			//パズルピースを獲得した場合は交換アイテムにする処理
			ItemList itemListRef = GameController.sInstance.m_ItemList.Param[present.ItemId].ObjectName;
			ItemList getItem = itemListRef; //最終的に追加するアイテムのリスト
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemListRef);

			// パズルピース（かけら）
			if(itemParam != null && itemParam.ShopType == ShopType.PUZZLE_PIECE){
				PuzzleParam puzzle_param = GameController.sInstance.GetPuzzleParam();

				foreach(PuzzleParam.Param param in puzzle_param.Params){

					//ピース交換できるなら、かけらではなく交換品に
					if(param.pieceID == itemListRef && PlayerController.GetItemCount(itemListRef) >= param.divCnt){

						//交換品になおす
						getItem = ItemList.PUZZLE_EXCHANGE_PIECE;
						break;
					}
				}
			}
			int getNum = present.ItemCount;

			var specialItem = (GameObject)GameObject.Instantiate(Resources.Load("UISpecialItem"));
			specialItem.transform.parent = UIController.sInstance.GetShopOrderIsland2Dialog().transform;
			specialItem.transform.localPosition = Vector3.zero;
			// itemCount gives each shown present its position, 0, 1, 2 and so on.
			specialItem.GetComponent<UISpecialItemManager>().SetItem(getItem, getNum, itemCount, cat.OrderId);
			UIController.sInstance.GetShopOrderIsland2Dialog().m_SpecialItems.Add(specialItem);
			
			ItemUtility.AddItem (itemListRef, getNum);
			getItemList.Add (new Pair<ItemList, int>(itemListRef, getNum));
			
			animationTime = 8;
			++itemCount;
		}
		if (0 < getItemList.Count) {
			WebRequest.sInstance.sendGetItemByOrderActionLog(getItemList);
		}
		return animationTime;
	}

	//アイテム追加
	public bool AddItem(int orderId, int orderNum, ItemList item, int count = 1)
	{
		OrderShopModel.CustomerData cat = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
		OrderListIsland2.InnerClass selectOrder = GameController.sInstance.OrderListIsland2.Param[orderId];
		//入っている個数がオーダー入っている数よりもデカイ場合はオーダー追加をしない
		if (selectOrder.GetOrderItemCount (orderNum) <= m_SetItemCount [orderNum]) {
			return false;
		}
		m_SetItemCount [orderNum] += count;

		// 今入った数を表示
		UIController.sInstance.GetShopOrderIsland2Dialog ().AddItemCount (orderNum,m_SetItemCount [orderNum]);



		if ( IsCompleate (selectOrder) ) {
			//オーダー条件を満たしていたら、このキャラの個数は引く
			for (int i = 0, max = selectOrder.GetItemCount(); i < max; ++i)
			{
				ItemList orderItem = selectOrder.GetOrderItem(i);
				if (orderItem != ItemList.NONE)
				{
					int orderItemCount = selectOrder.GetOrderItemCount(i);
					// Required items are taken from the inventory only on completion, not as they
					// are delivered.
					PlayerController.AddItemCount(orderItem, -orderItemCount);
					OrderCountEventController.I.AddOrderItemCount(orderItem, orderItemCount);
					MissionController.I.AddCount(MissionType.ORDERITEM, orderItemCount, orderItem);
				}
			}
			ResetItemCount ();

			//プレゼント追加 & 演出時間ゲット
			float	aniTime = AddPresent (cat);

			//オーダーに成功した演出を行う
			UIController.sInstance.GetShopOrderIsland2Dialog().SetClearAnimation(aniTime, orderId );

			AchievementController.sInstance.CountUp("TOTAL_CLEAR_ORDER", 1);
			MissionController.I.AddCount(MissionType.ORDER, 1, -1);

			//経験値追加
			PlayerController.AddExperience(selectOrder.ExperiencePoint);
			
			// Page2はダミーexpは関係ない
			if(PlayerController.sInstance.IsSecondMap()) {
			}else{
				// Dummy experience and the gauge refresh happen only off the second map.
				PlayerController.AddDummyExperience(selectOrder.ExperiencePoint);
				//レベルアップかどうか
				UIController.UpdateDisplayExp();
			}

			//contract addon magnification up!!
			int addon = Mathf.CeilToInt(FacilityEnhanceUtil.GetIsland2OrderMagnification(orderId) * cat.NyanCoinCount);

			//ここでコインを加算
			if(PlayerController.sInstance.IsFirstMap ()){
				PlayerController.AddCatCoin (cat.NyanCoinCount+addon, "order12");
			} else {
				PlayerController.AddCatCoin (cat.NyanCoinCount+addon, "order22");
			}

			// キャット図鑑：客回数加算
			CustomerBookManager.sInstance.AddClearOrderCount (cat.CustomerId);
		
			//猫は完了したらいなくなる
			ByeBye(cat, true);

			//チュートリアルに通知
			if (Tutorial_Island2_Opening6.sInstance != null) {
				List<ItemList> orderItems = new List<ItemList> ();
				for (int i = 0, max = selectOrder.GetItemCount (); i < max; ++i) {
					orderItems.Add (selectOrder.GetOrderItem (i));
				}
				Tutorial_Island2_Opening6.sInstance.OnCompleteOrder (orderItems);
			}

			Dictionary<ItemList, int> completeItems = new Dictionary<ItemList, int> (); //クリアしたオーダーの中身
			for (int i = 0, max = selectOrder.GetItemCount (); i < max; ++i) {
				// Dictionary.Add throws if two slots hold the same item, and slots whose item is
				// NONE are included.
				completeItems.Add (selectOrder.GetOrderItem (i), selectOrder.GetOrderItemCount (i));
			}
			m_lotController.AddOrder (cat.CustomerId, completeItems);

			return true;
		}

		return true;
	}

	/// <summary>
	/// Records twenty one-WHEAT orders against MONO001 with the lot controller.
	/// </summary>
	public void TutorialUnlockCeleb001(){
		for (int i = 0; i < 20; ++i) { //アンロック個数
			Dictionary<ItemList, int> orderDic = new Dictionary<ItemList, int>();
			orderDic.Add(ItemList.WHEAT, 1);
			m_lotController.AddOrder(Customer.CUSTOMER_ID.MONO001, orderDic);
		}
	}

	public void loadCustomerPartsTexture()
	{
		this.m_RefCustomerPartsTex++;
		if(this.m_RefCustomerPartsTex>1){
			return;
		}

		if(CustomerParts1Mat != null){
			// Materials 1 and 2 receive the same atlas resource.
			CustomerParts1Mat.mainTexture = Resources.Load("CustomerPartsAtlas___1pack") as Texture;
		}
		if(CustomerParts2Mat != null){
			CustomerParts2Mat.mainTexture = Resources.Load("CustomerPartsAtlas___1pack") as Texture;
		}
		if(CustomerParts3Mat != null){
			CustomerParts3Mat.mainTexture = Resources.Load("CustomerPartsAtlas3") as Texture;
		}
		if(CustomerParts4Mat != null){
			CustomerParts4Mat.mainTexture = Resources.Load("CustomerPartsAtlas4") as Texture;
		}
	}
	public void releaseCustomerPartsTexture(bool force=false)
	{
		// Decrements first, so an extra release (count 0 to −1) still unloads, and the count is
		// then set back to 0.
		this.m_RefCustomerPartsTex--;
		if(this.m_RefCustomerPartsTex > 0 && !force){
			return;
		}
		this.m_RefCustomerPartsTex = 0;
		// Each texture is unloaded and cleared, so a later load assigns it fresh.
		if(CustomerParts1Mat != null && CustomerParts1Mat.mainTexture!=null){
			Resources.UnloadAsset(CustomerParts1Mat.mainTexture);
			CustomerParts1Mat.mainTexture=null;
		}
		if(CustomerParts2Mat != null && CustomerParts2Mat.mainTexture!=null){
			Resources.UnloadAsset(CustomerParts2Mat.mainTexture);
			CustomerParts2Mat.mainTexture=null;
		}
		if(CustomerParts3Mat != null && CustomerParts3Mat.mainTexture!=null){
			Resources.UnloadAsset(CustomerParts3Mat.mainTexture);
			CustomerParts3Mat.mainTexture=null;
		}
		if(CustomerParts4Mat != null && CustomerParts4Mat.mainTexture!=null){
			Resources.UnloadAsset(CustomerParts4Mat.mainTexture);
			CustomerParts4Mat.mainTexture=null;
		}
		//他にも読まれてないテクスチャはないはず・・
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Blocks or releases spawning from the queue in Update.
	/// </summary>
	public void SetLock(bool isLocked){
		this.m_Lock = isLocked;
	}

	//はじめて着モード
	public Vector3 GetCenterParkEntrancePosition()
	{
		if(CenterParkEntrancePosition == null){
			return Vector3.zero;
		}
		// Local position, not world; Vector3.zero when no marker is assigned.
		return CenterParkEntrancePosition.transform.localPosition;
	}
	public Vector3 GetCenterParkExitPosition()
	{
		if(CenterParkExitPosition == null){
			return Vector3.zero;
		}
		return CenterParkExitPosition.transform.localPosition;
	}
	public Vector3 GetPortEntrancePosition()
	{
		if(PortEntrancePosition == null){
			return Vector3.zero;
		}
		return PortEntrancePosition.transform.localPosition;
	}
	public Vector3 GetPortExitPosition()
	{
		if(PortExitPosition == null){
			return Vector3.zero;
		}
		return PortExitPosition.transform.localPosition;
	}

	// オーダー中に納品ボタンを押したときの演出
	public void ClearOrderFieldAction()
	{		
		if(PlayerController.sInstance.IsSecondMap()) {
			
			var customerData = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
			int orderId = customerData.OrderId;
			int exp = GameController.sInstance.OrderListIsland2.Param[orderId].ExperiencePoint;
			
			//前回のオーダーを渡して、いなくなる。
			Customer customer = GetCustomerID( customerData.CustomerId );

			CreateExpEffect(orderId, exp, customer.transform.position);

		}
	} 

	// 経験値獲得エフェクト作る
	private void CreateExpEffect(int orderId, int exp, Vector3 position)
	{
		// エフェクトを作る
		GameObject go = Instantiate(m_UIExpPrefab);
		
		// 親子付けをする
		go.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		
		// 位置を調整
		Vector3 screenVec = GameController.sInstance.m_MainCamera.WorldToScreenPoint(position);
		go.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenVec.x, screenVec.y, 0));
		// Local z is set to −6 after parenting under the gauge.
		go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -6.0f);
		
		// 星に獲得量値を保存
		go.GetComponent<UIExpStarAnimation>().m_AddExpPoint = exp;
		go.GetComponent<UIExpStarAnimation>().m_OrderFlag = true;
		go.GetComponent<UIExpStarAnimation>().m_OrderId = orderId;
	}
	
	public bool CheckCruiseShipInJump()
	{
		for(int i = 0; i < m_CustomerList.Count; ++i)
		{
			if(m_CustomerList[i].State == CharacterState.Customer_CruiseShipInJump)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Gives consecutive wait indices in list order only to customers in the CruiseShipIn state;
	/// e.g. if the second and fourth characters are boarding, they get 0 and 1.
	/// </summary>
	public void ApplyCruiseShipInWait()
	{
		int index = 0;
		for(int i = 0; i < m_CustomerList.Count; ++i)
		{
			if(m_CustomerList[i].State == CharacterState.Customer_CruiseShipIn)
			{
				m_CustomerList[i].CruiseShipWaitIndex = index;
				m_CustomerList[i].ChangeState(CharacterState.Customer_CruiseShipInWait);
				++index;
			}
		}
	}

}
