using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fishing place (Game/FishingPointLocater/FishingPoint). A tap on it (OnTap) starts fishing: the
/// free cat nearest its place (the end of Routes, in the cats' space) takes the equipped rod and fishes
/// (CharacterState_Fishing2), free cats come to watch (CharacterState_WatchFishing), the fishing UI opens
/// and so does the bait popup. Cast(bait) uses one bait and one of the rod's casts and throws the float
/// onto the water (fishingPoint, local to this object). A fish of a rarity drawn by the bait's weights (a
/// golden one, SS, when its time has come) and taking that bait then swims up (FishMover2) and goes for
/// the float (FishMover5); when it bites (HookFish) the fight begins (FightController, the player's taps
/// through OnTapWater). A landed fish jumps to the cat and is recorded: its book record and goals
/// (FishingController.SetFishRecord), the item, the experience, and the fishing event's count and
/// length. Quit (also the fishing UI's close button) ends fishing.
/// </summary>
public class FishingPoint : MonoBehaviour
{
	public enum State
	{
		None,
		Ready,
		Fishing,
		Fighting,
		Catch,
		Cancel,
	}

	private static FishingPoint sInstance;

	[HideInInspector]
	public State state = State.None;

	/// <summary>Added to a fighting fish's y for its z (FishMover7).</summary>
	public float zOffset;

	public Vector3[] Routes = new Vector3[0];

	public Vector3 fishingPoint;

	public FishingRod rod;

	public FishingLine line;

	public Float fishingFloat;

	[SerializeField]
	private Fish m_FishPrefab;

	[SerializeField]
	private FishPath[] m_FishPaths = new FishPath[0];

	[SerializeField]
	private FightController m_FightController;

	[SerializeField]
	private FishingPopup m_BaitPopup;

	/// <summary>Where the watching cats stand (cats' space), and the point they pass on the way.</summary>
	[SerializeField]
	private Vector3[] m_WatchPositions = new Vector3[0];

	[SerializeField]
	private Vector3 m_WatchRoute;

	[SerializeField]
	private float m_MinBiteWait = 2f;

	[SerializeField]
	private float m_MaxBiteWait = 5f;

	/// <summary>How far above the cat a landed fish jumps to.</summary>
	[SerializeField]
	private Vector3 m_CatchOffset = new Vector3(0f, 2f, -1f);

	private Character m_Cat;
	private Fish m_Fish;
	private List<CharacterState_WatchFishing> m_Watchers = new List<CharacterState_WatchFishing>();

	public static bool IsActive
	{
		get { return sInstance != null && sInstance.state != State.None; }
	}

	public static void Quit()
	{
		if (sInstance != null && sInstance.state != State.None)
		{
			sInstance._Quit();
		}
	}

	/// <summary>Fishing can be left while no fish is on the line.</summary>
	public static bool IsEnabledQuitButton()
	{
		return IsActive && (sInstance.state == State.Ready || sInstance.state == State.Fishing);
	}

