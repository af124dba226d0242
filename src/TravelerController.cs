/*
 * Keeps the state of traveler cats that visit from other islands: the server model set by SetParam
 * and refreshed by UpdateMailList and UpdateOtherTraveler, the save data copied in and out by
 * LoadSaveData and UpdateMasterSaveData, and the base point registered by SetBasePoint.
 * Letter-read and dictionary flags live as Bits objects during play and are written back as
 * strings only when UpdateMasterSaveData runs. Regenerate matches server travelers against spawned
 * Character objects, spawning new ones and sending missing ones home through the return state.
 * Update finishes the removals deferred through m_leaveList and m_lateRemoveList. SetBasePoint
 * must come before LoadSaveData and UnlockDictionary, which use the base point without a null
 * check, and ResetValues clears the runtime state apart from m_data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drarivan.Models;

/// <summary>
/// 旅人の管理を操作する
/// </summary>
public class TravelerController : EL_Singleton<TravelerController>
{
    /// <summary>
    /// カラーデータ
    /// </summary>
    public class ColorData
    {
        /// <summary>カラーID</summary>
        public int id;

        /// <summary>カラー</summary>
        public Color color;

        /// <summary>
        /// コンストラクタ禁止
        /// </summary>
        private ColorData() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_id">カラーID</param>
        /// <param name="_color">カラー</param>
        public ColorData(int _id, Color _color)
        {
            // Both fields stay public and writable after construction; the private parameterless
            // constructor only forces callers to supply an id and a color when creating an entry.
            id = _id;
            color = _color;
        }
    }

    /// <summary>
    /// Holds every treasure entry; TreasureParam filters it by unlocked function, while
    /// UpdateDictionary walks this unfiltered array.
    /// </summary>
    [SerializeField] private TravelerTreasureParam m_masterData;    //<! マスターデータ
    /// <summary>
    /// Prefabs cloned by CreateCareTreeParticle; the turn variant is used when _isTurn is true.
    /// </summary>
    [SerializeField] private Object m_careTreeParticle;             //!< 培养树木粒子
    [SerializeField] private Object m_careTreeParticle_Turn;        //!< 培养树木粒子（反转）

    /// <summary>
    /// Ten selectable body colors whose ids 0 to 9 match their array positions; values are channel
    /// bytes divided by 255 to fit Color's 0 to 1 range. GetColorList returns this same array, so a
    /// caller that edits it changes the shared list.
    /// </summary>
    private ColorData[] m_defaultColor = new ColorData[] { new ColorData( 0, new Color(1.0f           , 254.0f / 255.0f, 169.0f / 255.0f)),
                                                            new ColorData( 1, new Color(203.0f / 255.0f, 223.0f / 255.0f, 255.0f / 255.0f)),
                                                            new ColorData( 2, new Color(219.0f / 255.0f, 212.0f / 255.0f, 186.0f / 255.0f)),
                                                            new ColorData( 3, new Color(209.0f / 255.0f, 142.0f / 255.0f, 106.0f / 255.0f)),
                                                            new ColorData( 4, new Color(1.0f           , 224.0f / 255.0f, 243.0f / 255.0f)),
                                                            new ColorData( 5, new Color(1.0f           , 238.0f / 255.0f, 100.0f / 255.0f)),
                                                            new ColorData( 6, new Color(141.0f / 255.0f, 173.0f / 255.0f, 224.0f / 255.0f)),
                                                            new ColorData( 7, new Color(179.0f / 255.0f, 1.0f           , 208.0f / 255.0f)),
                                                            new ColorData( 8, new Color(1.0f           , 163.0f / 255.0f, 163.0f / 255.0f)),
                                                            new ColorData( 9, new Color(127.0f / 255.0f, 149.0f / 255.0f, 184.0f / 255.0f)) };
    /// <summary>
    /// Null until TreasureParam first builds it; ResetValues sets it back to null.
    /// </summary>
    private TravelerTreasureParam.Param[] m_treasureParams = null;  //<! 宝物数据
    /// <summary>
    /// Server snapshot; while it is null, the mail and traveler update paths return early.
    /// </summary>
    private TravelerModel m_travelerParam = null;       //!< 旅人情報(サーバから取得したもの)
    private TravelerBasePoint m_basePoint = null;       //<! たびの基地
    /// <summary>
    /// Characters spawned for server travelers, each carrying a TravelerCharaModel in SubParam that
    /// Regenerate reads to match ids.
    /// </summary>
    private List<Character> m_travelerList = new List<Character>();     //!< 旅人リスト
    /// <summary>
    /// Filled by RequestRemove; Update destroys these objects on its next run and removes them from
    /// the other two lists.
    /// </summary>
    private List<Character> m_leaveList = new List<Character>();       //!< 帰宅リスト
    /// <summary>
    /// Travelers gone from the server list but busy when Regenerate ran; Update sends at most one
    /// of them home per frame once it stops working.
    /// </summary>
    private List<Character> m_lateRemoveList = new List<Character>();   //!< 旅から帰ってきた猫の削除を予約したリスト
    /// <summary>
    /// One read flag per position in mailList, index 0 being the first entry; saved as a string in
    /// the save data.
    /// </summary>
    private Bits m_letterReadData = null;
    /// <summary>
    /// One flag per treasure, indexed by position in TreasureParam, marking treasures already
    /// confirmed in the dictionary.
    /// </summary>
    private Bits m_dictionaryRecvData = null;
    /// <summary>
    /// Size used whenever letter flags are created from scratch; UpdateMailFlags shifts flags
    /// inside this fixed size.
    /// </summary>
    public static readonly int LETTER_MAX = 30;              //受信手紙の最大数
    private readonly int INVALID_ID = -1;

    /// <summary>
    /// Persistent state copied from and to external save data; its chara part holds appearance and
    /// letter values, its process part repair and departure values.
    /// </summary>
    private TravelerSaveData m_data = new TravelerSaveData();    //!< 旅人情報まとめ
    private bool m_isCheckServer = false;

    //!< 第一マップの配置場所
    public static readonly Vector3 FIRST_MAP_BASE_POS = new Vector3(-32.14f, 21.29f, 79.89f);
    //!< 第二マップの配置場所
    public static readonly Vector3 SECOND_MAP_BASE_POS = new Vector3(-64.47f, 3.2f, 79.89f);

    /// <summary>
    /// 颜色一览取得
    /// </summary>
    /// <returns>颜色一览</returns>
    public ColorData[] GetColorList()
    {
        return m_defaultColor;
    }

    /// <summary>
    /// 宝物数据
    /// </summary>
    /// <value>宝物数据</value>
    private TravelerTreasureParam.Param[] TreasureParam
    {
        get
        {
            if(m_treasureParams == null)
            {
                // Cached on first use, so treasures whose function note is unlocked later show
                // up once ResetValues drops the cache (at the next island switch). Entries with no
                // note (NONE) are always included.
                m_treasureParams = m_masterData.Params.Where((data) => { return data.functionNote == FunctionType.NONE || FunctionController.I.IsFunctionUnlocked(data.functionNote); }).ToArray();
            }

            return m_treasureParams;
        }
    }

    /// <summary>
    /// 指定的宝物数据取得
    /// </summary>
    /// <param name="id">宝物编号</param>
    /// <returns>宝物数据</returns>
    public TravelerTreasureParam.Param GetTreasureParam(ItemList id)
    {
        // Returns null when the id is missing or its treasure is still filtered out by the
        // function unlock check.
        return TreasureParam.FirstOrDefault((c) => { return c.id == id; });
    }

    /// <summary>
    /// 宝物数据一览取得
    /// </summary>
    /// <returns>宝物数据一览</returns>
    public TravelerTreasureParam.Param[] GetTreasureParams()
    {
        return TreasureParam;
    }

    /// <summary>
    /// 指定道具是不是宝物
    /// </summary>
    /// <param name="id">道具编号</param>
    /// <returns>宝物的场合true / 宝物以外的场合false</returns>
    public bool IsTreasureItem(ItemList id)
    {
        // Same lookup as GetTreasureParam, so a treasure whose function is locked counts as not a
        // treasure until the cache is rebuilt.
        return TreasureParam.FirstOrDefault((c) => { return c.id == id; }) != null;
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    protected override void Initialize()
    {
    }

    /// <summary>
    /// 値の初期化
    /// </summary>
    public void ResetValues()
    {
        // Runtime references are dropped but m_data is kept, so save values survive until
        // LoadSaveData overwrites them.
        m_travelerParam = null;
        m_basePoint = null;
        m_travelerList.Clear();
        m_leaveList.Clear();
        m_lateRemoveList.Clear();
        m_letterReadData = null;
        m_dictionaryRecvData = null;
        m_isCheckServer = false;
        // Makes TreasureParam reapply the unlock filter on its next access.
        m_treasureParams = null;
    }

    /// <summary>
    /// 旅人の基地取得
    /// </summary>
    /// <returns>The base point.</returns>
	public TravelerBasePoint GetBasePoint()
	{
		return m_basePoint;
	}

    /// <summary>
    /// サーバから取得した旅人情報取得
    /// </summary>
    /// <returns>旅人情報</returns>
    public TravelerModel GetServerData()
    {
        return m_travelerParam;
    }

    /// <summary>
    /// フリーパーツ１IDを取得
    /// </summary>
    /// <returns>フリーパーツ１ID</returns>
    public int GetAccessoryHeadID()
    {
        // These accessors read and write m_data directly, so changes reach external save data only
        // at the next UpdateMasterSaveData.
        return m_data.chara.headID;
    }

    /// <summary>
    /// フリーパーツ２IDを取得
    /// </summary>
    /// <returns>フリーパーツ２ID</returns>
    public int GetAccessoryBodyID()
    {
        return m_data.chara.bodyID;
    }

    /// <summary>
    /// ボディカラー取得
    /// </summary>
    /// <returns>ボディカラー</returns>
    public Color GetCharaColor()
    {
        return m_data.chara.color;
    }

    /// <summary>
    /// フリーパーツ１IDを登録
    /// </summary>
    /// <param name="id">ID</param>
    public void SetAccessoryHeadID(int id)
    {
        m_data.chara.headID = id;
    }

    /// <summary>
    /// フリーパーツ２IDを登録
    /// </summary>
    /// <param name="id">ID</param>
    public void SetAccessoryBodyID(int id)
    {
        m_data.chara.bodyID = id;
    }

    /// <summary>
    /// ボディカラー登録
    /// </summary>
    /// <param name="col">カラー</param>
    public void SetCharaColor(Color col)
    {
        m_data.chara.color = col;
    }
    
    /// <summary>
    /// プレゼントがあるかどうか
    /// </summary>
    /// <returns>プレゼントがあるかどうか</returns>
    public bool HasPresent()
    {
        return m_data.chara.hasPresent;
    }

    /// <summary>
    /// プレゼントがあるかどうかを設定
    /// </summary>
    /// <param name="hasPresent">プレゼントがあるかどうか</param>
    public void SetPresent( bool hasPresent )
    {
        m_data.chara.hasPresent = hasPresent;
    }
    
    /// <summary>
    /// 旅人のいいね数
    /// </summary>
    /// <param name="cnt">いいね数</param>
    public void SetLikeCount(int cnt)
    {
        m_data.chara.likeCount = cnt;
    }
    
    /// <summary>
    /// 旅人のいいね数取得
    /// </summary>
    /// <returns>いいね数</returns>
    public int GetLikeCount()
    {
        return m_data.chara.likeCount;
    }

    /// <summary>
    /// 施設修理しているかどうか
    /// </summary>
    /// <returns>施設修理しているかどうか</returns>
    public bool IsRepair()
    {
        return m_data.process.isRepair;
    }

    /// <summary>
    /// 施設修理完了
    /// </summary>
    public void OnRepairComplete()
    {
        // The timer is cleared because Update stops copying the base point's repair time once
        // isRepair is true.
        m_data.process.isRepair = true;
        m_data.process.repairTime = 0;
    }

    /// <summary>
    /// 小図鑑の開放をマーク
    /// </summary>
    public void UnlockDictionary()
    {
        m_data.process.isUnlockDictionary = true;
        // Requires SetBasePoint first, since m_basePoint is used here without a null check.
        m_basePoint.UnlockDictionary();
    }

    /// <summary>
    /// 猫の体色を解放する
    /// </summary>
    public void UnlockCharaColor(int id)
    {
        // Keeps the unlocked id list free of duplicates; any int is accepted, including ids
        // outside the ten defined colors.
        if(!m_data.chara.unlockedColorID.Contains(id))
        {
            m_data.chara.unlockedColorID.Add(id);
        }
    }

    /// <summary>
    /// 木を育てる用のパーティクル取得
    /// </summary>
    /// <param name="_isTurn"></param>
    /// <returns></returns>
    public GameObject CreateCareTreeParticle( bool _isTurn )
    {
        if( _isTurn )
        {
            // Instantiate returns Object, so the cast assumes the assigned asset is a GameObject.
            return (GameObject)Instantiate( m_careTreeParticle_Turn );
        }
        return (GameObject)Instantiate( m_careTreeParticle );
    }

    #region// セーブデータ

    /// <summary>
    /// マスターデータにデータをセーブ
    /// </summary>
    /// <param name="_savedata"></param>
    public void UpdateMasterSaveData( ref TravelerSaveData _savedata )
    {
        // m_dictionaryRecvData is created only by LoadSaveData, so loading must come before
        // saving; both flag sets turn into strings only at this point.
        m_data.dictionaryNewFlag = m_dictionaryRecvData.ToString();           // 受け取ったドリームを書いているかどうかのフラグ
        m_data.chara.letterReadFlag = m_letterReadData.ToString();     // 受け取った手紙を読んだかフラグ

        // The caller's object receives the merged data through Copy.
        _savedata.Copy(m_data);
    }

    /// <summary>
    /// データをロード
    /// </summary>
    /// <param name="_saveData"></param>
    public void LoadSaveData( TravelerSaveData _saveData )
    {
        // m_data takes the loaded values first, then the flag strings are parsed into Bits so the
        // runtime flags match the save.
        m_data.Copy(_saveData);

        m_dictionaryRecvData = new Bits(_saveData.dictionaryNewFlag);                   // 受け取ったドリームを書いているかどうかのフラグ
        m_letterReadData = new Bits(_saveData.chara.letterReadFlag);             // 受け取った手紙を読んだかフラグ

        // The base point must already be registered before loading.
        m_basePoint.Initialize(_saveData);
    }

    #endregion

    #region// 小図鑑

    /// <summary>
    /// 貯蔵庫確認済み判定
    /// </summary>
    /// <returns></returns>
    public bool IsDictionaryReceived(ItemList _id)
    {
        // Index -1 means the treasure is unknown or filtered out, and an index past the stored
        // length appears when TreasureParam has grown since the flags were saved; both read as not
        // received.
        int idx = GetDictionaryIndex(_id);
        if (idx < 0 || idx >= m_dictionaryRecvData.Length)
        {
            return false;
        }
        return m_dictionaryRecvData[idx];
    }

    /// <summary>
    /// 貯蔵庫確認済みフラグ設定
    /// </summary>
    public void SetDictionaryReceived(ItemList _id)
    {
        int idx = GetDictionaryIndex(_id);
        if (idx < 0)
        {
            return;
        }
        if (idx >= m_dictionaryRecvData.Length)
        {
            // Grows the flags to the current treasure count and copies the old values, e.g. 5
            // saved flags, 8 treasures and idx 6 give 8 flags with bits 0 to 4 kept and bit 6 set.
            Bits tmpData = new Bits(TreasureParam.Length);
            for (int i = 0; i < m_dictionaryRecvData.Length; i++)
            {
                tmpData[i] = m_dictionaryRecvData[i];
            }
            m_dictionaryRecvData = tmpData;
        }
        m_dictionaryRecvData[idx] = true;
    }

    /// <summary>
    /// 小図鑑処理のためのインデックスを取得
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
	private int GetDictionaryIndex(ItemList _id)
    {
        // Position in the filtered TreasureParam, so indexes shift when a treasure's function
        // unlocks and the cache is rebuilt.
        for (int i = 0; i < TreasureParam.Length; i++)
        {
            if (TreasureParam[i].id == _id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// 小図鑑（演出管理）を更新
    /// </summary>
    public void UpdateDictionary()
    {
        // 基地がないマップでは処理しない
        if (m_basePoint == null || PlayerController.I.GetMapType() != MapConfig.TYPE.MAIN)
        {
            return;
        }
        for (int i = 0; i < m_masterData.Params.Length; i++)
        {
            // The flags are looked up by the treasure's index in the unlock-filtered TreasureParam,
            // as they are set.
            if (PlayerController.GetItemCount(m_masterData.Params[i].id) > 0 && !IsDictionaryReceived(m_masterData.Params[i].id))
            {
                // Stops at the first owned treasure not yet confirmed; the badge is switched off
                // only when no treasure qualifies.
                m_basePoint.SetNewDictionaryItem(true);
                return;
            }
        }
        m_basePoint.SetNewDictionaryItem(false);
    }

    #endregion

    #region// 手紙受け取り処理

    /// <summary>
    /// 手紙読んだかのチェック
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public bool IsReadMail(int idx)
    {
        // Before any flags exist, every letter counts as unread.
        if (m_letterReadData == null)
        {
            return false;
        }
        return m_letterReadData[idx];
    }

    /// <summary>
    /// 手紙読んだことをマーク
    /// </summary>
    /// <param name="idx"></param>
    public void SetReadMail(int idx)
    {
        if (m_letterReadData == null || m_letterReadData.Length <= 0)
        {
            // Flags are created lazily with LETTER_MAX entries.
            m_letterReadData = new Bits(LETTER_MAX);
        }
        m_letterReadData[idx] = true;
    }

    /// <summary>
    /// 手紙（演出管理）を更新
    /// </summary>
    public void UpdateMailBox()
    {
        // 基地がないマップでは処理しない
        if (m_basePoint == null || PlayerController.I.GetMapType() != MapConfig.TYPE.MAIN)
        {
            return;
        }
        if (m_travelerParam == null)
        {
            return;
        }
        var list = m_travelerParam.mailList;

        // Flags are realigned to the current list first so the loop below reads them by the same
        // positions.
        UpdateMailFlags(list);

        // 未読の手紙があるかをチェック
        for (int i = 0; i < list.Count; i++)
        {
            // UpdateMailFlags leaves m_letterReadData non-null whenever the list has entries, so
            // this indexing relies on that call coming first.
            if (!m_letterReadData[i])
            {
                m_basePoint.SetNewLetter(true);
                return;
            }
        }
        m_basePoint.SetNewLetter(false);
    }



    /// <summary>
    /// サーバから受け取った手紙をリストに入れる
    /// </summary>
    /// <param name="_mailList"></param>
    public void UpdateMailList(List<UserTravelerMailModel> _mailList)
    {
        if (m_travelerParam == null)
        {
            // Mail can only be stored after SetParam has supplied a server model.
            Debug.LogError("Unknown Error.");
            return;
        }
        if (m_travelerParam.mailList == null)
        {
            m_travelerParam.mailList = new List<TravelerMailModel>();
        }
        // The list is rebuilt from the server copy each time, so entries absent from _mailList
        // disappear.
        m_travelerParam.mailList.Clear();

        foreach (var model in _mailList)
        {
            TravelerMailModel mailModel = new TravelerMailModel();
            mailModel.id = model.id;
            mailModel.title = model.title;
            mailModel.body = model.body;
            mailModel.type = model.type;
            mailModel.isFavorite = model.isFavorite;
            m_travelerParam.mailList.Add(mailModel);
        }
        // Realigns the flags and refreshes the new-letter badge straight away.
        UpdateMailBox();
    }
    #endregion

    #region// その他の旅の情報更新

    /// <summary>
    /// サーバから受け取って猫を更新
    /// </summary>
    /// <param name="_list"></param>
    public void UpdateOtherTraveler(List<UserTravelerCharacterModel> _list)
    {
        if (m_travelerParam == null)
        {
            Debug.LogError("Unknown Error.");
            return;
        }
        if (m_travelerParam.comeList == null)
        {
            m_travelerParam.comeList = new List<TravelerCharaModel>();
        }
        m_travelerParam.comeList.Clear();

        foreach (var model in _list)
        {
            TravelerCharaModel chara = new TravelerCharaModel();
            chara.id = model.id;
            chara.islandID = model.island.userId;
            chara.islandName = model.island.name;
            chara.talkText = model.comment;
            // Head and body values are cast to int ids for the local model.
            chara.headID = (int)model.head;
            chara.bodyID = (int)model.body;
            chara.bodyColor = model.bodyColor;
            chara.leaveTime = model.leaveTime;
            chara.canLike = model.canNice;
            m_travelerParam.comeList.Add(chara);
        }
        // Rebuilds the spawned characters to match the new comeList; this needs m_basePoint when a
        // traveler has to be sent home.
        Regenerate();
    }

    #endregion

    #region get / set

    /// <summary>
    /// Returns the live list from m_data, so edits by callers change the save data.
    /// </summary>
    public List<int> GetUnlockedColor()
    {
        return m_data.chara.unlockedColorID;
    }

    #endregion

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // 帰っていない旅人をリストから削除（再度呼ばれる順番を制御させないため。）
        if (m_leaveList.Count > 0)
        {
            // Destroy takes effect at frame end, so the character references stay usable for the
            // list removals below.
            foreach (var chara in m_leaveList)
            {
                // 削除・リストから開放
                Destroy(chara.gameObject);
                if (m_travelerList.Contains(chara))
                {
                    m_travelerList.Remove(chara);
                }
                if (m_lateRemoveList.Contains(chara)) m_lateRemoveList.Remove(chara);
            }
            // Cleared after the loop because the foreach cannot change the list it walks.
            m_leaveList.Clear();
        }

        // 削除予約に入っている猫を削除
        if (m_lateRemoveList.Count > 0)
        {
            // Only one index is removed per frame, which keeps list changes out of the loop.
            int removeIndex = -1;
            for (int i = 0; i < m_lateRemoveList.Count; i++)
            {
                var chara = m_lateRemoveList[i];
                // 一匹削除する度に抜けるので
                if (chara == null)
                {
                    removeIndex = i;
                    break;
                }

                // Busy travelers are skipped and checked again on a later frame.
                if (chara.IsWorking())
                {
                    continue;
                }
                else
                {
                    CharacterState_TravelerReturnIsland.au param = new CharacterState_TravelerReturnIsland.au();
                    if (PlayerController.I.GetMapType() == MapConfig.TYPE.MAIN)
                    {
                        // The near grid and the base position depend on the map type, the same
                        // choice Regenerate makes.
                        param.nearGrid = new Vector2Int(0, 18);
                    }
                    else
                    {
                        param.nearGrid = new Vector2Int(0, 9);
                    }
                    param.returnPos = GetBasePosition();
                    // Each returning traveler takes a fresh queue number from the base point.
                    param.no = GetBasePoint().GetNewQueueNo();
                    chara.ChangeState(CharacterState.TravelerReturnIsland, param, false);
                    m_travelerList.Remove(chara);
                    removeIndex = i;
                    break;
                }
            }
            if (removeIndex >= 0)
            {
                m_lateRemoveList.RemoveAt(removeIndex);
            }
        }

        // 修理していないなら時間カウント開始
        if (PlayerController.I.GetMapType() == MapConfig.TYPE.MAIN && m_basePoint != null && !m_data.process.isRepair)
        {
            // While the base is unrepaired on the main map, its repair time is copied into the
            // save data every frame.
            m_data.process.repairTime = m_basePoint.GetRepairTime();
        }
    }

    /// <summary>
    /// 旅人の基地登録
    /// </summary>
    /// <param name="_basePoint"></param>
    public void SetBasePoint(TravelerBasePoint _basePoint)
    {
        m_basePoint = _basePoint;
    }

    /// <summary>
    /// たびのデータをセット
    /// </summary>
    /// <param name="_param"></param>
    public void SetParam(TravelerModel _param)
    {
        m_travelerParam = _param;
        // A null model just clears the snapshot; the flag update needs a model with a mail list.
        if (m_travelerParam == null) return;
        UpdateMailFlags(_param.mailList);
    }

    /// <summary>
    /// 受け取った手紙の情報を調整する
    /// </summary>
    /// <param name="list"></param>
    private void UpdateMailFlags(List<TravelerMailModel> list)
    {
        // 先頭の手紙データを受信済みフラグに反映する
        if (list.Count > 0)
        {
            // Finds where the previously recorded top letter now sits in the list.
            int firstIndex = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id == m_data.chara.letterTopID)
                {
                    firstIndex = i;
                    break;
                }
            }

            // 最新の手紙が上から2件以降にある場合
            if (firstIndex > 0)
            {
                // If the old top letter is now at index 2, two letters came in above it, so old
                // flags 0, 1 and so on move to 2, 3 and so on, and positions 0 and 1 start unread.
                Bits flags = new Bits(LETTER_MAX);
                if (m_letterReadData != null)
                {
                    int old = 0;
                    for (int i = firstIndex; i < list.Count; i++)
                    {
                        flags[i] = m_letterReadData[old];
                        old++;
                    }
                }
                m_letterReadData = flags;
            }

            //直近の最新の手紙が直近の受取で消失している場合
            else if (firstIndex == -1)
            {
                if (m_letterReadData != null)
                {
                    // With the old top letter gone, read history cannot be aligned, so all flags
                    // are reset; a report is sent only when the list holds fewer than LETTER_MAX
                    // letters.
                    m_letterReadData = new Bits(LETTER_MAX);

                    if (list.Count < LETTER_MAX)
                    {
                        string message = $"TRAVELER:Previous Top Mail is not found - {m_data.chara.letterTopID}";
                        WebRequest.sInstance.sendReport(message);
                    }
                }
            }
            // Recording the current first id lets the next call measure the shift.
            m_data.chara.letterTopID = list[0].id;

            // Favorite letters are always counted as read. When no flags existed yet, an empty
            // flag set is created first.
            if (m_letterReadData == null)
            {
                m_letterReadData = new Bits(LETTER_MAX);
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].isFavorite) m_letterReadData[i] = true;
            }
        }
    }


    #region// 生成・削除などの処理

    /// <summary>
    /// 旅人の基地を更新
    /// </summary>
    /// <param name="isSuccess"></param>
    public void UpdateBasePoint(bool isSuccess)
    {
        if (m_basePoint == null)
        {
            return;
        }
        // 修理していないなら、何もしない
        if (!m_data.process.isRepair)
        {
            return;
        }

        // Only a successful fetch with a loaded model rebuilds travelers and grows trees; the
        // badge refresh additionally needs the main map.
        if (isSuccess && m_travelerParam != null)
        {
            Regenerate();
            CareTreeByBackTraveler();

            if (PlayerController.I.GetMapType() == MapConfig.TYPE.MAIN)
            {
                // 内部演出管理の旅人データ更新
                UpdateDictionary();
                UpdateMailBox();
            }
        }
    }

    /// <summary>
    /// 旅人たちを出発させる
    /// </summary>
    /// <param name="time">時間</param>
    public void Depart(int time)
    {
        // 基地がない
        if (m_basePoint == null) return;

        m_basePoint.DepartMyTraveler(time);
    }

    /// <summary>
    /// 時間を更新
    /// </summary>
    /// <param name="_startTime"></param>
    /// <param name="_needTime"></param>
    public void UpdateDepartureTime(long _startTime, int _needTime)
    {
        // Only stored in m_data, where they are kept until saving.
        m_data.process.startTime = _startTime;
        m_data.process.needTime = _needTime;
    }

    /// <summary>
    /// 旅人を削除
    /// </summary>
    /// <param name="_chara">削除する旅人</param>
    public void RequestRemove(Character _chara)
    {
        // The character is destroyed in the next Update, not here.
        m_leaveList.Add(_chara);
    }

    /// <summary>
    /// 旅人の再生成
    /// </summary>
    private void Regenerate()
    {
        // E.g. server ids {1, 2} with spawned ids {2, 3}: 1 is created with newIndex 0, 2 is
        // matched, and 3 is sent home now or deferred if it is working.
        List<Character> removeQueue = new List<Character>();

        List<int> exists = new List<int>();

        int newIndex = 0;
        foreach (var chara in m_travelerParam.comeList)
        {
            Character findOne = null;
            foreach (var c in m_travelerList)
            {
                // Characters without a SubParam cannot be matched and are passed over here.
                if (c.SubParam == null)
                {
                    Debug.LogError("Unknown Traveler.");
                    continue;
                }
                TravelerCharaModel next = (TravelerCharaModel)c.SubParam.GetParam();

                if (chara.id == next.id)
                {
                    exists.Add(chara.id);
                    findOne = c;
                    break;
                }
            }

            if (findOne == null)
            {
                // newIndex counts only travelers created in this call, starting at 0.
                Character crtChara = CatController.CreateTraveler(GetBasePosition(), chara, false, newIndex);
                m_travelerList.Add(crtChara);
                exists.Add(chara.id);
                newIndex++;
            }
        }

        // 帰宅予約をする旅人を探す
        foreach (var chara in m_travelerList)
        {
            Character waitOne = chara;
            var param = (TravelerCharaModel)chara.SubParam.GetParam();
            foreach (int id in exists)
            {
                if (param.id == id)
                {
                    waitOne = null;
                    break;
                }
            }

            if (waitOne != null)
            {
                if (waitOne.IsWorking())
                {
                    // Working travelers are deferred and stay in m_travelerList until Update sends
                    // them home.
                    m_lateRemoveList.Add(waitOne);
                }
                else
                {
                    // Idle ones are collected and changed after the loop, since m_travelerList
                    // cannot be modified while it is enumerated.
                    removeQueue.Add(waitOne);
                }
            }
        }

        // 帰宅予約
        if (removeQueue.Count > 0)
        {
            foreach (var c in removeQueue)
            {
                CharacterState_TravelerReturnIsland.au param = new CharacterState_TravelerReturnIsland.au();
                if (PlayerController.I.GetMapType() == MapConfig.TYPE.MAIN)
                {
                    param.nearGrid = new Vector2Int(0, 18);
                }
                else
                {
                    param.nearGrid = new Vector2Int(0, 9);
                }
                param.returnPos = GetBasePosition();
                param.no = GetBasePoint().GetNewQueueNo();
                c.ChangeState(CharacterState.TravelerReturnIsland, param, false);
                m_travelerList.Remove(c);
            }
        }
    }

    /// <summary>
    /// 帰ってきた旅人の数だけ木を育てる
    /// </summary>
    private void CareTreeByBackTraveler()
    {
        // Gathers trees waiting to regrow that are not registered yet, in the child order of the
        // tree box.
        List<TreeManager> treeList = new List<TreeManager>();
        foreach (Transform treeObject in GameController.sInstance.m_ValuableTreeBox.transform)
        {
            var tree = treeObject.GetComponent<TreeManager>();
            if (tree != null)
            {
                if (tree.m_State == TreeManager.TreeState.SIGN_REGROW && !tree.IsRegistRegrow())
                {
                    treeList.Add(tree);
                }
            }
        }

        if (treeList.Count <= 0)
        {
            return;
        }
        // Grows at most as many trees as travelers left, each one lowering leaveCount, e.g.
        // leaveCount 3 with 2 trees grows both and leaves 1 for a later call.
        int careCount = m_travelerParam.leaveCount;
        for (int i = 0; i < careCount && i < treeList.Count; i++)
        {
            // 再成長させる
            treeList[i].SetRegrow();
            treeList[i].UpdateRegrow();
            m_travelerParam.leaveCount--;
        }
    }

    /// <summary>
    /// 配置場所を返す
    /// </summary>
    /// <returns></returns>
    private Vector3 GetBasePosition()
    {
        // The main map uses the first position, any other map type the second.
        if (PlayerController.I.GetMapType() == MapConfig.TYPE.MAIN)
        {
            return FIRST_MAP_BASE_POS;
        }
        return SECOND_MAP_BASE_POS;
    }
    #endregion
}
