/*
 * Takes a character through one WoodBath visit. It jumps along curved arcs from the entry point to
 * the stair and into the bath, spawns two ripple effects, sits at its seat for a fixed 30 seconds,
 * then stands, jumps out to the exit point and walks there. sitIndex ties the character to a seat
 * and is passed to the bath's Finish at the end of the routine, when the bath is moved and when
 * the state finishes. OnFinished also walks the character back to where the routine started.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WoodBath : CharacterState_DecopartsBase
{
	/// <summary>
	/// Character position when the routine began; OnFinished walks it back here.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	/// <summary>
	/// -1 until DecopartsRoutine copies the seat index from the param.
	/// </summary>
	private int sitIndex = -1;

	public CharacterState_Decoparts_WoodBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WoodBath)
	{
	}

	public override void OnFinished()
	{
		GotoWalkLiner(defaultPosition);
		base.OnFinished();
		if (decoparts != null)
		{
			((WoodBath)decoparts).Finish(sitIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		// Moving the bath clears playing, turns the shadow back on and releases the seat.
		playing = false;
		animeManager.SetActiveShadow(true);
		if (decoparts != null)
		{
			((WoodBath)decoparts).Finish(sitIndex);
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		WoodBath.RoutineParam routineParam = (WoodBath.RoutineParam)param_;
		sitIndex = routineParam.index;
		defaultPosition = GetPosition();
		// Every point is an offset from the bath's local position, so the points follow the bath
		// wherever it is placed.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 stairPosition = decoparts.transform.localPosition + routineParam.stairPoint;
		// The landing point is 0.6 above the seat; the character is lowered onto the seat to sit
		// and raised back to this height to stand.
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.sitPoint + new Vector3(0f, 0.6f, 0f);
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.sitPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		Vector3 ripplePosition = decoparts.transform.localPosition + routineParam.ripplePoint;
		Vector3 ripplePosition1 = decoparts.transform.localPosition + routineParam.ripplePoint1;
		GameObject rippleeffect = routineParam.ripple;
		playing = true;
		animeManager.SetActiveShadow(false);
		// Quadratic arc whose control point is the midpoint raised by twice Character.JumpVector,
		// which gives the jump its hump.
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + stairPosition) * 0.5f + Character.JumpVector * 2f, stairPosition);
		Character.DIRECTION direction = ((entryPosition.x < stairPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back);
		character.Direction = direction;
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		animeManager.Play(CharaAnime.Jump2);
		float length = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float time = 0f;
		// Arc progress is elapsed time over the Jump2 length, clamped to 0..1; e.g. 0.15 s into a
		// 0.3 s clip places the character at t = 0.5 on the curve.
		while (animeManager.IsPlaying())
		{
			float t = Mathf.Clamp01(time / length);
			SetPosition(bezier.GetPointAtTime(t));
			time += Time.deltaTime;
			yield return null;
		}
		bezier = new Bezier2(stairPosition, (stairPosition + jumpPosition) * 0.5f + Character.JumpVector * 2f, jumpPosition);
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		animeManager.Play(CharaAnime.Jump2);
		length = animeManager.GetAnimeLength(CharaAnime.Jump2);
		time = 0f;
		while (animeManager.IsPlaying())
		{
			float t2 = Mathf.Clamp01(time / length);
			SetPosition(bezier.GetPointAtTime(t2));
			time += Time.deltaTime;
			yield return null;
		}
		// Two ripples from the same prefab are parented to the bath and placed at the two ripple
		// points as the character lands in the water.
		GameObject ripple = Object.Instantiate(rippleeffect);
		GameObject ripple2 = Object.Instantiate(rippleeffect);
		ripple.SetParent(decoparts.transform);
		ripple2.SetParent(decoparts.transform);
		ripple.transform.position = ripplePosition;
		ripple2.transform.position = ripplePosition1;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
		SetPosition(jumpPosition);
		animeManager.Play(CharaAnime.Jump3);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		playing = true;
		Character.DIRECTION SitDirection = Character.DIRECTION.Left;
		// Seat 2 faces the opposite side from the other seats for the same entry position.
		if (sitIndex == 2)
		{
			SitDirection = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		}
		else
		{
			SitDirection = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		}
		character.Direction = SitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		character.transform.position = stayPosition;
		float sitt = 0f;
		// Fixed 30 s soak, with the seat position reapplied on every frame.
		float sittime = 30f;
		while (sitt < sittime)
		{
			sitt += Time.deltaTime;
			SetPosition(stayPosition);
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit, false);
		yield return null;
		// Seat 2 turns to the other side before standing up.
		if (sitIndex == 2)
		{
			character.Direction = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		}
		SetPosition(stayPosition + new Vector3(0f, 0.6f, 0f));
		animeManager.Play(CharaAnime.Situp);
		yield return null;
		PlayAnimeAsync(CharaAnime.FarmCare, false);
		yield return null;
		playing = false;
		yield return null;
		Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		animeManager.Play(CharaAnime.Jump2);
		float length_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float time_a = 0f;
		while (animeManager.IsPlaying())
		{
			float t3 = Mathf.Clamp01(time_a / length_a);
			SetPosition(bezier_a.GetPointAtTime(t3));
			time_a += Time.deltaTime;
			yield return null;
		}
		SetPosition(exitPosition);
		animeManager.Play(CharaAnime.Jump3);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		yield return null;
		playing = false;
		// The seat is released here, before the walk to the exit point.
		if (decoparts != null)
		{
			((WoodBath)decoparts).Finish(sitIndex);
		}
		animeManager.SetActiveShadow(true);
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}
}
