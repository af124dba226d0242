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

	private void _ReturnBoat()
	{
		FisheryBoat boat = FisheryController.GetUsingBoatComponent();
		m_IsReturning = true;
		StartCoroutine(boat.MoveBoat(boat.m_OriginPosition, boat.m_MoveSpeed, FisheryState.FINISH, false));
	}
}
