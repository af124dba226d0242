/*
 * Tracks customer orders and unlocks new customers when their configured conditions are met, then
 * draws which unlocked customer appears next. Load copies saved order data into running totals,
 * and AddOrder keeps those totals and the saved data in step. Both end by calling
 * UpdateUnlockNewCustomer, which tests each locked customer's conditions through CheckUnlock
 * against the totals. Newly unlocked IDs are added to the save data and passed in one batch to the
 * callback set by SetUnlockAction. LotteryNewCustomer first picks a group by percentage and then a
 * customer within it by weight. GetUnlockText and IsUnlockable build hint text from the same
 * conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomerLotController : MonoBehaviour 
{ 
    [SerializeField]
    CustomerLotParam m_lotParam;
    [SerializeField]
    CustomerGroupParam m_groupParam;
    /// <summary>
    /// Quantity of each item summed over every customer's orders; used when a condition's
    /// customerID is -1.
    /// </summary>
    Dictionary<ItemList,int> m_totalItems = new Dictionary<ItemList, int>();
    /// <summary>
    /// Per customer, the sum of all item quantities they have ordered; read by conditions whose
    /// itemID is -1.
    /// </summary>
    Dictionary<Customer.CUSTOMER_ID, int> m_allItemCountList = new Dictionary<Customer.CUSTOMER_ID, int>();
    /// <summary>
    /// Save data shared with callers through GetSaveData, so unlocks and order changes made here
    /// are written straight into it.
    /// </summary>
    CustomerInfo m_customerInfo;
    /// <summary>
    /// Running count of orders across all customers, raised by one for each AddOrder call.
    /// </summary>
    int m_totalOrder;
    /// <summary>
    /// Grand total of item quantities over all customers and items.
    /// </summary>
    int m_allItemCount;
    /// <summary>
    /// Receives the IDs unlocked by one update pass, if a callback was set.
    /// </summary>
    Action<List<Customer.CUSTOMER_ID>> m_unlockCustomer;

    /// <summary>
    /// Set in Awake; if several instances wake, the last one to run Awake is kept.
    /// </summary>
    public static CustomerLotController sInstance;
    public int TotalOrder 
    { 
        get 
        {
            int totalOrderCount = 0;
            foreach (var item in m_customerInfo.orderData.Values)
            {
                totalOrderCount += item.orderCount;
            }
            // Returns the running counter kept by Load and AddOrder.
            return m_totalOrder; 
        } 
    }

    void Awake()
    {
        sInstance = this;
    }
    
    /// <summary>
    /// Sums the saved orders into the four running totals, so CheckUnlock can compare against them
    /// without rescanning orderData.
    /// </summary>
    public void Load(CustomerInfo _info)
    {
        m_customerInfo = _info;
        // 手に入れてないアイテムを加算していないため一時的欲しいアイテムの量を参照する
        foreach (var customer in m_customerInfo.orderData)
        {
            m_totalOrder += customer.Value.orderCount;
            // A customer saved with no items gets an empty map here, so later reads of items never
            // meet null.
            if (customer.Value.items == null)
                customer.Value.items = new Dictionary<ItemList, int>();
            foreach (var item in customer.Value.items)
            {
                if (m_totalItems.ContainsKey(item.Key))
                    m_totalItems[item.Key] += item.Value;
                else
                    m_totalItems.Add(item.Key, item.Value);

                if (m_allItemCountList.ContainsKey(customer.Key))
                    m_allItemCountList[customer.Key] += item.Value;
                else
                    m_allItemCountList.Add(customer.Key, item.Value);

                m_allItemCount += item.Value;
            }
        }

        // Conditions may already be met by the loaded data, so unlocks are checked once right
        // after loading.
        UpdateUnlockNewCustomer();
    }

    public CustomerInfo GetSaveData()
    {
        return m_customerInfo;
    }

    public void SetUnlockAction(Action<List<Customer.CUSTOMER_ID>> _unlocked)
    {
        m_unlockCustomer = _unlocked;
    }

    public bool IsUnlocked(Customer.CUSTOMER_ID _id)
    {
        return m_customerInfo.unlockList.Contains(_id);
    }

    /// <summary>
    /// Customers who have never ordered have no entry and report 0.
    /// </summary>
    public int GetOrderCount(Customer.CUSTOMER_ID _id)
    {
        if (m_customerInfo.orderData.ContainsKey(_id))
            return m_customerInfo.orderData[_id].orderCount;
        return 0;
    }
    
    /// <summary>
    /// Two-stage draw: a roll of 0–99 walks the groups' prob values cumulatively, then a second
    /// roll picks a customer by weight inside the chosen group. For example, with group probs 30
    /// and 50 and a roll of 45, the first group fails (45 ≥ 30) and the roll becomes 15, which is
    /// below 50, so the second group wins. Customers in blackList are left out of the draw. The
    /// method returns NONE when no group or customer can be chosen.
    /// </summary>
    public Customer.CUSTOMER_ID LotteryNewCustomer(List<Customer.CUSTOMER_ID> blackList)
    {
        var probData = CreateProb(blackList);
        int lottery = UnityEngine.Random.Range(0, 100);
        int resultGroup = -1;
        foreach (var group in probData.group)
        {
            if (lottery < group.Value.prob)
            {
                resultGroup = group.Key;
                break;
            }
            // Subtracting a failed group's share makes each group own a slice of the 0–99 range
            // the size of its prob.
            lottery -= group.Value.prob;
        }
        // 抽選できなかった場合のフォールバック
        if (resultGroup == -1)
        {
            // デフォルトではグループ1を指定する
            resultGroup = 1;
            
            // 指定IDが存在しない場合に、その時点で登録されているIDの中で確率の一番高いIDを指定
            if (probData.group.ContainsKey(resultGroup) == false)
            {
                // A roll past the sum of all probs (for example a roll of 90 when the probs sum to
                // 80) reaches this fallback. It uses group 1 if present and otherwise the group
                // with the largest prob; strict < keeps the first of any tie.
                int prob = 0;
                foreach (var group in probData.group)
                {
                    if (prob < group.Value.prob)
                    {
                        prob = group.Value.prob;
                        resultGroup = group.Key;
                    }
                }
            }
        }

        // 何らかの原因でグループが存在しない可能性があるのでチェック
        if (probData.group.ContainsKey(resultGroup))
        {
            // Random.Range with int bounds excludes the upper bound, so the roll falls in 0 to
            // totalWeight-1 and matches the cumulative walk below.
            lottery = UnityEngine.Random.Range(0, probData.group[resultGroup].totalWeight);
            foreach (var customer in probData.group[resultGroup].weight)
            {
                if (lottery < customer.Value)
                {
                    return customer.Key;
                }
                lottery -= customer.Value;
            }
        }

        return Customer.CUSTOMER_ID.NONE;
    }

    /// <summary>
    /// Groups the unlocked, non-blacklisted customers by their configured group ID. Each group gets
    /// its percentage from the group table, and each customer's weight is added to that group's
    /// total.
    /// </summary>
    private ProbData CreateProb(List<Customer.CUSTOMER_ID> blackList)
    {
        var probData = new ProbData();
        List<Customer.CUSTOMER_ID> enableCustomerId = new List<Customer.CUSTOMER_ID>();
        foreach (var customerId in m_customerInfo.unlockList)
        {
            // NPCの重複禁止
            if (blackList != null &&
                blackList.Contains(customerId))
                continue;
            enableCustomerId.Add(customerId);
        }
        
        foreach (var id in enableCustomerId)
        {
            var groupId = m_lotParam.GetParam(id).groupID;
            var weight = m_lotParam.GetParam(id).weight;
            if (!probData.group.ContainsKey(groupId))
            {
                // Groups with zero or negative weight are never created, so their customers are
                // dropped from the draw.
                if (m_groupParam.GetParam(groupId).weight <= 0)
                {
                    continue;
                }
                ProbData.Group group = new ProbData.Group();
                group.prob = m_groupParam.GetParam(groupId).weight;
                probData.group.Add(groupId, group);
            }
            probData.group[groupId].weight.Add(id, weight);
            probData.group[groupId].totalWeight += weight;
        }
        return probData;
    }
    
    /// <summary>
    /// Merges one order into the customer's saved item counts and into all running totals. It
    /// creates any missing records first and then rechecks unlocks. orderCount and m_totalOrder
    /// rise by one per call, whatever the number of items in the order.
    /// </summary>
    public void AddOrder(Customer.CUSTOMER_ID _id, Dictionary<ItemList, int> _order)
    {
        if (!m_customerInfo.orderData.ContainsKey(_id))
            m_customerInfo.orderData.Add(_id, new CustomerInfo.Counter());
        
        // Seeded with 0 so the += inside the loop always finds a key.
        if (!m_allItemCountList.ContainsKey(_id))
            m_allItemCountList.Add(_id, 0);

        if (m_customerInfo.orderData[_id].items == null)
            m_customerInfo.orderData[_id].items = new Dictionary<ItemList, int>();

        foreach (var item in _order)
        {
            if (!m_customerInfo.orderData[_id].items.ContainsKey(item.Key))
                m_customerInfo.orderData[_id].items.Add(item.Key, item.Value);
            else
                m_customerInfo.orderData[_id].items[item.Key] += item.Value;

            if (!m_totalItems.ContainsKey(item.Key))
                m_totalItems.Add(item.Key, item.Value);
            else
                m_totalItems[item.Key] += item.Value;
            
            m_allItemCount += item.Value;
            m_allItemCountList[_id] += item.Value;
        }
        m_customerInfo.orderData[_id].orderCount ++;
        m_totalOrder ++;

        UpdateUnlockNewCustomer();
    }

    /// <summary>
    /// 新規のお客様が解禁されているかどうかを確認し、解禁する。
    /// </summary>
    public void UpdateUnlockNewCustomer()
    {
        // A customer is skipped when their required cruise ship level is above the current one.
        // The level gate is ignored when the current level is NONE.
        CruiseShipInfo.KIND cruiseShipLevel = MapController.GetCruiseShipLevel(0);
        List<Customer.CUSTOMER_ID> unlockedCustomerIds = new List<Customer.CUSTOMER_ID>();
        
        foreach (var id in m_lotParam.param)
        {
            // すでに解禁済みの場合はスキップ
            if (m_customerInfo.unlockList.Contains(id.customerID))
                continue;
            // エリアが解禁済みの場合　または　エリア指定未設定の場合
            if (id.cruiseShipLevel > cruiseShipLevel && cruiseShipLevel != CruiseShipInfo.KIND.NONE)
                continue;

            // Every condition must pass; a customer with no conditions passes and unlocks as soon
            // as the level allows.
            bool isUnlockable = true;
            // 登場条件の判定
            foreach (var lotParam in id.lotParam)
            {
                if (!CheckUnlock(lotParam))
                {
                    isUnlockable = false;
                    break;
                }
            }

            if (isUnlockable)
            {
                // Adding straight to unlockList means later customers in this same pass already
                // see the new unlock.
                m_customerInfo.unlockList.Add(id.customerID);
                unlockedCustomerIds.Add(id.customerID);
            }
        }
            
        if (unlockedCustomerIds.Count > 0)
            m_unlockCustomer?.Invoke(unlockedCustomerIds);
    }

    /// <summary>
    /// Tests one unlock condition. A count of 0 or less always passes. customerID -1 reads the
    /// global totals, and any other value reads that customer's own data; a customer who has never
    /// ordered fails. itemID -2 compares the order count, -1 compares the sum of all items, and any
    /// other value compares that one item's quantity. For example, customerID -1, itemID -2 and
    /// count 10 pass once m_totalOrder reaches 10.
    /// </summary>
    private bool CheckUnlock(CustomerLotParam.InnerClass.LotParam _target)
    {
        if (_target.count <= 0) return true;

        Dictionary<ItemList, int> itemDictionary;
        int totalOrderCount;
        int allItemCount;
        if (_target.customerID == -1)
        {
            itemDictionary = m_totalItems;
            totalOrderCount = m_totalOrder;
            allItemCount = m_allItemCount;
        }
        else
        {
            
            var customerId = (Customer.CUSTOMER_ID) _target.customerID;
            if (!m_customerInfo.orderData.ContainsKey(customerId))
                return false; // まだ会ってないNPCが登場条件にある場合は解禁できないように修正
            itemDictionary = m_customerInfo.orderData[customerId].items;
            totalOrderCount = m_customerInfo.orderData[customerId].orderCount;
            allItemCount = !m_allItemCountList.ContainsKey(customerId)
                               ? 0
                               : m_allItemCountList[customerId];
        }

        if (_target.itemID == -2)
        {
            return totalOrderCount >= _target.count;
        }

        if (_target.itemID == -1)
        {
            return allItemCount >= _target.count;
        }
        
        if (!itemDictionary.ContainsKey((ItemList) _target.itemID))
            return false;
        return itemDictionary[(ItemList) _target.itemID] >= _target.count;
    }
    
    /// <summary>
    /// Builds the hint text for a customer's unlock conditions, choosing a string from whether each
    /// condition names a customer, a specific item and a nonzero count. Both -1 and -2 count as "no
    /// item", so order-count and total-item conditions share one wording. Names not yet revealed
    /// show as a question-mark string. Combinations not handled below fall back to
    /// CUSTOMER_HINT_11.
    /// </summary>
    public string GetUnlockText(Customer.CUSTOMER_ID customerId)
    {
        var param = m_lotParam.GetParam(customerId);
        if (param.lotParam.Count == 0)
        {
            // 2·3の船にいる人のみ、クルーズシップレベルで解放されるため
            if (param.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_02)
                return GameString.GetString("CUSTOMER_HINT_13");
            if (param.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_03)
                return GameString.GetString("CUSTOMER_HINT_13");
        }
        else if (param.lotParam.Count == 1)
        {
            var lotParam = param.lotParam[0];
            // 『客名・アイテム名』が指定がない場合もあるためboolで扱う
            var isOrderCustomer = lotParam.customerID != -1;
            var isOrderItem = lotParam.itemID != -1 && lotParam.itemID != -2;
            var isOrderCount = lotParam.count != 0;
            // Each of the eight flag combinations is tested in turn, and at most one matches.
            if ( isOrderCustomer &&  isOrderItem &&  isOrderCount) 
                return string.Format(GameString.GetString("CUSTOMER_HINT_6"), GetCustomerName(lotParam.customerID), GetItemName(lotParam.itemID), lotParam.count.ToString());        
            if (!isOrderCustomer &&  isOrderItem &&  isOrderCount)
                return string.Format(GameString.GetString("CUSTOMER_HINT_3"), GetItemName(lotParam.itemID), lotParam.count.ToString());       
            if ( isOrderCustomer && !isOrderItem &&  isOrderCount) 
                return string.Format(GameString.GetString("CUSTOMER_HINT_5"), GetCustomerName(lotParam.customerID), lotParam.count.ToString());        
            if (!isOrderCustomer && !isOrderItem &&  isOrderCount)
                return string.Format(GameString.GetString("CUSTOMER_HINT_2"), lotParam.count.ToString());       
            // These three combinations return an empty string, which gives no hint text.
            if ( isOrderCustomer &&  isOrderItem && !isOrderCount)
                return string.Empty;
            if (!isOrderCustomer &&  isOrderItem && !isOrderCount)
                return string.Empty;
            if ( isOrderCustomer && !isOrderItem && !isOrderCount)
                return string.Empty;
            if (!isOrderCustomer && !isOrderItem && !isOrderCount)
                return GameString.GetString("CUSTOMER_HINT_11");
        }
        else if (param.lotParam.Count == 2)
        {
            var lotParam1 = param.lotParam[0];
            var lotParam2 = param.lotParam[1];

            var isOrderCustomer1 = lotParam1.customerID != -1;
            var isOrderCustomer2 = lotParam2.customerID != -1;
            var isOrderItem1 = lotParam1.itemID != -1 && lotParam1.itemID != -2;
            var isOrderItem2 = lotParam2.itemID != -1 && lotParam2.itemID != -2;
            var isOrderCount1 = lotParam1.count != 0;
            var isOrderCount2 = lotParam2.count != 0;
            
            if (!isOrderCustomer1 && !isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2)
                return string.Format(GameString.GetString("CUSTOMER_HINT_4"), 
                    GetItemName(lotParam1.itemID), lotParam1.count.ToString(),
                    GetItemName(lotParam2.itemID), lotParam2.count.ToString());       
            // Both conditions name the same customer, so the name is shown once with both items.
            if ( isOrderCustomer1 &&  isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID == lotParam2.customerID)
                return string.Format(GameString.GetString("CUSTOMER_HINT_7"), 
                    GetCustomerName(lotParam1.customerID), GetItemName(lotParam1.itemID), lotParam1.count.ToString(),
                    GetItemName(lotParam2.itemID), lotParam2.count.ToString());       
            if ( isOrderCustomer1 &&  isOrderCustomer2 && !isOrderItem1 && !isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID != lotParam2.customerID)
                return string.Format(GameString.GetString("CUSTOMER_HINT_8"), 
                    GetCustomerName(lotParam1.customerID), lotParam1.count.ToString(),
                    GetCustomerName(lotParam2.customerID), lotParam2.count.ToString());       
            if ( isOrderCustomer1 &&  isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID != lotParam2.customerID && lotParam1.itemID == lotParam2.itemID)
                return string.Format(GameString.GetString("CUSTOMER_HINT_9"),
                    GetCustomerName(lotParam1.customerID), GetItemName(lotParam1.itemID), lotParam1.count.ToString(),
                    GetCustomerName(lotParam2.customerID), lotParam2.count.ToString());        
            if ( isOrderCustomer1 &&  isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID != lotParam2.customerID && lotParam1.itemID != lotParam2.itemID)
                return string.Format(GameString.GetString("CUSTOMER_HINT_10"),
                    GetCustomerName(lotParam1.customerID), GetItemName(lotParam1.itemID), lotParam1.count.ToString(),
                    GetCustomerName(lotParam2.customerID), GetItemName(lotParam2.itemID), lotParam2.count.ToString());        
        }
        return GameString.GetString("CUSTOMER_HINT_11");
    }
    
    /// <summary>
    /// Reports whether every name the hint for this customer would show is already revealed. It
    /// follows the same combinations as GetUnlockText, and any case not listed, including zero or
    /// three or more conditions, returns true.
    /// </summary>
    public bool IsUnlockable(Customer.CUSTOMER_ID customerId)
    {
        var param = m_lotParam.GetParam(customerId);
        if (param.lotParam.Count == 1)
        {
            var lotParam = param.lotParam[0];
            var isOrderCustomer = lotParam.customerID != -1;
            var isOrderItem = lotParam.itemID != -1 && lotParam.itemID != -2;
            var isOrderCount = lotParam.count != 0;
            if ( isOrderCustomer &&  isOrderItem &&  isOrderCount) 
                return IsUnlockedCustomerName(lotParam.customerID) && IsUnlockedItemName(lotParam.itemID);
            if (!isOrderCustomer &&  isOrderItem &&  isOrderCount)
                return IsUnlockedItemName(lotParam.itemID);
            if ( isOrderCustomer && !isOrderItem &&  isOrderCount) 
                return IsUnlockedCustomerName(lotParam.customerID);
            if (!isOrderCustomer && !isOrderItem &&  isOrderCount)
                return true;
            if ( isOrderCustomer &&  isOrderItem && !isOrderCount)
                return true;
            if (!isOrderCustomer &&  isOrderItem && !isOrderCount)
                return true;
            if ( isOrderCustomer && !isOrderItem && !isOrderCount)
                return true;
            if (!isOrderCustomer && !isOrderItem && !isOrderCount)
                return true;
        }
        else if (param.lotParam.Count == 2)
        {
            var lotParam1 = param.lotParam[0];
            var lotParam2 = param.lotParam[1];
            var isOrderCustomer1 = lotParam1.customerID != -1;
            var isOrderCustomer2 = lotParam2.customerID != -1;
            var isOrderItem1 = lotParam1.itemID != -1 && lotParam1.itemID != -2;
            var isOrderItem2 = lotParam2.itemID != -1 && lotParam2.itemID != -2;
            var isOrderCount1 = lotParam1.count != 0;
            var isOrderCount2 = lotParam2.count != 0;
            if (!isOrderCustomer1 && !isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2)
                return IsUnlockedItemName(lotParam1.itemID) && IsUnlockedItemName(lotParam2.itemID);
            if ( isOrderCustomer1 &&  isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID == lotParam2.customerID)
                return IsUnlockedCustomerName(lotParam1.customerID) && IsUnlockedItemName(lotParam1.itemID) && IsUnlockedItemName(lotParam2.itemID);
            if ( isOrderCustomer1 &&  isOrderCustomer2 && !isOrderItem1 && !isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID != lotParam2.customerID)
                return IsUnlockedCustomerName(lotParam1.customerID) && IsUnlockedCustomerName(lotParam2.customerID);
            if ( isOrderCustomer1 &&  isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID != lotParam2.customerID && lotParam1.itemID == lotParam2.itemID)
                return IsUnlockedCustomerName(lotParam1.customerID) && IsUnlockedItemName(lotParam1.itemID) && IsUnlockedCustomerName(lotParam2.customerID);
            if ( isOrderCustomer1 &&  isOrderCustomer2 &&  isOrderItem1 &&  isOrderItem2 &&  isOrderCount1 &&  isOrderCount2 && lotParam1.customerID != lotParam2.customerID && lotParam1.itemID != lotParam2.itemID)
                return IsUnlockedCustomerName(lotParam1.customerID) && IsUnlockedItemName(lotParam1.itemID) && IsUnlockedCustomerName(lotParam2.customerID) && IsUnlockedItemName(lotParam2.itemID);
        }
        return true;
    }

    private string GetCustomerName(int customerIdInt)
    {
        var customerId = (Customer.CUSTOMER_ID) customerIdInt;
        // A locked customer's name is replaced by the question-mark string.
        return IsUnlocked(customerId) == true ? 
            GameString.GetString($"{customerId.ToString()}_NAME") : GameString.GetString("QuestionMark_5");
    }
    
    private bool IsUnlockedCustomerName(int customerIdInt)
    {
        var customerId = (Customer.CUSTOMER_ID) customerIdInt;
        return IsUnlocked(customerId);
    }
    
    /// <summary>
    /// An item's name is shown when it needs no facility or when FacilityBuildController reports
    /// that facility as existing; otherwise the question-mark string is shown.
    /// </summary>
    private string GetItemName(int itemIdInt)
    {
        var itemId = (ItemList) itemIdInt;
        var unlockBuild = GetUnlockBuild(itemId);
        return unlockBuild == ItemList.NONE || FacilityBuildController.sInstance.IsExist(unlockBuild) ? 
            GameString.GetString($"{itemId.ToString()}") : GameString.GetString("QuestionMark_5");
    }
    
    private bool IsUnlockedItemName(int itemIdInt)
    {
        var itemId = (ItemList) itemIdInt;
        var unlockBuild = GetUnlockBuild(itemId);
        return unlockBuild == ItemList.NONE || FacilityBuildController.sInstance.IsExist(unlockBuild) ? 
            true : false;
    }

    /// <summary>
    /// Maps an item to the item that stands for the facility producing it, by looking up the item's
    /// FacilityId in GameController's item table indexed by the enum value. It converts the
    /// facility enum name to an ItemList. NONE means there is no facility to wait for.
    /// </summary>
    private ItemList GetUnlockBuild(ItemList item)
    {
        if (item == ItemList.NONE) return ItemList.NONE; 
        var facilityId = GameController.sInstance.m_ItemList.Param[(int) item].FacilityId;
        if (facilityId == -1)
            return ItemList.NONE;
        return GameController.GetItemNameByName(((FACILITY_ID) facilityId).ToString());
    }

    /// <summary>
    /// デバッグ用　含むな危険。
    /// </summary>
    public void UnlockAllCustomer()
    {
        List<Customer.CUSTOMER_ID> unlockedCustomerIds= new List<Customer.CUSTOMER_ID>();
        // Unlocks every configured customer regardless of conditions or level, then reports the
        // new ones through the callback.
        foreach (var id in m_lotParam.param)
        {
            if (m_customerInfo.unlockList.Contains(id.customerID))
                continue;
                
            m_customerInfo.unlockList.Add(id.customerID);
            unlockedCustomerIds.Add(id.customerID);
        }
            
        if (m_unlockCustomer != null && unlockedCustomerIds.Count > 0)
            m_unlockCustomer(unlockedCustomerIds);
    }
    
    /// <summary>
    /// Draw tables built fresh by CreateProb for each lottery.
    /// </summary>
    private class ProbData
    {
        /// <summary>
        /// Keyed by group ID from the lot table.
        /// </summary>
        public Dictionary<int, Group> group = new Dictionary<int, Group>();

        public class Group
        {
            /// <summary>
            /// Percentage share compared against the 0–99 roll.
            /// </summary>
            public int prob;
            public Dictionary<Customer.CUSTOMER_ID, int> weight
                = new Dictionary<Customer.CUSTOMER_ID, int>();

            /// <summary>
            /// Sum of the weight values, the upper bound for the second roll.
            /// </summary>
            public int totalWeight;
        }
    }
}
