/*
 * Holds one event's breeding table, mapping each accepted feed item to its wait in seconds, the
 * experience gained and the reward item, as EventBreedManager reads them.
 */
using System.Collections.Generic;

public class EventBreedModel
{
    // 育成アイテムごとの設定
    public Dictionary<ItemList, EventBreedModel.Param> m_GrowTable;

    public EventBreedModel(Dictionary<ItemList, EventBreedModel.Param> param)
    {
        this.m_GrowTable = param;
    }

    public class Param
    {
        // 成長時間（秒）
        public float m_WaitTime;
        // 獲得経験値
        public int m_Exp;
        // 報酬アイテム
        public ItemList m_RewardItem;

        public Param(float waitTime, int exp, ItemList rewardItem)
        {
            this.m_WaitTime = waitTime;
            this.m_Exp = exp;
            this.m_RewardItem = rewardItem;
        }
    }
}
