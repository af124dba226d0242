/*
 * Wraps one facility's enhancement data, answering which abilities it has, their current levels
 * and their upgrade costs, and raising ability levels. The settings queries find the ability's
 * index in setting.Abilities and read the same index from the parallel cost lists. LevelUpAbility
 * goes to a matching ProcessingFacilityManager when there is one; otherwise it increments a
 * counter in the save data, keyed by the facility and ability numbers as strings.
 */
using System.Collections.Generic;

public class FacilityEnhanceDataModel
{
	public FACILITY_ID m_FacilityId; //		施設ＩＤ
	public ItemList m_FacilityItemList; //	アイテムリストＩＤ


	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="facilityId">施設ＩＤ</param>
	public FacilityEnhanceDataModel(FACILITY_ID facilityId)
	{
		m_FacilityId = facilityId;
		// The ItemList is derived once here and used for every settings lookup.
		m_FacilityItemList = FacilityUtil.FacilityId2ItemList( facilityId );
	}


	#region 加工施設レベルアップ関連
	/// <summary>
	/// 加工施設マネージャを取得
	/// </summary>
	/// <returns>加工施設マネージャ</returns>
	ProcessingFacilityManager GetProcessingFacilityManager()
	{
		ProcessingFacilityManager manager = null;
		// Linear scan. A null result means no processing facility has this ID, and the methods
		// below treat that as a facility without one.
		foreach( var item in GameController.GetAllProcessingFacility() )
		{
			if( item.m_ProcessingFacilityId == (int)m_FacilityId )
			{
				manager = item;
				break;
			}
		}

		return manager;
	}
	#endregion // 加工施設レベルアップ関連


	#region 汎用
	/// <summary>
	/// 引数のアビリティを持っているかどうか
	/// </summary>
	public bool HasAbility( FacilityEnhanceUtil.ABILITY targetAbility )
	{
		FacilityEnhanceFacilitySetting.InnerClass setting = FacilityEnhanceUtil.GetFacilitySetting( m_FacilityItemList );
		for( int i = 0; i < setting.Abilities.Count; i++ )
		{
			if( setting.Abilities[i] == targetAbility )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// アビリティレベルを上げる
	/// </summary>
	public void LevelUpAbility( FacilityEnhanceUtil.ABILITY ability )
	{
		ProcessingFacilityManager manager = GetProcessingFacilityManager();
		if( manager == null )
		{
			// Save keys are the enum integer values as decimal strings; for example, an ability
			// with value 3 is stored under "3".
			string id = ((int)m_FacilityId).ToString();
			string lv = ((int)ability).ToString();
			// Missing facility and ability entries are created on demand at 0, so a first level-up
			// goes from 0 to 1.
			if( !SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.ContainsKey( id ) ) SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.Add( id, new FacilityCommonModel.FacilityEnhanceSaveDataModel() );
			if( !SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance[id].lv.ContainsKey( lv ) ) SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance[id].lv.Add( lv, 0 );
			SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance[id].lv[lv]++;
		}
		else
		{
			manager.LevelUpAbility( ability );
		}
	}

	/// <summary>
	/// アップグレードエフェクトを開始
	/// </summary>
	public void StartEnhanceLevelUpEffect()
	{
		// 加工施設のエフェクト起動
		ProcessingFacilityManager manager = GetProcessingFacilityManager();
		// Does nothing for facilities with no processing manager.
		if( manager != null ) manager.StartEnhanceLevelUpEffect();
	}
		
	/// <summary>
	/// 引数のアビリティのレベルを得る
	/// </summary>
	public int GetAbilityLevel( FacilityEnhanceUtil.ABILITY ability )
	{
		string id = ((int)ability).ToString();
		FacilityCommonModel.FacilityEnhanceSaveDataModel model = FacilityEnhanceUtil.GetCurrentModel( m_FacilityId );
		// An ability with no saved entry reads as level 0.
		return model.lv.ContainsKey( id ) ? model.lv[id] : 0;
	}

	/// <summary>
	/// 指定したアビリティに必要なコイン数を得る
	/// </summary>
	public int GetUpgradeCoin( FacilityEnhanceUtil.ABILITY targetAbility )
	{
		FacilityEnhanceFacilitySetting.InnerClass facilitySetting = FacilityEnhanceUtil.GetFacilitySetting( m_FacilityItemList );
		for( int i = 0; i < facilitySetting.Abilities.Count; i++ )
		{
			if( facilitySetting.Abilities[i] == targetAbility )
			{
				// Coins are read at the same index as the matched ability. An ability that is not
				// listed costs 0.
				return facilitySetting.UpgradeCoins[i];
			}
		}

		return 0;
	}

	/// <summary>
	/// 指定したアビリティに必要なにゃんコイン数を得る
	/// </summary>
	public int GetUpgradeCatCoin( FacilityEnhanceUtil.ABILITY targetAbility )
	{
		FacilityEnhanceFacilitySetting.InnerClass facilitySetting = FacilityEnhanceUtil.GetFacilitySetting( m_FacilityItemList );
		for( int i = 0; i < facilitySetting.Abilities.Count; i++ )
		{
			if( facilitySetting.Abilities[ i ] == targetAbility )
			{
				// Uses the same parallel-index lookup as GetUpgradeCoin, but reads
				// UpgradeCatCoins.
				return facilitySetting.UpgradeCatCoins[ i ];
			}
		}

		return 0;
	}

	/// <summary>
	/// 指定したアビリティに必要なアイテムリストを得る
	/// </summary>
	public Dictionary<ItemList, int> GetUpgradeItems( FacilityEnhanceUtil.ABILITY targetAbility )
	{
		FacilityEnhanceFacilitySetting.InnerClass facilitySetting = FacilityEnhanceUtil.GetFacilitySetting( m_FacilityItemList );
		for( int i = 0; i < facilitySetting.Abilities.Count; i++ )
		{
			if( facilitySetting.Abilities[i] == targetAbility )
			{
				Dictionary< ItemList, int > items = new Dictionary<ItemList, int>();
				for( int j = 0; j < facilitySetting.UpgradeItems[i].target.Count; j++ ) {
					// Pairs target[j] with count[j]. Dictionary.Add throws if the same item
					// appears twice in target.
					items.Add( facilitySetting.UpgradeItems[i].target[j], facilitySetting.UpgradeItems[i].count[j] )	;
				}
				return items;
			}
		}

		// An ability that is not listed gives null here, whereas the coin getters give 0.
		return null;
	}
	#endregion // 汎用
}
