/*
 * Keeps per-flower tallies and flower-dictionary entries in a lazily created singleton, and
 * derives the "new" marks shown for them. Tallies live in m_Record2, keyed by the numeric ItemList
 * value as a string, while dictionary entries live in m_dictionaryInfos, keyed by the ItemList
 * name. Older int-keyed and name-keyed tallies reach m_Record2 only by calling ConvertRecord and
 * then ConvertRecord2. CheckAchievement turns dictionary counts into per-slot states, and the Has
 * and IsNew queries read those states together with the opened flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowerBedController
{
    /// <summary>
    /// Set on first access through I. The private constructor leaves GetInstance as the only way to
    /// create one.
    /// </summary>
    static FlowerBedController m_Instance;

    [SerializeField]
    private bool m_HasUnited = false;

    [SerializeField][System.Obsolete("use m_Record2")]
    Dictionary<int, FlowerBedModel.FlowerRecord> m_Record = new Dictionary<int, FlowerBedModel.FlowerRecord>();

    [SerializeField][System.Obsolete("use m_Record2")]
    Dictionary<string, FlowerBedModel.FlowerRecord> m_NewRecord = new Dictionary<string, FlowerBedModel.FlowerRecord>();

    [SerializeField]
    Dictionary<string, FlowerBedModel.FlowerRecordNew> m_Record2 = new Dictionary<string, FlowerBedModel.FlowerRecordNew>();

    [SerializeField]
    Dictionary<string, FlowerDictionaryModel.Info> m_dictionaryInfos = new Dictionary<string, FlowerDictionaryModel.Info>();

    private FlowerBedController()
    {
    }

    public static FlowerBedController I
    {
        get {
            return GetInstance();
        }

    }

    public Dictionary<int, FlowerBedModel.FlowerRecord> Record
    {
        get{ return m_Record; }
        set{ m_Record = value; }
    }

    public Dictionary<string, FlowerBedModel.FlowerRecord> NEW_Recoard
    {
        get{ return m_NewRecord; }
        set{ m_NewRecord = value; }
    }

    public Dictionary<string, FlowerBedModel.FlowerRecordNew> Recoard2
    {
        get{ return m_Record2; }
        set{ m_Record2 = value; }
    }

    public Dictionary<string, FlowerDictionaryModel.Info> Achieve
    {
        get{ return m_dictionaryInfos; }
        set{ m_dictionaryInfos = value; }
    }

    public bool HasUnited
    {
        get{ return m_HasUnited; }
        set{ m_HasUnited = value; }
    }

    public void ConvertRecord()
    {
        foreach(var r in m_Record)
        {
            // The int key is cast back to ItemList so that its name becomes the new key. If an
            // entry already exists under that name, it is kept and the old value is dropped.
            ItemList i = (ItemList)r.Key;
            if(!m_NewRecord.ContainsKey(i.ToString()))
            {
                m_NewRecord.Add(i.ToString(), r.Value);
            }
        }
        // The dictionary is replaced only after the loop, since changing it inside the foreach
        // would break the enumeration.
        m_Record = new Dictionary<int, FlowerBedModel.FlowerRecord>();
    }

    public void ConvertRecord2()
    {
        foreach(var r in m_NewRecord)
        {
            try{
                // Enum.Parse throws for a key that is not an ItemList name, and Add throws if
                // m_Record2 already holds that numeric key. Either way the catch drops only that
                // entry and the loop continues. Only the count is carried over, into c.
                ItemList i = (ItemList)System.Enum.Parse(typeof(ItemList), r.Key);
                if(!m_Record2.ContainsKey(i.ToString()))
                {
                    FlowerBedModel.FlowerRecordNew record = new FlowerBedModel.FlowerRecordNew();
                    record.c = r.Value.count;
                    m_Record2.Add(((int)i).ToString(), record);
                }
            }catch(System.Exception)
            {
                //no process
            }
        }
        // Cleared unconditionally, so entries skipped above are gone after this call.
        m_NewRecord = new Dictionary<string, FlowerBedModel.FlowerRecord>();
    }

    public void AddTotalCount(ItemList item, int count = 1)
    {
        // Two calls with the default count give c = 2. A first call with count 0 creates a record
        // with c = 0, which IsFirstGet still reports as a first get.
        if (m_Record2.ContainsKey(((int)item).ToString()))
        {
            m_Record2[((int)item).ToString()].c += count;
        }
        else
        {
            FlowerBedModel.FlowerRecordNew record = new FlowerBedModel.FlowerRecordNew();
            record.c = count;
            m_Record2.Add(((int)item).ToString(), record);
        }
    }

    public void AddTotalCountDictionary(ItemList item, int count = 1)
    {

        // Name-keyed, unlike AddTotalCount. Only the first insertion for an item calls
        // FlowerDictionary Check, and only when that instance exists.
        if (m_dictionaryInfos.ContainsKey(item.ToString()))
        {
            m_dictionaryInfos[item.ToString()].count += count;
        }
        else
        {
            var record = new FlowerDictionaryModel.Info();
            record.count = count;
            m_dictionaryInfos.Add(item.ToString(), record);
            
            if(FlowerDictionary.sInstance != null)
            {
                FlowerDictionary.sInstance.Check();
            }
        }
    }

    public bool IsFirstGet(ItemList item)
    {
        if (m_Record2.ContainsKey(((int)item).ToString()))
        {
            // True when the item was never recorded or its total is exactly 0.
            return (m_Record2[((int)item).ToString()].c == 0);
        }        
        return true;
    }

    public void SetAchievementState(ItemList item, List<int> stateList)
    {
        // Lists shorter than two are ignored because CheckAchievement reads slots 0 and 1. An item
        // with no entry is not created here.
        if (stateList.Count >= 2 && m_dictionaryInfos.ContainsKey(item.ToString()))
        {
            m_dictionaryInfos[item.ToString()].IsAchieveClearedList = stateList;
        }
    }

    public void CheckAchievement(ItemList item)
    {
        // Items without flower parameters are left untouched. Otherwise a missing entry is created
        // so that its achievement slots can be evaluated.
        var param = GameController.sInstance.m_FlowerParam.GetParamByName(item);
        if (param == null)
            return;

        FlowerDictionaryModel.Info info;

        if (m_dictionaryInfos.ContainsKey(item.ToString()))
        {
            info = m_dictionaryInfos[item.ToString()];
        }
        else
        {
            m_dictionaryInfos.Add(item.ToString(), new FlowerDictionaryModel.Info());
            info = m_dictionaryInfos[item.ToString()];
        }

        //1つ目のアチーブメント達成
        if (info.IsAchieveClearedList[0] == 0)
        {
            // Only a slot still at 0 is evaluated, so a slot already at 1 or higher is never
            // changed here.
            info.IsAchieveClearedList[0] = _CheckAchievement(info, param.AchieveType1, param.AchieveValue1);
            if(info.isAchieveClearedList[0] > 0 && FlowerDictionary.sInstance != null)
            {
                FlowerDictionary.sInstance.Check();
            }
        }

        //2つ目のアチーブメント達成
        if (info.IsAchieveClearedList[1] == 0)
        {
            info.IsAchieveClearedList[1] = _CheckAchievement(info, param.AchieveType2, param.AchieveValue2);
            if(info.isAchieveClearedList[1] > 0 && FlowerDictionary.sInstance != null)
            {
                FlowerDictionary.sInstance.Check();
            }
        }

        m_dictionaryInfos[item.ToString()] = info;
    }

    public int _CheckAchievement(FlowerDictionaryModel.Info flowerInfo, FlowerParam.FlowerAchivementType type, string targetValue)
    {
        // Returns 1 when the target is met and 0 otherwise; only COUNT is evaluated and any other
        // type gives 0. For example, a target of "10" with count 10 gives 1 and count 9 gives 0. A
        // non-numeric target makes int.Parse throw.
        int result = 0;

        switch (type)
        {
            case FlowerParam.FlowerAchivementType.COUNT:
                if (int.Parse(targetValue) <= flowerInfo.count)
                {
                    result = 1;
                }
                break;
            default:
                break;
        }

        return result;
    }

    public void OpenDictionaryDetail(ItemList item, FlowerParam.Param param)
    {

        // The entry is marked opened only if it exists, so for an unrecorded item nothing is
        // stored and the dialog gets count 0 and a fresh state list.
        if(m_dictionaryInfos.ContainsKey(item.ToString()))
        {
            m_dictionaryInfos[item.ToString()].opened = true;
        }


        List<FlowerParam.FlowerAchivementType> typeList = new List<FlowerParam.FlowerAchivementType>(){param.AchieveType1, param.AchieveType2};
        List<string> valueList = new List<string>(){ param.AchieveValue1, param.AchieveValue2 };
        // Falls back to FLORISTSEEDSPRINGNORMAL when FlowerBedSettings has no material for the
        // item.
        var seedType = ItemList.FLORISTSEEDSPRINGNORMAL;
        if(FlowerBedSettings.FLOWER_MATERIAL.ContainsKey(item)){
            seedType = FlowerBedSettings.FLOWER_MATERIAL[item].Seed;
        }
        var data = new FlowerDictionaryDetailDialog.Data(param.Number, item, seedType, param.Season, GetFlowerCountOnDictionary(item), typeList, valueList, GetFlowerAchieveStateList(item));
        
        UIController.OpenDialogFlowerDictionaryDetail(data);
    }

    public int GetFlowerCountOnDictionary(ItemList item)
    {
        if (m_dictionaryInfos.ContainsKey(item.ToString()))
        {
            return m_dictionaryInfos[item.ToString()].count;
        }
        else
        {
            return 0;
        }
    }

    public List<int> GetFlowerAchieveStateList(ItemList item)
    {
        if (m_dictionaryInfos.ContainsKey(item.ToString()))
        {
            return m_dictionaryInfos[item.ToString()].IsAchieveClearedList;
        }
        else
        {
            // A fresh Info is built but not stored, so unrecorded items get its default list.
            var info = new FlowerDictionaryModel.Info();
            return info.IsAchieveClearedList;
        }
    }

    public bool HasGettedFlowerOnDictionary(ItemList item)
    {
        return m_dictionaryInfos.ContainsKey(item.ToString()) && m_dictionaryInfos[item.ToString()].count > 0;
    }

    public bool IsNewFlowerOnDictionary(ItemList item)
    {
        var key = item.ToString();

        // An item that was never got is never new. A got item stays new until it is opened and no
        // slot holds 1: opened with states [2,0] gives false, while opened with [1,0] gives true.
        if(!HasGettedFlowerOnDictionary(item))
        {
            return false;
        }

        if (m_dictionaryInfos.ContainsKey(key) && !HasNewAchieve(item) && m_dictionaryInfos[key].opened)
        {
            return false;
        }

        return true;
    }

    public bool HasNewAchieve(ItemList item)
    {

        var key = item.ToString();

        if (m_dictionaryInfos.ContainsKey(key))
        {
            foreach (var v in m_dictionaryInfos[key].IsAchieveClearedList)
            {
                // Only values strictly between 0 and 2 count, which for an int means exactly 1.
                if (v < 2 && v > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool HasNewAchieveAllFlower()
    {
        foreach (var m in m_dictionaryInfos)
        {
            foreach (var a in m.Value.IsAchieveClearedList)
            {
                if (a == 1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool HasNewFlowerAllFlower()
    {
        //大本の図鑑にマークを付けるかどうか
        if (HasNewAchieveAllFlower())
        {
            return true;
        }

        // Unlike IsNewFlowerOnDictionary, the count is not checked here, so any stored entry that
        // is still unopened sets the mark.
        foreach (var m in m_dictionaryInfos)
        {
            if (!m.Value.opened)
            {
                return true;
            }
                
        }

        return false;
    }

    static FlowerBedController GetInstance()
    {
        if (m_Instance == null)
        {
            m_Instance = new FlowerBedController();
        }
        return m_Instance;
    }
}
