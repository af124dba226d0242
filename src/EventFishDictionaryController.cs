/*
 * Keeps the player's catch records for the current fishing event in PlayerPrefs under EVENT_KEY,
 * as JSON. Each record holds a fish name's size, count, achievement states and new flag. Every
 * read goes through GetEventFishDictionaryModel, which ignores stored data whose event name
 * differs from the server's model and uses the server's model instead. The record methods load
 * that model, change one entry and write the whole model back. SendData turns the records into a
 * compact list keyed by item ObjectId and posts it with the event name. Nearly all public methods
 * do nothing, or return null or false, while EventFishDictionarySettings reports the event
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Drarivan;

public class EventFishDictionaryController
{

    /// <summary>
    /// PlayerPrefs key that holds the serialized EventFishDictionaryModel. DeleteSaveData removes
    /// it.
    /// </summary>
    public const string EVENT_KEY = "EventFD";

    private static EventFishDictionaryController m_Instance;

    // パーソナライズ釣果データ(FishingModel.cs)
    private Dictionary<string, EventFishDictionaryModel> m_SaveData = new Dictionary<string,EventFishDictionaryModel>();

    /// <summary>
    /// Lazily created on first access through GetInstance.
    /// </summary>
    public static EventFishDictionaryController I
    {
        get { return GetInstance(); }
    }

    /// <summary>
    /// インスタンスを取得
    /// </summary>
    /// <returns></returns>
	private static EventFishDictionaryController GetInstance() 
    {
        if (m_Instance == null) 
        {
            m_Instance = new EventFishDictionaryController();
        }
		return m_Instance;
	}

    /// <summary>
    /// 魚の記録セット
    /// </summary>
    /// <param name="fish">魚情報(item id)</param>
    /// <param name="record">記録</param>
    public void SetFishRecord(FishingModel.FishRecord record, ItemList fish, bool isSendData = false)
	{
       // イベント期間内かどうか
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return;
        }

       // データ取得
		EventFishDictionaryModel m = GetEventFishDictionaryModel();	

       // 対象イベント情報のみ保存する
		string key = fish.ToString();

        // This overload only replaces entries that already exist, and only when the stored event
        // name matches the current event. A fish with no entry is not added, and nothing is saved.
        if (HasEnableEventName(m.EventName))
        {
            if (m.record.ContainsKey(key))
		    {
			    // すでに登録されている
			    m.record[key] = record;
                string jsonString = JSONSerializer.Serialize<EventFishDictionaryModel>( m );
                PlayerPrefs.SetString(EVENT_KEY, jsonString);
		    }
        }

        // The send happens whether or not the record above was written. SendData checks the event
        // state again on its own.
        if (isSendData)
        {
            // イベント中に獲得した魚 + 各獲得状態を送信
            SendData();
        }
	}

    public void SetFishRecord(FishListParam.InnerClass fishInfo, float fishSize, int missCount)
	{
       // イベント期間内かどうか
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return;
        }

        EventFishDictionaryModel m = GetEventFishDictionaryModel();

		// 記録セット
		string key = fishInfo.Name.ToString();
		// Keeps the largest size seen. For example, a stored size of 30.0 and a catch of 25.0
		// leave the size at 30.0, while the count still goes up by one below.
		if ( m.record.ContainsKey( key ) )
		{
			// すでに登録されている
			if ( fishSize > m.record[key].size )
			{
				m.record[ key ].size = fishSize;
			}
		}else{
			// 新規
			FishingModel.FishRecord record = new FishingModel.FishRecord();
			record.size       = fishSize;
			record.isNew      = true;

			m.record.Add( key , record );
		}
		m.record[ key ].count++;
		// 図鑑実績のチェック
		m.record[ key ] = FishingAchievement.CheckAchievement( m.record[ key ] , fishInfo , FishingController.GetEquipRod(), missCount );

        // Marks the model as not yet sent after any change.
        m.IsTransmitted = false;

        // JSONにして保存
        string jsonString = JSONSerializer.Serialize<EventFishDictionaryModel>( m );
        PlayerPrefs.SetString(EVENT_KEY, jsonString);
	}

    /// <summary>
    /// Same flow as the catch overload, but it uses CheckFisheryAchievement, which takes neither
    /// the rod nor a miss count.
    /// </summary>
    public void SetFisheryFishRecord(FishListParam.InnerClass fishInfo, float fishSize)
	{
       // イベント期間内かどうか
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return;
        }

        EventFishDictionaryModel m = GetEventFishDictionaryModel();

		// 記録セット
        string key = fishInfo.Name.ToString();
		if ( m.record.ContainsKey( key ) )
		{
			// すでに登録されている
			if ( fishSize > m.record[ key ].size )
			{
				m.record[ key ].size = fishSize;
			}
		}else{
			// 新規
			FishingModel.FishRecord record = new FishingModel.FishRecord();
			record.size       = fishSize;
			record.isNew      = true;

			m.record.Add( key , record );
		}
		m.record[key].count++;
		// 図鑑実績のチェック
		m.record[key] = FishingAchievement.CheckFisheryAchievement( m.record[key] , fishInfo );

        m.IsTransmitted = false;

        // JSONにして保存
        string jsonString = JSONSerializer.Serialize<EventFishDictionaryModel>( m );
        PlayerPrefs.SetString(EVENT_KEY, jsonString);
	}

    public void DeleteSaveData()
    {
        if (PlayerPrefs.HasKey(EVENT_KEY))
        {
            PlayerPrefs.DeleteKey(EVENT_KEY);
        }
    }

    /// <summary>
    /// 記録されたデータをサーバにpost
    /// </summary>
    public void SendData()
    {
        // イベント期間内かどうか
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return;
        }

        // PlayerPrefsから記録された魚図鑑を取得する
        EventFishDictionaryModel m = GetEventFishDictionaryModel();

        // イベントサーバデータ取得
        EventFishDictionaryModel serverData = EventFishDictionarySettings.I.GetEventModelFromServer();

        // GetEventFishDictionaryModel already swaps in the server model when names differ. The two
        // names can differ here only if the two GetEventModelFromServer calls return different
        // event names. In that case the stored data is deleted and nothing is posted.
        if (!m.EventName.Equals(serverData.EventName))
        {
            // 送信中にイベント切り替えした場合、記録を削除する
            DeleteSaveData();
            return;
        }

        string eventName = m.EventName;

        List<EventFishDictionaryFishModel> modelList = new List<EventFishDictionaryFishModel>();

        foreach (KeyValuePair<string, FishingModel.FishRecord> pair in m.record)
        {
            EventFishDictionaryFishModel model = new EventFishDictionaryFishModel();

            // Keys are fish names. They are turned back into an ItemList value and then into the
            // item's ObjectId for the payload.
            ItemList fishItemList = GameController.GetItemNameByName(pair.Key);

            int ItemId = GameController.GetItemParam(fishItemList).ObjectId;

            model.id = ItemId;
            // Short payload fields: c is the count, s the size, a1s to a3s the three achievement
            // states, and n the new flag.
            model.c = pair.Value.count;
            model.s = pair.Value.size;
            model.a1s = pair.Value.achieve1_state;
            model.a2s = pair.Value.achieve2_state;
            model.a3s = pair.Value.achieve3_state;
            model.n = pair.Value.isNew;

            modelList.Add(model);
        }

        string modelString = JSONSerializer.Serialize<List<EventFishDictionaryFishModel>>(modelList);

        WebRequest.sInstance.setEventFishDictionaryData(eventName, modelString, null, null);
    }

    /// <summary>
    /// プレイヤーの魚情報を取得する
    /// </summary>
    /// <param name="fish">ItemList</param>
    public FishingModel.FishRecord GetFishRecord( ItemList  fish )
    {
        // イベント期間内かどうか
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return null;
        }

        EventFishDictionaryModel m = GetEventFishDictionaryModel();

        // 条件：記録データに魚情報がある、イベント名が一致する
        if (m.record.ContainsKey(fish.ToString()) && HasEnableEventName(m.EventName))
        {
            return m.record[fish.ToString()];
        }

        return null;
    }

    /// <summary>
    /// イベント名と現在開催してるイベント情報を比較
    /// </summary>
    /// <param name="eventName"></param>
    /// <returns></returns>
    private bool HasEnableEventName(string eventName)
    {
        // イベント期間外
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return false;
        }

        // Compares against the settings' eventModel field, not against a fresh
        // GetEventModelFromServer result.
        return eventName == EventFishDictionarySettings.I.eventModel.EventName;
    }

    // 現在のイベント名を取得する
    public string GetEventName()
    {
        // Not gated by IsEventEnable, so this can return the server model's name even outside the
        // event period.
        EventFishDictionaryModel m = GetEventFishDictionaryModel();	

        return m.EventName;
    }

    /// <summary>
    /// 受け取ってない図鑑の実績があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasUnAcceptAchievement()
    {
        if (!EventFishDictionarySettings.I.IsEventEnable())
        {
            return false;
        }

        // プレイヤーデータ
        EventFishDictionaryModel mPlayer = GetEventFishDictionaryModel();

        // 条件：プレイヤーの魚記録のイベント名と、イベントサーバ情報が一致するかどうか
        if (!EventFishDictionarySettings.I.eventModel.EventName.Equals(mPlayer.EventName))
        {
            return false;
        }

        // 条件：受け取ってない実績あるか
        foreach (KeyValuePair<string, FishingModel.FishRecord> pair in mPlayer.record)
        {
            FishingModel.FishRecord record = pair.Value;

            if (record != null)
            {
                // A record counts as not yet received if its isNew flag is set or any of its three
                // achievement states is 1 or 2. Null records are skipped.
                if (record.isNew 
                    || record.achieve1_state == 1 
                    || record.achieve1_state == 2
                    || record.achieve2_state == 1
                    || record.achieve2_state == 2
                    || record.achieve3_state == 1
                    || record.achieve3_state == 2)
                {
                    return true;
                }
            }
        }

        // 受け取ってない実績なし
        return false;
    }

   /// <summary>
   /// イベント内で使用するPlayerModelを取得
   /// </summary>
   /// <returns></returns>
    private EventFishDictionaryModel GetEventFishDictionaryModel()
    {
        EventFishDictionaryModel m = null;
        string modelJsonString = PlayerPrefs.GetString(EVENT_KEY);

	    // データ取得
        EventFishDictionaryModel EventFishDictionaryModelServer = EventFishDictionarySettings.I.GetEventModelFromServer();
	    // With no stored JSON, the server model is used directly. For example, stored data for
	    // event "A" while the server reports "B" is ignored, and the next save overwrites it with
	    // the "B" model.
	    if ( string.IsNullOrEmpty( modelJsonString ) == true )  
	    {
		// なければ使用する
		    m = EventFishDictionaryModelServer;
	    }else{
		    EventFishDictionaryModel jsonModel = JSONSerializer.Deserialize< EventFishDictionaryModel >(modelJsonString);

		    if(jsonModel.EventName.Equals(EventFishDictionaryModelServer.EventName)){
                // イベント名が一致すれば使用する
				m = jsonModel;
		    }else{
                // ないならば上書き
		        m = EventFishDictionaryModelServer;
		    }
	    }

        return m;
    }

}

// --------------------------------------------
// 魚図鑑モデル
// 
// --------------------------------------------

[System.Serializable]
public class EventFishDictionaryModel
{
    /// <summary>
    /// イベント情報送信済みかどうか
    /// </summary>
    public bool IsTransmitted = false;

    /// <summary>
    /// イベント名識別用
    /// </summary>
    public string EventName = string.Empty;

    /// <summary>
    /// 魚図鑑データ
    /// </summary>
    public System.Collections.Generic.Dictionary<string, FishingModel.FishRecord> record = new System.Collections.Generic.Dictionary<string, FishingModel.FishRecord>();

    public EventFishDictionaryModel() { }

}
