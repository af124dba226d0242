using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A cat of the fishery boat's crew (CatController.Fishery; the param is its seat's route). It runs to
/// the harbour and along its way to the boat, jumps aboard, goes over the boat to its seat and boards
/// (FisheryBoat.AddRidingCat: the boat leaves when the whole crew is aboard). Seated, it goes with the
/// boat and does the seat's actions (actionAnime) until the boat is back (FINISH), then the result
/// actions (resultAnime) until the catch is taken (END); then it goes back over the boat, jumps ashore,
/// gets off (FisheryBoat.TakeRidingCat) and goes back to the island. Resumed (a trip going on after a
/// load), it starts in its seat.
/// </summary>
public class CharacterState_Fishery : CharacterStateBase
{
	/// <summary>Each seat is this much deeper, so the crew draws in a fixed order (as CharacterState_WatchFishery).</summary>
	private static readonly Vector3 SEAT_DEPTH = new Vector3(0f, 0f, 0.012f);

	FisheryBoat.CompleteRouteParam m_Route = null;
	FisheryBoat m_Boat = null;

	/// <summary>Where the cat stands on the boat (from the boat), while it is seated.</summary>
	Vector3 m_BoatPoint;
	bool m_IsSeated = false;

	public CharacterState_Fishery(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Fishery, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Route = (FisheryBoat.CompleteRouteParam)param_;
		m_Boat = FisheryController.GetUsingBoatComponent();

		Vector3 basePosition = FisheryManager.sInstance.transform.parent.position + m_Route.offset + SEAT_DEPTH * m_Route.number;
		List<Vector3> way = new List<Vector3>();
		way.Add(basePosition + m_Route.entryPoint);
		foreach (Vector3 position in m_Route.middlePoint)
		{
			way.Add(basePosition + position);
		}
		way.Add(basePosition + m_Route.lastPoint);

		if (!resumed)
		{
			GotoRunning(FisheryManager.sInstance.m_EntryCoord);
			yield return null;
			GotoRunningLiner(way);
			yield return null;

			PlayJumpMotionToDynamicObjectAsync(_GetBoatPosition, m_Route.boatLandingPoint, m_Route.jumpMoveSpeed);
			yield return null;
			foreach (FisheryBoat.PointData point in m_Route.boatMiddlePoint)
			{
				_MoveOnBoat(point);
				yield return null;
			}
			_MoveOnBoat(new FisheryBoat.PointData(m_Route.boatActionPoint, FisheryBoat.AnimState.WALK, false));
			yield return null;
			m_Boat.AddRidingCat();
		}
		_Seat(m_Route.boatActionPoint);

		// Aboard until the catch is taken.
		while (FisheryManager.sInstance.m_FisheryState != FisheryManager.FisheryState.END)
		{
			FisheryManager.FisheryState state = FisheryManager.sInstance.m_FisheryState;
			List<FisheryBoat.CharaAnimeData> actions = (state == FisheryManager.FisheryState.FINISH) ? m_Route.resultAnime : m_Route.actionAnime;
			float time = 1f;
			if (actions != null && actions.Count > 0)
			{
				FisheryBoat.CharaAnimeData action = actions[Random.Range(0, actions.Count)];
				m_BoatPoint = m_Route.boatActionPoint + action.offset;
				character.SetFrontOrBack(!action.isLookBack);
				character.SetLeftOrRight(action.isLookLeft);
				PlayLoop(_GetAnime(action.anime));
				time = Random.Range(action.minActionTime, action.maxActionTime);
			}
			else
			{
				PlayLoop(CharaAnime.Wait);
			}
			// The next action begins when this one's time is over or the trip goes on to its next part.
			while (time > 0f && FisheryManager.sInstance.m_FisheryState == state)
			{
				yield return null;
				time -= Time.deltaTime;
			}
		}

		// Gets off.
		_Seat(m_Route.boatActionPoint);
		m_IsSeated = false;
		foreach (FisheryBoat.PointData point in m_Route.boatReturnPoint)
		{
			_MoveOnBoat(point);
			yield return null;
		}
		PlayJumpMotionToGroundAsync(NormalizePosition(way[way.Count - 1]), _GetBoatPosition, GetPosition() - _GetBoatPosition(), m_Route.jumpMoveSpeed);
		yield return null;
		m_Boat.TakeRidingCat();

		way.Reverse();
		GotoRunningLiner(way);
		yield return null;
		GotoRunning(FisheryManager.sInstance.m_EntryCoord);
		yield return null;
	}

	/// <summary>Seated, the cat goes with the boat.</summary>
	public override void Update()
	{
		if (m_IsSeated)
		{
			SetPosition(_GetBoatPosition() + m_BoatPoint);
		}
	}

	/// <summary>The point of the boat its route's points are from (this seat's depth included).</summary>
	Vector3 _GetBoatPosition()
	{
		return m_Boat.transform.position + m_Route.boatOffset + SEAT_DEPTH * m_Route.number;
	}

	void _Seat(Vector3 point)
	{
		m_BoatPoint = point;
		m_IsSeated = true;
		SetPosition(_GetBoatPosition() + m_BoatPoint);
		PlayLoop(CharaAnime.Wait);
	}

	void _MoveOnBoat(FisheryBoat.PointData point)
	{
		Vector3 position = _GetBoatPosition() + point.Point;
		if (point.anime == FisheryBoat.AnimState.JUMP)
		{
			Jump(position, true);
		}
		else
		{
			GotoWalkLinerNoNormalize(position);
		}
	}

	static CharaAnime _GetAnime(FisheryBoat.ActionType type)
	{
		switch (type)
		{
		case FisheryBoat.ActionType.SIT:
			return CharaAnime.Sit;
		case FisheryBoat.ActionType.SLEEP:
			return CharaAnime.Sleeping;
		case FisheryBoat.ActionType.GLAD:
			return CharaAnime.Glad;
		case FisheryBoat.ActionType.SITSHAKE:
			return CharaAnime.SitShake;
		case FisheryBoat.ActionType.DRUMNOTOOL:
			return CharaAnime.DrumNoTool;
		case FisheryBoat.ActionType.SITSIDESHAKE:
			return CharaAnime.SitSide_ShakeHand;
		case FisheryBoat.ActionType.SING:
			return CharaAnime.Sing;
		default:
			return CharaAnime.Wait;
		}
	}
}
