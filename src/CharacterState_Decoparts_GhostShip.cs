using System.Collections;
using UnityEngine;

/// <summary>
/// Rides the ghost ship (GhostShip, a parade): runs to the entry point, along the deck path to its
/// place, jumps into its seat and rides until the voyage ends.
/// </summary>
public class CharacterState_Decoparts_GhostShip : CharacterState_DecopartsBase
{
	public class RoutineParam
	{
		public int index;
		public int useFlag;
		/// <summary>Map-space points: the entry, the way along the deck, the place to board from.</summary>
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public Vector3 actionPoint;
	}

	private GhostShip ship = null;
	private RoutineParam routineParam = null;

	public CharacterState_Decoparts_GhostShip(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_GhostShip)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if (ship != null && routineParam != null)
		{
			ship.Finish(routineParam.useFlag);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (RoutineParam)param_;
		ship = decoparts.GetComponent<GhostShip>();

		GotoRunningLinerNoNormalize(routineParam.entryPoint);
		yield return null;
		if (routineParam.movePoints != null && routineParam.movePoints.Length > 0)
		{
			GotoRunningLinerNoNormalize(routineParam.movePoints);
			yield return null;
		}
		GotoRunningLinerNoNormalize(routineParam.actionPoint);
		yield return null;

		character.Direction = ship.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
		PlayJumpMotionAsync(ship.UpdatePosition(character.gameObject, routineParam.index));
		yield return null;

		ship.SetSitDown(routineParam.index, true, character);
		PlayLoop(CharaAnime.Wait);
		yield return null;

		// Rides with its car until the voyage is over.
		while (!ship.IsState(ParadeBase.State.FINISH))
		{
			if (RequestingAbort())
			{
				ship.ReqFinish();
				break;
			}
			character.transform.localPosition = ship.UpdatePosition(character.gameObject, routineParam.index);
			ParadeCarBase.RideCharacter ride = ship.GetRideCar(routineParam.index);
			if (ride != null && ride.car != null)
			{
				character.Direction = ride.car.GetNowDirection();
				PlayLoop(ride.car.GetCharaAnime());
			}
			yield return null;
		}
		yield return null;
	}
}
