/*
 * Keeps the fishery state for a Unity scene: which boats are owned, with their remaining use
 * counts and repair data, which routes have been seen, and which boat and route are in use. Awake
 * publishes the component through a static instance so the static helpers can reach that state.
 * Loading goes through the SetSaveDataTo methods, which rebuild the dictionaries and pass times
 * and flags to the FisheryManager; the matching Get methods build the values to save. Boat, route
 * and catch parameters are found by scanning the FisherySettings tables one row at a time. The
 * harbor, broken harbor and fishing-point back objects are switched on or off from the extension
 * state and the function unlock state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FisheryController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; every static method here dereferences it, so none of them may run before
	/// this component's Awake.
	/// </summary>
	public static FisheryController sInstance;

	/// <summary>
	/// Set by UnlockFishing and SetSaveDataToBrokenInfo. GetFishingInfo reads FisheryManager timing
	/// only while this is true and writes zeros otherwise.
	/// </summary>
	public bool m_HasExtended;

	[SerializeField] public FisheryBoatParam     m_FisheryBoatParam;
	[SerializeField] public FisheryRouteParam    m_FisheryRouteParam;
	[SerializeField] public FisheryResultParam   m_FisheryResultParam;
	[SerializeField]        GameObject           m_HarborLocator;
	[SerializeField] public GameObject			 m_FishingPointBack;
	[SerializeField]        GameObject           m_FisheryHarbor;
	[SerializeField]        ExtendBuildingObject m_BrokenFisheryHarbor;
	[SerializeField] public GameObject           m_Bollard;
	[SerializeField]        GameObject           m_ChangeBoatParticle;

	[SerializeField] public FisheryManager       m_FisheryManager;

	/// <summary>
	/// m_CacheUsingBoat records which boat the next three cache fields were resolved for. The
	/// static getters compare it with m_UsingBoat and call SetBoatCache when the two differ.
	/// </summary>
	ItemList    m_CacheUsingBoat;
	GameObject  m_CaheBoatObject;
	Transform   m_CacheBoatTransform;
	FisheryBoat m_CacheBoatComponent;

	/// <summary>
	/// Keyed by item name strings. The sorted dictionary orders them as strings, so "FISHERYBOAT10"
	/// would come before "FISHERYBOAT2"; the IndexSorted properties give numeric order instead.
	/// </summary>
	[SerializeField] public SortedDictionary<string, FisheryModel.BoatInfo> m_BoatList = new SortedDictionary<string, FisheryModel.BoatInfo>();
	[SerializeField] public SortedDictionary<string, FisheryModel.RouteInfo> m_RouteList = new SortedDictionary<string, FisheryModel.RouteInfo>();

	public ItemList m_UsingBoat         = ItemList.NONE;
	public ItemList m_UsingRoute        = ItemList.NONE;

	/// <summary>
	/// Builds a new dictionary on each call by probing "FISHERYBOAT1", "FISHERYBOAT2" and so on in
	/// turn. Callers enumerate the result expecting this probe order.
	/// </summary>
	public Dictionary<string, FisheryModel.BoatInfo> m_BoatListIndexSorted
	{
		get
		{
			Dictionary<string, FisheryModel.BoatInfo> dic = new Dictionary<string, FisheryModel.BoatInfo>();
			var boatParam = FisherySettings.FISHERY_ROUTE_PARAMS;

			// The number of probes is the entry count of the route settings table. A boat whose
			// index is above that count is left out of the result.
			for(int i = 0; i < boatParam.Count; i++){
				string boatName = "FISHERYBOAT" + (i + 1).ToString();
				if(m_RouteList != null && m_BoatList.ContainsKey(boatName)){
					dic.Add( boatName.ToString(), m_BoatList[ boatName ] );
				}
			}

			return dic;
		}
	}

	/// <summary>
	/// Same probing as the boat property, but with "FISHERYMAP" names. A route name missing from
	/// m_RouteList is skipped without ending the loop.
	/// </summary>
	public Dictionary<string, FisheryModel.RouteInfo> m_RouteListIndexSorted
	{
		get{
			Dictionary<string, FisheryModel.RouteInfo> dic = new Dictionary<string, FisheryModel.RouteInfo>();
			var boatParam = FisherySettings.FISHERY_ROUTE_PARAMS;

			for(int i = 0; i < boatParam.Count(); i++){
				string routeName = "FISHERYMAP" + (i + 1).ToString();
				if(m_RouteList != null && m_RouteList.ContainsKey(routeName) ){
					dic.Add(routeName, m_RouteList[routeName] );
				}
			}

			return dic;
		}
	}

	/// <summary>
	/// Local position given to the Book child under FishingPointLocater/FishingPoint once the
	/// harbor is extended.
	/// </summary>
	[SerializeField] private Vector3 extendedBookPosition = new Vector3(-5f, 7.75f, 2f);

    void Awake()
    {
        // Each Awake overwrites this field, so the controller that woke last is the one the static
        // helpers use.
        sInstance = this;
        // Tables the scene does not hand in are the shipped ones (Resources/<table>.param).
        if (m_FisheryBoatParam == null) m_FisheryBoatParam = Resources.Load<FisheryBoatParam>("FisheryBoatParam.param");
        if (m_FisheryRouteParam == null) m_FisheryRouteParam = Resources.Load<FisheryRouteParam>("FisheryRouteParam.param");
        if (m_FisheryResultParam == null) m_FisheryResultParam = Resources.Load<FisheryResultParam>("FisheryResultParam.param");
    }
	
    /// <summary>
    /// 漁業のボタンをロック解除して表示する
    /// </summary>
    public void UnlockFishery()
    {
        if (FishingController.sInstance.HasExtended())
        {
            m_HarborLocator.SetActive(true);
			m_FishingPointBack.SetActive(false);
        }
        else
        {
            m_HarborLocator.SetActive(false);
			m_FishingPointBack.SetActive(false);
        }
    }

    /// <summary>
    /// 漁業のボタンをロックして表示する
    /// </summary>
    public void LockFishery()
    {
        if (FishingController.sInstance.HasExtended())
        {
            m_HarborLocator.SetActive(false);
			m_FishingPointBack.SetActive(true);
        }
        else
        {
            m_HarborLocator.SetActive(false);
			m_FishingPointBack.SetActive(false);
        }
    }

	/// <summary>
	/// A function that is recorded in prefs but is not yet in the unlocked set is added to it
	/// first. Later IsFunctionUnlocked checks, such as ShowHarborOrFishingPointBack, then see it as
	/// unlocked.
	/// </summary>
	public void OnFunctionInfoLoaded(){
		if (FunctionController.I.IsFunctionUnlocked(FunctionType.FISHERY)) {
			UnlockFishery ();
		}else if(FunctionController.I.HasPrefsAccessorFunction(FunctionType.FISHERY)){
			FunctionController.I.AddUnlockedFunction (FunctionType.FISHERY);
			UnlockFishery ();
		}else{
			LockFishery ();
		}
	}

	/// <summary>
	/// Checks only the prefs record for the visited island and never adds to the unlocked set.
	/// </summary>
	public void OnFriendFunctionInfoLoaded( ){
		if (FunctionController.I.HasPrefsAccessorFunction(FunctionType.FISHERY) ) { 
			UnlockFishery();
		}else{
			LockFishery();
		}
	}

    /// <summary>
    /// Returns null when no row matches. IsUnlockBoat and IsFisheryBoatItem rely on that null to
    /// mean the item is not a fishery boat.
    /// </summary>
    public FisheryBoatParam.Param GetBoatParamByName(ItemList boat)
    {
        var boatParams = FisherySettings.FISHERY_BOAT_PARAMS;
        foreach (var boatParam in boatParams)
        {
            if (boatParam.Name == boat)
            {
                return boatParam;
            }
        }
        return null;
    }

    public FisheryBoatParam.Param GetUsingBoatParamByName()
    {
        var boatParam = GetBoatParamByName(m_UsingBoat);

        return boatParam;
    }

    /// <summary>
    /// Each route row belongs to one (route, boat) pair, so one route name can carry different
    /// parameters for each boat. Returns null when no pair matches.
    /// </summary>
    public FisheryRouteParam.Param GetRouteParamByRouteAndBoatName(ItemList routeName, ItemList boatName)
    {
        var routeParams = FisherySettings.FISHERY_ROUTE_PARAMS;

        foreach (var routeParam in routeParams){
			if (routeParam.Name == routeName && routeParam.BoatName == boatName){
                return routeParam;
            }
        }
        return null;
    }

    public FisheryRouteParam.Param GetRouteParamByRouteName(ItemList routeName)
    {
        return GetRouteParamByRouteAndBoatName(routeName, m_UsingBoat);
    }

    /// <summary>
    /// Returns 0 when the current boat has no row for this route.
    /// </summary>
    public int GetTimeByName(ItemList routeName)
    {
        var result = GetRouteParamByRouteName(routeName);
        if (result != null)
        {
            return result.FisheryTime;
        }
        return 0;
    }

	/// <summary>
	/// Returns the first boat, in index order, whose isBuy is false. Only boats present in
	/// m_BoatList count. For example, with BOAT1 bought and BOAT2 not, it returns BOAT2. When every
	/// listed boat is bought, or the list is empty, it returns NONE.
	/// </summary>
	public ItemList GetNextBoatInShop( ){
		var boatInfo = m_BoatListIndexSorted;
		foreach (var x in boatInfo ){
			if(!x.Value.isBuy ){
				return GameController.GetItemNameByName(x.Key);
			}
		}
		return ItemList.NONE;
	}

	public FisheryBoatParam.Param GetNextBoatParamInShop(){
		ItemList next = GetNextBoatInShop();
		if( next == ItemList.NONE ){
			return null;
		}
		return GetBoatParamByName( next );
	}

	/// <summary>
	/// True when the level requirement is met and the boat is either already bought or the next one
	/// for sale. For example, with BOAT1 bought and the level high enough, BOAT2 gives true and
	/// BOAT3 gives false.
	/// </summary>
	public bool IsUnlockBoat( ItemList boat){
		FisheryBoatParam.Param boatParam = GetBoatParamByName (boat);
		if (boatParam == null) {
			// なんかnull渡された時にはロック解除されていることにする
			return true;
		}
		FisheryBoatParam.Param nextBoat = GetNextBoatParamInShop ();
		ItemList nextBoatName = ItemList.NONE;
		if (nextBoat != null) {
			nextBoatName = nextBoat.Name;
		}
		return (boatParam.UnlockFishingLevel <= FishingController.GetLevel()) && (GetBoatBuyStatus (boat.ToString ()) || nextBoatName == boat);
	}

    /// <summary>
    /// Maps each fish to its rate for the rows of this route. A fish may appear only once per
    /// route, because Add throws on a repeated key.
    /// </summary>
    public Dictionary<ItemList, float> GetResultItemListByRouteName(ItemList route)
    {
        var dic = new Dictionary<ItemList, float>();

		var resultParams = FisherySettings.FISHERY_RESULT_PARAMS;
		// A route of NONE gives an empty dictionary.
		if (route != ItemList.NONE) {
			foreach( var resultParam in resultParams) { 
				if(resultParam.Name == route) {

					dic.Add(resultParam.FishName, resultParam.Rate);
				}
			};
        }

        return dic;
    }

    public Dictionary<ItemList, float> GetResultItemListByUsingRoute()
    {
        return GetResultItemListByRouteName(m_UsingRoute);
    }

    /// <summary>
    /// Returns 0 for a boat with no entry in the list.
    /// </summary>
    public static int GetBoatCount(string boatName)
    {
		if (sInstance.m_BoatList.ContainsKey(boatName)){
            return sInstance.m_BoatList[boatName].count;
        }
        return 0;
    }

    public static int GetUsingBoatCount()
    {
        return GetBoatCount(sInstance.m_UsingBoat.ToString());
    }

    /// <summary>
    /// Returns false for a boat with no entry, so an unknown boat reads as not bought.
    /// </summary>
    public static bool GetBoatBuyStatus(string boatName)
    {
		if (!sInstance.m_BoatList.ContainsKey(boatName)){
            return false;
        }
        return sInstance.m_BoatList[boatName].isBuy;
    }

    public bool IsFisheryBoatItem(ItemList item)
    {
        return sInstance.GetBoatParamByName(item) != null;
    }

    public void UndispFishingObjects()
    {
        m_HarborLocator.SetActive(false);
        m_FishingPointBack.SetActive(false);
    }
	/// <summary>
	/// Extended and unlocked shows the harbor; extended but locked shows the back; not extended
	/// shows neither. Unlike UnlockFishery, this method checks the unlocked set itself.
	/// </summary>
	public void ShowHarborOrFishingPointBack()
	{
		if (FishingController.sInstance.HasExtended()) {
			if (FunctionController.I.IsFunctionUnlocked (FunctionType.FISHERY)) {
				m_HarborLocator.SetActive (true);
				m_FishingPointBack.SetActive (false);
			} else {
				m_HarborLocator.SetActive (false);
				m_FishingPointBack.SetActive (true);
			}
		} else {
			m_HarborLocator.SetActive (false);
			m_FishingPointBack.SetActive (false);
		}
	}

    /// <summary>
    /// Swaps the broken harbor model for the repaired one. With isFirst, it seeds an entry for
    /// every boat, buys boat 1 and selects it with the particle effect. That seeding uses Add, so
    /// m_BoatList must be empty beforehand.
    /// </summary>
    public void UnlockFishing(bool isFirst = false)
    {
        m_BrokenFisheryHarbor.gameObject.SetActive(false);
        m_FisheryHarbor.gameObject.SetActive(true);

        if (isFirst) {
            CreateBoatSaveData();
            BuyBoat("FISHERYBOAT1");
            ChangeUsingBoat(false);
        }

        // On a friend's island the book moves only when the friend has fishery in prefs; on the
        // player's own island it always moves.
        if (FriendIslandController.In ()) {
			if (FunctionController.I.HasPrefsAccessorFunction (FunctionType.FISHERY)) {
				GameObject obj = GameObject.Find ("Game");
				Transform bookTransform = obj.transform.FindChild ("FishingPointLocater/FishingPoint/Book");
				bookTransform.localPosition = extendedBookPosition;
			}
		} else {
			GameObject obj = GameObject.Find ("Game");
			Transform bookTransform = obj.transform.FindChild ("FishingPointLocater/FishingPoint/Book");
			bookTransform.localPosition = extendedBookPosition;
		}

        m_HasExtended = true;
    }

    public void LockFishing()
    {
        m_BrokenFisheryHarbor.gameObject.SetActive(true);
        m_FisheryHarbor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks the boats in index order, stops at the first one not bought, and returns the last
    /// bought boat before it. For example, with BOAT1 and BOAT2 bought and BOAT3 not, it returns
    /// BOAT2. If BOAT1 is not bought, it returns NONE even when later boats are bought.
    /// </summary>
    public ItemList GetLatestBoat()
    {
        Dictionary<string, FisheryModel.BoatInfo> indexedSortedBoatList = sInstance.m_BoatListIndexSorted;

		string next = string.Empty;
		foreach (var x in indexedSortedBoatList) {
			if(!x.Value.isBuy){
				break;
			}
			next = x.Key;
		}

		if (next == string.Empty) {
			return ItemList.NONE;
		}
        ItemList nextItemList = GameController.GetItemNameByName(next);
        return nextItemList;
    }

    public void ChangeUsingBoat(bool isLoad = false)
    {
        // 新規購入可能ボートを現在使用中ボートにする
        ItemList usingBoat = GetLatestBoat();
        // Nothing changes when the latest boat is already in use, or while a trip has a nonzero
        // start time.
        if(m_UsingBoat == usingBoat || m_FisheryManager.m_StartFisheryTime != 0){
            return;
        }

        // RepairUsingBoat runs while m_UsingBoat still names the old boat.
        if (FisheryManager.IsUsingBoatRepairing())
        {
            FisheryManager.RepairUsingBoat();
        }

        m_UsingBoat = usingBoat;

        // Route entries for the new boat are added before anything is displayed. With isLoad true,
        // the boat is shown at once without particles.
        CreateRouteListByUsingBoat();
        if (!isLoad){
            StartCoroutine(WaitDisplayUsingBoat());
            return;
        }

        DisplayUsingBoat();
    }

    /// <summary>
    /// Spawns the particle prefab at six map coordinates shifted by a fixed offset and gives each
    /// one a 1.8 s lifetime. After waiting 0.5 s it shows the new boat, so the swap happens while
    /// the effect is still playing.
    /// </summary>
    IEnumerator WaitDisplayUsingBoat()
    {
        var particlePosCoord = new Vector2Int[]{ new Vector2Int(0, 9), new Vector2Int(1, 9), new Vector2Int(2, 9), new Vector2Int(0, 10), new Vector2Int(1, 10), new Vector2Int(2, 10)};
        var Offset = new Vector3(-16.5f, 12f, 6f);
        const float defautOneShotLifeTime = 0.5f;
        const float oneShotLifeTime = 1.8f;
        for (int i = 0; i < particlePosCoord.Length; i++)
        {
            GameObject particle = Instantiate(m_ChangeBoatParticle);
            particle.transform.position = MapController.sInstance.GetPositionByCoord(particlePosCoord[i]) + Offset;
            OneShot oneshot = particle.GetComponent<OneShot>();
            if (oneshot != null)
            {
                oneshot.SetOneShot(oneShotLifeTime);
            }
        }
        yield return new WaitForSeconds(defautOneShotLifeTime);
        DisplayUsingBoat();
    }


    /// <summary>
    /// Each boat is a child of the FisheryManager named after its key. Only the boat in use is
    /// activated, and keys with no matching child are skipped.
    /// </summary>
    public void DisplayUsingBoat()
    {
        foreach (var boat in m_BoatListIndexSorted)
        {
            Transform usingBoatTransform = m_FisheryManager.transform.FindChild(boat.Key);
			if (usingBoatTransform == null) {
				continue;
			}
            if (GameController.GetItemNameByName(boat.Key) == m_UsingBoat)
            {
                usingBoatTransform.gameObject.SetActive(true);
            }
            else
            {
                usingBoatTransform.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Acts only on names GameController can resolve. An existing entry keeps its count and only
    /// gets isBuy set.
    /// </summary>
    public static void BuyBoat(string boatName)
    {
        ItemListParam.InnerClass item = new ItemListParam.InnerClass();
        if (GameController.TryGetItemByName(boatName, out item))
        {
            if (sInstance.m_BoatList.ContainsKey(boatName))
            {
                sInstance.m_BoatList[boatName].isBuy = true;
            }
            else
            {
                sInstance.m_BoatList.Add(boatName, new FisheryModel.BoatInfo() { isBuy = true });
            }
        }
    }

    /// <summary>
    /// Adds hasTapped=false for each route row of the boat in use that has no entry yet. Existing
    /// entries keep their hasTapped, so switching boats never resets them.
    /// </summary>
    public static void CreateRouteListByUsingBoat()
    {
        var routeList = FisherySettings.FISHERY_ROUTE_PARAMS;

        foreach (var route in routeList){
			if (route.BoatName != sInstance.m_UsingBoat){
                continue;
            }

            ItemListParam.InnerClass item = new ItemListParam.InnerClass();
			if (GameController.TryGetItemByName (route.Name.ToString (), out item) && !sInstance.m_RouteList.ContainsKey (route.Name.ToString ())) {
                sInstance.m_RouteList.Add(route.Name.ToString(), new FisheryModel.RouteInfo() { hasTapped = false });
            }
        }
    }

    public static void UseUsingBoat()
    {
        // Throws if the boat in use has no entry. A count that reaches 0 is shown as broken by
        // SetSaveDataToBoatInfo.
        sInstance.m_BoatList[sInstance.m_UsingBoat.ToString()].count--;
    }

    /// <summary>
    /// Returns null for NONE. The returned transform is the "Boat" child, not the boat's root
    /// object.
    /// </summary>
    public static Transform GetUsingBoatTransform()
    {
        var instance = sInstance ;
        ItemList boatName = instance.m_UsingBoat;
        if( boatName == ItemList.NONE ){
            return null;
        }
        Transform cacheTf = instance.m_CacheBoatTransform;
        if( instance.m_CacheUsingBoat == boatName ){
            return cacheTf;
        }
        else{
            // cacheの更新
            instance.SetBoatCache();
        }

        return instance.m_CacheBoatTransform;

    }
    /// <summary>
    /// When the child is missing, all three cache fields become null. The boat is still recorded in
    /// m_CacheUsingBoat, so it is not searched for again until the boat changes.
    /// </summary>
    void SetBoatCache(){
        ItemList curBoat = m_UsingBoat ;
        var usingBoatTransform = m_FisheryManager.transform.FindChild(curBoat.ToString());
        if( usingBoatTransform == null ){
            m_CaheBoatObject = null ;
            m_CacheBoatComponent = null ;
            m_CacheBoatTransform = null ;
        }
        else{
            m_CaheBoatObject = usingBoatTransform.gameObject ;
            m_CacheBoatComponent = usingBoatTransform.GetComponent<FisheryBoat>();
            m_CacheBoatTransform = usingBoatTransform.FindChild("Boat") ;
        }
        m_CacheUsingBoat = curBoat ;
    }

    public static FisheryBoat GetUsingBoatComponent(){
        var instance = sInstance ;
        ItemList boatName = instance.m_UsingBoat;
        if( boatName == ItemList.NONE ){
            return null;
        }
        FisheryBoat ret = instance.m_CacheBoatComponent ;
        if( instance.m_CacheUsingBoat == boatName ){
            return ret ;
        }
        else{
            instance.SetBoatCache();
        }

        return instance.m_CacheBoatComponent;

    }

    public static GameObject GetUsingBoatObject()
    {
        var instance = sInstance ;
        ItemList boatName = instance.m_UsingBoat;
        if( boatName == ItemList.NONE ){
            return null;
        }
        GameObject cacheTf = instance.m_CaheBoatObject ;
        if( instance.m_CacheUsingBoat == boatName ){
            return cacheTf;
        }
        else{
            // cacheの更新
            instance.SetBoatCache();
        }

        return instance.m_CaheBoatObject;

    }

	/// <summary>
	/// BOAT1 is always true, BOAT2 needs BOAT1 bought, and BOAT3 needs BOAT2 bought. Any other item
	/// gives false.
	/// </summary>
	public bool HasBoughtBoatBeforeRank(ItemList item)
	{
		return (item == ItemList.FISHERYBOAT1) ? true 
				: (item == ItemList.FISHERYBOAT2 && m_BoatListIndexSorted [ItemList.FISHERYBOAT1.ToString ()].isBuy) ? true 
				: (item == ItemList.FISHERYBOAT3 && m_BoatListIndexSorted [ItemList.FISHERYBOAT2.ToString ()].isBuy);
	}

    /// <summary>
    /// Each boat GameController knows starts unbought with count set to MaxUseCount.
    /// </summary>
    public void CreateBoatSaveData()
    {
        var boatList = FisherySettings.FISHERY_BOAT_PARAMS;

		foreach (var boat in boatList) {
			ItemListParam.InnerClass item = new ItemListParam.InnerClass();
			if (GameController.TryGetItemByName (boat.Name.ToString (), out item)) {
				sInstance.m_BoatList.Add (boat.Name.ToString (), new FisheryModel.BoatInfo () {
					isBuy = false,
					count = boat.MaxUseCount,
				});
			}
		}
    }

    public void SetSaveDataToFishing(string item, string route, bool isFishing, string time, int richLevel)
    {
        // Returns early when either string is empty, leaving the current state unchanged.
        if (string.IsNullOrEmpty(item) || string.IsNullOrEmpty(route))
        {
            return;
        }

        if (item != ItemList.NONE.ToString())
        {
            sInstance.m_UsingBoat = GameController.GetItemNameByName(item);
        }
        if (route != ItemList.NONE.ToString())
        {
            sInstance.m_UsingRoute = GameController.GetItemNameByName(route);
            // The route time lookup uses m_UsingBoat, so the boat has to be restored first, as it
            // is just above.
            m_FisheryManager.m_FisheryTime = (sInstance.GetRouteParamByRouteName(sInstance.m_UsingRoute)).FisheryTime;
        }
        if (m_FisheryManager != null)
        {
            m_FisheryManager.FisheryFlag = isFishing;
            // Expects a decimal string. GetFishingInfo writes "0" when the area is not extended,
            // which parses to no trip.
            m_FisheryManager.m_StartFisheryTime = long.Parse(time);
            m_FisheryManager.m_richLevel = richLevel;
        }

        // With no saved boat, the latest bought boat is chosen in load mode, without particles.
        if(sInstance.m_UsingBoat == ItemList.NONE){
            ChangeUsingBoat(true);
        }else{
            DisplayUsingBoat();
        }

        // A trip resumes when the flag is set or the start time is nonzero. The route's NeedPeople
        // sets how many cats the boat component restores.
        if( m_FisheryManager != null && (isFishing || m_FisheryManager.m_StartFisheryTime != 0) ){
            var routeParam = sInstance.GetRouteParamByRouteName(sInstance.m_UsingRoute);
            int curAssignPerson = routeParam.NeedPeople;
            m_FisheryManager.m_Cats = GetUsingBoatComponent().ResumeAddCatController(curAssignPerson);
            m_FisheryManager.Fishing();
        }
    }

    /// <summary>
    /// Mirrors SetSaveDataToFishing. The boat and route are saved as enum names, and timing is
    /// saved only once the area is extended.
    /// </summary>
    public FisheryModel.FishingInfo GetFishingInfo()
    {
        var result = new FisheryModel.FishingInfo(){
            boat = sInstance.m_UsingBoat.ToString( ),
            route = sInstance.m_UsingRoute.ToString( ),
        };

        if (m_HasExtended)
        {
            result.isFishing = m_FisheryManager.FisheryFlag;
            // 釣り開始時間を保存する。まだ釣りに出ていない場合は0 
            result.startTime = m_FisheryManager.m_StartFisheryTime.ToString();
            result.richLevel = m_FisheryManager.m_richLevel;
        }
        else
        {
            result.isFishing = false;
            result.startTime = "0";
            result.richLevel = 0;
        }
        
        return result;
    }

    /// <summary>
    /// Passes the saved time to the broken harbor, then switches models. UnlockFishing is called
    /// without isFirst here, so boat data is not seeded again.
    /// </summary>
    public void SetSaveDataToBrokenInfo(long startTime, bool hasExtended)
    {
        m_BrokenFisheryHarbor.SetSaveData(startTime, hasExtended, true);
        m_HasExtended = hasExtended;
        if (hasExtended)
        {
            UnlockFishing();
        }
        else
        {
            LockFishing();
        }
    }

    public FisheryModel.BrokenInfo GetBrokenInfo()
    {
        return new FisheryModel.BrokenInfo(){
            extendStartTime = m_BrokenFisheryHarbor.GetExtendStartTime().ToString(),
            hasExtended = m_BrokenFisheryHarbor.HasExtended()
        };
    }

    /// <summary>
    /// Replaces the list with new BoatInfo objects copied field by field, so later edits do not
    /// touch the caller's dictionary. m_UsingBoat is set before the loops, because the repair
    /// branch compares keys against it.
    /// </summary>
    public void SetSaveDataToBoatInfo(string itemName, Dictionary<string, FisheryModel.BoatInfo> boatList)
    {
        m_BoatList = new SortedDictionary<string, FisheryModel.BoatInfo>();
		if (itemName != ItemList.NONE.ToString () && !string.IsNullOrEmpty(itemName)) {
			sInstance.m_UsingBoat = GameController.GetItemNameByName (itemName);
		}

        foreach (var boat in boatList)
        {
            m_BoatList.Add(boat.Key, new FisheryModel.BoatInfo()
            {
                isBuy = boat.Value.isBuy,
                count = boat.Value.count,
                time = boat.Value.time,
                repairSpeed = boat.Value.repairSpeed,
            });
        }

        foreach (var boat in boatList)
        {
            var usingBoatTransform = m_FisheryManager.transform.FindChild(boat.Key);
            if (usingBoatTransform != null){
                // A boat with no uses left gets the broken texture and tells the repair tutorial
                // that its dialog can be shown.
                if (boat.Value.count == 0){
                    usingBoatTransform.GetComponent<FisheryBoat>().SetActiveBrokenTexture(true);

                    // チュートリアル中なら破損ダイアログ表示準備完了状態にする
                    Tutorial_RepairFishery.OnBrokenBoat();
                    Tutorial_RepairFishery.OnCloseDialog();
                }
                else{
                    usingBoatTransform.GetComponent<FisheryBoat>().SetActiveBrokenTexture(false);
                }
            }

			// 使用中ボートで修理中だった場合
			if (boat.Key == sInstance.m_UsingBoat.ToString()) {
				// A time of 0 means the boat was not under repair.
				long repairTime = long.Parse (boat.Value.time);
				
				long Time = sInstance.GetUsingBoatParamByName().RepairTime;
				if(repairTime != 0 ){
					m_FisheryManager.m_RepairStartTime = repairTime;
					// Repair length is RepairTime divided by the saved speed. For example, a
					// RepairTime of 600 at speed 2 gives 300.
					m_FisheryManager.m_RepairTime = Time * (1 / boat.Value.repairSpeed);
					m_FisheryManager.m_IsReparBoat = true;
					m_FisheryManager.RepairTimeScale = boat.Value.repairSpeed;
					FisheryManager.RepairingUsingBoat();
					CatController.ResumeBoatRepair(m_FisheryManager);
				}
			}
        }
    }

    /// <summary>
    /// Only the boat in use keeps the FisheryManager's repair start time and speed; every other
    /// boat is reset to "0" and 1. A repair on any other boat is therefore not saved. Returns the
    /// index-ordered copy.
    /// </summary>
    public Dictionary<string, FisheryModel.BoatInfo> GetBoatInfo()
    {
		foreach (var boat in m_BoatList) {
			if(boat.Key == m_UsingBoat.ToString()){
				m_BoatList[ boat.Key ].time = m_FisheryManager.m_RepairStartTime.ToString();
				m_BoatList[ boat.Key ].repairSpeed = m_FisheryManager.RepairTimeScale;
			}else{
				m_BoatList[ boat.Key ].time = "0";
				m_BoatList[ boat.Key ].repairSpeed = 1f;
			}
		}

		// ここで一旦ソートして新しい配列を返さないと、selec/enum/等の配列アクセス形式で何故か配列がソートされなかった
        return sInstance.m_BoatListIndexSorted ;
    }


    public void SetSaveDataToRouteInfo(Dictionary<string, FisheryModel.RouteInfo> routeList)
    {
        // Replaces the route list with copies of the saved entries, carrying over only hasTapped.
        m_RouteList = new SortedDictionary<string, FisheryModel.RouteInfo>();

        foreach (var route in routeList)
        {
            m_RouteList.Add(route.Key, new FisheryModel.RouteInfo(){
                hasTapped = route.Value.hasTapped,
            });

        }
    }

    public Dictionary<string, FisheryModel.RouteInfo> GetRouteInfo()
    {
        return sInstance.m_RouteListIndexSorted ;
    }

    /// <summary>
    /// Returns 1 when any row for this fish has Sea equal to 1, and 0 otherwise, including when the
    /// table is empty.
    /// </summary>
    public int IsSeaFish(ItemList item)
    {
		var fishes = FisherySettings.FISHERY_RESULT_PARAMS;
		if (fishes == null || fishes.Count == 0 ) {
			return 0;
		}
		for (int i = 0; i < fishes.Count; i++) {
			if (fishes [i].FishName == item && fishes [i].Sea == 1) {
				return 1;
			}
		}
		return 0;
    }

	/// <summary>
	/// Returns the Name of the first result row that lists this fish. This is the same field
	/// GetResultItemListByRouteName matches routes against.
	/// </summary>
	public ItemList GetSeaKind(ItemList item){
		var fishes = FisherySettings.FISHERY_RESULT_PARAMS;
		if (fishes == null || fishes.Count == 0) {
			return ItemList.NONE;
		}
		for (int i = 0; i < fishes.Count; i++) {
			if (fishes [i].FishName == item) {
				return fishes [i].Name;
			}
		}
		return ItemList.NONE;
	}

}
