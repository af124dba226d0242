/*
 * Plays a visit to a salt flat. The pet walks from the entry point to a middle point, jumps along
 * a curve onto the action point while its reflection sprite fades in, and holds one random pose
 * for a random time. It then jumps back with the reflection fading out and walks to the entry
 * point. All three points are offsets from the decoration's local position, kept in fields so both
 * jump routines can use them. The shadow is hidden before each jump and turned back on by the jump
 * routine after landing.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SalarDeUyuni : CharacterState_DecopartsBase
{
	SalarDeUyuni uyuni;
	SalarDeUyuni.RoutineParam routineParam;

	Vector3 fromPosition;
	Vector3 middlePosition;
	Vector3 actionPosition;

	/// <summary>
	/// Child sprite named Reflection, looked up again at the start of each fade.
	/// </summary>
	exSprite reflection;

	/// <summary>
	/// White tint at 0.63 alpha for the shown reflection; invisibleColor is the same tint at zero
	/// alpha.
	/// </summary>
	Color visibleColor = new Color(1.0f, 1.0f, 1.0f, 0.63f);
	Color invisibleColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    public CharacterState_Decoparts_SalarDeUyuni(
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
        )
        : base(chara, anime, CharacterState.Decoparts_SalarDeUyuni)
    {
    }

	/// <summary>
	/// Finish is called only after DecopartsRoutine has set uyuni and routineParam.
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();
		RestoreShadow ();
		if (uyuni != null && routineParam != null) {
			uyuni.Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// If the decoration is moved after the visit began, the shadow is restored and Finish called
	/// before the base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		if (uyuni != null) {
			RestoreShadow ();
			if (routineParam != null) {
				uyuni.Finish(routineParam.useFlag);	
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	exSprite GetReflection () {
		return character.gameObject.transform.FindChild ("Reflection").GetComponent<exSprite> ();
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		uyuni = (SalarDeUyuni)decoparts;
		routineParam = (SalarDeUyuni.RoutineParam)param_;

		var basePosition = decoparts.transform.localPosition;
		fromPosition = basePosition + routineParam.entryPoint;
		middlePosition = basePosition + routineParam.middlePoint;
		actionPosition = basePosition + routineParam.actionPoint;

		GotoWalkLinerNoNormalize (middlePosition);
		yield return null;

		animeManager.SetActiveShadow (false);
		RunAsyncAndBlockedResume (_ReflectionJumpTo ());
		yield return null;

		// The int Random.Range gives 0 to 5, so cases 0 to 3 each get one chance in six and the
		// sig pose under default takes 4 and 5, one in three.
		int animNum = UnityEngine.Random.Range (0, 6);
		float actionTime = UnityEngine.Random.Range (routineParam.minActionTime, routineParam.maxActionTime);

		switch (animNum) {
		case 0: {
				animeManager.PlayLoop(CharaAnime.ReflectionWaitFront);
				WaitForSecondWithRequestingAbort (actionTime);
				yield return null;
				break;
			}
		case 1: {
				animeManager.PlayLoop(CharaAnime.ReflectionGlad);
				WaitForSecondWithRequestingAbort (actionTime);
				yield return null;
				break;
			}
		case 2: {
				animeManager.PlayLoop(CharaAnime.ReflectionCrouch);
				WaitForSecondWithRequestingAbort (actionTime);
				yield return null;
				break;
			}
		case 3: {
				PlayAnimeAsync(CharaAnime.ReflectionSleepBegin);
				yield return null;
				animeManager.PlayLoop(CharaAnime.ReflectionSleeping);
				WaitForSecondWithRequestingAbort (actionTime);
				yield return null;
				PlayAnimeAsync(CharaAnime.ReflectionSleepEnd);
				yield return null;
				break;
			}
		default: {
				PlayAnimeAndWaitTime(CharaAnime.ReflectionSigPoseReserve);
				yield return null;
				animeManager.PlayLoop(CharaAnime.ReflectionSigPose);
				// The sig pose holds for a third of the drawn time, e.g. 3 seconds of a 9-second
				// draw, between two plays of its reserve animation.
				WaitForSecondWithRequestingAbort (actionTime / 3.0f);
				yield return null;
				PlayAnimeAndWaitTime(CharaAnime.ReflectionSigPoseReserve);
				yield return null;
				break;
			}
		}

		SetLookDirection (middlePosition);

		animeManager.SetActiveShadow (false);
		RunAsyncAndBlockedResume (_ReflectionJumpFrom ());
		yield return null;

		GotoWalkLinerNoNormalize (fromPosition);
		yield return null;
	}

	IEnumerator _ReflectionJumpTo ()
	{
		// Quadratic curve whose control point sits halfway between the two points, raised by twice
		// Character.JumpVector.
		var bezier = new Bezier2 (middlePosition, (middlePosition + actionPosition) * 0.5f + Character.JumpVector * 2.0f, actionPosition);

		
		// Both branches face the pet toward the action point along x and OR in the Front flag.
		// They differ only when the x values are equal, where a turned decoration gives Right and
		// an unturned one Left.
		if ( uyuni.IsTurned ()) {
			character.Direction = (Character.DIRECTION)((int)(middlePosition.x > actionPosition.x ? Character.DIRECTION.Left :  Character.DIRECTION.Right) | (int)Character.DIRECTION_Y.Front);
		} else {
			character.Direction = (Character.DIRECTION)((int)(middlePosition.x < actionPosition.x ? Character.DIRECTION.Right :  Character.DIRECTION.Left) | (int)Character.DIRECTION_Y.Front);
		}
		PlayAnimeAsync (CharaAnime.Jump1);
		yield return null;

		if (uyuni.IsTurned ()) {
			character.Direction = (Character.DIRECTION)((int)(middlePosition.x > actionPosition.x ? Character.DIRECTION.Left :  Character.DIRECTION.Right) | (int)Character.DIRECTION_Y.Front);
		} else {
			character.Direction = (Character.DIRECTION)((int)(middlePosition.x < actionPosition.x ? Character.DIRECTION.Right :  Character.DIRECTION.Left) | (int)Character.DIRECTION_Y.Front);
		}
		animeManager.Play (CharaAnime.Jump2);

		float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
		float now = 0.0f;
		// The curve factor is elapsed time over the length of Jump2, so the arc lasts one play of
		// that animation; the SetPosition at 1.0 afterwards lands exactly on the action point.
		while (now < limit) {
			SetPosition (bezier.GetPointAtTime (now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		SetPosition (bezier.GetPointAtTime (1.0f));

		yield return null;

		animeManager.SetActiveShadow (true);

		animeManager.PlayLoop (CharaAnime.ReflectionHalfSittingBack);

		reflection = GetReflection ();

		float alphaSpeed = routineParam.colorAlphaSpeed;
		float time = 0.0f;
		// colorAlphaSpeed acts as the fade length in seconds; zero or less skips the loop, and
		// Color.Lerp clamps the factor.
		while (time < alphaSpeed) {
			reflection.color = Color.Lerp(invisibleColor, visibleColor, time / alphaSpeed);
			time += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator _ReflectionJumpFrom ()
	{
		var bezier = new Bezier2 (actionPosition, (actionPosition + fromPosition) * 0.5f + Character.JumpVector * 2.0f, fromPosition);

		// Mirror of the jump-in facing: toward fromPosition on x with the Back flag; at equal x a
		// turned decoration gives Left and an unturned one Right.
		if (uyuni.IsTurned ()) {
			character.Direction = (Character.DIRECTION)((int)(fromPosition.x > actionPosition.x ? Character.DIRECTION.Right :  Character.DIRECTION.Left) | (int)Character.DIRECTION_Y.Back);
		} else {
			character.Direction = (Character.DIRECTION)((int)(fromPosition.x < actionPosition.x ? Character.DIRECTION.Left :  Character.DIRECTION.Right) | (int)Character.DIRECTION_Y.Back);
		}
		animeManager.Play (CharaAnime.ReflectionJumpFront1);

		reflection = GetReflection ();
		float alphaSpeed = routineParam.colorAlphaSpeed;
		float time = 0.0f;
		// The fade-out runs before the arc, while the first jump animation plays.
		while (time < alphaSpeed) {
			reflection.color = Color.Lerp(visibleColor, invisibleColor, time / alphaSpeed);
			time += Time.deltaTime;
			yield return null;
		}

		if (uyuni.IsTurned ()) {
			character.Direction = (Character.DIRECTION)((int)(fromPosition.x > actionPosition.x ? Character.DIRECTION.Right :  Character.DIRECTION.Left) | (int)Character.DIRECTION_Y.Back);
		} else {
			character.Direction = (Character.DIRECTION)((int)(fromPosition.x < actionPosition.x ? Character.DIRECTION.Left :  Character.DIRECTION.Right) | (int)Character.DIRECTION_Y.Back);
		}
		animeManager.Play (CharaAnime.Jump2);

		float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
		float now = 0.0f;
		while (now < limit) {
			SetPosition (bezier.GetPointAtTime (now / limit));
			now += Time.deltaTime;
			yield return null;
		}

		animeManager.SetActiveShadow (true);

		// Snaps onto fromPosition because the last sampled factor of the timed arc is below 1.
		SetPosition (fromPosition);

		PlayAnimeAsync (CharaAnime.Jump3);
		yield return null;
	}

}
