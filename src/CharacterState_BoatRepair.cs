using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A cat repairs the broken boat in use (CatController.ResumeBoatRepair; the param is the FisheryManager).
/// It runs to the harbour and along the way to the boats, jumps aboard (the repair route's landingPoint)
/// and goes round the repair route's points (REPAIR: it hammers there; Route: it walks there, or jumps
/// when the point is a step) while the repair goes on (FisheryManager.IsUsingBoatRepairing); then it
/// jumps ashore and goes back to the island. Resumed (a repair going on after a load), it starts aboard.
/// </summary>
public class CharacterState_BoatRepair : CharacterStateBase
{
	private const float REPAIR_TIME = 3f;

	FisheryBoat m_Boat = null;
	FisheryBoat.RepairRouteParam m_Route = null;

	public CharacterState_BoatRepair(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.BoatRepair, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		FisheryManager manager = (FisheryManager)param_;
		m_Boat = FisheryController.GetUsingBoatComponent();
		m_Route = m_Boat.RepairRoute;

		FisheryManager.BoatRouteParam boatRoute = manager.m_BoatRouteParam;
		Vector3 basePosition = manager.transform.parent.position + boatRoute.offset;
		List<Vector3> way = new List<Vector3>();
		way.Add(basePosition + boatRoute.entryPoint);
		foreach (Vector3 position in boatRoute.middlePoint)
		{
			way.Add(basePosition + position);
		}
		way.Add(basePosition + boatRoute.lastPoint);

		if (!resumed)
		{
			GotoRunning(manager.m_EntryCoord);
			yield return null;
			GotoRunningLiner(way);
			yield return null;
			PlayJumpMotionToDynamicObjectAsync(_GetBoatPosition, m_Route.landingPoint, m_Route.jumpMoveSpeed);
			yield return null;
		}
		else
		{
			SetPosition(_GetBoatPosition() + m_Route.landingPoint);
		}

		while (FisheryManager.IsUsingBoatRepairing())
		{
			if (m_Route.actionPoint == null || m_Route.actionPoint.Count == 0)
			{
				PlayAnimeAndWaitTime(CharaAnime.Hammer, REPAIR_TIME);
				yield return null;
				continue;
			}
			foreach (FisheryBoat.RepairPointData point in m_Route.actionPoint)
			{
				if (!FisheryManager.IsUsingBoatRepairing())
				{
					break;
				}
				Vector3 position = _GetBoatPosition() + point.Point;
				if (point.type == FisheryBoat.RepairActionType.REPAIR)
				{
					PlayAnimeAndWaitTime(CharaAnime.Hammer, REPAIR_TIME);
				}
				else if (point.isStep)
				{
					Jump(position, true);
				}
				else
				{
					GotoWalkLinerNoNormalize(position);
				}
				yield return null;
			}
		}

		// The boat is mended: back ashore.
		GotoWalkLinerNoNormalize(_GetBoatPosition() + m_Route.landingPoint);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayJumpMotionToGroundAsync(NormalizePosition(way[way.Count - 1]), _GetBoatPosition, m_Route.landingPoint, m_Route.jumpMoveSpeed);
		yield return null;

		way.Reverse();
		GotoRunningLiner(way);
		yield return null;
		GotoRunning(manager.m_EntryCoord);
		yield return null;
	}

	/// <summary>The point of the boat its repair route's points are from.</summary>
	Vector3 _GetBoatPosition()
	{
		return m_Boat.transform.position + m_Route.boatOffset;
	}
}
