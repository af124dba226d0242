/*
 * Keeps the event fish dictionary data from the server in a singleton that is created on first
 * use. SetServerEventModel stores a non-null model and, when the event is live and the fish
 * dictionary object exists, shows that object's event flag. GetEventModelFromServer turns the
 * stored model into an EventFishDictionaryModel marked as transmitted, with records keyed by item
 * object name. IsEventEnable needs a stored model, a non-empty event name and a positive remaining
 * count from EventController.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 季節限定魚図鑑
/// サーバ駆動ではないので他のクラス参照
/// </summary>
public class EventFishDictionarySettings {

	/// <summary>
	/// Gets the i.
	/// </summary>
	/// <value>The i.</value>
	public static EventFishDictionarySettings I {
		get {
			// The instance is created on first access and the same one is returned afterwards.
			return EventFishDictionarySettings.sInstance ?? (EventFishDictionarySettings.sInstance = new EventFishDictionarySettings());
		}
	}

    private static EventFishDictionarySettings sInstance;

    public EventFishDictionaryServerModel eventModel;

	/// <summary>
	/// サーバから受け取ったモデルを入れる
	/// </summary>
	public void SetServerEventModel(EventFishDictionaryServerModel model) {

		// A null model is ignored, so any model stored earlier stays in place.
		if (model != null) {
			eventModel = model;

            if (IsEventEnable() && FishDictionaryObject.sInstance != null) {
                FishDictionaryObject.sInstance.SetEventFlagVisible(true);
            }
		}
	}

	/// <summary>
	/// サーバから受け取ったモデルからclient.bytes用モデルを作る
	/// </summary>
	public EventFishDictionaryModel GetEventModelFromServer() {

		if (eventModel == null) {
			return null;
		}

		// Serverから受け取ったものは送信済み
		EventFishDictionaryModel model = new EventFishDictionaryModel();
		model.IsTransmitted = true;
		model.EventName = eventModel.EventName;

		if (eventModel.record != null && eventModel.record.Count > 0) {
					
			Dictionary<string, FishingModel.FishRecord> dict = new Dictionary<string, FishingModel.FishRecord> ();
			foreach (var d in eventModel.record) {

				// Each numeric id is resolved to the item's ObjectName, and two records with the
				// same id would make dict.Add throw.
				string id = GameController.GetItemParamByObjectId (d.id).ObjectName.ToString ();
				FishingModel.FishRecord record = new FishingModel.FishRecord ();
				record.count = d.c;
				record.size = d.s;
				record.achieve1_state = d.a1s;
				record.achieve2_state = d.a2s;
				record.achieve3_state = d.a3s;
				record.isNew = d.n;

				dict.Add (id, record);
			}

			model.record = dict;
		
		} else {
			// Missing or empty server records still give an empty dictionary, never a null one.
			model.record = new Dictionary<string, FishingModel.FishRecord> ();
		}

		return model;
	}

	/// <summary>
	/// サーバからイベントデータが受け取れたかどうか
	/// </summary>
	public bool IsEventEnable () {

        // For example, a model with EventName set but a remaining count of 0 reports the event as
        // disabled.
        if (eventModel != null && !string.IsNullOrEmpty(eventModel.EventName) && EventController.EVENT_FISH_DICTIONARY_REMAINING > 0) {
            return true;
        }

		return false;
	}
}
