using System.Collections.Generic;
using UnityEngine;

public class MukkuSettings
{
	private const string EVENT_NAME = "PKIDS";
	public const int MAX_VISITOR_COUNT = 1;
	public const int ENABLE_LEVEL = 11;
	public const int MAX_SKIP_COUT = 12;
	
	public const int DEFAULT_REVISIT_TIME_BYEBYE = 3900;
	public const int DEFAULT_REVISIT_TIME_CLEAR = 3600;
	public const int MIN_REVISIT_TIME_BYEBYE = 300;
	public const int MIN_REVISIT_TIME_CLEAR = 3;
	public const int SHORT_TIME = 300;
	
	public const float COIN_INCREASE_MAX_RATE = 1.0f;
	public const float COIN_INCREASE_MIN_RATE = 1.0f;

	private static MukkuSettings m_Instance = null;

	/// <summary>
	/// Fourteen parts. The first three are also in the GachapinSettings list, so one stage, swing
	/// or fountain shortens the waits of both events.
	/// </summary>
	private static readonly HashSet<ItemList> BonusDecoparts = new HashSet<ItemList>()
		{
			ItemList.PKIDSSTAGE,
			ItemList.PKIDSSWING,
			ItemList.PKIDSFOUNTAIN,
			ItemList.PKIDSMUKKUHOUSE,
			ItemList.PKIDSMUKKUSLIDE,
			ItemList.PKIDSMUKKUSTATUE,
			ItemList.PKIDSMUKKUDOLL,
			ItemList.PKIDSMUKKUTRAMPOLINE,
			ItemList.PKIDSMUKKUSOFA,
			ItemList.PKIDSMUKKUCAR,
			ItemList.PKIDSMUKKUWINDMILL,
			ItemList.PKIDSMUKKUBALLOON,
			ItemList.PKIDSMUKKUTILE,
			ItemList.PKIDSMUKKUFENCE,
		};
	
	/// <summary>
	/// CanAppearEventCharacter checks these by map placement only.
	/// </summary>
	private static readonly HashSet<ItemList> RequireDecoparts = new HashSet<ItemList>()
		{
			ItemList.PKIDSFLAG,
		};

	private MukkuSettings()
	{
	}
	
	public static MukkuSettings I
	{
		get {
			return GetInstance();
		}
	}
	
	/// <summary>
	/// Lazily creates the instance once; later calls return the same object.
	/// </summary>
	private static MukkuSettings GetInstance()
	{
		if(m_Instance == null) {
			m_Instance = new MukkuSettings();
		}
		return m_Instance;
	}
	
	/// <summary>
	/// Returns true only for members of BonusDecoparts, so PKIDSFLAG yields false.
	/// </summary>
	public bool IsMukkuDecoparts(ItemList item)
	{
		foreach(ItemList mukukuDecoparts in BonusDecoparts) {
			if(mukukuDecoparts == item) {
				return true;
			}
		}
		return false;
	}

	public string GetEventName()
	{
		return EVENT_NAME;
	}

	public SoundManager.SE GetSEOpenOrderDialog()
	{
		float random = Random.value;
		// Random.value includes both 0 and 1. Values below 0.5 pick the first clip; values from
		// 0.5 up to 1 pick the second.
		if(random < 0.5f) {
			return SoundManager.SE.mukuname1;
		}
		return SoundManager.SE.mukuname2;
	}
	
	public SoundManager.SE GetSEClearOrder()
	{
		float random = Random.value;
		if(random < 0.25f) {
			return SoundManager.SE.mukuthanks1;
		}
		if(random < 0.5f) {
			return SoundManager.SE.mukuthanks2;
		}
		if(random < 0.75f) {
			return SoundManager.SE.mukuglad1;
		}
		return SoundManager.SE.mukuglad2;
	}
	
	public SoundManager.SE GetSEByeByeOrder()
	{
		float random = Random.value;
		if(random < 0.5f) {
			return SoundManager.SE.mukusad1;
		}
		return SoundManager.SE.mukusad2;
	}

	public SoundManager.SE GetSESkipTime()
	{
		float random = Random.value;
		// Eighths of 0.125. For example, 0.6 first satisfies random < 0.625 and returns
		// mukuyatta1.
		if(random < 0.125f) {
			return SoundManager.SE.mukufantastic1;
		}
		if(random < 0.25f) {
			return SoundManager.SE.mukufantastic2;
		}
		if(random < 0.375f) {
			return SoundManager.SE.mukuwai1;
		}
		if(random < 0.5f) {
			return SoundManager.SE.mukuwai2;
		}
		if(random < 0.625f) {
			return SoundManager.SE.mukuyatta1;
		}
		if(random < 0.75f) {
			return SoundManager.SE.mukuyatta2;
		}
		if(random < 0.875f) {
			return SoundManager.SE.mukuyeah1;
		}
		return SoundManager.SE.mukuyeah2;
	}

	public SoundManager.SE GetTapSEInOrderDialog()
	{
		float random = Random.value;
		if(random < 0.25f) {
			return SoundManager.SE.mukunyanko1;
		}
		if(random < 0.5f) {
			return SoundManager.SE.mukunyanko2;
		}
		if(random < 0.75f) {
			return SoundManager.SE.mukunya1;
		}
		return SoundManager.SE.mukunya2;
	}
	
	public SoundManager.SE GetTapSEOutOrderDialog()
	{
		float random = Random.value;
		if(random < 0.5f) {
			return SoundManager.SE.mukubusy1;
		}
		return SoundManager.SE.mukubusy2;
	}

	public int GetByeByeTime()
	{
		// Eight counted parts give 3900 - 2400 = 1500. The cap of 12 gives exactly the 300 floor.
		return Mathf.Max(DEFAULT_REVISIT_TIME_BYEBYE - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_BYEBYE);
	}
	
	public int GetClearTime()
	{
		// Twelve counted parts give 3600 - 3600 = 0, so at the cap the floor of 3 is returned.
		return Mathf.Max(DEFAULT_REVISIT_TIME_CLEAR - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_CLEAR);
	}
	
	public int GetEnableSkipCount()
	{
		// Holding all 14 parts still yields 12.
		return Mathf.Min(MAX_SKIP_COUT, GetBonusDecoCount());
	}
	
	private int GetBonusDecoCount()
	{
		int count = 0;
		foreach(ItemList mukkuDecoparts in BonusDecoparts) {
			// Any one of the three checks is enough, and a part counts once however many copies
			// exist.
			if(0 < PlayerController.GetItemCount(mukkuDecoparts) 
			   || 0 < PlayerController.GetCountInBox(mukkuDecoparts) 
			   || MapController.sInstance.IsSetUp(mukkuDecoparts)) {
				count++;
			}
		}
		return count;
	}
	
	public bool CanAppearEventCharacter()
	{
		foreach(ItemList item in RequireDecoparts) {
			if(MapController.sInstance.IsSetUp(item)) {
				return true;
			}
		}
		return false;
	}
}
