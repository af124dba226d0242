/*
 * Runs one event breeding spot. The player feeds it an accepted item, and while it is growing each
 * frame compares the time since a stored start tick against that item's wait. When the wait is
 * exceeded it shows reward icons and waits for a tap that grants the reward, experience and a
 * mission count. Per-event tables, picked by m_EventType through GetModel, map each feed item to a
 * wait, an experience amount and a reward. OnEnable registers the instance in a static map keyed
 * by the item parsed from its GameObject name, which lets static GetStateLevel report a state for
 * that item. StartBreed or ResumeBreed must set m_GrowItem and m_BreedStartAt before growth runs,
 * and claiming the reward returns the spot to NONE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventBreedManager : MonoBehaviour
{
    // イベントの種別
    public enum EventType
    {
        /// <summary>
        /// These numeric values are cast to int and passed to ScoreEventUtil.IsScoreEventEnable,
        /// and they index EventController.SCORE_EVENT_INFO_LIST, so each value has to match the
        /// matching score event id.
        /// </summary>
        RASCAL = 1,         // やんちゃリスイベント
        MARMOT = 2,         // マーモット
        BIRDAREA = 3,       // 鳥エリア
        GIRAFFE = 4,        // キリンイベント
        RYUGUFISH = 5,      // リュウグウノモノリス
        MOON16RABBIT = 6,   // 月兎イベント
        HALLOWEEN16TABLE = 7,   // ハロウィン16イベント
        NAMEKO = 8,             // なめこイベント
        HOTSPRING16MONKEY = 9,  // 温泉猿イベント
        PENGUIN = 10            // ペンギンイベント
    };
    // 成長状態
    public enum GrowState
    {
        /// <summary>
        /// States move NONE to GROWING (StartBreed or ResumeBreed), GROWING to FINISH (UpdateGrow
        /// once the wait is exceeded), and FINISH back to NONE (GetCompletionItem); only GROWING
        /// counts as breeding.
        /// </summary>
        NONE,       // 使用していない
        GROWING,    // 成長中
        FINISH,     // 成長完了
    }

    // UIGetItemの設定
    private static int ITEMCOUNT_DEFAULT_MAGNIFICATION = 1;
    /// <summary>
    /// GetCompletionItem multiplies the default of 1 by the value from GetBoostMagnification, so a
    /// boosted claim grants 1 × 2 = 2 reward items and spawns two pop-up animations.
    /// </summary>
    private static int ITEMCOUNT_BOOST_MAGNIFICATION = 2;
    /// <summary>
    /// Seconds between successive pop-ups in _GenerateUIGetItem; with a reward count of 2 the
    /// second pop-up appears 0.7 s after the first.
    /// </summary>
    private static float m_UIGetItemRepopSpeed = 0.7f;

    // イベントの種別
    public EventType m_EventType;
    // 成長状態
    [HideInInspector]
    public GrowState m_GrowState;

    // 成長中のアイテム
    [EnumPropertyAttribute("ItemList")]
    [HideInInspector]
    public ItemListProperty m_GrowItem;
    // 指定したイベント道具
    [HideInInspector]
    public ItemList m_PopupSelectingItem;

    // 完了したアイテムのオブジェクト
    [SerializeField]
    private GameObject m_UIGetItemPrefab;
    /// <summary>
    /// Reward icon slots. SetCompletionItem shows the first m_CompletionItemCount of them and hides
    /// the rest. The first slot's world position is where the claim pop-ups start, so the list
    /// needs at least one entry when a reward is claimed.
    /// </summary>
    public List<exSprite> m_CompletionItem;
    /// <summary>
    /// On each claim the first inactive star is switched on and carries the experience. Experience
    /// is added to the player only inside that branch, so it is added once per claim and not at all
    /// while every star is active.
    /// </summary>
    public List<GameObject> m_ExpStarList;

    // モデルデータ
    private EventBreedModel m_Model;

    // 成長を開始した時刻
    private long m_BreedStartAt;
    // 成長時間
    private float m_BreedDeltaTime;

    // ポップアップ用カウンター
    private float m_BreedFixedTime;
    // 完了したアイテムのカウンター
    private int m_CompletionItemCount;

    // オブジェクトのマネージャー
    private ObjectManager m_ObjectManager;

    // 成長時に再生する板アニメーション
    private EventBreedBoard m_Board;

    // ========================================
    // Static
    // ========================================
    private static Dictionary<int, EventBreedManager> s_itemToEventManagerMap = new Dictionary<int, EventBreedManager>();

    // 育成状態の定義
    private Dictionary<EventType, EventBreedModel> m_EventBreedModels = new Dictionary<EventType, EventBreedModel> {
        // やんちゃリスのイベント
        {
            EventType.RASCAL,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.CORN,  new EventBreedModel.Param(   180.0f, 1, ItemList.RASCALEVENTITEM1 ) },         //                   3分  とうもろこし
                { ItemList.HONEY, new EventBreedModel.Param( 10800.0f, 2, ItemList.RASCALEVENTITEM2 ) },         //               3時間00分 はちみつ
                { ItemList.APPLE, new EventBreedModel.Param( 21600.0f, 3, ItemList.RASCALEVENTITEM3 ) },         //               6時間00分 りんご
            })
        },

        // マーモットイベント
        {
            EventType.MARMOT,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.CORN,   new EventBreedModel.Param(   180.0f, 1, ItemList.MARMOTEVENTITEM1 ) },     //                   3分  とうもろこし
                { ItemList.BANANA, new EventBreedModel.Param(  5400.0f, 2, ItemList.MARMOTEVENTITEM2 ) },     //             1時間30分  バナナ
                { ItemList.APPLE,  new EventBreedModel.Param( 14400.0f, 3, ItemList.MARMOTEVENTITEM3 ) },     //               4時間00分 りんご
            })
        },

        // 鳥エリアイベント
        {
            EventType.BIRDAREA,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.CORN,   new EventBreedModel.Param(   180.0f, 1, ItemList.BIRDAREAEVENTITEM1 ) },   //                   3分  とうもろこし
                { ItemList.BREAD,  new EventBreedModel.Param(  5400.0f, 2, ItemList.BIRDAREAEVENTITEM2 ) },   //             1時間30分  パン
                { ItemList.RICE,   new EventBreedModel.Param( 14400.0f, 3, ItemList.BIRDAREAEVENTITEM3 ) },   //             4時間00分  お米
            })
        },

        // キリンイベント
        {
            EventType.GIRAFFE,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.POTATO,       new EventBreedModel.Param(   120.0f, 1, ItemList.GIRAFFEEVENTITEM1 )},  //                   2分  ジャガイモ
                { ItemList.CARROT,       new EventBreedModel.Param(  3600.0f, 2, ItemList.GIRAFFEEVENTITEM2 )},  //             1時間00分 ニンジン
                { ItemList.PUMPKINCROP,  new EventBreedModel.Param( 10800.0f, 3, ItemList.GIRAFFEEVENTITEM3 )},  //             3時間00分 カボチャ
                { ItemList.CREPESALAD,   new EventBreedModel.Param( 18000.0f, 4, ItemList.GIRAFFEEVENTITEM4 )},  //               5時間00分 クレープ・サラダ
            })
        },

        // リュウグウノモノリスイベント
        {
            EventType.RYUGUFISH,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.ASTRAGALUS,                  new EventBreedModel.Param(    300.0f, 1, ItemList.RYUGUFISHEVENTITEM0 )},  //                   5分
                { ItemList.FLORISTCORONAL,              new EventBreedModel.Param(   2700.0f, 2, ItemList.RYUGUFISHEVENTITEM1 )},  //               45分00秒
                { ItemList.FLORISTRAY,                  new EventBreedModel.Param(   7200.0f, 3, ItemList.RYUGUFISHEVENTITEM2 )},  //             2時間00分
                { ItemList.FLORISTAUTUMNBOUQUET,        new EventBreedModel.Param(  18000.0f, 4, ItemList.RYUGUFISHEVENTITEM3 )},  //               5時間00分
            })
        },

        // 中秋の名月16イベント
        {
            EventType.MOON16RABBIT,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.BUTTER,      new EventBreedModel.Param(    240f, 1, ItemList.MOON16RABBITEVENTITEM0 )},
                { ItemList.KETCHUP,     new EventBreedModel.Param(   3600f, 2, ItemList.MOON16RABBITEVENTITEM1 )},
                { ItemList.ADZUKI,      new EventBreedModel.Param(   7200f, 3, ItemList.MOON16RABBITEVENTITEM2 )},
                { ItemList.SOY,         new EventBreedModel.Param(  21600f, 4, ItemList.MOON16RABBITEVENTITEM3 )},
            })
        },

        // ハロウィン16イベント
        {
            EventType.HALLOWEEN16TABLE,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.HONEY,           new EventBreedModel.Param(    300f, 1, ItemList.HALLOWEEN16TABLEITEM0 )},  
                { ItemList.BANANATIP,       new EventBreedModel.Param(   3600f, 2, ItemList.HALLOWEEN16TABLEITEM1 )},  
                { ItemList.PUMPKINCROP,     new EventBreedModel.Param(   7200f, 3, ItemList.HALLOWEEN16TABLEITEM2 )},  
                { ItemList.CANDYLOLIPOP,    new EventBreedModel.Param(  21600f, 4, ItemList.HALLOWEEN16TABLEITEM3 )},  
            })
        },
        // なめこイベント
        {
            EventType.NAMEKO,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.NAMEKOEVENTFEED0,  new EventBreedModel.Param(    300f, 1, ItemList.NAMEKOEVENTITEM0 )},  
                { ItemList.NAMEKOEVENTFEED1,  new EventBreedModel.Param(   3600f, 2, ItemList.NAMEKOEVENTITEM1 )},  
                { ItemList.NAMEKOEVENTFEED2,  new EventBreedModel.Param(   7200f, 3, ItemList.NAMEKOEVENTITEM2 )},  
            })
        },
        // 温泉猿16イベント
        {
            EventType.HOTSPRING16MONKEY,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.POTATO,              new EventBreedModel.Param(    180f, 1, ItemList.HOTSPRING16MONKEYEVENTITEM0 )},  // ポテト
                { ItemList.BANANA,              new EventBreedModel.Param(   5400f, 2, ItemList.HOTSPRING16MONKEYEVENTITEM1 )},  // ばなな
                { ItemList.APPLE,               new EventBreedModel.Param(  10800f, 3, ItemList.HOTSPRING16MONKEYEVENTITEM2 )},  // あっぷる
                { ItemList.CREPESTRAWBERRY,     new EventBreedModel.Param(  28800f, 4, ItemList.HOTSPRING16MONKEYEVENTITEM3 )},  // くれーぷ
            })
        },
       // ペンギンイベント
        {
            EventType.PENGUIN,
            new EventBreedModel(new Dictionary<ItemList, EventBreedModel.Param> {
                { ItemList.CORN,                    new EventBreedModel.Param(   180.0f, 1, ItemList.PENGUINEVENTITEM0 )},                                      //                   3分  とうもろこし
                { ItemList.SHAVEDICE,               new EventBreedModel.Param(  5400.0f, 2, ItemList.PENGUINEVENTITEM1 )},                                      //             1時間30分  かき氷
                { ItemList.FISHFISHKATAKUCHIIWASHI, new EventBreedModel.Param( 10800.0f, 3, ItemList.PENGUINEVENTITEM2 )},                                      //             3時間00分  カタクチイワシ
                { ItemList.FISHFISHSHISHAMO,        new EventBreedModel.Param( 10800.0f, 3, ItemList.PENGUINEVENTITEM2 )},                                      //             3時間00分  シシャモ
                { ItemList.FISHFISHMAIWASHI,        new EventBreedModel.Param( 10800.0f, 3, ItemList.PENGUINEVENTITEM2 )},                                      //             3時間00分  マイワシ
                { ItemList.RAMENSEAFOOD,            new EventBreedModel.Param( 28800.0f, 4, ItemList.PENGUINEVENTITEM3 )},                                      //               8時間00分  海鮮ラーメン
            })
        },
    };

    /// <summary>
    /// Item parsed from this GameObject's name in OnEnable and used as this instance's key in
    /// s_itemToEventManagerMap; it stays NONE when parsing fails.
    /// </summary>
    private ItemList m_Self = ItemList.NONE;


    // ----- ----- ----- ----- -----

    void Update()
    {
        // Growth only advances off friend islands and while GROWING; once UpdateGrow switches to
        // FINISH, Update stops calling it until a new breed starts.
        if (!FriendIslandController.In() && this.IsBreeding())
        {// 成長中の場合は、
            this.UpdateGrow();      // 経過時間を更新
        }
    }

    /**
     * 完了したアイテムの存在を確認
     **/
    public bool HasCompletionItem()
    {
        return 0 < this.m_CompletionItemCount;
    }

    /**
     * 完了したアイテムを積む
     **/
    private void AddCompletionItem()
    {
        ++this.m_CompletionItemCount;
    }

    /**
     * 完了したアイテムを生成
     **/
    private void SetCompletionItem(ItemList rewardItem)
    {
        // Shows the first m_CompletionItemCount slots with the reward sprite and hides the rest,
        // for example three slots with a count of 1 show slot 0 and hide slots 1 and 2. It is
        // called after every count change so the view follows the counter.
        for (var i = 0; i < this.m_CompletionItem.Count; ++i)
        {
            if (i < m_CompletionItemCount)
            {// 完了したアイテムを表示
                var sprite = this.m_CompletionItem[i];
                var obj = this.m_CompletionItem[i].gameObject;

                obj.SetActive(true);
                var iconSprite = obj.GetComponent<ItemIconSprite>();
                // A slot without an ItemIconSprite logs and returns at once, leaving the remaining
                // slots unchanged.
                if (iconSprite == null)
                {
                    Debug.LogError("load is null. item=" + rewardItem);
                    return;
                }
                iconSprite.SetSprite(rewardItem);
            }
            else
            {// 完了したアイテムを隠す
                this.m_CompletionItem[i].gameObject.SetActive(false);
            }
        }
    }

    /**
     * 成長中かどうか
     **/
    public bool IsBreeding()
    {
        return (this.m_GrowState == GrowState.GROWING);
    }

    /**
     * ポップアップの表示を取得
     **/
    public Vector3 GetPopupPosition()
    {
        // ObjectManager is looked up on this same GameObject on first use and cached for later
        // calls.
        if (this.m_ObjectManager == null)
        {
            this.m_ObjectManager = this.transform.GetComponent<ObjectManager>();
        }
        var offset = Vector3.zero;

        // Only edge lengths 2 and 3 lift the pop-up, by 3 and 6 units on y. For example, edge 3 at
        // local position (10, 0, 5) gives (10, 6, 5); every other length gives no offset.
        switch (this.m_ObjectManager.EdgeLength())
        {
            case 1:
                offset = new Vector3(0.0f, 0.0f, 0.0f);
                break;
            case 2:
                offset = new Vector3(0.0f, 3.0f, 0.0f);
                break;
            case 3:
                offset = new Vector3(0.0f, 6.0f, 0.0f);
                break;
            case 4:
                offset = new Vector3(0.0f, 0.0f, 0.0f);
                break;
            case 5:
                offset = new Vector3(0.0f, 0.0f, 0.0f);
                break;
            default:
                offset = new Vector3(0.0f, 0.0f, 0.0f);
                break;
        }

        // The result is in the parent's local space, because it is built from localPosition.
        return this.transform.localPosition + offset;
    }

    /**
     * リアクション
     **/
    public void OnTouch(GameObject hitObj, /* ポップアップ */Vector3 popUpPos, /* 成長メーター */Vector3 growMeterPos)
    {
        // Priority order: a finished reward is claimed first, a growing spot shows the grow meter,
        // and an idle spot opens the feed pop-up only while its score event is enabled. The tap
        // sound plays in every case, including when no branch applies.
        if (HasCompletionItem())
        {// 完了したアイテムを受け取る
            this.GetCompletionItem();
        }
        else if (IsBreeding())
        {
            UIController.GrowMeterActiveOn(this, growMeterPos);
        }
        else if (ScoreEventUtil.IsScoreEventEnable((int)this.m_EventType))
        {
            UIController.EventBreedPopUpOpen(popUpPos, hitObj);
        }

        SoundManager.SE _se = SoundManager.SE.CommonTap;
        EL_Singleton<SoundManager>.GetInstance().Play(_se, -1);
    }

    /**
     * モデル情報をを取得
     **/
    public EventBreedModel GetModel()
    {
        // 現在のステートに対応するモデル情報を取得
        return this.m_EventBreedModels[this.m_EventType];
    }

    /**
     * 成長可能なアイテムかどうか
     **/
    public bool IsBreedableItem(ItemList selectItem)
    {
        var model = this.GetModel();
        // A feed item is accepted only if it is a key in this event's table; for example, CORN is
        // accepted for RASCAL but not for GIRAFFE.
        return model.m_GrowTable.ContainsKey(selectItem);
    }

    /**
     * 成長可能かどうか
     **/
    public bool IsBreedable()
    {
        // Checks only whether the score event is active; the spot's own grow state is not
        // consulted.
        return ScoreEventUtil.IsScoreEventEnable((int)m_EventType);
    }

    /**
     * 成長開始時刻を取得
     **/
    public long GetBreedStartAt()
    {
        return this.m_BreedStartAt;
    }

    /**
     * トータルの成長時間を取得
     **/
    public float GetGrowTime()
    {
        // Returns the wait in seconds for the item currently growing. If m_GrowItem is not in the
        // table, for example NONE, it logs a warning and returns 0.
        var model = this.GetModel();

        // 成長マスの設定値を参照して、成長時間を返す
        if (model.m_GrowTable.ContainsKey(this.m_GrowItem))
        {
            return model.m_GrowTable[this.m_GrowItem].m_WaitTime;
        }
        Debug.LogWarning("Invalid item specified. " + this.m_GrowItem + ", name=" + this.name);

        return 0.0f;
    }

    /**
     * 成長時間（未成熟）を取得
     **/
    public float GetBreedFixedTime()
    {
        return this.m_BreedFixedTime;
    }

    /**
     * 成長開始（未成熟）
     **/
    public void StartBreed(ItemList selectItem)
    {
        // Stores the current tick as the start, removes one of the fed item from the player's
        // inventory and records it. Callers need to pass an item that IsBreedableItem accepts,
        // because UpdateGrow and GetCompletionItem index the table with it.
        this.m_GrowState = GrowState.GROWING;
        this.m_BreedStartAt = GameController.GetNowTime();
        PlayerController.AddItemCount(selectItem, -1);
        this.m_GrowItem = selectItem;
    }

    /**
     * 成長再開
     **/
    public void ResumeBreed(ItemList selectItem, long breedStartAt)
    {
        // 生長開始時間が 0 の場合はステートを変更
        if (breedStartAt == 0)
        {
            // 開始時刻がない場合は、育成情報が未登録
            this.m_GrowState = GrowState.NONE;
            // A start time of 0 is the saved marker for an idle spot, the same value
            // GetCompletionItem writes after a claim.
            this.m_BreedStartAt = 0;
            this.m_GrowItem = ItemList.NONE;
        }
        else
        {
            // Resuming keeps the saved start tick, so time that passed while the game was closed
            // counts toward the wait.
            this.m_GrowState = GrowState.GROWING;
            this.m_BreedStartAt = breedStartAt;
            this.m_GrowItem = selectItem;
        }
    }

    /**
     * 成長過程を更新
     **/
    public void UpdateGrow()
    {
        // Both fields take the elapsed time since the start tick. m_BreedDeltaTime drives the
        // completion check, while m_BreedFixedTime is exposed through GetBreedFixedTime for the
        // grow meter and pop-up.
        this.m_BreedDeltaTime = GameController.GetDiffTime(this.m_BreedStartAt);
        this.m_BreedFixedTime = GameController.GetDiffTime(this.m_BreedStartAt);

        // ロールバックした場合などに経過時間が負数になることがあります
        if (this.m_BreedDeltaTime < 0)
        {
            // 現在時刻を再保存
            this.m_BreedStartAt = GameController.GetNowTime();
        }

        // それぞれの段階で経過した合計秒数と比較して、大きくなったらステートを進める
        if (GetGrowTime() < this.m_BreedDeltaTime)
        {
            // Both timers are cleared on completion, and the ruby-use dialog's m_FinishTimerFlag
            // is raised so that dialog can react to the finished timer.
            this.m_BreedDeltaTime = 0.0f;

            this.m_GrowState = GrowState.FINISH;
            this.AddCompletionItem();
            this.SetCompletionItem(this.GetModel().m_GrowTable[this.m_GrowItem].m_RewardItem);

            var dialog = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
            dialog.m_FinishTimerFlag = true;
            this.m_BreedFixedTime = 0.0f;
        }
    }

    /**
     * 成長時間の強制終了（ルビースキップ）
     **/
    public void SkipTime()
    {
        // 現在成長中の場合
        if (this.IsBreeding())
        {
            // The start tick is moved back by the item's wait converted to ticks (for example, 180
            // × TimeSpan.TicksPerSecond). The next UpdateGrow then finds the wait used up and
            // finishes the breed through the normal path, so the reward is still claimed by
            // tapping.
            ItemListParam param = GameController.sInstance.m_ItemList;

            // 開始時刻を、設定した生長時間だけ前にする
            this.m_BreedStartAt = GameController.GetNowTime() - (long)this.GetModel().m_GrowTable[this.m_GrowItem].m_WaitTime * System.TimeSpan.TicksPerSecond;
        }
        // Invalid
        else
        {
            // Calling this while not growing only logs and changes nothing.
            Debug.LogError("Not growing.");
        }
    }

    /**
     * スキップ後アクションログを送る
     **/
    public void SendSkipTimeActionLog(System.Boolean isSkipAll, System.String useRuby)
    {
    }

    /**
     * ルビー不足時アクションログを送る
     **/
    public void SendShortageActionLog(System.String useRuby)
    {
    }


    // ========================================
    // Static
    // ========================================
    public static EventBreedManager Get(ItemList item)
    {
        // Looks up the instance that registered this item in OnEnable; it returns null when no
        // enabled instance has registered that key.
        int itemId = (int)item;

        EventBreedManager manager;
        if (s_itemToEventManagerMap.TryGetValue(itemId, out manager))
        {
            return manager;
        }

        return null;
    }

    // Stateレベル
    public static int GetStateLevel(ItemList rewardItem, EventType eventType)
    {
       // Forwards to the int overload after casting the event type.
       return GetStateLevel( rewardItem, (int)eventType);
    }
    // プレイヤーの状態を取得
    // 0. non work
    // 1. イベント開催中で何も処理をしていない状態
    // 2. イベント開催中で育成中の状態
    // 3. 育成中だがイベントが終了している状態
    // 4. 進化１の状態
    // 5. 進化２の状態
    public static int GetStateLevel(ItemList rewardItem, int eventType /*ScoreEventMaster::EventType*/)
    {
        // このアイテムに対するイベン道具マネージャーを取得
        EventBreedManager eventBreedManager = Get(rewardItem);
        // The order of checks matters. With the event running, the result is 1 or 2 whatever the
        // evolution state. After the event, a still-growing spot gives 3. Only a spot that is
        // neither growing nor in an active event falls through to evolution, for example LEVEL2
        // gives 5.
        if (eventBreedManager == null)
        {
            return 0;
        }

        bool isBreeding = eventBreedManager.IsBreeding();

        // イベント期間である
        if (ScoreEventUtil.IsScoreEventEnable(eventType))
        {
            return (!isBreeding) ? (1) : (2);
        };

        // 育成中なら、イベント終了
        if (isBreeding)
        {
            return (3);
        }

        // 進化状態をチェック
        // 0, 無し
        // 1, 未満
        // 2, 満たす
        EvolutionItemController.Level level = EvolutionItemController.GetItemLevel(rewardItem);
        // Only LEVEL1 and LEVEL2 map to a state; any other level returns 0.
        if (level == EvolutionItemController.Level.LEVEL1)
        {
            return 4;
        }
        else if (level == EvolutionItemController.Level.LEVEL2)
        {
            return 5;
        }
        return 0;
    }

    // ----- ----- -----

    // Use this for initialization
    void OnEnable()
    {
        // "[name](Clone)" から "(Clone)"を除外し、ItemListにキャスト
        try
        {
            // Instantiated objects carry a "(Clone)" suffix, which is stripped so the remaining
            // name can be parsed as an ItemList member.
            string name = this.name.Replace("(Clone)", string.Empty);
            m_Self = (ItemList)(int)Enum.Parse(typeof(ItemList), name);
        }
        catch(Exception ex)
        {
            // A name that is not an ItemList member logs the exception and falls back to NONE, and
            // registration below still happens under NONE's key.
            Debug.LogError(ex);
            m_Self = ItemList.NONE;
        }

        // The indexer overwrites any earlier entry, so when two enabled instances share a key, Get
        // returns the most recently enabled one.
        s_itemToEventManagerMap[(int)m_Self] = this;
    }

    // Destroy時監視からはずす
    void OnDisable()
    {
        // Instances that fell back to NONE are not removed from the map here.
        if (m_Self != ItemList.NONE)
        {
            s_itemToEventManagerMap.Remove((int)m_Self);
        }
    }

    // 状態板のアニメーションアクション
    private void PlayBoardAnimation()
    {
        // The child named EventBoardManager is searched on every call, but its EventBreedBoard
        // component is fetched only until it has been cached.
        var transformBoard = this.transform.FindChild("EventBoardManager");
        if (m_Board == null && transformBoard != null)
        {
            m_Board = transformBoard.GetComponent<EventBreedBoard>();
        }

        if (m_Board != null)
        {
            m_Board.EnableAchieveAction();
        }
    }

    /**
     * 完了したアイテムの受け取り
     **/
    private void GetCompletionItem()
    {
        // The fed item's table entry gives the reward. If PlayerController.AddItemCount returns
        // false, the method returns before any other state changes, so the reward stays shown and
        // claimable.
        ItemList rewardItem = GetModel().m_GrowTable[m_GrowItem].m_RewardItem;
        int rewardCount = ITEMCOUNT_DEFAULT_MAGNIFICATION * this.GetBoostMagnification();
        if (PlayerController.AddItemCount(rewardItem, rewardCount) == false)
        {
            return;
        }
        ScoreEventUtil.AddItemGetCount(rewardItem, rewardCount);
        // The callback runs once the count has been sent and plays the board's achievement
        // animation only when a new achievement was reported.
        ScoreEventUtil.SendItemGetCountDate (false, delegate(bool hasNewAchieve) {
            if (hasNewAchieve) {
                this.PlayBoardAnimation ();
            }
        });

        // 成長イベントフィニッシュ
        MissionController.I.AddCount(MissionType.BREEDEVENT, 1, base.gameObject.name);

        // 完了アイテムのカウンターを減らす
        --this.m_CompletionItemCount;

        // マスの見た目を変更
        this.SetCompletionItem(rewardItem);

        // ステートを更新
        this.m_GrowState = GrowState.NONE;

        // Resetting the start tick to 0 matches the value ResumeBreed treats as an idle spot.
        m_BreedStartAt = 0;

        // UI Get Item 呼び出し（ポップアップ）
        StartCoroutine (_GenerateUIGetItem(rewardItem, rewardCount, this.m_CompletionItem[0].transform.position));

        // m_GrowItem is not cleared on claim, so the fed item's experience can still be read from
        // the table here.
        for (var i = 0; i < this.m_ExpStarList.Count; ++i)
        {
            var expStar = this.m_ExpStarList[i];

            if (!expStar.activeSelf)
            {
                int experience = GetModel().m_GrowTable[m_GrowItem].m_Exp;

                // 星のエフェクト
                expStar.SetActive(true);
                expStar.GetComponent<ExperienceStar>().m_GrowItem = this.m_GrowItem;
                expStar.GetComponent<ExperienceStar>().SetAnotherExperience(experience);

                // プレイヤーに経験値追加
                PlayerController.AddExperience(experience);

                break;
            }
        }
    }

    /// <summary>
    /// Spawns one pop-up per reward item, pausing m_UIGetItemRepopSpeed seconds between spawns, so
    /// a boosted claim of 2 shows the second pop-up 0.7 s after the first.
    /// </summary>
    private IEnumerator _GenerateUIGetItem( ItemList rewardItem, int rewardCount, Vector3 startPosition)
    {
        // 呼ぶ回数
        for(int i = 0; i < rewardCount; i ++)
        {
            GameObject rewardItemObj = GameObject.Instantiate(m_UIGetItemPrefab);
            rewardItemObj.transform.parent = ScoreEventCounterManager.sInstance.gameObject.transform;
            // The start point is projected to the screen with the main camera and back into the
            // world with the UI camera, so the pop-up appears over the spot inside the UI layer.
            Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(startPosition);
            rewardItemObj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint( new Vector3( screenPos.x, screenPos.y, 0 ) );
            // After conversion at depth 0, the local z is forced to 1.0 while x and y are kept.
            rewardItemObj.transform.localPosition = new Vector3 (rewardItemObj.transform.localPosition.x, rewardItemObj.transform.localPosition.y, 1.0f);
            rewardItemObj.GetComponent<UIGetItemAnimation>().SetItemSprite(rewardItem);
            exSprite rewardItemSprite = rewardItemObj.GetComponent<exSprite>();
            SpriteUtility.SetItemSprite(rewardItemSprite, rewardItem, ItemMaterialType.Default);
            rewardItemSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.DIALOG);

            yield return new WaitForSeconds(m_UIGetItemRepopSpeed);
        }
        yield return null;
    }

    private int GetBoostMagnification(){
        // 現在発生しているイベントのイベントタイプと育成道具のイベントタイプが一致している
        // かつ、強ブーストが発生しているかチェックしアイテム付与量を倍にする。
        // ※発生していなければ通常のアイテム付与量を渡す。
        if( EventController.SCORE_EVENT_INFO_LIST != null ){
            // Only the value equal to m_EventType can match, so this returns 2 exactly when
            // SCORE_EVENT_INFO_LIST at this spot's event id has isBoostEnable set. A null list
            // falls through to the default of 1.
            foreach (EventType eventType in Enum.GetValues(typeof (EventType))) {
                if( m_EventType == eventType && EventController.SCORE_EVENT_INFO_LIST[(int)eventType].isBoostEnable ){
                    return ITEMCOUNT_BOOST_MAGNIFICATION;
                }
            }
        }
        return ITEMCOUNT_DEFAULT_MAGNIFICATION;
    }
}
