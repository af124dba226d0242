/*
 * Tracks how many target items the player gets during server-defined item-count events and reports
 * the totals to the server. AddItemGetCount maps an item to its event through EventController's
 * event list and adds to a per-event running count kept as a serialized string in player prefs.
 * SendItemGetCountDate sends the entries with a positive count; after a successful response,
 * ResetCount subtracts what was sent and drops entries whose event is no longer listed. The
 * remaining methods check whether the two fixed events are present or still running and whether an
 * item belongs to one of them.
 */
using System;
using System.Collections.Generic;
using brameren.db.wrapper;
using brameren.Context;

public static class ItemGetCountEventUtil
{
    /// <summary>
    /// The members' integer values (NONE 0, HALLOWEEN_2015 1, XMAS_2015 2, ORNAMENT 3) are compared
    /// to the server's eventId, so reordering them changes which event each check matches.
    /// </summary>
    public enum EVENT_ID
    {
        NONE,
        HALLOWEEN_2015,		// ハロウィンイベント報告		固定ID
        XMAS_2015,			// XMASイベント報告				固定ID
        ORNAMENT,
    }


    /// <summary>
    /// はろうぃんイベント（ID＝1）が有効かどうか
    /// </summary>
    /// <returns>true: 有効。false: 無効。</returns>
    public static bool IsHalloween2015EventEnable()
    {
        // True only if some entry has the Halloween id and a remaining value above 0; a missing
        // controller or list gives false.
        if (EventController.sInstance != null && null != EventController.ITEM_GET_COUNT_EVENT_LIST)
        {
            foreach (ItemGetCountEventMasterServerModel mdl in EventController.ITEM_GET_COUNT_EVENT_LIST.Values)
            {
                if (mdl.eventId == (int)EVENT_ID.HALLOWEEN_2015 && 0f < mdl.remaining)
                {
                    return true;
                }
            }
        }


        return false;
    }

