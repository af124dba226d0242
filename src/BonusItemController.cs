/*
 * Keeps a table of candidate bonus items with percent chances for each drop type, rolls them to
 * decide drops, and animates the results. The register and unregister methods edit the tables
 * keyed by DropType, and each entry is identified by an id from a running counter. LotItems reads
 * one table and returns the entries that win their roll. ShowDropItem spawns one DropItem per
 * item, 0.2 seconds apart, on a coroutine.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusItemController : EL_Singleton<BonusItemController>
{
	public enum DropType
	{
		FIELD,
		FACILITY,
		MOLE_CRAB,
		FISHING,
		FACILITY_DECO,
	}
	
	public enum UserType
	{
		DEFAULT_TYPE,
		PUZZLE_EVENT,
	}
	
	public class ResultData
	{
		public ItemList item;
		public int count;
	}
	
	/// <summary>
	/// m_prob is a percentage compared with a random number from 0 to 100 in LotItems.
	/// </summary>
	public class RegistData
	{
		public int				m_id;
		public float			m_prob;
		public ItemList			m_item;
		public int				m_count;
		public UserType			m_userType;
		public ItemList			m_subType;
	}
	
	[SerializeField] private
	DropItem				m_dropItemPrefab;
	
	//key: DropType
	private Dictionary<DropType,List<RegistData>>	m_registData = new Dictionary<DropType,List<RegistData>>();
	
	/// <summary>
	/// Pre-incremented on each registration, so ids start at 1 and are never reused.
	/// </summary>
	private int				m_idCount;
	
	protected override void Initialize()
	{
		
	}

	/// <summary>
	/// 抽選対象を登録する
	/// </summary>
	/// <returns>The regist.</returns>
	/// <param name="_type">Type.</param>
	/// <param name="_itemID">Item I.</param>
	/// <param name="_cnt">Count.</param>
	/// <param name="_prob">Prob.</param>
	/// <param name="_userType">User type.</param>
	public int Regist(DropType _type , ItemList _itemID, int _cnt , float _prob, UserType _userType = UserType.DEFAULT_TYPE, ItemList _sub = ItemList.NONE)
	{
		// A drop type's list is created on first registration.
		if( !m_registData.ContainsKey(_type) )
		{
			m_registData.Add(_type, new List<RegistData>());
		}
		List<RegistData> l = m_registData[_type];
		
		// An entry with the same item, count, user type and sub type is a duplicate: -1 is
		// returned and the old probability is kept, because probability is not part of the match.
		foreach(RegistData r in l )
		{
			if( r.m_item == _itemID && r.m_count == _cnt && r.m_userType == _userType && r.m_subType == _sub )
			{
				return -1;
			}
		}
		
		RegistData data = new RegistData ();
		data.m_id = ++m_idCount;
		data.m_item = _itemID;
		data.m_prob = _prob;
		data.m_count = _cnt;
		data.m_userType = _userType;
		data.m_subType = _sub;
		
		m_registData [_type].Add (data);
		
		return data.m_id;
	}
	
	/// <summary>
	/// 登録情報を更新する/ない場合は作る
	/// </summary>
	/// <returns>The regist.</returns>
	/// <param name="_type">Type.</param>
	/// <param name="_id">I d.</param>
	/// <param name="_cnt">Count.</param>
	/// <param name="_prob">Prob.</param>
	/// <param name="_userType">User type.</param>
	/// <param name="_sub">Sub.</param>
	public int RegistOrUpdateData(DropType _type , ItemList _id, int _cnt , float _prob, UserType _userType = UserType.DEFAULT_TYPE, ItemList _sub = ItemList.NONE)
	{
		if( m_registData.ContainsKey(_type) )
		{
			List<RegistData> l = m_registData[_type];
			
			// For a match only the probability changes and the existing id is returned; otherwise
			// a new entry is registered.
			for(int i=0;i<l.Count;i++ )
			{
				if( l[i].m_item == _id && l[i].m_count == _cnt && l[i].m_userType == _userType && l[i].m_subType == _sub)
				{
					l[i].m_prob = _prob;
					return l[i].m_id;//重複登録防止
				}
			}
		}
		
		return Regist(_type, _id, _cnt, _prob, _userType,_sub);
	}
	
	/// <summary>
	/// 登録を解除する
	/// </summary>
	/// <param name="_type">Type.</param>
	/// <param name="_id">I d.</param>
	public void Unregist(DropType _type, int _id )
	{
		if( !m_registData.ContainsKey(_type) )
		{
			return;
		}
		
		List<RegistData> l = m_registData[_type];
		
		// Removes only the first entry with this id; an unknown id does nothing.
		for (int i =0; i<l.Count; i++)
		{
			if( l[i].m_id == _id)
			{
				l.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// UserTypeが合致するものを全解除する
	/// </summary>
	/// <param name="_type">Type.</param>
	/// <param name="_userType">User type.</param>
	public void UnregistAll(DropType _type, UserType _userType = UserType.DEFAULT_TYPE)
	{
		if( !m_registData.ContainsKey(_type) )
		{
			return;
		}
		
		List<RegistData> l = m_registData[_type];
		
		// Iterating backward keeps RemoveAt from shifting entries that have not been visited yet.
		for (int i =l.Count-1; i>=0; --i)
		{
			if( l[i].m_userType == _userType)
			{
				l.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// 抽選を行う
	/// </summary>
	/// <returns>The items.</returns>
	/// <param name="_type">Type.</param>
	public List<ResultData> LotItems(DropType _type ,ItemList _sub = ItemList.NONE, int count = -1)
	{
		// Returns null for a type that was never registered, and an empty list when entries exist
		// but none win, so callers must handle both.
		if( !m_registData.ContainsKey(_type) )
		{
			return null;
		}
		List<ResultData> results = new List<ResultData>();

		// -1 means no limit beyond the list size. With count 2 the loop stops after two wins, and
		// later entries are never rolled, which favours earlier registrations.
		if(count == -1)
		{
			count = m_registData[_type].Count;
		}

		foreach(RegistData r in m_registData[_type])
		{
			if(results.Count >= count)
			{
				break;
			}

			// The sub type must match exactly, so entries registered with NONE answer only queries
			// for NONE.
			if( r.m_subType != _sub)
			{
				continue;
			}


			ItemListParam.InnerClass item = GameController.GetItemParam(r.m_item);
			// Skips items with no parameters and items unlocked above the player's level.
			if(item == null || item.UnLockLevel > PlayerController.GetLevel())
			{
				continue;
			}
			
			// With n <= m_prob, a probability of 100 always wins and 30 wins about 30% of the
			// time.
			float n = Random.Range(0f,100f);
			
			if (n <= r.m_prob)
			{
				ResultData rd = new ResultData();
				rd.item = r.m_item;
				rd.count = r.m_count;
				
				results.Add(rd);
			}
		}
		
		return results;
	}
	
	/// <summary>
	/// ドロップ演出する
	/// </summary>
	/// <param name="_items">Items.</param>
	/// <param name="_pos">Position.</param>
	public void ShowDropItem(List<ItemList> _items , Vector3 pos, bool dropParent = true)
	{
		// Returns at once; the drops play out on a coroutine owned by this component.
		StartCoroutine (_DropItemAnimation (_items, pos, dropParent));
	}
	
	private System.Collections.IEnumerator _DropItemAnimation( List<ItemList> items , Vector3 pos, bool dropParent = true)
	{
		for (int i=0;i<items.Count ; ++i)
		{
			ItemList item = items[i];

			DropItem drop_item = Object.Instantiate (m_dropItemPrefab);
			drop_item.transform.parent = GameController.sInstance.m_FlowerSeedBox.transform;
			drop_item.transform.position = pos;
			drop_item.transform.localScale = Vector3.one;
			drop_item.gameObject.SetActive (true);
			ItemListParam.InnerClass item_param = GameController.GetItemParam(item);

			// For puzzle pieces, if the player already holds at least divCnt of that piece, the
			// shown item becomes PUZZLE_EXCHANGE_PIECE, while the original item is still passed to
			// the animation.
			if(item_param != null && item_param.ShopType == ShopType.PUZZLE_PIECE){
				var puzzleData = GameController.sInstance.GetPuzzleParam();

				foreach(var p in puzzleData.Params)
				{
					if( p.pieceID == item && PlayerController.GetItemCount(item) >= p.divCnt )
					{
						item = ItemList.PUZZLE_EXCHANGE_PIECE;
						break;
					}
				}
			}

			drop_item.SetItem(item, 1);
			drop_item.StartToShutterAnimation(items[i],1,item,dropParent);

			// Drops are spaced 0.2 seconds apart, so five items finish appearing 0.8 seconds after
			// the first.
			yield return new WaitForSeconds(0.2f);
		}
	}
}
