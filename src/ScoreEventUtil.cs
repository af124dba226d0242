/*
 * Tracks score events stored per event ID through ScoreEventPrefsAccessor, checking IDs 0 to 19.
 * AddItemGetCount queues each collected item under every reportable event that gives it points and
 * raises that event's total. SendItemGetCountDate turns the queued counts of each reportable event
 * into JSON and sends them; on success it subtracts what was sent and takes the server's total.
 * ClearData removes the stored values for every ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

public static class ScoreEventUtil
{
    /// <summary>
    /// IDs from 0 to LOOP_COUNT-1 are scanned; the loops here never visit a higher ID.
    /// </summary>
    private static int LOOP_COUNT = 20;
    private static int EVENT_BOOST_MAGNIFICATION = 2;

    // スコアイベントが現在プレイ可能かどうか
    public static bool IsScoreEventEnable (int scoreEventId)
    {
        // Playable means enabled with any nonzero playable remaining; IsScoreEventReportEnable
        // checks the event remaining instead, so the two answers can differ.
        if (ScoreEventPrefsAccessor.IsIdEnable (scoreEventId)
            && ScoreEventPrefsAccessor.GetPlayableRemaining (scoreEventId) != 0) {
            return true;
        }
        return false;
    }

    // スコアイベントが現在報告可能かどうか
    public static bool IsScoreEventReportEnable (int scoreEventId)
    {
        if (ScoreEventPrefsAccessor.IsIdEnable (scoreEventId)
            && ScoreEventPrefsAccessor.GetEventRemaining (scoreEventId) != 0) {
            return true;
        }
        return false;
    }

    // 現在報告中のスコアイベントの内、報告可能なIDを返す
    public static int GetScoreEventReportableId ()
    {
        // Returns the lowest reportable ID, or -1 when none of the IDs is reportable.
        for (int i = 0; i < LOOP_COUNT; i++) {
            if (!ScoreEventUtil.IsScoreEventReportEnable (i)) {
                continue;
            }
            return i;
        }
        return -1;
    }

    // ドロップしたアイテムが現在対象のスコアイベントに含まれるかどうか
    public static bool IsScoreEventItem (int scoreEventId, ItemList item)
    {
        // An item counts for an event only if its point value there is nonzero.
        return ScoreEventPrefsAccessor.IsIdEnable (scoreEventId) && ScoreEventPrefsAccessor.GetPoint (scoreEventId, (int)item) != 0;
    }

    // 現在対象のスコアイベントにおける、対象のアイテムの獲得ポイント
    public static int GetScoreEventPoint (int scoreEventId, ItemList item)
    {
        if (ScoreEventPrefsAccessor.IsIdEnable (scoreEventId)) {
            return ScoreEventPrefsAccessor.GetPoint (scoreEventId, (int)item);
        }
        return 0;
    }

    // 現在対象のスコアイベントで集計対象のアイテムリストを返す
    public static List<int> GetTargetItemList (int scoreEventId)
    {
        if (ScoreEventPrefsAccessor.IsIdEnable (scoreEventId)) {
            return ScoreEventPrefsAccessor.GetTargetItemList (scoreEventId);
        }
        return new List<int> ();
    }

    // 獲得ポイントを加算
    public static void AddItemGetCount (ItemList item, int count)
    {
        for (int scoreEventId = 0; scoreEventId < LOOP_COUNT; scoreEventId++) {
            if (!IsScoreEventReportEnable (scoreEventId)) {
                continue;
            }
            if (!IsScoreEventItem (scoreEventId, item)) {
                continue;
            }
            
            // The raw count is queued for sending, and the total rises by points times count: 5
            // points per item and 3 items add 15.
            ScoreEventPrefsAccessor.AddItemCount (scoreEventId, (int)item, count);

            // 総獲得ポイントに加算
            int point = GetScoreEventPoint (scoreEventId, item) * count;
            int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(scoreEventId);
            ScoreEventPrefsAccessor.SetTotalPoint (scoreEventId, totalPoint + point);
        }
    }

    // 獲得ポイント送信
    public static void SendItemGetCountDate (bool isSynchronize=false, Action<bool> onSuccess=null)
    {
        for (int scoreEventId = 0; scoreEventId < LOOP_COUNT; scoreEventId++) {
            if (!IsScoreEventReportEnable (scoreEventId)) {
                continue;
            }

            var model = GenerateScoreEventSendServerModel (scoreEventId);
            // An event with nothing queued is skipped unless isSynchronize is set. In that case an
            // empty list is still sent and the reply's total still replaces the local one.
            if (model.datas == null || (model.datas.Count <= 0 && !isSynchronize)) {
                continue;
            }
            string sendServerData = JSONSerializer.Serialize (model);

            // 通信開始
            WebRequest.sInstance.ScoreEventSendPoint (scoreEventId,
                sendServerData,
                (ScoreEventAddPointRecvModel result) => {
                    if (result.itemIdList == null) {
                        result.itemIdList = new List<int> ();
                    }

                    // 正常系処理
                    foreach (int itemId in result.itemIdList) {
                        // Only the sent amounts of the counts the server acknowledges are removed, so
                        // items collected while the request was in flight stay queued for the
                        // next send.
                        int remain = ScoreEventPrefsAccessor.GetItemCount (int.Parse (result.scoreEventId), itemId);
                        var sent = model.datas.Find (d => d.itemId == itemId);
                        // An item that the reply lists but the model did not send is reset to
                        // zero.
                        remain = sent != null ? remain - sent.count : 0;
                        ScoreEventPrefsAccessor.ResetItemCount (int.Parse (result.scoreEventId), itemId);
                        if (remain > 0) {
                            ScoreEventPrefsAccessor.AddItemCount (int.Parse (result.scoreEventId), itemId, remain);
                        }
                    }

                    // 総獲得ポイント版
                    if(ScoreEventPrefsAccessor.GetTotalPoint(int.Parse(result.scoreEventId)) != result.totalPoint)
                    {
                        // The server's totalPoint replaces the locally summed total whenever the
                        // two differ.
                        ScoreEventPrefsAccessor.SetTotalPoint(int.Parse(result.scoreEventId),result.totalPoint);
                    }

                    EventBreedUtil.UpdateEvolvedState();

                    if (onSuccess != null) {
                        // Runs once for each event whose send succeeds, so one call may trigger it
                        // several times or not at all.
                        onSuccess (result.hasNewAchieve);
                    }
                }, fin ?? (fin = () => {
                    // 異常系処理
                    Debug.LogError ("ScoreEventSendPoint Error");
                }));
        }
    }
    /// <summary>
    /// Shared error callback, created by the first send and reused afterwards. It only logs, so
    /// after a failed send the queued counts stay stored for a later send.
    /// </summary>
    static Action fin = null;

    /// <summary>
    /// Adds every target item with a nonzero stored count; the list is never null but may be empty.
    /// </summary>
    private static ScoreEventSendServerModel GenerateScoreEventSendServerModel (int scoreEventId)
    {
        var model = new ScoreEventSendServerModel ();
        model.datas = new List<ScoreEventSendServerModel.ScoreEventSendServer> ();

        foreach (int itemId in GetTargetItemList (scoreEventId)) {
            // 集計対象のアイテムが1つも取得されていなければ送らない
            int count = ScoreEventPrefsAccessor.GetItemCount (scoreEventId, itemId);
            if (count == 0) {
                continue;
            }
            
            ScoreEventSendServerModel.ScoreEventSendServer server = new ScoreEventSendServerModel.ScoreEventSendServer (itemId, count);
            model.datas.Add (server);
        }
        return model;
    }

    /// <summary>
    /// Per-item counts and points are removed before the target list itself, since that list names
    /// the items to remove.
    /// </summary>
    private static void ClearScoreEvent (int scoreEventId)
    {
        foreach (int itemId in GetTargetItemList (scoreEventId)) {
            ScoreEventPrefsAccessor.RemoveItemCount (scoreEventId, itemId);
            ScoreEventPrefsAccessor.RemovePoint (scoreEventId, itemId);
        }
        ScoreEventPrefsAccessor.RemoveTargetItemList (scoreEventId);
    }

    public static void ClearData ()
    {
        for (int scoreEventId = 0; scoreEventId < LOOP_COUNT; scoreEventId++) {
            ClearScoreEvent (scoreEventId);
            
            ScoreEventPrefsAccessor.RemoveTotalPoint (scoreEventId);
            ScoreEventPrefsAccessor.RemoveUpdateCheckPoint (scoreEventId);
            ScoreEventPrefsAccessor.RemoveIdEnable (scoreEventId);
            ScoreEventPrefsAccessor.RemoveEventRemaining (scoreEventId);
            ScoreEventPrefsAccessor.RemovePlayableRemaining (scoreEventId);
            ScoreEventPrefsAccessor.RemoveIconImageName (scoreEventId);
            ScoreEventPrefsAccessor.RemoveIconImageHeight (scoreEventId);
            ScoreEventPrefsAccessor.RemoveIconImageWidth (scoreEventId);
            ScoreEventPrefsAccessor.RemoveURL (scoreEventId);
        }
    }
}

/// <summary>
/// Body of a score send: each entry pairs an item ID with the count queued for it.
/// </summary>
[System.Serializable]
public class ScoreEventSendServerModel
{
    public List<ScoreEventSendServer> datas = new List<ScoreEventSendServer> ();

    [System.Serializable]
    public class ScoreEventSendServer
    {
        public int itemId;
        public int count;

        public ScoreEventSendServer (int _itemId, int _count)
        {
            itemId = _itemId;
            count = _count;
        }

        public ScoreEventSendServer ()
        {
        }
    }
}
