/*
 * Accumulates order item counts per server-defined order count event and keeps the totals as JSON
 * in PlayerPrefs under ORDER_COUNT_EVENT_KEY. AddOrderItemCount matches an item against
 * EventController.ORDER_COUNT_EVENT_LIST and hands each matching event to AddCount, which reads,
 * updates and rewrites the whole stored record. getSendCountData returns the entries with a
 * positive total. ResetCount zeroes the entries a reply lists and drops those whose event is gone
 * from the server list.
 */
using Drarivan;
using UnityEngine;

public class OrderCountEventController
{
	public const string ORDER_COUNT_EVENT_KEY = "OrderCountEvent";

	private static OrderCountEventController m_Instance = null;

	private OrderCountEventModel m_SaveData = new OrderCountEventModel();

	private OrderCountEventController()
	{
	}

	public static OrderCountEventController I
	{
		get
		{
			return GetInstance();
		}
	}

	private static OrderCountEventController GetInstance()
	{
		if(m_Instance == null) {
			m_Instance = new OrderCountEventController();
		}
		return m_Instance;
	}

	public void AddOrderItemCount (ItemList orderItem, int count)
	{
		if(orderItem == ItemList.NONE || count <= 0) {
			return;
		}
		
		if(EventController.ORDER_COUNT_EVENT_LIST == null || EventController.ORDER_COUNT_EVENT_LIST.Count == 0) {
			return;
		}
		
		foreach(OrderCountEventServerModel model in EventController.ORDER_COUNT_EVENT_LIST) {
			// Events with no item list or no remaining value are skipped. The break adds at most
			// once per event, even if its id list repeats the item.
			if(model.orderItemIdList != null && model.remaining > 0) {
				foreach(int _itemId in model.orderItemIdList) {
					if(_itemId == (int)orderItem) {
						AddCount(model.id, count);
						break;
					}
				}
			}
		}
	}

	private void AddCount(int eventId, int count)
	{
		// PlayerPrefs.GetString returns an empty string for a missing key, which starts a fresh
		// record.
		string dataString = PlayerPrefs.GetString(ORDER_COUNT_EVENT_KEY);
		OrderCountEventModel data = new OrderCountEventModel();
		
		bool exist = false;
		if(!dataString.Equals(string.Empty)) {
			data = JSONSerializer.Deserialize<OrderCountEventModel>(dataString);
			// Example: stored [{eid 3, c 2}] becomes c 6 after AddCount(3, 4). AddCount(5, 1)
			// instead appends {eid 5, c 1}.
			foreach(OrderCountEventModel.OrderCountEvent saveEvent in data.OrderCountEventList) {
				if(saveEvent.eid == eventId) {
					saveEvent.c += count;
					exist = true;
					break;
				}
			}
		}
		
		if(!exist) {
			OrderCountEventModel.OrderCountEvent newEvent = new OrderCountEventModel.OrderCountEvent();
			newEvent.eid = eventId;
			newEvent.c = count;
			data.OrderCountEventList.Add(newEvent);
		}
		
		string info = JSONSerializer.Serialize<OrderCountEventModel>(data);
		PlayerPrefs.SetString(ORDER_COUNT_EVENT_KEY, info);
	}

	public void ResetCount(OrderCountEventRecvModel result)
	{
		string dataString = PlayerPrefs.GetString(ORDER_COUNT_EVENT_KEY);
		if(result.countedEventList == null || dataString.Equals(string.Empty)) {
			return;
		}
		
		OrderCountEventModel data = new OrderCountEventModel();
		data = JSONSerializer.Deserialize<OrderCountEventModel>(dataString);

		foreach(OrderCountEventRecvModel.CountedEventRecvModel recv in result.countedEventList) {
			// int.Parse throws on an eid that is not a decimal number, before anything is saved.
			int eventId = int.Parse(recv.eid);
			foreach(OrderCountEventModel.OrderCountEvent saveEvent in data.OrderCountEventList) {
				if(saveEvent.eid == eventId) {
					// Counts are zeroed, not removed. An entry for a still-listed event stays with
					// c 0, and getSendCountData then leaves it out.
					saveEvent.c = 0;
					break;
				}
			}
		}
		
		string info = JSONSerializer.Serialize<OrderCountEventModel>(CheckEventModelData(data));
		PlayerPrefs.SetString(ORDER_COUNT_EVENT_KEY, info);
	}

	public OrderCountEventModel getSendCountData()
	{
		string dataString = PlayerPrefs.GetString(ORDER_COUNT_EVENT_KEY);
		OrderCountEventModel sendModel = new OrderCountEventModel();
		if(dataString.Equals(string.Empty)) {
			return sendModel;
		}
		
		OrderCountEventModel data = new OrderCountEventModel();
		data = JSONSerializer.Deserialize<OrderCountEventModel>(dataString);
		
		foreach(OrderCountEventModel.OrderCountEvent saveEvent in data.OrderCountEventList) {
			// Only positive totals are sent; the same entry objects from the freshly read record
			// are reused.
			if(saveEvent.c > 0) {
				sendModel.OrderCountEventList.Add(saveEvent);
			}
		}
		
		return sendModel;
	}

	private OrderCountEventModel CheckEventModelData(OrderCountEventModel data)
	{
		OrderCountEventModel checkEvents = new OrderCountEventModel();
		// With no saved list or no known events, the data is returned whole, so nothing is
		// discarded.
		if(data.OrderCountEventList == null || EventController.ORDER_COUNT_EVENT_LIST == null || EventController.ORDER_COUNT_EVENT_LIST.Count == 0) {
			return data;
		}

		// Example: saved eids 1 and 2 with server ids [2, 7] keep only eid 2.
		foreach(OrderCountEventModel.OrderCountEvent saveData in data.OrderCountEventList) {
			foreach(OrderCountEventServerModel serverData in EventController.ORDER_COUNT_EVENT_LIST) {
				if(saveData.eid == serverData.id) {
					checkEvents.OrderCountEventList.Add(saveData);
					break;
				}
			}
		}

		return checkEvents;
	}
}
