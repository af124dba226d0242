/*
 * Spawns hide-and-seek characters for one event under its own object and tracks the ones that are
 * alive. The controller hands it the event model and the seek callback through SetParam. About
 * every three seconds, Update may spawn one character: it picks a prefab, reserves a free map
 * coordinate and passes both on. Characters register and unregister themselves. After
 * RequestDestroy, spawning stops and the object destroys itself once none remain registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drarivan.Models;

/// <summary>
/// ひそかちゃん
/// </summary>
public class HideSeekEventGenerator : MonoBehaviour
{
    /// <summary>更新間隔時間</summary>
    private float m_UpdateInterval = 0.0f;
    /// <summary>完了時コールバック</summary>
    private Action m_OnComplete;
    private bool m_IsDestorying = false;

    /// <summary>
    /// Live characters. Each adds itself on its first frame and removes itself in its OnDestroy.
    /// </summary>
    private HashSet<HideSeekEventObjectManager> m_ObjectManagerList = new HashSet<HideSeekEventObjectManager>();
    private Transform m_Transform;

    // 各種パラメータ
    private UserHideSeekEventModel m_Model;
    private Action<int, List<UserHideSeekEventRemainingModel>> m_OnSeek;

    /// <summary>
    /// Reads the model, so SetParam must run before this is used.
    /// </summary>
    public int EventId { get { return m_Model.eventId; } }

    /// <summary>
    /// パラメータ設定
    /// </summary>
    public void SetParam(
        UserHideSeekEventModel model,
        Action<int, List<UserHideSeekEventRemainingModel>> onSeek)
    {
        m_Model = model;
        m_OnSeek = onSeek;
    }

    /// <summary>
    /// 削除依頼
    /// </summary>
    public void RequestDestroy(Action onComplete)
    {
        // The callback runs right away; the object itself goes later, in Update, after its
        // registered characters have gone.
        m_IsDestorying = true;
        onComplete();
    }

    public void RegisterObjectManager(HideSeekEventObjectManager manager, Vector2Int coord)
    {
        if (m_ObjectManagerList.Contains(manager))
        {
            Debug.LogError(manager.name + " has already registered.");
            return;
        }

        m_ObjectManagerList.Add(manager);
    }

    public void UnregisterObjectManager(HideSeekEventObjectManager manager, Vector2Int coord)
    {
        if (m_ObjectManagerList.Contains(manager))
        {
            m_ObjectManagerList.Remove(manager);
        }
        else
        {
            Debug.LogError(manager.name + " isn't registered.");
        }
    }

    #region Base Logic

    private void Awake()
    {
        m_Transform = transform;
    }

    /// <summary>
    /// 定期処理
    /// </summary>
    private void Update()
    {
        if (m_IsDestorying == true)
        {
            // Characters are not told to leave. Each one finishes its own lifetime before it
            // unregisters.
            if (m_ObjectManagerList.Count == 0)
            {
                // 全員消えたので削除
                Destroy(gameObject);
            }
            return;
        }

        m_UpdateInterval += Time.deltaTime;

        if (HideSeekEventConfig.APPER_INTERVAL < m_UpdateInterval)
        {
            m_UpdateInterval = 0.0f;
            UpdateInterval();                            // 定期処理
        }
    }

    /// <summary>
    /// 定期処理
    /// </summary>
    private void UpdateInterval()
    {
        // The map type indexes the model's seek list directly.
        int mapType = (int)PlayerController.I.GetMapType();

        // A spawn needs at least one remaining find on this map, fewer children than enableCount,
        // and a roll. Range(1, 101) yields 1 to 100, so being below 30 succeeds for 29 of 100
        // values. The child count includes new characters before they register.
        if (1 <= m_Model.seeks[mapType].remainingCount &&
            m_Transform.childCount < m_Model.enableCount &&
            UnityEngine.Random.Range(1, 101) < HideSeekEventConfig.APPER_RATE)
         {
            GenerateObjectManager();
        }
    }

    /// <summary>
    /// 生成
    /// </summary>
    private void GenerateObjectManager()
    {
        if (IsObjectPopable() == false) return;

        /// 座標は調査
        int index = GetRandomObjectIndex();

        // 各種オブジェクトを調査・生成 (Android 対策で AssetBundle から Resources ディレクトリに変更)
        var asset = Resources.Load("HideSeekEvent/" + m_Model.targets[index].name);
        // A missing prefab stops here, before any map coordinate is reserved.
        if (asset == null)
        {
            Debug.LogError("Invalid resource is specified. " + m_Model.targets[index].name);
            return;
        }

        // 各種オブジェクトを生成
        var obj = Instantiate(asset) as GameObject;
        var managerObj = obj.GetComponent<HideSeekEventObjectManager>();

        // IsObjectPopable has just checked that this list is not empty, so the pick from 0 to
        // Count - 1 is valid.
        var list = MapController.sInstance.GetTransientPuttableCoords(false);
        Vector2Int coord = list[UnityEngine.Random.Range(0, list.Count)];
        // The coordinate stays reserved until the character's OnDestroy releases it.
        MapController.sInstance.RegisterTransientCoords(coord, managerObj);
        Vector3 pos = MapController.sInstance.GetPositionByCoord(coord);

        // 各種パラメータを設定
        managerObj.SetParam(this, m_Model.eventId, m_Model.targets[index], coord, m_OnSeek);

        // 各種パラメータを設定
        var trans = obj.transform;
        // Renaming drops the instance suffix, so the duplicate check in GetRandomObjectIndex can
        // match characters by target name.
        trans.name = m_Model.targets[index].name;
        trans.parent = m_Transform;
        trans.localScale = Vector3.one;
        // For a cell position of (2, 1), the character is placed at (2, 0.7, 1.1).
        trans.localPosition = new Vector3(pos.x, pos.y - 0.3f, 0.1f + pos.y); // 向きも調整を行うので Y 座標も含ませている
        trans.localRotation = Quaternion.Euler(Vector3.zero);
    }

    #endregion Base Logic

    #region 内部ロジック

    /// <summary>
    /// 生成する種類を取得
    /// </summary>
    private int GetRandomObjectIndex()
    {
        // With hasOriginal, target types already on screen are left out of the (weight, index)
        // pairs. If every type is present, it logs and falls back to index 0.
        if (m_Model.hasOriginal == true)
        {
            // 被りの種類は除外
            var list = new List<KeyValuePair<float, int>>();

            for (int j = 0; j < m_Model.targets.Count; ++j)
            {
                if(m_ObjectManagerList.Any(c => c.name == m_Model.targets[j].name) == true)
                {
                    Debug.Log("Same object has already exist.");
                    continue;
                }
                list.Add(new KeyValuePair<float, int>(m_Model.targets[j].weight, j));
            }

            if (list.Count == 0)
            {
                Debug.LogError("Invalid Parameter.");
                return 0;
            }

            return Util.GetRandom(list);
        }
        else
        {
            // Without hasOriginal all targets take part, so the same type can appear more than
            // once.
            var list = new List<KeyValuePair<float, int>>();

            for (int j = 0; j < m_Model.targets.Count; ++j)
                list.Add(new KeyValuePair<float, int>(m_Model.targets[j].weight, j));

            return Util.GetRandom(list);
        }
    }

    #endregion 内部ロジック

    #region 条件判定

    /// <summary>
    /// Spawning needs the minimum player level and a free transient map coordinate. When the event
    /// has a trigger item, that item must also be set up on the map.
    /// </summary>
    private bool IsObjectPopable()
    {
        // レベル条件を未達成の場合は表示しない
        if (PlayerController.sInstance.m_Level < HideSeekEventConfig.MIN_LEVEL) return false;

        // 空いている場所が存在していない場合は表示しない
        if (MapController.sInstance.GetTransientPuttableCoords(false).Count <= 0) return false;

        // せっとあっぷ条件を未達成の場合
        if (m_Model.triggerItem != ItemList.NONE  &&
            !MapController.sInstance.IsSetUpAll(m_Model.triggerItem)) return false;

        return true;
    }

    #endregion 条件判定
}
