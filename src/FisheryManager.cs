using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fishery harbour's trips and repairs (under FisheryController; the boats are its children, named
/// after their items). A trip: cats are asked for (CAT_REQ_WAIT), board (READY; FisheryBoat.AddRidingCat
/// sets FISHING when all are aboard and OUTFISHING when the boat is out), stay out m_FisheryTime seconds
/// from m_StartFisheryTime, and come back (FINISH); then the cats get off (END) and the harbour is free
/// again (NONE). A broken boat (no trips left) is repaired in m_RepairTime seconds from m_RepairStartTime,
/// faster while RepairTimeScale is raised.
/// </summary>
public class FisheryManager : MonoBehaviour
{
	public enum FisheryState
	{
		NONE,
		CAT_REQ_WAIT,
		READY,
		FISHING,
		OUTFISHING,
		FINISH,
		END,
	}

	/// <summary>The cats' way from the island to the boats (local to the harbour), shared by every seat.</summary>
	[System.Serializable]
	public class BoatRouteParam
	{
		public Vector3 entryPoint;
		public List<Vector3> middlePoint = new List<Vector3>();
		public Vector3 lastPoint;
		public Vector3 offset;
	}

	public static FisheryManager sInstance;

	public FisheryState m_FisheryState = FisheryState.NONE;

	public BoatRouteParam m_BoatRouteParam = new BoatRouteParam();

	/// <summary>The map cell the cats come to the harbour by.</summary>
	public Vector2Int m_EntryCoord;

	[System.NonSerialized]
	public List<Character> m_Cats = new List<Character>();

	public bool IsWorkingCat;

	/// <summary>Above 0: a rich trip (its own flag and fish on the boat).</summary>
	public int m_richLevel;

	/// <summary>A trip is on.</summary>
	public bool FisheryFlag;

	/// <summary>When the boat went out (GameController.GetNowTime); 0 while no trip is on.</summary>
	public long m_StartFisheryTime;

	/// <summary>Seconds a trip on the route in use takes.</summary>
	public int m_FisheryTime;

	public bool m_IsReparBoat;

	public long m_RepairStartTime;

	/// <summary>Seconds the repair of the boat in use takes at its present speed.</summary>
	public float m_RepairTime;

	public float RepairTimeScale = 1f;

	private bool m_IsReturning;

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

	void Update()
	{
		if (m_FisheryState == FisheryState.OUTFISHING && !m_IsReturning && m_StartFisheryTime != 0
			&& GameController.GetDiffTime(m_StartFisheryTime) >= m_FisheryTime)
		{
			_ReturnBoat();
		}
		if (m_IsReparBoat && GameController.GetDiffTime(m_RepairStartTime) >= m_RepairTime)
		{
			RepairUsingBoat();
		}
	}

	public void SetState(FisheryState state)
	{
		if (state == FisheryState.OUTFISHING && m_StartFisheryTime == 0)
		{
			m_StartFisheryTime = GameController.GetNowTime();
		}
		m_IsReturning = false;
		m_FisheryState = state;
	}

	/// <summary>
	/// Goes on with a saved trip (its cats aboard already): the boat is out, or back at the harbour
	/// when its time is over.
	/// </summary>
	public void Fishing()
	{
		FisheryFlag = true;
		FisheryBoat boat = FisheryController.GetUsingBoatComponent();
		if (m_StartFisheryTime != 0 && GameController.GetDiffTime(m_StartFisheryTime) >= m_FisheryTime)
		{
			boat.transform.localPosition = boat.m_OriginPosition;
			m_FisheryState = FisheryState.FINISH;
			return;
		}
		boat.SetPositionOutSide();
		SetState(FisheryState.OUTFISHING);
	}

	public static bool IsUsingBoatRepairing()
	{
		return sInstance != null && sInstance.m_IsReparBoat;
	}

	public static bool IsBrokenUsingBoat()
	{
		return FisheryController.GetUsingBoatCount() <= 0;
	}

	/// <summary>Starts (or goes on with) the repair of the boat in use.</summary>
	public static void RepairingUsingBoat()
	{
		if (sInstance.m_RepairStartTime == 0)
		{
			sInstance.m_RepairStartTime = GameController.GetNowTime();
			sInstance.m_RepairTime = FisheryController.sInstance.GetUsingBoatParamByName().RepairTime / sInstance.RepairTimeScale;
		}
		sInstance.m_IsReparBoat = true;
	}

	/// <summary>Ends the repair of the boat in use: it has all its trips again.</summary>
	public static void RepairUsingBoat()
	{
		FisheryBoatParam.Param boatParam = FisheryController.sInstance.GetUsingBoatParamByName();
		FisheryController.sInstance.m_BoatList[FisheryController.sInstance.m_UsingBoat.ToString()].count = boatParam.MaxUseCount;
		FisheryBoat boat = FisheryController.GetUsingBoatComponent();
		if (boat != null)
		{
			boat.SetActiveBrokenTexture(false);
		}
		sInstance.m_IsReparBoat = false;
		sInstance.m_RepairStartTime = 0;
		sInstance.m_RepairTime = 0f;
		sInstance.RepairTimeScale = 1f;
	}

