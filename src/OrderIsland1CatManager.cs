/*
 * Creates a shop customer cat, draws the special presents it brings and packs its state for
 * saving. SetCatParam takes an order id and either restored looks and presents or none; with none
 * it makes new looks and runs SetSpecialItem. SetSpecialItem draws weighted per-order presents,
 * then an optional flower seed and explorer scoop, with at most two entries in the list.
 * UpdateOrderEventTypeByPresent then looks through those presents for a coin-event item and may
 * give the cat one of two event customer types not already held by a cat in
 * ShopLineManager.sInstance.m_AllCats. GetSaveData reads these fields back out.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System;
using System.Linq;

public class OrderIsland1CatManager : OrderIsland1CharaManager
{
    /// <summary>
    /// SetSpecialItem and SetOrderPresentItem check m_SpecialItemList.Count against this cap before
    /// each add; a list passed into SetCatParam is not checked against it.
    /// </summary>
    private const int   SPECIAL_ITEM_MAX_COUNT = 2;

    private const bool ENABLE_DEBUG_ORDER = false;
    /// <summary>
    /// Set only by SetLotItemList from presentInfo.LotRate_1; a call with null presentInfo leaves
    /// both weights as they were.
    /// </summary>
    public static float LOT_1_WHEIGHT; // パーセント
    public static float LOT_2_WHEIGHT; // パーセント

    /// <summary>
    /// GetSaveData saves this position in place of the live one whenever the player is not on the
    /// first map.
    /// </summary>
    public Vector3 m_StartPos = Vector3.zero;	// 初期位置（つり橋の先）
    [NonSerialized]
    public List<CatOptionManager> m_ActiveOptions = new List<CatOptionManager>();
    /// <summary>
    /// Set by SetCatParam, forced to true by SetOrderPresentItem while an order-present event runs,
    /// and written out by GetSaveData.
    /// </summary>
    bool m_IsOnline = false;

    /// <summary>
    /// 記憶データを取得
    /// </summary>
    /// <returns></returns>
    public OrderShopModel.VisitorData GetSaveData()
    {
        // SpecialItems gets the same list object as m_SpecialItemList, so later removals such as
        // DelEventPresent also show in the returned data.
        OrderShopModel.VisitorData data = new OrderShopModel.VisitorData();
        data.OrderId = m_OrderId;

        // キャラ位置
        if (PlayerController.sInstance.IsFirstMap() == true)
        {
            // Only the first map uses the character's current local position.
            Vector3 pos = m_Character.transform.localPosition;
            data.x = pos.x;
            data.y = pos.y;
            data.z = pos.z;
        }
        else
        {
            data.x = m_StartPos.x;
            data.y = m_StartPos.y;
            data.z = m_StartPos.z;
        }

        // ネコの色
        if (m_CatLooks != null)
        {
            // With no looks, the color, option and flower fields of the save data keep their
            // defaults.
            data.CatColor = m_CatLooks.m_Color;
            data.OptionList = m_CatLooks.m_OptionList;
            data.FlowerColor = m_CatLooks.m_FlowerColor;
        }

        // スペシャルアイテム
        data.SpecialItems = m_SpecialItemList;
        data.IsOnline = m_IsOnline;

        return data;
    }

    /// <summary>
    /// ネコのパラメーター設定
    /// </summary>
    /// <param name="orderId"></param>
    /// <param name="positions"></param>
    public void SetCatParam(int orderId, List<Vector3> positions, CatLooks looks, List<OrderShopModel.SpecialPresent> specialPresents, bool isOnline)
    {
        // Order of steps: order flags, looks, presents, then the present-based event check (which
        // may set the look color to white), then UpdateCustomerColor, then entry setup.
        OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param[orderId];
        m_OrderId = orderId;
        m_IsOnline = isOnline;
        m_IsFishOrder = _IsFishOrder(order);
        m_IsFlowerOrder = _IsFlowerOrder(order);

        UpdateOrderEventTypeByRequire(order);
        // Random.value is in [0,1], so the seed lies in 0..1000; for example 0.4213 gives 421.3,
        // which rounds up to 422.
        m_RndSeed = Mathf.CeilToInt(1000.0f * UnityEngine.Random.value);

        if (looks == null)
        {
            looks = new CatLooks(this);
        }
        m_CatLooks = looks;

        // Null presents mean a fresh draw; otherwise the given list becomes m_SpecialItemList
        // itself, shared with the caller.
        if (specialPresents == null)
        {
            m_SpecialItemList.Clear();
            SetSpecialItem();
        }
        else
        {
            m_SpecialItemList.Clear();
            m_SpecialItemList = specialPresents;
        }
        // This has to follow the present step because it reads m_SpecialItemList.
        UpdateOrderEventTypeByPresent();

        UpdateCustomerColor(looks);
        m_CatLooks.HideLooksForJalrizo(this);

        // 入店用初期化
        if (PlayerController.sInstance.IsFirstMap() == true)
        {
            // positions must hold at least one point: the first one becomes the current target and
            // is removed from the caller's list, and the rest stay queued.
            m_Character.m_Sprite.color = m_CatLooks.m_Color;
            m_Character.m_OptionList.FindChild("MABUTA").GetComponent<exSprite>().color = m_CatLooks.m_Color;
            m_Character.SetCharaState(OrderIsland1Character.State.MOVESTART);
            m_Character.m_LastPos = m_Character.transform.localPosition;
            m_Character.m_TargetPosList = positions;
            m_Character.m_TargetPos = m_Character.m_TargetPosList[0];
            m_Character.m_TargetPosList.RemoveAt(0);
            m_Character.m_AfterMoveState = OrderIsland1Character.State.WAITSHOP;
            this.m_CatLooks.SetLooks(this.m_Character.m_OptionList, this.m_ActiveOptions);
        }
    }

    /// <summary>
    /// A null presentInfo restores the default item list. A non-null one with a null LotItemList
    /// keeps the current list and still updates both weights.
    /// </summary>
    public static void SetLotItemList(ServerParameterModel presentInfo = null)
    {
        if (presentInfo == null)
        {
            OrderIsland1CharaManager.LotItemList = ServerParameterModel.GetDefaultItemList();
        }
        else
        {
            if (presentInfo.LotItemList != null)
            {
                List<ServerParameterModel.LotItem> lotItemList = new List<ServerParameterModel.LotItem>();
                foreach (var item in presentInfo.LotItemList)
                {
                    // Entries whose itemId maps to ItemList.NONE are dropped; for example, ids {A,
                    // unknown, B} leave {A, B}.
                    if (ItemUtility.GetItemListById(item.itemId) != ItemList.NONE)
                    {
                        lotItemList.Add(item);
                    }
                }
                OrderIsland1CharaManager.LotItemList = lotItemList;
            }

            OrderIsland1CatManager.LOT_1_WHEIGHT = presentInfo.LotRate_1;
            OrderIsland1CatManager.LOT_2_WHEIGHT = presentInfo.LotRate_2;
        }
    }

    /// <summary>
    /// 特別な贈り物の抽選
    /// </summary>
    void SetSpecialItem()
    {
        // 注文番号ごとの限定アイテム抽選
        SetOrderPresentItem(m_OrderId);

        // フラワーの種
        if (m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
            TutorialController.IsTutorialEnd("LetsFlower") == true &&
            UnityEngine.Random.value < _GetFlowerSeedRate())
        {
            // Runs only while a slot is free and the flower tutorial is done; the roll passes when
            // Random.value is below ORDER_SEED_RATE, so a rate of 0.1 would pass about one time in
            // ten.
            Pair<ItemList, int> seed_item = FlowerBedSettingsUtil.I.LotOrderSeed();
            m_SpecialItemList.Add(new OrderShopModel.SpecialPresent { ItemId = (int)seed_item.Key, ItemCount = seed_item.Value });
        }

        // エクスプローラのスコップ
        if (FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER) == true && // N86
            m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
            TutorialController.IsTutorialEnd("LetsExplorer") == true &&
            UnityEngine.Random.value < _GetExplorerScoopRate())
        {
            // Checked after the seed, so a seed can take the last free slot and block the scoop.
            Pair<ItemList, int> scoopItem = ExplorerParameterSettingsUtil.I.LotOrderScoop();
            m_SpecialItemList.Add(new OrderShopModel.SpecialPresent { ItemId = (int)scoopItem.Key, ItemCount = scoopItem.Value });
        }

        // 全ての特別な贈り物の抽選が外れたらダミー NONE を追加（これがないと0個所持のエフェクトが始まらない）
        if (m_SpecialItemList.Count == 0)
        {
            // After a fresh draw the list always has at least one entry, even when every draw
            // missed.
            m_SpecialItemList.Add(new OrderShopModel.SpecialPresent { ItemId = -1, ItemCount = 0 });
        }
    }

#region Debug.LotOrderPresentItem
    /// <summary>
    /// Clears the list, reruns only the per-order draw and returns the live list rather than a
    /// copy; it can also set m_IsOnline.
    /// </summary>
    public List<OrderShopModel.SpecialPresent> Debug_LotOrderPresentItem()
    {
        m_SpecialItemList.Clear();
        SetOrderPresentItem(m_OrderId);
        return m_SpecialItemList;
    }
#endregion

    /// <summary>
    /// 注文番号ごとに確定の贈り物を設定
    /// 余った空きスペースにランダムのアイテムが選ばれる
    /// </summary>
    void SetOrderPresentItem(int orderId)
    {
        // The draw is skipped at shop level 0, when the list is already full, or before the Ax
        // tutorial ends.
        int shopLevel = ShopLevelController.GetShopLevel();

        if (shopLevel == 0 ||
            SPECIAL_ITEM_MAX_COUNT <= m_SpecialItemList.Count ||
            TutorialController.IsTutorialEnd("Ax") == false) { return; } // Axショップでのみ贈り物が発生

        // New entries are built so that RemoveAll below edits only this local list and never the
        // settings source.
        List<SpecialPresentRateParam.InnerClass> presentParams = new List<SpecialPresentRateParam.InnerClass>();
        List<SpecialPresentRateParam.InnerClass> copiedparams = new List<SpecialPresentRateParam.InnerClass>();

        if (Island1OrderUtil.sInstance.IsRareItemOrderId(orderId) == true)
        {
            copiedparams = Island1OrderUtil.sInstance.GetRareItemPresents(orderId);
        }
        else
        {
            copiedparams = OrderPresentSettings.I.SPECIAL_PRESENT_RATE_PARAMS;
        }

        foreach (SpecialPresentRateParam.InnerClass copiedparam in copiedparams)
        {
            SpecialPresentRateParam.InnerClass presentParam = new SpecialPresentRateParam.InnerClass();
            ItemListParam.InnerClass itemParam = GameController.GetItemParam(copiedparam.ItemName);
            // A locked item becomes a NONE entry but keeps its weight, so its share of the total
            // turns into a miss.
            if (copiedparam.ItemName != ItemList.NONE &&
                FunctionController.I.IsFunctionUnlocked(itemParam.FunctionType) == true && /*アンロックチェック*/
                itemParam.UnLockLevel <= PlayerController.GetLevel()) /*アンロックレベルチェック*/
            {
                presentParam.ItemName = copiedparam.ItemName;
            }
            else
            {
                presentParam.ItemName = ItemList.NONE;
            }

            presentParam.Count = copiedparam.Count;
            presentParam.Rate = copiedparam.Rate;

            presentParams.Add(presentParam);
        }

        // Up to two rounds, ending early once the list holds two presents.
        for (int i = 0; i < SPECIAL_ITEM_MAX_COUNT && m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT; i++)
        {
            float maxValue = 0.0f;

            // 抽選用合計計算
            foreach (SpecialPresentRateParam.InnerClass sRateParam in presentParams)
            {
                // Worked example: weights A=30, NONE=50, B=20 give a total of 100; a roll of 65
                // passes A's running total of 30 and stops at 80, so it lands on NONE and misses.
                maxValue += this.GetItemRateByShopLevel(sRateParam, shopLevel);
            }

            // 抽選
            float currentValue = 0.0f;
            // Both ends are inclusive, so if every weight is 0 the roll is 0 and the first entry
            // hits at once.
            float rate = UnityEngine.Random.Range(0, maxValue);
            ItemList hitItem = ItemList.NONE;

            // 抽選と同時に、すでに抽選されているアイテムがないかをチェック
            foreach (SpecialPresentRateParam.InnerClass sRateParam in presentParams)
            {
                currentValue += this.GetItemRateByShopLevel(sRateParam, shopLevel);  // +Rate
                if (rate <= currentValue)
                {
                    hitItem = sRateParam.ItemName;
                    if (hitItem != ItemList.NONE) // ハズレはすでにあっても読み捨てているので除外
                    {
                        if (ShopLineManager.IsEventPresentFull(hitItem) == true)
                        {
                            // continue moves on to the next entry, which also meets rate <=
                            // currentValue because the running total only grows, so the hit passes
                            // to the next item in list order.
                            continue;   // イベントバトルプレゼントがあふれていたら抽選しなおす
                        }
                        else
                        {
                            // ハズレ以外ならプレゼント追加
                            m_SpecialItemList.Add(new OrderShopModel.SpecialPresent { ItemId = (int)sRateParam.ItemName, ItemCount = sRateParam.Count });
                        }
                    }
                    // A NONE hit adds nothing but still ends this round's scan.
                    break;
                }
            }

            // 同じアイテムを引かないように抽選に使用したアイテムをリストから除外
            if(hitItem != ItemList.NONE) 
            {
                // Removes every entry with the hit name, so the next round cannot draw it again;
                // NONE entries are never removed.
                presentParams.RemoveAll(item => item.ItemName == hitItem);
            }
        }

        // Only reached when the early return above was not taken.
        if (EventController.IsOrderPresentEvent() == true)
        {
            m_IsOnline = true;
        }
    }

    /// <summary>
    /// The Rate list is indexed by shop level and clamped to its last value; for example, Rate
    /// [5,10,20] at level 4 gives 20. A null or empty list gives 0.
    /// </summary>
    private float GetItemRateByShopLevel(SpecialPresentRateParam.InnerClass itemParam, int shopLevel)
    {
        float rate = 0.0f;
        if (itemParam.Rate != null && itemParam.Rate.Count > 0)
        {
            if (shopLevel < itemParam.Rate.Count)
            {
                rate = itemParam.Rate[shopLevel];
            }
            else
            {
                rate = itemParam.Rate[(itemParam.Rate.Count - 1)];
            }
        }

        return rate;
    }

    /// <summary>
    /// プレゼント確定アイテムを獲得していたら特定のアイテム数を返す。獲得していなかったら(非表示設定なら)0を返す
    /// </summary>
    /// <param name="item">確定アイテム</param>
    /// <returns>獲得個数。Ax以前なら0</returns>
    float _GetSpecialItemGetCount(ItemList item)
    {
        // Before the Ax tutorial every special item count is 0.
        if (TutorialController.IsTutorialEnd("Ax") == false) { return 0.0f; } // Ax以降のみスペシャルアイテム獲得

        return GetItemCount(item);
    }

    /// <summary>
    /// Returns the configured Count of the item's settings row, not an amount held. SingleOrDefault
    /// throws if more than one row matches, and a negative shop level returns 0.
    /// </summary>
    float GetItemCount(ItemList item)
    {
        float count = 0.0f;
        int shopLevel = ShopLevelController.GetShopLevel();

        if (shopLevel < 0) { return count; }

        SpecialPresentRateParam presentList = GameController.sInstance.m_SpecialPresentRateList;

        SpecialPresentRateParam.InnerClass itemParam = presentList.Param.SingleOrDefault(c => c.ItemName == item);

        count = itemParam.Count;

        return count;
    }

    /// <summary>
    /// フラワーの種獲得確率
    /// </summary>
    /// <returns></returns>
    float _GetFlowerSeedRate()
    {
        // Random.value is compared against this fixed setting in SetSpecialItem.
        return FlowerBedSettings.ORDER_SEED_RATE;
    }

    /// <summary>
    /// エクスプローラのスコップの獲得確率
    /// </summary>
    /// <returns></returns>
    float _GetExplorerScoopRate()
    {
        return ExplorerParameterSettings.ORDER_SCOOP_RATE;
    }

    /// <summary>
    /// イベント用コインを獲得しているか
    /// </summary>
    /// <returns></returns>
    float _GetEventCurrencyCount()
    {
        // The configured count of the event coin item, or 0 before the Ax tutorial.
        return _GetSpecialItemGetCount(ItemList.SNOOPYCOIN);
    }
    
    /// <summary>
    /// True if any of the three order slots names a fish-shop item; slots whose name lookup fails
    /// are skipped.
    /// </summary>
    bool _IsFishOrder(OrderList.InnerClass order)
    {
        List<ItemList> orderItems = new List<ItemList>();
        orderItems.Add(order.Order_0);
        orderItems.Add(order.Order_1);
        orderItems.Add(order.Order_2);

        foreach (ItemList item in orderItems)
        {

            ItemListParam.InnerClass itemParam;
            if (GameController.TryGetItemByName(item.ToString(), out itemParam) == true &&
                 itemParam.ShopType == ShopType.FISH)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same check as _IsFishOrder, but for flower-shop items.
    /// </summary>
    bool _IsFlowerOrder(OrderList.InnerClass order)
    {
        List<ItemList> orderItems = new List<ItemList>();
        orderItems.Add(order.Order_0);
        orderItems.Add(order.Order_1);
        orderItems.Add(order.Order_2);

        foreach (ItemList item in orderItems)
        {

            ItemListParam.InnerClass itemParam;
            if (GameController.TryGetItemByName(item.ToString(), out itemParam) == true &&
                 itemParam.ShopType == ShopType.FLOWER)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// リストシャッフル
    /// </summary>
    /// <param name="presentList"></param>
    /// <returns></returns>
    List<SpecialPresentRateParam.InnerClass> ListShuffle(List<SpecialPresentRateParam.InnerClass> presentList)
    {
        // Fisher–Yates shuffle that reorders the given list in place and returns that same list.
        System.Random rand = new System.Random();
        int i = presentList.Count;

        while (i > 1)
        {
            i--;
            int j = rand.Next(i + 1);
            SpecialPresentRateParam.InnerClass tmp = presentList[j];
            presentList[j] = presentList[i];
            presentList[i] = tmp;
        }
        return presentList;
    }

    /// <summary>
    /// マップ座標を取得
    /// </summary>
    /// <returns></returns>
    public Vector2Int GetByCoord()
    {
        if (MapController.sInstance != null && OrderShopPositionManager.sInstance != null && m_Character != null)
        {
            // The lookup point is the character position raised by 0.7 and shifted by the shop's
            // local position.
            Vector3 offset = new Vector3(0.0f, 0.7f, 0.0f) + OrderShopPositionManager.sInstance.transform.localPosition;
            MapGridController grid = MapController.sInstance.GetGrid(m_Character.transform.localPosition + offset);

            if (grid != null)
            {
                return grid.m_Coord;
            }
        }

        // Returns Vector2Int.zero when any singleton or the character is missing, or no grid cell
        // is found.
        return Vector2Int.zero;
    }

    public void DelEventPresent(bool all_del)
    {
        int count = 0;

        // Walks backward so that RemoveAt does not shift entries not yet visited.
        for (int i = m_SpecialItemList.Count - 1; 0 <= i; i--)
        {
            OrderShopModel.SpecialPresent present = m_SpecialItemList[i];
            ItemList item = (ItemList) present.ItemId;

            if (item == ItemList.NONE)
            {
                continue;
            }

            ItemListParam.InnerClass itemParam = ItemFunction.GetItem(item);

            if (itemParam != null && itemParam.EventId != 0)
            {
                m_SpecialItemList.RemoveAt(i);
                ++count;

                // Unless all_del is set, stops after the third removal; NONE entries and items
                // with EventId 0 are never removed.
                if (all_del == false && 3 <= count)
                {
                    break;
                }
            }
        }
    }

    public void ReLottery()
    {
    }

    // (宇宙旅行後専用)注文ごとに抽選対象を設定
    void UpdateOrderEventTypeByRequire(OrderList.InnerClass order)
    {
    }

    public void UpdateOrderEventTypeByPresent()
    {
        // While the coin event is off, the earlier event type and customer type are kept as they
        // are.
        if (EventController.IsJalrizoCoinEventEnable() == false)
        {
            return;
        }

        // Both fields are reset first, so a cat whose presents hold no coin item ends up with
        // None.
        m_CustomerType = EventArgument.ECustomerType.ECT_None;
        m_OrderEventType = EventArgument.EEventType.EET_None;

        foreach (var item in m_SpecialItemList)
        {
            ItemList item_enum = (ItemList)item.ItemId;
            if (item_enum == ItemList.NONE)
            {
                continue;
            }

            // The first coin present that succeeds decides the type; if customer assignment fails,
            // the loop tries the next present.
            if(FindCoinEventOrder(item_enum) == true)
            {
                return;
            }
        }
    }

    private bool FindCoinEventOrder(ItemList item_enum)
    {
        ItemListParam.InnerClass itemParam = ItemFunction.GetItem(item_enum);
        if (itemParam == null)
        {
            Debug.LogError("itemParam is null.");
            return false;
        }

        bool IsEventPresent = false;
        // The item's EventId is read as an event type to test whether it is a coin.
        EventArgument.EEventType present_type = (EventArgument.EEventType)itemParam.EventId;
        if (CynolorEventCurrency.IsJalrizoCoin(present_type))
        {
            IsEventPresent = true;
        }

        if (IsEventPresent == true)
        {
            // When event customers are shown, a free customer type is required; without one this
            // returns false and m_OrderEventType stays None.
            if (EventFunction.m_ShowEventCustomer == true)
            {
                LotCustomer();
                if (m_CustomerType == EventArgument.ECustomerType.ECT_None)
                {
                    return false;
                }
            }
            m_OrderEventType = (EventArgument.EEventType)EventController.JALRIZO_COIN_CAMPAIGN_ID;
            return true;
        }
        return false;
    }

    // 来店対象のキャラ種類を抽選
    void LotCustomer()
    {
        // Picks one type at random from those no other event cat holds; if none is free,
        // m_CustomerType stays None.
        var temp_data = new List<EventArgument.ECustomerType>();
        GenerateCustomerList(ref temp_data);

        int temp_ary_num = temp_data.Count;
        if (temp_ary_num == 0) { return; }

        int rand = UnityEngine.Random.Range(0, temp_ary_num);
        m_CustomerType = temp_data[rand];

        if (m_CatLooks != null && m_Character != null && m_Character.m_Sprite != null)
        {
            // The event customer gets white look and flower colors.
            m_CatLooks.m_Color = Color.white;
            m_CatLooks.m_FlowerColor = Color.white;
            m_Character.m_Sprite.color = m_CatLooks.m_Color;
        }
    }

    // 抽選対象のリストを作成
    void GenerateCustomerList(ref List<EventArgument.ECustomerType> UnVisitiCustomers)
    {
        // Collects the customer types of cats already in line with the coin event type; cats still
        // in MOVESTART on the first map and cats with None are left out.
        HashSet<EventArgument.ECustomerType> VisitingCustomers = new HashSet<EventArgument.ECustomerType>();

        // すでに存在するイベントネコの集合VisitingCustomersを生成する
        foreach (OrderIsland1CatManager cat in ShopLineManager.sInstance.m_AllCats)
        {
            if (PlayerController.sInstance.GetMapType() == MapControllerConstant.MapType.FIRST &&
                cat.m_Character.m_CharaState == OrderIsland1Character.State.MOVESTART)
            {
                continue;   // 入店前は除外
            }
            
            if ((int)cat.m_OrderEventType != EventController.JALRIZO_COIN_CAMPAIGN_ID)
            {
                continue;
            }

            if (cat.m_CustomerType == EventArgument.ECustomerType.ECT_None)
            {
                continue;
            }

            // If a type shows up twice, this returns before the Clear, so the list stays as passed
            // in (empty from LotCustomer) and no customer is drawn.
            if (VisitingCustomers.Add(cat.m_CustomerType) == false)
            {
                Debug.LogError("deplicate.");
                return;
            }
        }

        UnVisitiCustomers.Clear();

        // 来店していない(1, 2)のCustomerIDを求める 
        for (int i = (int)EventArgument.ECustomerType.ECT_Customer1; i <= (int)EventArgument.ECustomerType.ECT_Customer2; i++)
        {
            // For example, if Customer1 is already visiting, the result is [Customer2].
            EventArgument.ECustomerType customer = (EventArgument.ECustomerType)i;
            if (VisitingCustomers.Contains(customer) == false)
            {
                UnVisitiCustomers.Add(customer);
            }
        }
    }

    private int CalcEventCustomerCount()
    {
        int ret = 0;
        foreach(var item in ShopLineManager.sInstance.m_AllCats)
        {
            // Counts every cat in line whose event type matches the coin campaign id, the calling
            // cat included if it is in m_AllCats.
            if((int)item.m_OrderEventType == EventController.JALRIZO_COIN_CAMPAIGN_ID)
            {
                ++ret;
            }
        }
        return ret;
    }

    private void LogLotCustomer(HashSet<EventArgument.ECustomerType> VisitingCustomers, List<EventArgument.ECustomerType> UnVisitiCustomers)
    {
    }

    void UpdateCustomerColor(CatLooks looks)
    {
        // Only pure white is swapped for a random color; any other color, such as a restored one,
        // is kept.
        if (looks != null && looks.m_Color == Color.white)
        {
            looks.m_Color = CatLooks.GetRandomCatColor();
        }
    }
}
