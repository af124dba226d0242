/*
 * Keeps the server's list of hide-and-seek events and one generator object per event under the
 * shared hide-seek box. UpdateModel replaces the list and OnSeek patches one event's remaining
 * counts. Both then push the current model into generators that already exist. About every five
 * seconds, Update creates generators for new event ids and asks generators whose ids have left the
 * list to destroy themselves. Each frame it also counts time since the last UpdateModel and starts
 * a server refresh once an event's remaining time has run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;
using Drarivan.Models;

/// <summary>
/// Values read by the generators: the player level needed before anything spawns, the seconds
/// between spawn attempts and the spawn chance out of 100.
/// </summary>
public static class HideSeekEventConfig
{
    public static Int16 MIN_LEVEL = 10;
    public static float APPER_INTERVAL = 3f;
    public static Int32 APPER_RATE = 30;
}

public class HideSeekEventController : EL_Singleton<HideSeekEventController>
{
    /// <summary>
    /// Seconds accumulated toward the next UpdateInterval pass.
    /// </summary>
    private float m_UpdateInterval = 0.0f;
    private static float UPDATE_INTERVAL = 5.0f;
    private float m_RemainingTimeNow = 0f;                                      // 前回のリフレッシュ時間から経過した時間
    private bool m_IsRemainingTimeRefreshing = false;                           // リフレッシュ中フラグ

    /// <summary>サーバ値</summary>
    private List<UserHideSeekEventModel> m_ServerModel = new List<UserHideSeekEventModel>();
    /// <summary>HideSeekEventのオブジェクト一覧</summary>
    private Dictionary<int, HideSeekEventGenerator> m_BoxList = new Dictionary<int, HideSeekEventGenerator>();

    protected override void Initialize()
    {
    }

    /// <summary>ボックス</summary>
    public GameObject HideSeekBox
    {
        get { return GameController.sInstance.HideSeekBox; }
    }

    #region Model

    /// <summary>
    /// サーバ値取得
    /// </summary>
    public List<UserHideSeekEventModel> GetModel()
    {
        return m_ServerModel;
    }

    /// <summary>
    /// サーバ値更新
    /// </summary>
    public void UpdateModel(List<UserHideSeekEventModel> hideSeeks)
    {
        // Elapsed time restarts here, so CountDownRemainingTime measures from the latest server
        // values.
        m_RemainingTimeNow = 0;
        m_ServerModel = new List<UserHideSeekEventModel>();

        if (hideSeeks != null)
        {
            for (int i = 0; i < hideSeeks.Count; ++i)
            {
                // Each entry is rebuilt from its fields into a new model. A null argument leaves
                // the list empty, so the next interval pass asks every generator to go.
                m_ServerModel.Add(new UserHideSeekEventModel(
                    hideSeeks[i].eventId,
                    hideSeeks[i].targets,
                    hideSeeks[i].triggerItem,
                    hideSeeks[i].enableCount,
                    hideSeeks[i].hasOriginal,
                    hideSeeks[i].remainingTime,
                    hideSeeks[i].seeks));
            }
        }

        // Only existing generators get the new model here; new events get theirs when
        // UpdateInterval creates their generator.
        UpdateBox();
    }

    /// <summary>
    /// 通信系塊
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="model"></param>
    public void OnSeek(int eventId, List<UserHideSeekEventRemainingModel> model)
    {
        // Only the first model with a matching id is updated; an unknown id changes nothing but
        // still refreshes every generator.
        for (int i = 0; i < m_ServerModel.Count; ++i)
        {
            if (m_ServerModel[i].eventId == eventId)
            {
                m_ServerModel[i].UpdateSeek(model);
                break;
            }
        }

        UpdateBox();
    }

    private void UpdateBox()
    {
        for (int i = 0; i < m_ServerModel.Count; ++i)
        {
            if (m_BoxList.ContainsKey(m_ServerModel[i].eventId))
            {
                m_BoxList[m_ServerModel[i].eventId].SetParam(m_ServerModel[i], OnSeek);
            }
        }
    }

    /// <summary>
    /// 経過時間計算
    /// </summary>
    private void CountDownRemainingTime()
    {
        m_RemainingTimeNow += Time.deltaTime;
        // Time keeps accumulating while a refresh is pending, so an event that is still due starts
        // another refresh as soon as the flag clears.
        if (m_IsRemainingTimeRefreshing == true) return;
        for (int i = 0; i < m_ServerModel.Count; ++i)
        {
            // An event is due once its remaining time minus the whole elapsed seconds reaches
            // zero. For example, remainingTime 120 with 120.6 s elapsed gives 120 - 120 = 0. Only
            // one refresh starts per pass.
            if (Mathf.Max(0, m_ServerModel[i].remainingTime - (int)m_RemainingTimeNow) == 0)
            {
                m_IsRemainingTimeRefreshing = true;
                WebRequest.Refresh(() =>
                {
                    m_IsRemainingTimeRefreshing = false;
                },
                () =>
                {
                    m_IsRemainingTimeRefreshing = false;
                });
                break;
            }
        }
    }

    #endregion Model

    #region Base Logic

    /// <summary>
    /// 定期処理
    /// </summary>
    private void Update()
    {
        // 親無しの場合
        if (HideSeekBox == null) return;

        // モデル無しの場合
        if (m_ServerModel == null) return;

        // 残り時間を算出
        CountDownRemainingTime();

        m_UpdateInterval += Time.deltaTime;

        // Strictly greater is required, so the pass fires on the first frame after five seconds
        // have accumulated.
        if (UPDATE_INTERVAL < m_UpdateInterval)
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
        HashSet<int> eventIds = new HashSet<int>();

        // モデルのスタジオ化
        for (int i = 0; i < m_ServerModel.Count; ++i)
        {
            var model = m_ServerModel[i];
            eventIds.Add(model.eventId);

            // 生成済みの場合
            if (m_BoxList.ContainsKey(model.eventId)) continue;

            GameObject box = new GameObject();
            Transform trans = box.transform;
            trans.parent = HideSeekBox.transform;
            trans.localPosition = Vector3.zero;
            trans.localScale = Vector3.one;
            trans.name = new StringBuilder().Append(model.eventId).ToString();
            HideSeekEventGenerator generator = box.AddComponent<HideSeekEventGenerator>() as HideSeekEventGenerator;
            generator.SetParam(model, OnSeek);
            m_BoxList.Add(model.eventId, generator);
        }

        // 不要になったオブジェクトの削除
        List<int> keys = new List<int>(m_BoxList.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            var b = m_BoxList[keys[i]];

            if (eventIds.Contains(b.EventId) == false)
            {
                // The entry is dropped at once while the generator lingers until its characters
                // are gone, so a returning event id gets a fresh generator on a later pass.
                b.RequestDestroy(() =>
                {
                    Debug.Log("@@@ Destory done.");
                });
                m_BoxList.Remove(b.EventId);
            }
        }
    }

    #endregion Base Logic
}
