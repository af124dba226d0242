using System.Collections.Generic;
using UnityEngine;

public class GachapinSettings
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

	private static GachapinSettings m_Instance = null;

	/// <summary>
	/// Fourteen parts shorten the revisit waits. Since MAX_SKIP_COUT is 12, owning any 12 of them
	/// already gives the shortest wait.
	/// </summary>
	private static readonly HashSet<ItemList> BonusDecoparts = new HashSet<ItemList>()
		{
			ItemList.PKIDSSTAGE,
			ItemList.PKIDSSWING,
			ItemList.PKIDSFOUNTAIN,
			ItemList.PKIDSGACHAHOUSE,
			ItemList.PKIDSGACHASLIDE,
			ItemList.PKIDSGACHASTATUE,
			ItemList.PKIDSGACHADOLL,
			ItemList.PKIDSGACHATRAMPOLINE,
			ItemList.PKIDSGACHASOFA,
			ItemList.PKIDSCHALLENGE,
			ItemList.PKIDSGACHABALLOON,
			ItemList.PKIDSGACHATILE,
			ItemList.PKIDSGACHAFENCE,
			ItemList.PKIDSMUKKUCAR,
		};

	/// <summary>
	/// Parts that must be placed on the map before the event character can appear.
	/// </summary>
	private static readonly HashSet<ItemList> RequireDecoparts = new HashSet<ItemList>()
		{
			ItemList.PKIDSFLAG,
		};

	private GachapinSettings()
	{
	}

	public static GachapinSettings I
	{
		get {
			return GetInstance();
		}
	}

	private static GachapinSettings GetInstance()
	{
		if(m_Instance == null) {
			m_Instance = new GachapinSettings();
		}
		return m_Instance;
	}
	
	public bool IsGachapinDecoparts(ItemList item)
	{
		foreach(ItemList gachapinDecoparts in BonusDecoparts) {
			if(gachapinDecoparts == item) {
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
		// Random.value runs from 0 to 1 inclusive, so each branch gets an equal share, and exactly
		// 1 falls to the last branch.
		if(random < 0.5f) {
			return SoundManager.SE.gachaname1;
		}
		return SoundManager.SE.gachaname2;

	}

	public SoundManager.SE GetSEClearOrder()
	{
		float random = Random.value;
		if(random < 0.25f) {
			return SoundManager.SE.gachathanks1;
		}
		if(random < 0.5f) {
			return SoundManager.SE.gachathanks2;
		}
		if(random < 0.75f) {
			return SoundManager.SE.gachaglad1;
		}
		return SoundManager.SE.gachaglad2;
	}

	public SoundManager.SE GetSEByeByeOrder()
	{
		float random = Random.value;
		if(random < 0.5f) {
			return SoundManager.SE.gachaseeya1;
		}
		return SoundManager.SE.gachaseeya2;
	}

	public SoundManager.SE GetSESkipTime()
	{
		float random = Random.value;
		// Eight equal steps of 0.125. A value of 0.3 fails the first two checks and returns
		// gachayeah1 at the 0.375 check.
		if(random < 0.125f) {
			return SoundManager.SE.gachayahho1;
		}
		if(random < 0.25f) {
			return SoundManager.SE.gachayahho2;
		}
		if(random < 0.375f) {
			return SoundManager.SE.gachayeah1;
		}
		if(random < 0.5f) {
			return SoundManager.SE.gachayeah2;
		}
		if(random < 0.625f) {
			return SoundManager.SE.gachawai1;
		}
		if(random < 0.75f) {
			return SoundManager.SE.gachawai2;
		}
		if(random < 0.875f) {
			return SoundManager.SE.gachayatta1;
		}
		return SoundManager.SE.gachayatta2;
	}

	public SoundManager.SE GetTapSEInOrderDialog()
	{
		float random = Random.value;
		if(random < 0.25f) {
			return SoundManager.SE.gachanyanko1;
		}
		if(random < 0.5f) {
			return SoundManager.SE.gachanyanko2;
		}
		if(random < 0.75f) {
			return SoundManager.SE.gachanya1;
		}
		return SoundManager.SE.gachanya2;
	}

	public SoundManager.SE GetTapSEOutOrderDialog()
	{
		float random = Random.value;
		if(random < 0.5f) {
			return SoundManager.SE.gachabusy1;
		}
		return SoundManager.SE.gachabusy2;
	}

	public int GetByeByeTime()
	{
		// With 5 counted parts this is 3900 - 1500 = 2400. At the cap of 12 it is 3900 - 3600 =
		// 300, which equals the floor.
		return Mathf.Max(DEFAULT_REVISIT_TIME_BYEBYE - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_BYEBYE);
	}
	
	public int GetClearTime()
	{
		// At 11 parts this is 3600 - 3300 = 300. At the cap of 12 the result is 0, which Mathf.Max
		// raises to MIN_REVISIT_TIME_CLEAR, 3.
		return Mathf.Max(DEFAULT_REVISIT_TIME_CLEAR - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_CLEAR);
	}
	
	public int GetEnableSkipCount()
	{
		return Mathf.Min(MAX_SKIP_COUT, GetBonusDecoCount());
	}

	private int GetBonusDecoCount()
	{
		int count = 0;
		foreach(ItemList gachapinDecoparts in BonusDecoparts) {
			// A part counts once, whatever its quantity, if it is held, boxed or placed on the
			// map, so the total runs from 0 to 14.
			if(0 < PlayerController.GetItemCount(gachapinDecoparts) 
			|| 0 < PlayerController.GetCountInBox(gachapinDecoparts) 
			|| MapController.sInstance.IsSetUp(gachapinDecoparts)) {
				count++;
			}
		}
		return count;
	}

	public bool CanAppearEventCharacter()
	{
		// Only map placement counts here; a flag merely held in inventory does not let the
		// character appear.
		foreach(ItemList item in RequireDecoparts) {
			if(MapController.sInstance.IsSetUp(item)) {
				return true;
			}
		}
		return false;
	}
}