	void Awake()
	{
		sInstance = this;
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	/// <summary>The island's start: the equipped rod, and nothing out on the water.</summary>
	public void Initialize()
	{
		SetFishingRod();
		_PutAwayTools();
		state = State.None;
	}

	public void SetFishingRod()
	{
		rod.param = FishingController.GetRodParam(FishingController.GetEquipRod());
	}

	public bool IsFighting()
	{
		return state == State.Fighting;
	}

	public void RegisterWatcher(CharacterState_WatchFishing watcher)
	{
		if (!m_Watchers.Contains(watcher))
		{
			m_Watchers.Add(watcher);
		}
	}

	public void UnregisterWatcher(CharacterState_WatchFishing watcher)
	{
		m_Watchers.Remove(watcher);
	}

	/// <summary>What the watching cats look at: the float while it is out, else the spot it is cast to.</summary>
	public Vector3 GetWatchPoint()
	{
		if (fishingFloat.gameObject.activeSelf)
		{
			return fishingFloat.transform.position;
		}
		return transform.TransformPoint(fishingPoint);
	}

	/// <summary>
	/// A tap on the fishing place: starts fishing when a rod that is not broken is equipped and a cat is free. With
	/// no rod in hand a hint tells where one is (the rod box when the player has rods, else the shop); a broken rod
	/// shows that it is broken.
	/// </summary>
	public void OnTap()
	{
		if (state != State.None)
		{
			return;
		}
		if (FishingController.GetEquipRod() == ItemList.NONE)
		{
			UIController.GetDialog<RodHintDialog>("DialogRodHint").Setup(FishingController.sInstance.m_RodList.Count > 0 ? RodHintType.RODBOX : RodHintType.SHOP);
			UIController.OpenDialog("DialogRodHint");
			return;
		}
		if (FishingController.IsCurrentRodBroken())
		{
			UIController.GetDialog<FishingBrokenDialog>("DialogFishingBroken").SetUp(FishingController.GetEquipRod(), null);
			UIController.OpenDialog("DialogFishingBroken");
			return;
		}
		Vector3 place = Routes[Routes.Length - 1];
		Character[] cats = CatController.GetNearFreeCat(place, 1 + m_WatchPositions.Length);
		if (cats.Length == 0)
		{
			return;
		}
		m_Cat = cats[0];
		m_Cat.ForceChangeState(CharacterState.Fishing2);
		m_Cat.transform.localPosition = place;
		m_Cat.SetFront();
		m_Cat.SetLeft();

		SetFishingRod();
		rod.gameObject.SetActive(true);
		rod.Setup(m_Cat);
		rod.Mode = FishingRod.MODE.Fixed;
		rod.FixedBend = 0f;

		for (int i = 1; i < cats.Length; i++)
		{
			CharacterState_WatchFishing.RoutineParam param = new CharacterState_WatchFishing.RoutineParam();
			param.position = m_WatchPositions[i - 1];
			param.route = m_WatchRoute;
			param.fishingPoint = this;
			param.direction = Character.DIRECTION.RIGHTBACK;
			cats[i].ChangeState(CharacterState.WatchFishing, param);
		}

		state = State.Ready;
		UIController.SetFishingUI(true, false);
		FishingFightUI.sInstance.OpenUI();
		_OpenBaitPopup();
	}

	/// <summary>A tap on the water while fishing: a stroke at the fighting fish, or else the bait popup.</summary>
	public void OnTapWater()
	{
		if (state == State.Fighting)
		{
			m_FightController.Tap();
		}
		else if (state == State.Ready)
		{
			_OpenBaitPopup();
		}
	}

	/// <summary>Casts with this bait; false (nothing done) unless fishing is ready and the bait is had and unlocked.</summary>
	public bool Cast(ItemList bait)
	{
		if (state != State.Ready || PlayerController.GetItemCount(bait) <= 0 || !FishingController.IsUnlockBait(bait))
		{
			return false;
		}
		PlayerController.AddItemCount(bait, -1);
		FishingController.UseFishingRod(FishingController.GetEquipRod().ToString());
		state = State.Fishing;

		fishingFloat.Reset();
		fishingFloat.Throw(rod.GetTopPointTransform().position, transform.TransformPoint(fishingPoint), () => _OnLanding(bait));
		line.Setup(m_Cat);
		line.SetBeginPoint(rod.GetTopPointTransform(), Vector3.zero);
		line.SetEndPoint(fishingFloat.transform, Vector3.zero);
		line.gameObject.SetActive(true);
		line.Mode = FishingLine.MODE.Dangle2;
		return true;
	}

	/// <summary>The fish that went for the float bites (FishMover5).</summary>
	public void HookFish(Fish fish)
	{
		if (state != State.Fishing || fish != m_Fish)
		{
			return;
		}
		state = State.Fighting;
		fishingFloat.Reset();
		line.SetEndPoint(fish.GetFishingLinePoint(), Vector3.zero);
		line.Mode = FishingLine.MODE.Tight;
		rod.FixedBend = 30f;
		foreach (CharacterState_WatchFishing watcher in m_Watchers)
		{
			watcher.StartGlad(false);
		}
		m_FightController.Begin(fish, rod, transform.TransformPoint(fishingPoint), _OnFightEnd);
	}

	/// <summary>Lands the fish on the line at once (when the server cannot be reached mid-fight); else leaves fishing.</summary>
	public void AbortFishing()
	{
		if (state == State.Fighting)
		{
			m_FightController.Finish(true);
		}
		else if (state != State.Catch)
		{
			Quit();
		}
	}

	private void _OpenBaitPopup()
	{
		if (m_BaitPopup != null && !FishingPopup.IsOpening)
		{
			m_BaitPopup.Open(transform.TransformPoint(fishingPoint), Cast, null);
		}
	}

	private void _OnLanding(ItemList bait)
	{
		line.Mode = FishingLine.MODE.Dangle2To1;
		FishListParam.InnerClass info = _LotFish(bait);
		if (info != null)
		{
			StartCoroutine(_ComeFish(info));
		}
	}

	/// <summary>A rarity by the bait's weights among those with a fish for the bait, then one of its fish.</summary>
	private FishListParam.InnerClass _LotFish(ItemList bait)
	{
		FishListParam.InnerClass[] fishes = null;
		if (FishingController.sInstance.IsGoldFishSpawanable() && FishingController.sInstance.LotGoldFish())
		{
			fishes = FishingController.GetFishParam(FishRare.SS, bait);
		}
		if (fishes == null || fishes.Length == 0)
		{
			FishingBaitParam.Param baitParam = FishingController.GetFishingBaitParam(bait);
			int[] rates = (baitParam != null) ? baitParam.RareRate : new int[0];
			int sum = 0;
			for (int rare = (int)FishRare.S; rare < rates.Length; rare++)
			{
				if (FishingController.GetFishParam((FishRare)rare, bait).Length > 0)
				{
					sum += rates[rare];
				}
			}
			if (sum <= 0)
			{
				return null;
			}
			int lot = Random.Range(0, sum);
			for (int rare = (int)FishRare.S; rare < rates.Length; rare++)
			{
				fishes = FishingController.GetFishParam((FishRare)rare, bait);
				if (fishes.Length == 0)
				{
					continue;
				}
				if (lot < rates[rare])
				{
					break;
				}
				lot -= rates[rare];
			}
		}
		return fishes[Random.Range(0, fishes.Length)];
	}

	private IEnumerator _ComeFish(FishListParam.InnerClass info)
	{
		yield return new WaitForSeconds(Random.Range(m_MinBiteWait, m_MaxBiteWait));
		FishPath path = (m_FishPaths.Length > 0) ? m_FishPaths[Random.Range(0, m_FishPaths.Length)] : null;
		m_Fish = (Fish)Instantiate(m_FishPrefab);
		m_Fish.Cat = m_Cat;
		m_Fish.Setup(this, info, transform, path);
		FishingController.m_TargetFish = m_Fish;
		yield return new WaitForSeconds(1f);
		m_Fish.ApproachFloat(true, fishingFloat, this);
	}

	private void _OnFightEnd(bool landed)
	{
		if (landed)
		{
			state = State.Catch;
			m_Fish.StopMove();
			rod.FixedBend = 0f;
			line.gameObject.SetActive(false);
			m_Fish.JumpToCat(m_Cat.transform.position + m_CatchOffset, _OnCatch);
			return;
		}
		state = State.Cancel;
		Tutorial_FishingBuyRod.OnLose();
		m_Fish.StopMove();
		m_Fish.Escape(transform.TransformPoint(fishingPoint), true);
		m_Fish = null;
		FishingController.m_TargetFish = null;
		StartCoroutine(_BackToReady());
	}

	private void _OnCatch()
	{
		FishListParam.InnerClass info = m_Fish.m_FishInfo;
		FishingController.sInstance.SetFishRecord(info, m_Fish.m_Size, m_Fish.m_MissCount);
		EventFishDictionaryController.I.SetFishRecord(info, m_Fish.m_Size, m_Fish.m_MissCount);
		PlayerController.AddItemCount(m_Fish.GetItemList(), 1);
		FishingController.sInstance.AddExpWithUpdateUI(info.Exp);
		if (info.Rare == FishRare.SS)
		{
			FishingController.sInstance.RAREFISH_LATEST_GET_TIME = GameController.GetNowTime();
		}
		if (EventController.IS_FISHING_CAMPAIGN)
		{
			FishingController.AddEventCount();
			FishingController.AddEventLength(m_Fish.m_Size);
		}
		Destroy(m_Fish.gameObject);
		m_Fish = null;
		FishingController.m_TargetFish = null;
		FishingFightUI.sInstance.CloseFightGauge();
		// The catch raised the fishing level: its dialog tells the new rank.
		if (FishingController.GetLvUpFlag())
		{
			UIController.GetDialog<LvUpFishingDialog>("DialogLvUpFishing").SetUp(null);
			UIController.OpenDialog("DialogLvUpFishing");
		}
		StartCoroutine(_BackToReady());
	}

	/// <summary>After a catch or an escape: the watchers calm down and the cat casts again, unless its rod broke.</summary>
	private IEnumerator _BackToReady()
	{
		Tutorial_FishingBuyBambooRod.OnFinishFishing();
		yield return new WaitForSeconds(1f);
		foreach (CharacterState_WatchFishing watcher in m_Watchers)
		{
			watcher.EndGlad();
		}
		if (FishingController.IsCurrentRodBroken())
		{
			Tutorial_FishingBuyRod.OnNeedAnotherRod();
			_Quit();
			yield break;
		}
		state = State.Ready;
		_OpenBaitPopup();
	}

	private void _Quit()
	{
		StopAllCoroutines();
		if (m_FightController.IsFighting)
		{
			m_FightController.Finish(false);
		}
		if (m_Fish != null)
		{
			Destroy(m_Fish.gameObject);
			m_Fish = null;
		}
		FishingController.m_TargetFish = null;
		if (FishingPopup.IsOpening && m_BaitPopup != null)
		{
			m_BaitPopup.Close();
		}
		_PutAwayTools();
		if (m_Cat != null)
		{
			m_Cat.ChangeState(CharacterState.Walk);
			m_Cat = null;
		}
		foreach (CharacterState_WatchFishing watcher in m_Watchers.ToArray())
		{
			watcher.Abort();
		}
		state = State.None;
		FishingFightUI.sInstance.CloseUI();
		UIController.SetFishingUI(false, false);
	}

	private void _PutAwayTools()
	{
		fishingFloat.Reset();
		line.gameObject.SetActive(false);
		rod.gameObject.SetActive(false);
	}
}
