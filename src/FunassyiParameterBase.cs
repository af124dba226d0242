/*
 * Supplies the drop odds, spawn limits, revisit timers and sound choices for the pear event, with
 * every tunable value resolved through FunassyiSettings. Each overridable static property there
 * returns the FunassyiParameterModel field when FunassyiParameterModel.IsEnable is true, and the
 * FunassyiParameterBase default otherwise. The model's own fields are seeded from those same
 * properties while the flag is still false, so they start as copies of the defaults, and for lists
 * as the very same list objects. The lottery methods expand the active weighted table into an
 * index-keyed cache on first use and draw from it until ClearCache drops it. Mole counts per time
 * band are kept through PrefsAccessor and reset when the server date or band changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Funassyiパラメータ（初期値）
/// </summary>
public static class FunassyiParameterBase
{
    /// 梨の木のくまのFunassyi梨が入手できる確率
    public const float PEARTREE_BEAR_PEARFUNASSYI_RATE = 0f;

    /// Funassyiモグラの出現確率
    public const float FUNASSYIMOLE_APPER_RATE = 0f;

    /// Funassyiモグラ出現周期
    public const int FUNASSYIMOLE_TERM_OF_MIN = 6 * 60;

    /// Funassyiモグラ出現最大数
    public const int MAX_FUNASSYIMOLE_COUNT = 1;

    /// Funassyiモグラ最大出現周期
    public const int MAX_FUNASSYIMOLE_COUNT_IN_TERM = 3;

    /// Funassyiモグラの再抽選時間
    public const int FUNASSYIMOLE_REAPPER_TIME = 3 * 60;

    /// Funassyiモグラを叩いたときにFunassyi梨を落とす確率
    public const float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE = 1f / 10f;

    /// Funassyiおおモグラの出現確率
    public const float FUNASSYIBIGMOLE_APPER_RATE = 0f;

    /// Funassyiおおモグラが叩かれたときのFunassyi梨ゲット確率
    public const int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO = 10;

    /// Funassyiおおモグラ一度の出現回数
    public const int FUNASSYIBIGMOLE_MAX_COUNT = 5;

    /// 注文時にFunassyi梨を落とす確率
    public const float ORDER_PEARFUNASSYI_RATE = 1f;

    /// <summary>
    /// 梨の木のくま・Funassyi梨抽選
    /// </summary>
    public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>()
    {
        //                  アイテムID            アイテム  個数
        new DropPerItem(1000-359, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(FUNASSYIMOLE_REAPPER_TIME, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(90, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(45, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(23, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(11, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(6, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(3, ItemList.PEARFUNASSYI,  0),
        new DropPerItem(1, ItemList.PEARFUNASSYI,  0),
    };

    /// <summary>
    /// Funassyiモグラ叩き・Funassyi梨抽選
    /// </summary>
    public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>()
    {
        //                  アイテムID            アイテム 個数
        new DropPerItem(1, ItemList.PEARFUNASSYI, 1)
    };

    /// <summary>
    /// Funassyiおおモグラ叩き・Funassyi梨抽選
    /// </summary>
    public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>()
    {
        //                  アイテムID            アイテム 個数
        new DropPerItem(1, ItemList.PEARFUNASSYI, 1)
    };

    /// <summary>
    /// 注文時Funassyi梨抽選
    /// </summary>
    public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE = new List<DropPerItem>()
    {
        //                  アイテムID            アイテム 個数
        new DropPerItem(5, ItemList.PEARFUNASSYI, 9),
        new DropPerItem(FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO, ItemList.PEARFUNASSYI, FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO),
        new DropPerItem(15, ItemList.PEARFUNASSYI, 12),
        new DropPerItem(FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO, ItemList.PEARFUNASSYI, 14),
        new DropPerItem(20, ItemList.PEARFUNASSYI, 15),
        new DropPerItem(FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO, ItemList.PEARFUNASSYI, 16),
        new DropPerItem(15, ItemList.PEARFUNASSYI, 18),
        new DropPerItem(FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO, ItemList.PEARFUNASSYI, 19),
        new DropPerItem(5, ItemList.PEARFUNASSYI, 20)
    };

}

/// <summary>
/// Funassyiパラメータ管理クラス
/// </summary>
[System.Serializable]
public class FunassyiParameterModel
{
    /// <summary>
    /// イベント設定不可制御
    /// </summary>
    static private bool m_IsEnable = false;

    /// <summary>
    /// Switches FunassyiSettings between model values and base values. It starts false, and it is
    /// set back to false by SetServerFunassyiParameters and by _SetDropPerItemList on null input.
    /// Setting it true does not clear the lottery caches, so draws keep using tables built earlier
    /// until FunassyiSettings.I.ClearCache runs.
    /// </summary>
    public static bool IsEnable
    {
        get { return m_IsEnable; }
        set { m_IsEnable = value; }
    }

    /// <summary>
    /// [ ついでに寄っていこう ] イベントの開催可否を決定するモデル
    /// </summary>
    public static FunassyiPearEventModel FUNASSYI_PEAR_EVENT = new FunassyiPearEventModel();

    /// <summary>
    /// 梨の木のくまのFunassyi梨が入手できる確率
    /// </summary>
    public static float PEARTREE_BEAR_PEARFUNASSYI_RATE = FunassyiSettings.PEARTREE_BEAR_PEARFUNASSYI_RATE;

    /// <summary>
    /// 梨の木のくま・Funassyi梨の抽選確率
    /// </summary>
    public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// Funassyiモグラの出現確率
    /// </summary>
    public static float FUNASSYIMOLE_APPER_RATE = FunassyiSettings.FUNASSYIMOLE_APPER_RATE;

    /// <summary>
    /// Funassyiモグラ最大出現数
    /// </summary>
    public static int MAX_FUNASSYIMOLE_COUNT = FunassyiSettings.MAX_FUNASSYIMOLE_COUNT;

    /// <summary>
    /// Funassyiモグラ最大出現数（一周期内）
    /// </summary>
    public static int MAX_FUNASSYIMOLE_COUNT_IN_TERM = FunassyiSettings.MAX_FUNASSYIMOLE_COUNT_IN_TERM;

    /// <summary>
    /// Funassyiモグラの再抽選時間
    /// </summary>
    public static int FUNASSYIMOLE_REAPPER_TIME = FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME;

    /// <summary>
    /// Funassyiモグラを叩いたときにFunassyi梨を落とす確率
    /// </summary>
    public static float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE = FunassyiSettings.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;

    /// <summary>
    /// Funassyiモグラ叩き・Funassyi梨抽選データ
    /// </summary>
    public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// Funassyiおおモグラの出現確率
    /// </summary>
    public static float FUNASSYIBIGMOLE_APPER_RATE = FunassyiSettings.FUNASSYIBIGMOLE_APPER_RATE;

    /// <summary>
    /// Funassyiおおモグラが叩かれたときのFunassyi梨ゲット確率
    /// </summary>
    public static int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO = FunassyiSettings.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;

    /// <summary>
    /// Funassyiおおモグラ一度の出現回数
    /// </summary>
    public static int FUNASSYIBIGMOLE_MAX_COUNT = FunassyiSettings.FUNASSYIBIGMOLE_MAX_COUNT;

    /// <summary>
    /// Funassyiおおモグラを叩いたときにアイテムを落とす確率
    /// </summary>
    public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// 注文時にFunassyi梨を落とす確率
    /// </summary>
    public static float ORDER_PEARFUNASSYI_RATE = FunassyiSettings.ORDER_PEARFUNASSYI_RATE;

    /// <summary>
    /// 注文時Funassyi梨抽選データ
    /// </summary>
    public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.ORDER_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// サーバー通信によりデータをセットする
    /// </summary>
    /// <param name="param">サーバーデータ(デバッグ、リリースメンテ時はデータを使用しない)．</param>
    public static void SetServerFunassyiParameters(ServerParameterModel param = null)
    {

        // With the flag off, every overridable FunassyiSettings property falls back to its
        // FunassyiParameterBase default.
        IsEnable = false;
        // Drops all lottery and term caches so the next draw rebuilds them from the tables now
        // active; without this a draw would keep returning results from a table built under the
        // previous flag.
        FunassyiSettings.I.ClearCache();
    }
    
    /// <summary>
    /// 抽選情報を作成する
    /// </summary>
    /// <returns>作成した抽選情報</returns>
    /// <param name="param">パラメータ</param>
    public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
    {
        // Entries are appended in the order of param, which matters because the lottery maps
        // consecutive indices to entries in list order.
        List<DropPerItem> temp = new List<DropPerItem>();

        // An empty but non-null list yields an empty result and leaves IsEnable unchanged; a
        // lottery built from it has no slots to draw from.
        if(param != null)
        {
            foreach(DropPerItemModel value in param)
            {
                DropPerItem item = new DropPerItem();
                // Per is the weight: the lottery adds this many index slots for the entry, so a
                // value of 0 removes the entry from the draw.
                item.Per  = value.per;
                // The server data carries an item id, which ItemUtility resolves to the ItemList
                // value stored in the table.
                item.Item = ItemUtility.GetItemListById(value.item);
                item.Qua  = value.quantity;
                temp.Add(item);
            }

            return temp;
        }
        else
        {
            // A missing table switches off the whole model rather than one field, so every
            // overridable FunassyiSettings property returns its base default.
            IsEnable = false;
            // Null is returned instead of an empty list, so callers must check the result before
            // storing it as a table.
            return null;
        }
    }
}

/// <summary>
/// サーバー通信情報
/// </summary>
[System.Serializable]
public class FunassyiServerParameterModel
{
    /// <summary>
    /// パーツデータ設定不可制御
    /// </summary>
    bool m_IsEnable;

    /// <summary>
    /// Belongs to each server-model instance and is separate from FunassyiParameterModel.IsEnable.
    /// FunassyiSettings reads only the static flag, so this one does not change which values are
    /// used.
    /// </summary>
    public bool IsEnable
    {
        get { return m_IsEnable; }
        set { m_IsEnable = value; }
    }

    /// <summary>
    /// [ ついでに寄っていこう ] イベントの開催可否を決定するモデル
    /// </summary>
    public FunassyiPearEventModel FUNASSYI_PEAR_EVENT;

    /// <summary>
    /// 梨の木のくまのFunassyi梨が入手できる確率
    /// </summary>
    public float PEARTREE_BEAR_PEARFUNASSYI_RATE;

    /// <summary>
    /// 梨の木のくま・Funassyi梨の抽選確率
    /// </summary>
    public List<DropPerItemModel> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// Funassyiモグラの出現確率
    /// </summary>
    public float FUNASSYIMOLE_APPER_RATE;

    /// <summary>
    /// Funassyiモグラ最大出現数
    /// </summary>
    public int MAX_FUNASSYIMOLE_COUNT;

    /// <summary>
    /// Funassyiモグラ最大出現数（一周期内）
    /// </summary>
    public int MAX_FUNASSYIMOLE_COUNT_IN_TERM;

    /// <summary>
    /// Funassyiモグラの再抽選時間
    /// </summary>
    public int FUNASSYIMOLE_REAPPER_TIME;

    /// <summary>
    /// Funassyiモグラを叩いたときにFunassyi梨を落とす確率
    /// </summary>
    public float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;

    /// <summary>
    /// Funassyiモグラ叩き・Funassyi梨抽選データ
    /// </summary>
    public List<DropPerItemModel> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// Funassyiおおモグラの出現確率
    /// </summary>
    public float FUNASSYIBIGMOLE_APPER_RATE;

    /// <summary>
    /// Funassyiおおモグラが叩かれたときのFunassyi梨ゲット確率
    /// </summary>
    public int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;

    /// <summary>
    /// Funassyiおおモグラ一度の出現回数
    /// </summary>
    public int FUNASSYIBIGMOLE_MAX_COUNT;

    /// <summary>
    /// Funassyiおおモグラを叩いたときにアイテムを落とす確率
    /// </summary>
    public List<DropPerItemModel> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// 注文時にFunassyi梨を落とす確率
    /// </summary>
    public float ORDER_PEARFUNASSYI_RATE;

    /// <summary>
    /// 注文時Funassyi梨抽選データ
    /// </summary>
    public List<DropPerItemModel> ORDER_PEARFUNASSYI_TYPE_RATE;

    /// <summary>
    /// サーバー通信によりデータをセットする
    /// </summary>
    /// <param name="param">サーバーデータ</param>
    public void SetServerFunassyiParameters(ServerParameterModel param = null)
    {

        // Clears only this instance's flag; the static model flag and the FunassyiSettings caches
        // are left as they are.
        IsEnable = false;
    }

    /// <summary>
    /// 抽選情報を作成する
    /// </summary>
    /// <returns>作成した抽選情報</returns>
    /// <param name="param">パラメータ</param>
    public List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
    {
        // Same conversion as the static FunassyiParameterModel version, except that a null input
        // clears this instance's flag and writes a log line.
        List<DropPerItem> temp = new List<DropPerItem>();
        
        if(param != null)
        {
            foreach(DropPerItemModel value in param)
            {
                DropPerItem item = new DropPerItem();
                item.Per  = value.per;
                item.Item = ItemUtility.GetItemListById(value.item);
                item.Qua  = value.quantity;
                temp.Add(item);
            }
            
            return temp;
        }
        else
        {
            // Only this instance is marked unusable; the static model keeps its state.
            IsEnable = false;
            Debug.Log("Parameter Not Found");
            return null;
        }
    }

    /// <summary>
    /// Funassyiパラメータをセットする
    /// </summary>
    public void SetFunassyiParameters()
    {

    }
}

/// <summary>
/// Funassyiで使用する設定
/// </summary>
public class FunassyiSettings
{
    /// <summary>
    /// The private constructor leaves GetInstance as the only way to create the object, so the
    /// cache fields exist once for the whole program.
    /// </summary>
    private FunassyiSettings() {}

    /// インスタンス
    static FunassyiSettings m_Instance = null;

    /// イベントID
    private const int EVENT_ID = 1;

    /// イベント名
    private const string EVENT_NAME = "Funassy";

    /// 一フレームの最大訪問者参加人数
    public const int MAX_VISITOR_COUNT = 1;

    /// イベント有効化 有効レベル
    public const int ENABLE_LEVEL = 27;

    /// イベント有効化テーブル いけめんなでしこフラッグ，スキップ最大回数
    public const int MAX_SKIP_COUT = 12;

    /// 再来訪時間デフォルト：さよならFunassyi
    public const int DEFAULT_REVISIT_TIME_BYEBYE = 65 * 60;

    /// 再来訪時間デフォルト：Funassyiクリア
    public const int DEFAULT_REVISIT_TIME_CLEAR  = 60 * 60;
    
    /// 再来訪最短時間：さよならFunassyi
    public const int MIN_REVISIT_TIME_BYEBYE = 5 * 60;

    /// 再来訪最短時間：Funassyiクリア
    public const int MIN_REVISIT_TIME_CLEAR  = 3;

    /// 再来訪短縮時間
    public const int SHORT_TIME = 5 * 60;

    /// Funassyi注文をクリアしたときの取得機能強化レートデフォルト最大
    public const float COIN_INCREASE_MAX_RATE = 1.74f;

    /// Funassyi注文をクリアしたときの取得機能強化レートデフォルト最小
    public const float COIN_INCREASE_MIN_RATE = 1.74f;

    /// Funassyiデコパーツ
    private static readonly HashSet<ItemList> PearDecoparts = new HashSet<ItemList>()
    {
        ItemList.FUNASSYIHOUSE,
        ItemList.FUNASSYIDOME,
        ItemList.FUNASSYISTAGE,
        ItemList.FUNASSYIBALLOON,
        ItemList.FUNASSYIARCH,
        ItemList.FUNASSYIFOUNTAIN,
        ItemList.FUNASSYITABLE,
        ItemList.FUNASSYICHAIR,
        ItemList.FUNASSYITRAMPOLINE,
        ItemList.FUNASSYITRAMPOLINE2,
        ItemList.FUNASSYICUSHION,
        ItemList.FUNASSYIDOLL,
        ItemList.FUNASSYIPEAR2,
        ItemList.FUNASSYIPARTYTABLE,
        ItemList.FUNASSYICLUSH,
        ItemList.FUNASSYICOOL,
        ItemList.FUNASSYISTAND,
        ItemList.FUNASSYIFACECUSHION,
        ItemList.FUNASSYISHEET,
        ItemList.FUNASSYISWING,
        ItemList.FUNASSYIUMBRELLA
    };

    /// 梨の木のくまのFunassyi梨抽選キャッシュデータ
    Dictionary<int, Pair<ItemList, int>> m_CachePearTreeBearPearFunassyiLot;

    /// Funassyiモグラのキャッシュデータ
    Dictionary<int, Pair<ItemList, int>> m_CacheFunassyiMoleDropPearFunassyiLot;

    /// Funassyiおおモグラのキャッシュデータ
    Dictionary<int, Pair<ItemList, int>> m_CacheFunassyiBigMoleDropPearFunassyiLot;

    /// Funassyi注文のキャッシュデータ
    Dictionary<int, Pair<ItemList, int>> m_CacheOrderPearFunassyiLot;

    /// Funasyi出現時間のキャッシュ
    Dictionary<int, string> m_CacheTerm;

    /// インスタンス
    public static FunassyiSettings I
    {
        // Every access goes through GetInstance, which creates the object on first use.
        get { return GetInstance(); }
    }

    /// <summary>
    /// インスタンスを取得する
    /// </summary>
    private static FunassyiSettings GetInstance()
    {
        // The first caller builds the instance with all caches null, and later calls return that
        // same object.
        if(m_Instance == null) m_Instance = new FunassyiSettings();
        return m_Instance;
    }

    /// <summary>
    /// イベント名を取得する
    /// </summary>
    public string GetEventName()
    {
        return EVENT_NAME;
    }

    /// <summary>
    /// イベントIDを取得する
    /// </summary>
    public int GetEventID()
    {
        return EVENT_ID;
    }

    /// <summary>
    /// 予約ウィンドウを開いたときSE
    /// </summary>
    public SoundManager.SE GetSEOpenOrderDialog()
    {
        // Random.value lies in 0 to 1 inclusive. The bands split it into four quarters, and a
        // value of exactly 1 lands in the last branch. For example, 0.6 fails the first two tests
        // and returns Funassyi21.
        float i = Random.value;
		
		if(i < 0.25f) return SoundManager.SE.Funassyi01;
		else if(0.25f <= i && i < 0.5f) return SoundManager.SE.Funassyi07;
		else if(0.5f <= i && i < 0.75f) return SoundManager.SE.Funassyi21;
		else return SoundManager.SE.Funassyi23;
    }

    /// <summary>
    /// 予約クリア時SE
    /// </summary>
    public SoundManager.SE GetSEClearOrder()
    {
        return SoundManager.SE.Funassyi16;
    }

    /// <summary>
    /// 予約お断り時SE
    /// </summary>
    public SoundManager.SE GetSEByeByeOrder()
    {
        // Two equal halves: below 0.5 gives Funassyi19, and 0.5 or above gives Funassyi26.
        float i = Random.value;

        if(i < 0.5f) return SoundManager.SE.Funassyi19;
        else  return SoundManager.SE.Funassyi26;
    }

    /// <summary>
    /// Funassyiの予約をスキップしたときSE
    /// </summary>
    public SoundManager.SE GetSESkipTime()
    {
        return SoundManager.SE.Funassyi18;
    }

    /// <summary>
    /// 予約ウィンドウを開いた時のﾌﾆｬｯｼｰﾎﾞﾀﾝﾀｯﾌﾟ時SE
    /// </summary>
    public SoundManager.SE GetTapSEInOrderDialog()
    {
        // Same split as GetSEByeByeOrder, choosing between Funassyi01 and Funassyi09.
        float i = Random.value;

        if(i < 0.5f) return SoundManager.SE.Funassyi01;
        else return SoundManager.SE.Funassyi09;
    }

    /// <summary>
    /// 予約ウィンドウを閉じるときSE
    /// </summary>
    public SoundManager.SE GetTapSEOutOrderDialog()
    {
        return SoundManager.SE.Funassyi20;
    }

    /// <summary>
    /// Funassyiモグラを叩いたとき
    /// </summary>
    public SoundManager.SE GetSEJumping()
    {
        return SoundManager.SE.Funassyi02;
    }

    /// <summary>
    /// 通常Funassyi当たり判定SE
    /// </summary>
    public SoundManager.SE GetSEHeadBanging1()
    {
        return SoundManager.SE.Funassyi01;
    }

    /// <summary>
    /// おおFunassyi当たり判定SE
    /// </summary>
    public SoundManager.SE GetSEHeadBanging2()
    {
        return SoundManager.SE.Funassyi03;
    }

    /// <summary>
    /// ビジター自己更新間隔
    /// </summary>
    /// <returns>間隔時間</returns>
    public int GetByeByeTime()
    {
        // Each skip shortens the base wait by SHORT_TIME, and the result never drops below
        // MIN_REVISIT_TIME_BYEBYE. With 3 skips, 3900 - 300*3 = 3000. At the cap of 12, 3900 -
        // 3600 = 300, which equals the minimum.
        return Mathf.Max(DEFAULT_REVISIT_TIME_BYEBYE - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_BYEBYE);
    }

    /// <summary>
    /// ビジター自己更新間隔
    /// </summary>
    /// <returns>間隔時間</returns>
    public int GetClearTime()
    {
        // Same formula with the clear defaults: 3600 - 300*skips, floored at 3. With 11 skips the
        // result is 300; with 12 it would be 0, so the floor of 3 is returned.
        return Mathf.Max(DEFAULT_REVISIT_TIME_CLEAR - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_CLEAR);
    }

    /// <summary>
    /// Funassyi予約をスキップできる回数を取得する
    /// </summary>
    public int GetEnableSkipCount()
    {
        // The skip count follows the number of decoration types owned, capped at MAX_SKIP_COUT.
        // The set holds 21 types, so owning 15 of them still gives 12.
        return Mathf.Min(MAX_SKIP_COUT, GetPearDecoCount());
    }

    /// <summary>
    /// いけめんなでしこセットの設置状況を取得する
    /// </summary>
    private int GetPearDecoCount()
    {
        int count = 0;

        // Each type in the set is tested once and adds at most 1, whether it is held, stored in
        // the box or placed on the map. The checks stop at the first one that succeeds.
        foreach(var item in PearDecoparts)
        {
            //もち数＋箱内＋森内
            if(0 < PlayerController.GetItemCount(item) || 0 < PlayerController.GetCountInBox(item) || MapController.sInstance.IsSetUp(item))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// キャッシュデータを初期化
    /// </summary>
    public void ClearCache()
    {
        // Each cache is rebuilt lazily on the next call that needs it, so clearing is enough to
        // pick up a changed table or flag.
        m_CachePearTreeBearPearFunassyiLot   = null;
        m_CacheFunassyiMoleDropPearFunassyiLot = null;
        m_CacheFunassyiBigMoleDropPearFunassyiLot  = null;
        m_CacheOrderPearFunassyiLot   = null;
        // The term map depends only on the base cycle length and is rebuilt with the same
        // contents; it is cleared here so every cache resets together.
        m_CacheTerm = null;
    }

    /// <summary>
    /// 梨の木のくまのFunassyi梨が入手できる確率
    /// </summary>
    public static float PEARTREE_BEAR_PEARFUNASSYI_RATE
    {
        get
        {
            // Every overridable property follows this pattern: the model value when the static
            // flag is on, otherwise the compiled default. The flag is read on each call, so
            // switching it changes the result at once, but the lottery caches only notice after
            // ClearCache.
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.PEARTREE_BEAR_PEARFUNASSYI_RATE;
            return FunassyiParameterBase.PEARTREE_BEAR_PEARFUNASSYI_RATE;
        }
    }

    /// <summary>
    /// 梨の木のくま・Funassyi梨の抽選確率
    /// </summary>
    public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE
    {
        get
        {
            // The list object itself is returned, not a copy, so changes made through it alter the
            // shared table. The lottery cache built from it does not see those changes until
            // cleared.
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
            return FunassyiParameterBase.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
        }
    }

    /// <summary>
    /// Funassyiモグラの出現確率
    /// </summary>
    public static float FUNASSYIMOLE_APPER_RATE
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIMOLE_APPER_RATE;
            return FunassyiParameterBase.FUNASSYIMOLE_APPER_RATE;
        }
    }

    /// <summary>
    /// Funassyiモグラ出現周期
    /// </summary>
    public static int FUNASSYIMOLE_TERM_OF_MIN
    {
        get
        {
            // No model override exists for the cycle length, so this always returns the base
            // constant whatever IsEnable holds.
            return FunassyiParameterBase.FUNASSYIMOLE_TERM_OF_MIN;
        }
    }

    /// <summary>
    /// Funassyiモグラ最大出現数
    /// </summary>
    public static int MAX_FUNASSYIMOLE_COUNT
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.MAX_FUNASSYIMOLE_COUNT;
            return FunassyiParameterBase.MAX_FUNASSYIMOLE_COUNT;
        }
    }

    /// <summary>
    /// Funassyiモグラ最大出現数（一周期内）
    /// </summary>
    public static int MAX_FUNASSYIMOLE_COUNT_IN_TERM
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.MAX_FUNASSYIMOLE_COUNT_IN_TERM;
            return FunassyiParameterBase.MAX_FUNASSYIMOLE_COUNT_IN_TERM;
        }
    }

    /// <summary>
    /// Funassyiモグラの再抽選時間
    /// </summary>
    public static int FUNASSYIMOLE_REAPPER_TIME
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIMOLE_REAPPER_TIME;
            // The base constant is also the weight of the second entry in the base pear-tree
            // table; a model override of this value does not change that table.
            return FunassyiParameterBase.FUNASSYIMOLE_REAPPER_TIME;
        }
    }

    /// <summary>
    /// Funassyiモグラを叩いたときにFunassyi梨を落とす確率
    /// </summary>
    public static float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
            return FunassyiParameterBase.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
        }
    }

    /// <summary>
    /// Funassyiモグラ叩き・Funassyi梨抽選データ
    /// </summary>
    public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
            return FunassyiParameterBase.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
        }
    }

    /// <summary>
    /// Funassyiおおモグラの出現確率
    /// </summary>
    public static float FUNASSYIBIGMOLE_APPER_RATE
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIBIGMOLE_APPER_RATE;
            return FunassyiParameterBase.FUNASSYIBIGMOLE_APPER_RATE;
        }
    }

    /// <summary>
    /// Funassyiおおモグラが叩かれたときのFunassyi梨ゲット確率
    /// </summary>
    public static int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
            // The base constant is also used inside FunassyiParameterBase as the weight of four
            // order entries and the quantity of one, so changing it alters the default order table
            // as well; a model override here does not.
            return FunassyiParameterBase.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
        }
    }

    /// <summary>
    /// Funassyiおおモグラ一度の出現回数
    /// </summary>
    public static int FUNASSYIBIGMOLE_MAX_COUNT
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIBIGMOLE_MAX_COUNT;
            return FunassyiParameterBase.FUNASSYIBIGMOLE_MAX_COUNT;
        }
    }

    /// <summary>
    /// Funassyiおおモグラを叩いたときにアイテムを落とす確率
    /// </summary>
    public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
            return FunassyiParameterBase.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
        }
    }

    /// <summary>
    /// 注文時にFunassyi梨を落とす確率
    /// </summary>
    public static float ORDER_PEARFUNASSYI_RATE
    {
        get
        {
            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.ORDER_PEARFUNASSYI_RATE;
            return FunassyiParameterBase.ORDER_PEARFUNASSYI_RATE;
        }
    }

    /// <summary>
    /// Funassyi注文時Funassyi梨抽選データ
    /// </summary>
    public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE
    {
        get
        {

            if(FunassyiParameterModel.IsEnable) return FunassyiParameterModel.ORDER_PEARFUNASSYI_TYPE_RATE;
            return FunassyiParameterBase.ORDER_PEARFUNASSYI_TYPE_RATE;
        }
    }

    /// <summary>
    /// 梨の木のくまのFunassyi梨抽選
    /// </summary>
    public Pair<ItemList, int> LotPearTreeBearPearFunassyi()
    {
        // The cache turns the weighted list into one slot per unit of weight, keyed 0 to total-1.
        // It is built from whichever table is active at the first call and then reused until
        // ClearCache.
        if(m_CachePearTreeBearPearFunassyiLot == null)
        {
            m_CachePearTreeBearPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();

            int index = 0;
            foreach(var item in PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE)
            {
                // An entry with Per of 0 or less adds no slot.
                for (int i = 0; i < item.Per; i++)
                {
                    m_CachePearTreeBearPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
                    index++;
                }
            }
        }

        // Random.Range with ints excludes the upper bound, so every key from 0 to Count-1 can be
        // drawn and each entry's chance is its Per divided by the total weight. With an empty or
        // all-zero table, Count is 0 and the lookup of key 0 throws.
        return m_CachePearTreeBearPearFunassyiLot[Random.Range(0, m_CachePearTreeBearPearFunassyiLot.Count)];
    }

    /// <summary>
    /// Funassyiモグラ叩き・Funassyi梨抽選
    /// </summary>
    public Pair<ItemList, int> LotFunassyiMoleDropPearFunassyi()
    {
        if(m_CacheFunassyiMoleDropPearFunassyiLot == null)
        {
            m_CacheFunassyiMoleDropPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();

            int index = 0;
            foreach(var item in FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE)
            {
                for (int i = 0; i < item.Per; i++)
                {
                    m_CacheFunassyiMoleDropPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
                    index++;
                }
            }
        }

        // The base table holds a single entry of weight 1, so the cache has one slot and every
        // draw returns the pear item with quantity 1.
        return m_CacheFunassyiMoleDropPearFunassyiLot[Random.Range(0, m_CacheFunassyiMoleDropPearFunassyiLot.Count)];
    }

    /// <summary>
    /// Funassyiおおモグラ叩きFunassyi梨抽選
    /// </summary>
    public Pair<ItemList, int> LotFunassyiBigMoleDropPearFunassyi()
    {
        // Same build-once and draw steps as the mole lottery, over the big-mole table.
        if(m_CacheFunassyiBigMoleDropPearFunassyiLot == null)
        {
            m_CacheFunassyiBigMoleDropPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();

            int index = 0;
            foreach(var item in FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE)
            {
                for (int i = 0; i < item.Per; i++)
                {
                    m_CacheFunassyiBigMoleDropPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
                    index++;
                }
            }
        }
        
        return m_CacheFunassyiBigMoleDropPearFunassyiLot[Random.Range(0, m_CacheFunassyiBigMoleDropPearFunassyiLot.Count)];
    }

    /// <summary>
    /// Funassyi注文時抽選
    /// </summary>
    public Pair<ItemList, int> LotOrderPearFunassyi()
    {
        if(m_CacheOrderPearFunassyiLot == null)
        {
            m_CacheOrderPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();

            int index = 0;
            foreach(var item in ORDER_PEARFUNASSYI_TYPE_RATE)
            {
                for (int i = 0; i < item.Per; i++)
                {
                    m_CacheOrderPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
                    index++;
                }
            }
        }

        // Base example: weights 5,10,15,10,20,10,15,10,5 give 100 slots. Keys 0-4 yield quantity
        // 9, 5-14 yield 10, 40-59 yield 15, and 95-99 yield 20, so quantity 15 comes up 20 times
        // in 100.
        return m_CacheOrderPearFunassyiLot[Random.Range(0, m_CacheOrderPearFunassyiLot.Count)];
    }

    /// <summary>
    /// Funassyiモグラの出現時間タームを取得する
    /// </summary>
    private string GetTerm()
    {
        // Builds the map once: every minute of the day, 0 to 1439, maps to its band number as a
        // string.
        if(m_CacheTerm == null)
        {
            m_CacheTerm = new Dictionary<int, string>();

            for(int h = 0; h < 24; h++)
            {
                for(int m = 0; m < 60; m++)
                {
                    int sum = h * 60 + m;
                    // Integer division by the cycle length gives the band. With the base value of
                    // 360, minutes 0-359 give "0" and minutes 1080-1439 give "3".
                    m_CacheTerm.Add(sum, (sum / FUNASSYIMOLE_TERM_OF_MIN).ToString());
                }
            }
        }
        

        // The current hour and minute are read as two-digit strings and parsed back to numbers to
        // form the map key. For 13:45 the key is 825, which gives band "2".
        int n_hour = int.Parse(ServerStatusController.GetCurrentServerTime().ToString("HH"));
        int n_min  = int.Parse(ServerStatusController.GetCurrentServerTime().ToString("mm"));

        return m_CacheTerm[n_hour * 60 + n_min];
    }

    /// <summary>
    /// モグラの出現数保存年月日を取得する
    /// </summary>
    private string GetDate()
    {
        // The date string has eight digits, year then month then day, so appending the band gives
        // one key per band per day.
        return ServerStatusController.GetCurrentServerTime().ToString("yyyyMMdd");
    }

    /// <summary>
    /// 当該ﾀｰﾑ中に出現したFunassyiモグラの数
    /// </summary>
    public int GetFunassyiMoleDayCount()
    {
        // A key different from the stored one means a new day or a new band, so the stored key is
        // replaced and the count restarts at 0 before it is read.
        string n = this.GetDate() + this.GetTerm();
        if(n != PrefsAccessor.GetFunassyiMoleTerm())
        {
            PrefsAccessor.SetFunassyiMoleTerm(this.GetDate(), this.GetTerm());
            PrefsAccessor.SetFunassyiMoleCount(0);
        }

        return PrefsAccessor.GetFunassyiMoleCount();
    }

    /// <summary>
    /// Funassyiモグラの出現回数を更新する
    /// </summary>
    /// <param name="count">数</param>
    public void SetFunassyiMoleTermCount(int count)
    {
        // The same rollover runs first so the count written below belongs to the current band;
        // otherwise the count would be saved under an old key and reset on the next read.
        string n = this.GetDate() + this.GetTerm();
        if(n != PrefsAccessor.GetFunassyiMoleTerm())
        {
            PrefsAccessor.SetFunassyiMoleTerm(this.GetDate(), this.GetTerm());
            PrefsAccessor.SetFunassyiMoleCount(0);
        }
        // Overwrites the stored count with the given value; it is not added to the previous one.
        PrefsAccessor.SetFunassyiMoleCount(count);
    }

}

/// <summary>
/// Adds no members, so it behaves exactly as OrderIsland1CharaManager under its own type name.
/// </summary>
public class OrderShopFunassyiManager : OrderIsland1CharaManager
{
}
