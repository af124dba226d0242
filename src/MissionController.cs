/*
 * Keeps the player's missions, title level, title name and next-level count in one lazily created
 * instance reached through I. Server data arrives in SetServerParam, is merged with the earlier
 * local copy, and is stored as JSON in PlayerPrefs under one key; most readers call ValidateData
 * and fall back to Load when memory is incomplete. Counts rise through AddCount, the timed item
 * poll in Update and the state checks in UpdateStaticMissionState, and changed missions are
 * flagged for UpdateSaveData to send. AddCount saves after a short delay, OnAppPause forces that
 * save, and SaveImmediate also refreshes every MissionBoard.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ミッションの管理を行います
/// </summary>
public class MissionController
{
    #region インスタンス
    /// <summary>
    /// インスタンスを取得する
    /// </summary>
    public static MissionController I
    {
        get
        {
            return GetInstance();
        }
    }
    #endregion
    
    #region 定数
    /// <summary>
    /// ミッションデータが保存されているキー
    /// </summary>
    private const string MISSION_DATA_KEY = "MissionData";
    #endregion
    
    #region 変数
    /// <summary>
    /// ガッカリネコのレベル
    /// </summary>
    int titleLevel = 0;

    /// <summary>
    /// ミッションリスト
    /// </summary>
    List<MissionModel> m_missionList;

    /// <summary>
    /// ガッカリネコの現状態
    /// </summary>
    string title = string.Empty;

    /// <summary>
    /// ガッカリネコの次のレベルに必要なミッション数
    /// </summary>
    int nextCount = 99;

    /// <summary>
    /// セーブ処理する時間を行うための遅延時間
    /// </summary>
    readonly float SAVE_DELAY_TIME = 0.5f;

    /// <summary>
    /// データ
    /// </summary>
    SaveDataModel_2.SecondIslandData cSecondData;

    /// <summary>
    /// 拡張数の取得のため、ミッション初期化時に算出した拡張数をキャッシュ(-1はキャッシュ無し)
    /// </summary>
    int cFirstExtendedCount = -1;
    
    /// <summary>
    /// 2のしまの拡張数キャッシュ(-1はキャッシュ無し)
    /// </summary>
    int cSecondExtendedCount = -1;

    /// <summary>
    /// 通信で受信した時間
    /// </summary>
    float paramReceiveTime = 0.0f;

    /// <summary>
    /// 保存するまでの時間
    /// </summary>
    float m_saveTime = 0.0f;

    /// <summary>
    /// 合計時間を抜いているかの更新の遅延
    /// </summary>
    float m_totalUpdateTime;

    /// <summary>
    /// 合計時間を抜いているかの更新の間隔
    /// </summary>
    readonly float TOTAL_UPDATE_TIME = 1.0f;
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    private MissionController()
    {
    }
    #endregion

    #region Update
    /// <summary>
    /// ミッションクリアかを判定
    /// </summary>
    public bool HasCleard()
    {
        // If memory lacks complete data, the stored copy is read. A failed Load leaves the list as
        // it was, and the null check below then covers the no-data case.
        if (!ValidateData()) { 
            Load(); 
        }

        if (null != m_missionList)
        {
            foreach (MissionModel model in m_missionList)
            {
                // クリアしたか
                if (model.count >= model.targetCount)
                {
                    // A mission counts as cleared once its count reaches targetCount; the first
                    // one found ends the search.
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// 新着かを判定
    /// </summary>
    public bool HasNew()
    {
        if (!ValidateData())
        {
            Load();
        }

        if (null != m_missionList)
        {
            foreach (MissionModel model in m_missionList)
            {
                // 新着か
                if (model.isNew)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    public void Update()
    {
        // ミッション無効中は実行しない
        if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            // This is skipped on a friend's island or while the mission function is locked, and a
            // pending save waits until the check passes again.
            return;
        }

        // セーブ
        if (m_saveTime > 0.0f)
        {
            // AddCount resets the delay to SAVE_DELAY_TIME on each call, so a burst of calls is
            // saved once, 0.5 seconds after the last; calls at 0 and 0.3 seconds save at about 0.8
            // seconds.
            m_saveTime -= Time.deltaTime;

            // 次のセーブに行うか
            if (m_saveTime <= 0.0f)
            {
                SaveImmediate();
            }
        }
        
        // 合計時間は毎回取得していると処理が重いので、遅延する
        m_totalUpdateTime -= Time.deltaTime;
        // The timer starts at zero, so the first Update polls at once. Later polls run every
        // TOTAL_UPDATE_TIME seconds, and none run until a mission list is in memory.
        if (m_totalUpdateTime <= 0.0f && m_missionList != null)
        {
            foreach (MissionModel mission in m_missionList)
            {
                // アイテム系は毎回取得していると処理が重いため、合計を規定時間に1回取得しにいく
                if (mission.missionType != MissionType.TOTAL_ITEM ||
                   null == mission.targetList || mission.targetList.Count != 1)
                {
                    // Only TOTAL_ITEM missions with exactly one target are polled here.
                    continue;
                }

                // 対象アイテムの所持数を取得
                int boxId = (int)GameController.GetEnumCountByObjectId(mission.targetList[0]);
                int count = PlayerController.GetItemCount((ItemList) boxId);

                // Counts only rise, and finished missions are left alone; with target 10, count 4
                // and 12 owned, the count becomes 10 and the mission is marked updated.
                if (mission.count < count)
                {
                    if(mission.count < mission.targetCount)
                    { 
                        mission.count = count;
                        mission.updated = true;
                        if (mission.count > mission.targetCount)
                        {
                            mission.count = mission.targetCount;
                        }
                    }
                }
            
            }
            // Changes made by this poll do not schedule a save; they are written by the next save
            // that runs.
            m_totalUpdateTime = TOTAL_UPDATE_TIME;
        }
    }

    /// <summary>
    /// アプリがバックグラウンドに行ったとき
    /// </summary>
    public void OnAppPause()
    {
        // ミッション無効中は実行しない
        if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            return;
        }

        // 消せなかった分のデータがあったら、無理矢理処理する
        if (m_saveTime > 0.0f)
        {
            // Clearing the delay first keeps Update from saving the same data again.
            m_saveTime = 0.0f;
            SaveImmediate();
        }
    }
    #endregion

    #region 増加処理系
    /// <summary>
    /// 指定したミッションにカウントを加算
    /// </summary>
    /// <param name="type">更新するミッションのタイプ</param>
    /// <param name="count">加算するカウント</param>
    /// <param name="objectId">ターゲットオブジェクト情報</param>
    public void AddCount(MissionType type, Int32 count, Int32 objectId = -1)
    {
        // フレンド
        if (FriendIslandController.In())
        {
            return;
        }

        // ミッション無効中は実行しない
        if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            return;
        }

        // ミッションボックスが建設されていない場合カウントアップしない
        if (GameController.sInstance.MissionBoardBox.transform.childCount <= 0)
        {
            // バグ対応で、もう片方のマップに設置されているかどうかを判定し、あったら更新対象とする
            Dictionary<Vector2Int, int> map = null;
            // When the current map has no board built, counting goes ahead only if the other map's
            // saved object list contains the value 2747.
            bool existMissionBoardInOtherMap = false;
            if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
            {
                map = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
            }
            else
            {
                map = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
            }

            if (map != null && map.ContainsValue(2747))
            {
                existMissionBoardInOtherMap = true;
            }

            if (!existMissionBoardInOtherMap)
            {
                return;
            }
        }

        // Without data in memory or in storage, the increment is dropped.
        if (!ValidateData() && !Load())
        { 
            return; 
        }

        // カウントを増加
        foreach (MissionModel model in m_missionList)
        { 
            if (model.missionType == type)
            {
                // 現在有効なターゲットであるかを判定
                // （サバイバルミッションは例外的に対象のIDが入っていなくても対象とする）
                if (null == model.targetList || model.targetList.Count == 0 ||
                    model.targetList.Contains(objectId))
                {
                    // Example: target 5 and count 4 plus 3 gives 7, which is capped to 5.
                    model.count += count;
                    model.updated = true;
                    if (model.count > model.targetCount)
                    { 
                        model.count = model.targetCount;
                    }
                }
            }
        }

        // The delayed save is scheduled even when no mission matched.
        m_saveTime = SAVE_DELAY_TIME;
    }

    /// <summary>
    /// 指定したミッションにカウントを加算
    /// </summary>
    /// <param name="type">更新するミッションのタイプ</param>
    /// <param name="count">加算するカウント</param>
    public void AddCount(MissionType type, Int32 count , string objectName)
    {
        ItemListParam.InnerClass cBox = null;
        // A failed name lookup counts nothing. A successful lookup with a null entry falls back to
        // -1, which only matches missions without targets.
        if (GameController.TryGetItemByName(objectName, out cBox))
        {
            if (cBox != null)
            { 
                AddCount(type, count, cBox.ObjectId);
            }
            else
            { 
                AddCount(type, count, -1);
            }
        }
    }

    /// <summary>
    /// 指定したミッションにカウントを加算
    /// </summary>
    /// <param name="type">更新するミッションのタイプ</param>
    /// <param name="count">加算するカウント</param>
    /// <param name="item">対象のアイテム</param>
    public void AddCount(MissionType type, Int32 count, ItemList item)
    {
        ItemListParam.InnerClass cBox = null;
        cBox = GameController.GetItemParam(item);

        // An item without parameters counts nothing.
        if (cBox != null)
        {
            AddCount(type, count, cBox.ObjectId);
        }
    }

    /// <summary>
    /// 指定したミッションだった場合にカウントを加算
    /// </summary>
    /// <param name="type">更新するミッションのタイプ</param>
    /// <param name="item">判定するアイテム</param>
    /// <param name="count">加算するカウント</param> 
    public void AddCountFilter(MissionType type, ItemList item, int count)
    {
        // 無し
        if (null == m_missionList)
        {
            // This reads m_missionList directly without calling Load, so nothing is counted before
            // the list is in memory.
            return;
        }

        foreach (MissionModel model in m_missionList)
        {
            // nullが入っている場合がある
            if (null != model && model.missionType == type)
            {
                AddCount(type, count, item);
                // One forward is enough because AddCount walks every mission of the type itself;
                // breaking here stops the count from being added more than once.
                break;
            }
        }
    }
    #endregion

    #region インスタンス取得
    /// <summary>
    /// インスタンスを取得する
    /// </summary>
    private static MissionController GetInstance()
    {
        if (null == m_Instance)
        {
            m_Instance = new MissionController();
        }
        return m_Instance;
    }

    /// <summary>
    /// インスタンス
    /// </summary>
    private static MissionController m_Instance;
    #endregion

    #region 設定系
    /// <summary>
    /// サーバから受け取った情報を格納します。
    /// 
    /// 前回1度もデータ受け取りやデータ保存を行ったことがない場合
    /// または、データ受け取りから　MissionReceiveModel.validMissionDate　経った場合は　実行されない
    /// </summary>
    public void SetServerParam(MissionReceiveModel param)
    {
        // ミッション無効中は実行しない
        if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            return;
        }

        // Whether earlier data exists in memory or storage decides whether the server entries are
        // merged with it.
        bool containsData = ValidateData();

        if (!containsData )
        { 
            containsData = Load();
        }
        // Title level, title name and next count are taken from the server as they are.
        titleLevel = param.title.id;
        title = param.title.name;
        nextCount = param.nextCount;

        // The new list replaces the old one, so missions missing from the response are dropped.
        // Afterwards static states are recomputed and, when data is complete, the receive time is
        // noted and the data saved.
        List<MissionModel> newMissionList = new List<MissionModel>();
        foreach (MissionReceiveModel.ReceiveModel mission in param.models)
        {
            MissionModel model = new MissionModel(mission);
            if (containsData)
            { 
                // モデルを探す
                bool isNew = true;
                foreach (MissionModel oldModel in m_missionList)
                {
                    // 同じならば更新
                    if(model.key == oldModel.key)
                    {
                        // Merge rule by key: the local count and updated flag are kept when the
                        // local count is at least the server count and the entry is not forced.
                        // Server 3 with local 5 keeps 5, and server 7 with local 5 takes 7.
                        if(model.count <= oldModel.count && !model.force)
                        {
                            model.count = oldModel.count;
                            model.updated = oldModel.updated;
                        }
                        // The new flag carries over from the matching local entry; server entries
                        // with no local match count as new.
                        isNew = oldModel.isNew;
                        break;
                    }
                }
                model.isNew = isNew;
            }
            else
            { 
                // 新規作成
                model.isNew = true;
            }

            // タイプが不明なものは除く(パース出来なかったものが入っている)
            if (model.missionType != MissionType.NONE)
            { 
                // Entries whose type is NONE are not kept.
                newMissionList.Add(model);
            }
        }
        
        // モデルを置載
        m_missionList = newMissionList;

        // ステートを変更
        UpdateStaticMissionState();

        // データ保存
        if (ValidateData())
        {
            // 受け取った時間を保存
            paramReceiveTime = UnityEngine.Time.time;

            // アイテム
            Save();
        }
    }

    /// <summary>
    /// 新着情報を削除する
    /// </summary>
    public void RemoveNew()
    {
        // ミッション無し
        if (null == m_missionList)
        {
            return;
        }

        // 判定する
        foreach (MissionModel model in m_missionList)
        {
            // Flags are cleared in memory and are written out only when the data is complete.
            model.isNew = false;
        }

        // ミッションあったら　保存
        if (ValidateData())
        {
            Save();
        }
    }
    #endregion

    #region 取得系
    /// <summary>
    /// ミッションを受け取ってからの経過時間を取得する
    /// </summary>
    public float GetDiffTimeFromReceived()
    {
        // Time.time counts from app start, and paramReceiveTime is set only in SetServerParam, so
        // after a Load alone this is the time since start.
        return (Time.time - paramReceiveTime);
    }

    /// <summary>
    /// 受け取ったリストを取得する
    /// 
    /// 取得できない場合は nullを返す
    /// </summary>
    public List<MissionModel> GetMissionList()
    {
        if(!ValidateData() && !Load())
        { 
            return null;
        }

        // まだミッションが無い場合
        if (null == m_missionList)
        {
            return new List<MissionModel>();
        }

        List<MissionModel> out_ret = new List<MissionModel>();
        foreach (MissionModel mission in m_missionList)
        { 
            // Daily or event missions whose remaining time has run out since receipt are left out;
            // remaining 3600 with 3700 seconds elapsed excludes the mission. The returned list is
            // new but holds the same model objects.
            if ((mission.isDaily || mission.isEvent) && (mission.remaining - GetDiffTimeFromReceived()) <= 0.0f)
            {
            }
            else
            {
                out_ret.Add(mission);
            }
        }     

        return out_ret;  
    }

    /// <summary>
    /// ガッカリネコを取得する
    /// 
    /// 取得できない場合は 1を返す
    /// </summary>
    /// <returns></returns>
    public int GetLevel()
    {
        if (!ValidateData() && !Load())
        {
            return 1;
        }

        return titleLevel;
    }

    /// <summary>
    /// 現在の称号を返す
    /// 
    /// 取得できない場合は string.Empty を返す
    /// </summary>
    public string GetTitle()
    {
        if (!ValidateData() && !Load())
        {
            return string.Empty;
        }

        return title;
    }

    /// <summary>
    /// 次のミッションクリア数を指定を取得
    /// 
    /// これ以上の称号がない場合 0 を返す
    /// 取得失敗した場合　はミッションクリア数　は 0を返す
    /// </summary>
    /// <returns></returns>
    public int GetNextCount()
    {
        if (!ValidateData() && !Load())
        {
            return 0;
        }

        return nextCount;
    }
    #endregion

    #region tools
    /// <summary>
    /// 保持しているデータを保存する
    /// 
    /// 成功した場合　はtrueを返す
    /// 失敗した場合　はfalseを返す
    /// </summary>
    private bool Save()
    {
        // フレンド
        if (FriendIslandController.In())
        {
            return false;
        }

        // ミッション無効中は実行しない
        if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            return false;
        }

        // データがあるかを確認
        if (ValidateData())
        {
            MissionSaveModel model = new MissionSaveModel();
            model.level = titleLevel;
            model.title = title;
            model.nextCount = nextCount;
            // The save model refers to the live mission list itself, not to a separate copy.
            model.missionList = m_missionList;
            if (model.Validate())
            {
                string data = Drarivan.JSONSerializer.Serialize(model);
                // An empty serialization result counts as a failure, and nothing is written.
                if (!string.IsNullOrEmpty(data))
                {
                    // データ保持
                    PlayerPrefs.SetString(MISSION_DATA_KEY, data);
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// ローカルに保存されているデータを破棄する
    /// </summary>
    public static void ClearData()
    { 
        // Removes only the stored copy; the data in memory stays, and a later Save writes it
        // again.
        PlayerPrefs.DeleteKey(MISSION_DATA_KEY);
    }

    /// <summary>
    /// 保存されているデータを取得する
    /// 取得できた場合は　trueが返る
    /// </summary>
    private bool Load()
    {
        if (PlayerPrefs.HasKey(MISSION_DATA_KEY))
        {
            string data = PlayerPrefs.GetString(MISSION_DATA_KEY);

            MissionSaveModel model = Drarivan.JSONSerializer.Deserialize<MissionSaveModel>(data);
            if (null != model && model.Validate())
            {
                // All four fields are replaced together and only for a valid model; a failed Load
                // leaves memory untouched.
                titleLevel = model.level;
                title = model.title;
                nextCount = model.nextCount;
                m_missionList = model.missionList;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判定する
    /// 
    /// データがあれば trueを返す
    /// データが無ければ false を返す
    /// </summary>
    private bool ValidateData()
    {
        // Complete data means a positive level, a non-empty title and a list, which may be empty.
        if (titleLevel <= 0)
        {
            return false;
        }

        if (string.IsNullOrEmpty(title))
        {
            return false;
        }

        if (null == m_missionList)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 保存されているミッションを削除する
    /// </summary>
    public void Delete()
    {
        // Same effect as ClearData, called on the instance.
        PlayerPrefs.DeleteKey(MISSION_DATA_KEY);
    }
    #endregion

    /// <summary>
    /// 静的なミッションの状態を変更する
    /// </summary>
    public void UpdateStaticMissionState()
    {
        // フレンドの場合は処理しない
        if (FriendIslandController.In())
        {
            return;
        }

        // ミッション無効中は実行しない
        if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            return;
        }

        // Each branch below derives a count from game state, and the method ends with
        // SaveImmediate, which saves and refreshes the boards.
        if (!ValidateData() && !Load())
        { 
            return; 
        }


        // 静的なミッションの状態をチェックする
        foreach (MissionModel model in m_missionList)
        {
            if (model.missionType == MissionType.DRARIVAN)
            {
                // The total cat count can only raise the count, which is capped at the target.
                int drarivanCount = PlayerController.GetTotalCatCount();
                if (model.count < drarivanCount)
                {
                    model.count = drarivanCount;
                    model.updated = true;
                    if (model.count > model.targetCount)
                    {
                        model.count = model.targetCount;
                    }
                }
            }

            if (model.missionType == MissionType.EXTEND)
            {
                // 拡張数
                int extendCount = GetExtendedCount();

                if (model.count < extendCount)
                {
                    model.count = extendCount;
                    model.updated = true;
                    if (model.count > model.targetCount)
                    {
                        model.count = model.targetCount;
                    }
                }
            }

            //　一の島ミッション
            if (null != MapController.sInstance.GetFirstMapManager())
            { 

                // 階段の拡張チェック
                if (model.missionType == MissionType.EXTENDBRIDGE && MapController.sInstance != null)
                {
                    // 階段を拡張しているかどうか
                    if (MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().HasOpenedBridge())
                    {
                        // Here and in the checks below, the count becomes 1 or 0 from the map
                        // state, so it can fall back to 0. Updated is set only when the count
                        // becomes 1 from another value: count 0 with the bridge open gives count 1
                        // and updated true, and count 1 stays as it is.
                        if (model.count != 1)
                        {
                            model.updated = true;
                        }
                        model.count = 1;
                    }
                    else
                    {
                        model.count = 0;
                    }

                    if (model.count > model.targetCount)
                    {
                        model.count = model.targetCount;
                    }
                }

                // 橋の拡張チェック
                if (model.missionType == MissionType.EXTENDSLOPE && MapController.sInstance != null)
                {
                    // 橋を拡張しているかどうか
                    if (MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().HasOpenedStaircase())
                    {
                        if (model.count != 1)
                        {
                            model.updated = true;
                        }
                        model.count = 1;
                    }
                    else
                    {
                        model.count = 0;
                    }
                }

                // 海の拡張チェック
                if (model.missionType == MissionType.EXTENDBEACH && MapController.sInstance != null)
                {
                    // 海を拡張しているかどうか
                    if (MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach().HasOpenedBeach())
                    {
                        if (model.count != 1)
                        {
                            model.updated = true;
                        }
                        model.count = 1;
                    }
                    else
                    {
                        model.count = 0;
                    }
                }

                // マスタネコから受けられるミッションの状態変更
                if (model.missionType == MissionType.EXTENDTRAM && MapController.sInstance != null)
                {
                    // ミッション開始のお知らせ かつ 直してもらったかどうか
                    TramController tramObj = MapController.sInstance.m_tramObject;
                    // Without a tram object, the count keeps its value and is only capped.
                    if (tramObj != null)
                    {
                        // 解放されている
                        if (tramObj.HasExtended())
                        {
                            if (model.count != 1)
                            {
                                model.updated = true;
                            }

                            model.count = 1;
                        }
                        else
                        {
                            model.count = 0;
                        }
                    }

                    if (model.count > model.targetCount)
                    {
                        model.count = model.targetCount;
                    }
                }

                // ロキ職人のミッションの状態変更
                if (model.missionType == MissionType.EXTEND_TRAVELER && MapController.sInstance != null)
                {
                    // 直してもらったかどうか
                    if (TravelerController.GetInstance() != null)
                    {
                        // 直している
                        if (TravelerController.GetInstance().IsRepair())
                        {
                            if (model.count != 1)
                            {
                                model.updated = true;
                            }

                            model.count = 1;
                        }
                        else
                        {
                            model.count = 0;
                        }
                    }

                    // When no TravelerController instance exists, the count keeps its value and is
                    // only capped.
                    if (model.count > model.targetCount)
                    {
                        model.count = model.targetCount;
                    }
                }
            }
        }

        // 状態が変更されていることが考えられるので、変更をセーブする
        SaveImmediate();
    }

    /// <summary>
    /// 変更があった項目をタブレくんに送り、変更がなくなっているかを更新するフラグをたてる
    /// </summary>
    public void UpdateSaveData()
    {
        // チェック行えない場合は実行しない
        if (!ValidateData() && !Load())
        {
            // Nothing is sent without data in memory or in storage.
            return;
        }


        // The flagged missions are taken once, so the callback clears only the missions that
        // were sent.
        var updates = (from x in m_missionList where x.updated == true select x).ToList();
        // Nothing is sent when no mission is flagged.
        if (updates.Count() <= 0)
        {
            return;
        }
        
        // 送信してみる
        WebRequest.sInstance.sendMissionLog(updates, () =>
            {
                // 成功したとき
                foreach (MissionModel model in updates)
                {
                    // 変更があったフラグを取る
                    model.updated = false;
                }

                // 保存してみる  （エラーが出てもタブレくんになんとか届けたので、処理を止めない）
                Save();
            });
    }

    /// <summary>
    /// 保存に対して遅延処理されているものを　即座に行う
    /// </summary>
    void SaveImmediate()
    {
        // フレンドの場合はしない
        if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
        {
            return;
        }

        // チェック行えない場合は実行しない
        if (ValidateData())
        {
            // 保存
            Save();
            // ミッションボードのアクションを起こす
            MissionBoard.CheckAllBoard();
        }
    }

    /// <summary>
    /// すべてのミッションをクリアする
    /// </summary>
    public void AllCrear()
    {
        // ミッション無し
        if (!ValidateData() && !Load())
        {
            return;
        }

        // 判定する
        foreach (MissionModel model in m_missionList)
        {
           // Counts are set to their targets without marking missions updated, and Save is called
           // directly, so the boards are not refreshed here.
           model.count = model.targetCount;
        }

        // 保存
        Save();
    }

    // 拡張数を取得
    int GetExtendedCount()
    {
        return GetFirstIslandExtendedCount() + GetSecondIslandExtendedCount();
    }

    // 1のシマの拡張数を取得
    int GetFirstIslandExtendedCount()
    {
        int count = 0;

        // 島にいるかどうか
        if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
        { 
           // On the first island the live list is counted and the cache is cleared, so leaving the
           // island reads the saved data afresh.
           count = ExtendFieldManager.m_ExtendedFieldIds.Count;

            // 1のしまにいる場合は　キャッシュしない
           cFirstExtendedCount = -1;
        }
        else
        { 
            // キャッシュを使っていない場合
            if (cFirstExtendedCount < 0)
            {
                SaveDataModel_2.FirstIslandData extend1Data = SaveDataManager.GetSaveData().m_firstIslandData;

                // Read once from saved data and reused until the player is on the first island
                // again; 4 saved extend areas give 4.
                cFirstExtendedCount = extend1Data.map.extend_area.Count;
            }

            count = cFirstExtendedCount;
        }

        return count;
    }
    
    // 2のシマの拡張数を取得
    int GetSecondIslandExtendedCount()
    {
        int count = 0;

        // 島にいるかどうか
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            // On the second island the live count is used, and both the count cache and the cached
            // island data are cleared.
            count = ExtendAreaManager.GetInstance().ExtendedCount();
            // 2のしまに居る時はキャッシュしない
            cSecondExtendedCount = -1;
            cSecondData = null;
        }
        else
        {
            // キャッシュを使っていない場合
            if (cSecondExtendedCount < 0)
            {
                if (cSecondData == null)
                {
                    cSecondData = SaveDataManager.GetSaveData().m_secondIslandData;

                    if (cSecondData == null)
                    {
                        // Missing second-island save data counts as zero and leaves cSecondData
                        // null, so the next call tries again.
                        return 0;
                    }
                }

                cSecondExtendedCount = 0;
                foreach (string time in cSecondData.map.extend_time)
                {
                    // Only entries that parse to -100 are counted; long.Parse throws on text that
                    // is not a whole number.
                    if (long.Parse(time) == -100)
                    {
                        cSecondExtendedCount++;
                    }
                }
            }

            count = cSecondExtendedCount;
            // The count cache is reset right after use, so the count is recomputed from the cached
            // island data on every call.
            cSecondExtendedCount = -1;
        }

        return count;
    }
}
