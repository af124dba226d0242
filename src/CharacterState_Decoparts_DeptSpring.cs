/*
 * Plays a spring ride. The character jumps to the middle point, sits down at the action point,
 * rides while the spring plays its sprite animation and BGM for a random time, stands back at the
 * middle and jumps to the exit point. All four points are offsets from the decoration's local
 * position, and the shadow is hidden for the ride. OnFinished and OnDecopartsMoving both stop the
 * animation and BGM, restore the shadow, and call Finish with the mask flag once routineParam is
 * set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DeptSpring : CharacterState_DecopartsBase
{
	private DeptSpring spring;
	private DeptSpring.RoutineParam routineParam;

	public CharacterState_Decoparts_DeptSpring (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base (chara, anime, CharacterState.Decoparts_DeptSpring)
	{

	}

	public override void OnFinished ()
	{
		this.animeManager.SetActiveShadow (true);
		this.RestoreShadow ();
		// Finish is called only when the routine has stored its parameter, because it needs the
		// useMask flag.
		if (this.decoparts != null) {
			((DeptSpring)this.decoparts).StopSpriteAnimation ();
			((DeptSpring)this.decoparts).RequestStopBGM ();
			if (this.routineParam != null) {
				((DeptSpring)this.decoparts).Finish (this.routineParam.useMask);
			}
		}
		base.OnFinished ();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		this.RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		// Clears the riding flag so the character is no longer treated as playing after the move.
		this.playing = false;
		this.animeManager.SetActiveShadow (true);
		this.RestoreShadow ();
		if (this.decoparts != null) {
			((DeptSpring)this.decoparts).StopSpriteAnimation ();
			((DeptSpring)this.decoparts).RequestStopBGM ();
			if (this.routineParam != null) {
				((DeptSpring)this.decoparts).Finish (this.routineParam.useMask);
			}
		}
		return base.OnDecopartsMoving ();
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		this.routineParam = (DeptSpring.RoutineParam)param_;
		this.spring = ((DeptSpring)this.decoparts);

		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + this.routineParam.entryPoint;
		Vector3 middlePosition = basePosition + this.routineParam.middlePoint;
		Vector3 actionPosition = basePosition + this.routineParam.actionPoint;
		Vector3 exitPosition = basePosition + this.routineParam.exitPoint;

		playing = true;
		this.animeManager.SetActiveShadow (false);
		// Example: an entry x of 0 and a middle x of 1 give RIGHT combined with FRONT.
		character.Direction = ((entryPosition.x < middlePosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT);
		this.PlayJumpMotionAsync (middlePosition);
		yield return null;

		character.Direction = ((entryPosition.x < actionPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT);
		this.PlayAnimeAndMoveAsync (CharaAnime.Sitdown, actionPosition);
		yield return null;

		this.spring.RequestPlayBGM ();
		yield return null;

		this.spring.PlaySpriteAnimation ();
		this.animeManager.PlayLoop (CharaAnime.Sit);

		// The float range picks a ride time between minActionTime and maxActionTime, and the wait
		// stops early on an abort request.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range (this.routineParam.minActionTime, this.routineParam.maxActionTime));
		yield return null;

		this.PlayAnimeAndMoveAsync (CharaAnime.Situp, middlePosition);
		yield return null;

		this.spring.StopSpriteAnimation ();
		this.spring.RequestStopBGM ();

		// Leaves facing back, on the side opposite to the one used when sitting down.
		character.Direction = ((entryPosition.x < actionPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.BACK);
		this.PlayJumpMotionAsync (exitPosition);
		yield return null;

		this.playing = false;
		yield return null;
	}
}
