/*
 * Holds a received mission list split into missions, events and dailies, along with the next
 * update count and a title with its rewards. The models property merges the three lists into tmp
 * on first use, and stamps each daily and event entry with its category.
 */
using System.Collections.Generic;

public class MissionReceiveModel : BaseModel<MissionReceiveModel>
{
    // 次の更新回数
    public int nextCount = 99;

    // ミッションリスト
    public List<ReceiveModel> missions = new List<ReceiveModel>();

    // イベントリスト
    public List<ReceiveModel> events = new List<ReceiveModel>();

    // デイリーリスト
    public List<ReceiveModel> dailies = new List<ReceiveModel>();

    // 統合リスト
    // ソートして表示する。
    public List<ReceiveModel> tmp = new List<ReceiveModel>();

    // 称号
    public Title title = new Title();

    /// <summary>
    /// Builds the list only while tmp is empty: dailies first, then events, then missions with
    /// their category left as received. Once tmp is filled, later changes to the source lists are
    /// not reflected. If all three lists are empty, the build is retried on every read and returns
    /// an empty list.
    /// </summary>
    public List<ReceiveModel> models
    {
        get
        {
            if (tmp.Count == 0)
            {
                if (dailies.Count != 0)
                {
                    foreach (ReceiveModel model in dailies)
                    {
                        // This changes the source entries themselves, because tmp holds the same
                        // objects.
                        model.category = MissionModel.Category.DAILY;
                        tmp.Add(model);
                    }
                }

                if (events.Count != 0)
                {
                    foreach (ReceiveModel model in events)
                    {
                        model.category = MissionModel.Category.EVENT;
                        tmp.Add(model);
                    }
                }

                if (missions.Count != 0)
                {
                    tmp.AddRange(missions);
                }
            }

            return tmp;
        }
    }

    // ミッションリストのモデル
    public class ReceiveModel
    {
        public int id;
        public string iconName = string.Empty;
        public string type;
        public string description;
        public int point;
        public int count;
        public int targetCount;
        public List<int> targetList;
        public List<MissionModel.RewardModel> rewards;
        public bool isDaily;
        public bool isEvent;
        public int remainingTime;
        public bool force;
        public MissionModel.Category category;
    }

    // 称号のモデル
    public class Title
    {
        public int id;
        public string name;
        public string text;
        public List<Reward> rewards;

        public class Reward
        {
            public int id;
            public int c;
        }
    }
};