	/// <summary>
	/// A tap on the boat in use: back from its trip, its catch is taken; at the harbour, a broken boat shows the
	/// broken-boat dialog (its repair started), else the boat's routes are offered one by one (each with its time and crew; no: the next
	/// one) and the one said yes to starts a trip.
	/// </summary>
	public void OnTapBoat()
	{
		if (m_FisheryState == FisheryState.FINISH)
		{
			TakeCatch();
		}
		else if (m_FisheryState == FisheryState.NONE && IsBrokenUsingBoat())
		{
			// The broken boat is mended in its repair time (the dialog tells it), a cat at work on it.
			if (!IsUsingBoatRepairing())
			{
				RepairingUsingBoat();
				CatController.BoatRepair(this);
				GameController.SaveAll();
			}
			UIController.sInstance.OpenFisheryBoatBrokenDialog();
		}
		else if (m_FisheryState == FisheryState.NONE)
		{
			_OfferRoute(0);
		}
	}

	private void _OfferRoute(int index)
	{
		FisheryController controller = FisheryController.sInstance;
		List<string> routes = new List<string>();
		foreach (string name in controller.m_RouteListIndexSorted.Keys)
		{
			if (controller.GetRouteParamByRouteName(GameController.GetItemNameByName(name)) != null)
			{
				routes.Add(name);
			}
		}
		if (index >= routes.Count)
		{
			return;
		}
		controller.m_RouteList[routes[index]].hasTapped = true;
		ItemList route = GameController.GetItemNameByName(routes[index]);
		int needPeople = controller.GetRouteParamByRouteName(route).NeedPeople;
		string message = string.Format(GameString.GetString("FISHERY_ROUTE_CHECK_GO", false, true), ItemFunction.GetItemName(route),
			UIUtility.ConvertTime(controller.GetTimeByName(route), true), needPeople);
		UIController.OpenYesNoDialog2(message, GameString.GetString("GO_YES"), GameString.GetString("GO_NO"), () => StartFishery(route), () => _OfferRoute(index + 1));
	}

	/// <summary>
	/// Starts a trip on the route with the boat in use (one of its uses): the crew the route needs is asked for
	/// (CAT_REQ_WAIT) and the boat waits for them to board (READY); with too few free cats it stays.
	/// </summary>
	public void StartFishery(ItemList route)
	{
		FisheryController controller = FisheryController.sInstance;
		FisheryBoat boat = FisheryController.GetUsingBoatComponent();
		int needPeople = controller.GetRouteParamByRouteAndBoatName(route, controller.m_UsingBoat).NeedPeople;
		if (m_FisheryState != FisheryState.NONE || boat == null)
		{
			return;
		}
		if (CatController.GetNearFreeCat(MapController.sInstance.GetPositionByCoord(m_EntryCoord), needPeople).Length < needPeople)
		{
			UIController.OpenCatEmptyDialog();
			return;
		}
		controller.m_UsingRoute = route;
		m_FisheryTime = controller.GetTimeByName(route);
		m_StartFisheryTime = 0;
		m_richLevel = 0;
		FisheryFlag = true;
		IsWorkingCat = true;
		FisheryController.UseUsingBoat();
		boat.SetRichFlag();
		boat.ResetRidingCat();
		SetState(FisheryState.CAT_REQ_WAIT);
		m_Cats = boat.AddCatController(needPeople);
		SetState(FisheryState.READY);
		GameController.SaveAll();
	}

	/// <summary>
	/// The boat is back: each of its crew brings one fish, drawn by the route's rates; the fish are the player's,
	/// the trip is logged to the server and told, and the crew gets off (END).
	/// </summary>
	public void TakeCatch()
	{
		FisheryController controller = FisheryController.sInstance;
		Dictionary<ItemList, float> rates = controller.GetResultItemListByUsingRoute();
		Dictionary<ItemList, int> items = new Dictionary<ItemList, int>();
		float total = 0f;
		foreach (float rate in rates.Values)
		{
			total += rate;
		}
		int crew = controller.GetRouteParamByRouteName(controller.m_UsingRoute).NeedPeople;
		for (int i = 0; i < crew && rates.Count > 0; i++)
		{
			float lot = Random.Range(0f, total);
			ItemList fish = ItemList.NONE;
			foreach (KeyValuePair<ItemList, float> rate in rates)
			{
				fish = rate.Key;
				lot -= rate.Value;
				if (lot < 0f)
				{
					break;
				}
			}
			items[fish] = (items.ContainsKey(fish) ? items[fish] : 0) + 1;
		}
		List<string> names = new List<string>();
		foreach (KeyValuePair<ItemList, int> item in items)
		{
			PlayerController.AddItemCount(item.Key, item.Value);
			names.Add(ItemFunction.GetItemName(item.Key) + " x" + item.Value);
		}
		WebRequest.sInstance.sendFisheryActionLog(FishingController.GetLevel(), controller.m_UsingBoat, controller.m_UsingRoute, items);
		FisheryFlag = false;
		m_StartFisheryTime = 0;
		m_richLevel = 0;
		SetState(FisheryState.END);
		GameController.SaveAll();
		UIController.OpenGetItemDialog(ItemList.NONE, string.Format(GameString.GetString("FISHERY_RESULT", false, true), string.Join(", ", names.ToArray())));
	}

	private void _ReturnBoat()
	{
		FisheryBoat boat = FisheryController.GetUsingBoatComponent();
		m_IsReturning = true;
		StartCoroutine(boat.MoveBoat(boat.m_OriginPosition, boat.m_MoveSpeed, FisheryState.FINISH, false));
	}
}