    /// <summary>
    /// はろうぃんイベント（ID＝1）の報告が有効かどうか
    /// </summary>
    /// <returns>true: 有効。false: 無効。</returns>
    public static bool IsHalloween2015EventReportEnable()
    {
        // Unlike the enable check, remaining is ignored, so an entry with remaining 0 still
        // returns true.
        if (EventController.sInstance != null && null != EventController.ITEM_GET_COUNT_EVENT_LIST)
        {
            foreach (ItemGetCountEventMasterServerModel mdl in EventController.ITEM_GET_COUNT_EVENT_LIST.Values)
            {
                if (mdl.eventId == (int)EVENT_ID.HALLOWEEN_2015)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// アイテムがはろうぃんアイテムかどうか
    /// </summary>
    /// <param name="item">アイテム。</param>
    /// <returns>true: ハロウィンアイテム。false: ハロウィンアイテムでない。</returns>
    public static bool IsHalloween2015Item(ItemList item)
    {
        return (ItemList.HALLOWEENCANDY == item);
    }

    /// <summary>
    /// アイテムがはろうぃんアイテムかどうか
    /// </summary>
    /// <param name="itemId">アイテムID。</param>
    /// <returns>true: ハロウィンアイテム。false: ハロウィンアイテムでない。</returns>
    public static bool IsHalloween2015Item(int itemId)
    {
        return (1917 == itemId);
    }

    /// <summary>
    /// キャンペーン・イベント（ID＝2）が有効かどうか
    /// </summary>
    /// <returns>true: 有効。false: 無効。</returns>
    public static bool IsXmas2015EventEnable()
    {
        if (EventController.sInstance != null && null != EventController.ITEM_GET_COUNT_EVENT_LIST)
        {
            foreach (ItemGetCountEventMasterServerModel mdl in EventController.ITEM_GET_COUNT_EVENT_LIST.Values)
            {
                if (mdl.eventId == (int)EVENT_ID.XMAS_2015 && 0f < mdl.remaining)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// キャンペーン・イベント（ID＝2）の報告が有効かどうか
    /// </summary>
    /// <returns>true: 有効。false: 無効。</returns>
    public static bool IsXmas2015EventReportEnable()
    {
        if (EventController.sInstance != null && null != EventController.ITEM_GET_COUNT_EVENT_LIST)
        {
            foreach (ItemGetCountEventMasterServerModel mdl in EventController.ITEM_GET_COUNT_EVENT_LIST.Values)
            {
                if (mdl.eventId == (int)EVENT_ID.XMAS_2015)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// アイテムがキャンペーン・イベントアイテムかどうか
    /// </summary>
    /// <param name="item">アイテム。</param>
    /// <returns>true: キャンペーン・イベントアイテム。false: キャンペーン・イベントアイテムでない。</returns>
    public static bool IsXmas2015Item(ItemList item)
    {
        return (ItemList.XMAS2015CPTICKET == item);
    }

    /// <summary>
    /// アイテムがキャンペーン・イベントアイテムかどうか
    /// </summary>
    /// <param name="itemId">アイテムID。</param>
    /// <returns>true: キャンペーン・イベントアイテム。false: キャンペーン・イベントアイテムでない。</returns>
    public static bool IsXmas2015Item(int itemId)
    {
        return (2228 == itemId);
    }


    /// <summary>
    /// アイテムを増やす。
    /// </summary>
    /// <param name="item">アイテム。</param>
    /// <param name="count">増やす数。</param>
    public static void AddItemGetCount(ItemList item, int count)
    {
        // NONE and zero or negative counts are dropped, as is every call made while no event list
        // is loaded.
        if (ItemList.NONE == item || count <= 0)
        {
            return;
        }

        if (EventController.sInstance == null ||
            null == EventController.ITEM_GET_COUNT_EVENT_LIST ||
            EventController.ITEM_GET_COUNT_EVENT_LIST.Count == 0)
        {
            return;
        }

        ItemListParam.InnerClass ICParam = GameController.GetItemParam(item);
        UnityEngine.Debug.Log("@@@ AddItemGetCount [" + ICParam.ObjectId + "] Count[" + count + "]");
        // The event list is keyed by the item's object id, so an item counts toward at most the
        // one event stored under its id, and only while that event has target items and
        // IsTimeEnable() holds.
        if (EventController.ITEM_GET_COUNT_EVENT_LIST.ContainsKey(ICParam.ObjectId))
        {
            ItemGetCountEventMasterServerModel mdl = EventController.ITEM_GET_COUNT_EVENT_LIST[ICParam.ObjectId];

            if (null != mdl.targetItems && mdl.IsTimeEnable())
            {
                AddEventCount(mdl.eventId, count);
            }            
        }
    }

    /// <summary>
    /// Read-modify-write of the whole saved note: the first entry with the same event id gets the
    /// count added, otherwise a new entry is appended. For example, a note holding event 1 at 3
    /// plus count 2 saves event 1 at 5; an empty note saves a single entry for the event.
    /// </summary>
    private static void AddEventCount(int eventId, int count)
    {
        bool notExistFlag = true;

        ItemGetCountEventSaveModel saveModel = new ItemGetCountEventSaveModel();
        string noteStr = PrefsAccessor.GetItemGetCountEventNote();
        if (!String.IsNullOrEmpty(noteStr))
        {
            saveModel = Drarivan.JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(noteStr);
            foreach (var model in saveModel.ItemGetCountEventList)
            {
                if (model.eid == eventId)
                {
                    model.c += count;
                    notExistFlag = false;
                    break;
                }
            }
        }

        if (notExistFlag)
        {
            ItemGetCountEventSaveModel.ItemGetCountEventSave newCount = new ItemGetCountEventSaveModel.ItemGetCountEventSave();
            newCount.eid = eventId;
            newCount.c = count;
            saveModel.ItemGetCountEventList.Add(newCount);
        }

        PrefsAccessor.SetItemGetCountEventNote(Drarivan.JSONSerializer.Serialize<ItemGetCountEventSaveModel>(saveModel));
    }

    /// <summary>
    /// Copies entries with a count above 0 into a new model; an empty note yields an empty model,
    /// which makes SendItemGetCountDate skip the request. The entries are the deserialized objects
    /// themselves, not copies.
    /// </summary>
    private static ItemGetCountEventSaveModel GetSendCountData()
    {
        string noteStr = PrefsAccessor.GetItemGetCountEventNote();
        if (String.IsNullOrEmpty(noteStr))
        {
            return new ItemGetCountEventSaveModel();
        }

        ItemGetCountEventSaveModel fixedModel = new ItemGetCountEventSaveModel();
        ItemGetCountEventSaveModel saveModel = new ItemGetCountEventSaveModel();
        saveModel = Drarivan.JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(noteStr);
        foreach (var model in saveModel.ItemGetCountEventList)
        {
            if (0 < model.c)
            {
                fixedModel.ItemGetCountEventList.Add(model);
            }
        }

        return fixedModel;
    }


    /// <summary>
    /// サーバに送るデータを送信
    /// </summary>
    public static void SendItemGetCountDate()
    {
        // mdl is also handed to ResetCount as the record of what was sent.
        ItemGetCountEventSaveModel mdl = GetSendCountData();
        if (null != mdl.ItemGetCountEventList && 0 < mdl.ItemGetCountEventList.Count)
        {
            WebRequest.sInstance.SetItemGetCountEventParameters(
                Drarivan.JSONSerializer.Serialize<ItemGetCountEventSaveModel>(mdl),
                result =>
                {
                    UnityEngine.Debug.Log("Success request of GetCountEventModel");
                    foreach (var temp in result.recevedList)
                    {
                        UnityEngine.Debug.Log("@@@ RecvDetailModel " + temp.eventId + " PresentCount:" + temp.newPresentCount + " IsAchieved: " + temp.hasAchieved);
                    }
                    // Sent counts are taken off only on a successful response; on failure they stay
                    // saved and are sent again next time.
                    ResetCount(result, mdl);
                },
                () =>
                {
                    UnityEngine.Debug.Log("Failed request of GetCountEventModel");
                });
        }
    }

    /// <summary>
    /// Works on a fresh read of the note rather than on the sent model. An empty or missing server
    /// list, or an empty note, returns without writing anything.
    /// </summary>
    private static void ResetCount(ItemGetCountEventRecvModel serverResult, ItemGetCountEventSaveModel sentModel)
    {
        string noteStr = PrefsAccessor.GetItemGetCountEventNote();
        if (null == serverResult || null == serverResult.recevedList || 0 == serverResult.recevedList.Count || String.IsNullOrEmpty(noteStr))
        {
            return;
        }

        ItemGetCountEventSaveModel saveModel = Drarivan.JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(noteStr);
        foreach (var recvModel in serverResult.recevedList)
        {
            foreach (var saveCountModel in saveModel.ItemGetCountEventList)
            {
                // The server's eventId is a string parsed with int.Parse, which throws on text
                // that is not an integer; only the first saved entry with that id is updated.
                if (saveCountModel.eid == int.Parse(recvModel.eventId))
                {
                    // Only the sent count is taken off, so counts added between sending and the
                    // response stay saved for the next send.
                    var sent = sentModel.ItemGetCountEventList.Find(m => m.eid == saveCountModel.eid);
                    // For example, 5 sent and 7 saved now leaves 2; if the sent snapshot has no
                    // entry for this event the count becomes 0, and Math.Max keeps it from going
                    // negative.
                    saveCountModel.c = sent != null ? Math.Max(0, saveCountModel.c - sent.c) : 0;
                    break;
                }
            }
        }
        // 今は存在しないイベントの履歴があったら消す
        PrefsAccessor.SetItemGetCountEventNote(Drarivan.JSONSerializer.Serialize<ItemGetCountEventSaveModel>(CheckEventModelData(saveModel)));
    }

    /// <summary>
    /// Keeps only saved entries whose event id appears in the current event list, in their saved
    /// order. When either list is null or the event list is empty it returns the input unchanged,
    /// so nothing is pruned until events are loaded.
    /// </summary>
    private static ItemGetCountEventSaveModel CheckEventModelData(ItemGetCountEventSaveModel localResult)
    {
        if (null == localResult.ItemGetCountEventList || null == EventController.ITEM_GET_COUNT_EVENT_LIST || 0 == EventController.ITEM_GET_COUNT_EVENT_LIST.Count)
        {
            return localResult;
        }

        ItemGetCountEventSaveModel tempResullt = new ItemGetCountEventSaveModel();
        foreach (var saveCountModel in localResult.ItemGetCountEventList)
        {
            foreach (var eventModel in EventController.ITEM_GET_COUNT_EVENT_LIST.Values)
            {
                if (saveCountModel.eid == eventModel.eventId)
                {
                    tempResullt.ItemGetCountEventList.Add(saveCountModel);
                    break;
                }
            }
        }
        return tempResullt;
    }
}

/// <summary>
/// Saved form of the per-event counts: eid holds the event id and c the running count that
/// AddEventCount increases and ResetCount reduces. The list starts empty, so a newly constructed
/// model can be appended to directly.
/// </summary>
[Serializable]
public class ItemGetCountEventSaveModel
{
    [Serializable]
    public class ItemGetCountEventSave
    {
        public int eid = 0;
        public int c = 0;
    }

    public List<ItemGetCountEventSave> ItemGetCountEventList = new List<ItemGetCountEventSave>();
}
