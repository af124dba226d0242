/*
 * Runs a character's visit to a sandbox as a coroutine. The character walks to an entry point and
 * jumps along a three-point Bezier arc to the action point, tumbling on a random roll. It then
 * runs the routine's actions in order and either jumps back to the entry point or ends with a glad
 * sequence. The routine parameter stored at the start of DecopartsRoutine is read by every action
 * coroutine and by OnFinished, which hands its useFlag back to the sandbox. During the jump the
 * shadow is faded and moved by hand, and RestoreShadow puts it back afterwards.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SandBox : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine assigns it, which is why OnFinished checks it before calling
	/// Finish.
	/// </summary>
	private SandBox.RoutineParam routineParam;

	public CharacterState_Decoparts_SandBox(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SandBox)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// OnFinished can run mid-jump while the shadow is hidden or faded, so it is restored here
		// as well as at the end of the routine.
		RestoreShadow();
		if (decoparts != null && routineParam != null)
		{
			((SandBox)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SandBox.RoutineParam)param_;
		SandBox sandBox = decoparts.GetComponent<SandBox>();
		// Entry and action points are offsets added to the sandbox's local position.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.actionPoint;
		Transform shadowTransform = animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		// Cached so SetActive is only called when the wanted visibility actually changes.
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		Vector3 beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
		// Shifts the starting shadow by the jump's displacement, so the shadow slides along the
		// ground from the entry point to the action point while the body follows the arc.
		Vector3 endShadow = beginShadow - entryPosition + jumpPosition;
		// The integer Random.Range excludes its upper bound, so the roll is 1 to 98. With
		// ProbabilityWillTumble 30, rolls 1 to 29 tumble, which is 29 of 98 outcomes.
		bool TumbleFlag = UnityEngine.Random.Range(1, 99) < routineParam.ProbabilityWillTumble;
		bool isAlreadyEmitParticle = false;
		bool isTumble = false;
		KeepGotoNoNormalize(entryPosition);
		yield return null;
		playing = true;
		// Sets bit 1 when the jump heads toward larger x and always adds the value 2. The later
		// Direction assignment keeps the same left/right bit without the 2.
		character.Direction = (Character.DIRECTION)(((!(entryPosition.x < jumpPosition.x)) ? 0 : 1) | 2);
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		// A tumble uses a height of 0.35 instead of 2, giving a much flatter arc.
		Bezier2 bezier = generateBezier(entryPosition, jumpPosition, TumbleFlag ? 0.35f : 2f);
		animeManager.Play(CharaAnime.Jump2);
		// A tumble always lasts a fixed 1.1 seconds; a normal jump lasts the length of the Jump2
		// clip.
		float l = (!TumbleFlag) ? animeManager.GetAnimeLength(CharaAnime.Jump2) : 1.1f;
		float totalTime = l;
		bool active = false;
		for (float t = 0f; t <= totalTime; t += Time.deltaTime)
		{
			float value = t / totalTime;
			value = Mathf.Clamp01(value);
			SetPosition(bezier.GetPointAtTime(value));
			// The shadow shows only near takeoff and landing. Alpha falls from 1 to 0 over value 0
			// to 0.2 (0.1 gives 0.5) and rises from 0 to 1 over 0.8 to 1 (0.9 gives 0.5). Between
			// those it is hidden.
			if (value < 0.2f)
			{
				active = true;
				sprite.color = new Color(1f, 1f, 1f, 1f - value / 0.2f);
			}
			else if (value > 0.8f)
			{
				active = true;
				sprite.color = new Color(1f, 1f, 1f, (value - 1f + 0.2f) / 0.2f);
			}
			else
			{
				active = false;
			}
			if (shadowActived != active)
			{
				shadowActived = active;
				shadowTransform.gameObject.SetActive(active);
			}
			shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, value);
			// On a tumble, the Tumble1 animation starts past 30% of the arc and dust is emitted
			// once past 60%. The flags keep each from repeating on later frames.
			if (!isTumble && value > 0.3f && TumbleFlag)
			{
				isTumble = true;
				animeManager.Play(CharaAnime.Tumble1);
			}
			if (!isAlreadyEmitParticle && value > 0.6f && TumbleFlag)
			{
				isAlreadyEmitParticle = true;
				sandBox.EmitDustParticle(SandBox.DustMode.Tumble, entryPosition.x < jumpPosition.x);
			}
			yield return null;
		}
		if (TumbleFlag)
		{
			animeManager.Play(CharaAnime.Tumble2);
		}
		else
		{
			// A normal landing raises dust only when jumpMoveFlag is off.
			if (!routineParam.jumpMoveFlag)
			{
				sandBox.EmitDustParticle(SandBox.DustMode.None, entryPosition.x < jumpPosition.x);
			}
			animeManager.Play(CharaAnime.Jump3);
		}
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		RestoreShadow();
		character.Direction = (Character.DIRECTION)(((!(entryPosition.x < jumpPosition.x)) ? 0 : 1) | 0);
		// Actions run in array order, and each is started and followed by a yield before the next.
		// Values without a case are skipped.
		for (int index = 0; index < routineParam.actionType.Length; index++)
		{
			switch (routineParam.actionType[index])
			{
			case SandBox.ActionType.Glad:
				RunAsyncAndBlockedResume(_GladAnimation(3, entryPosition, jumpPosition));
				yield return null;
				break;
			case SandBox.ActionType.Look:
				RunAsyncAndBlockedResume(_LookingAnimation());
				yield return null;
				break;
			case SandBox.ActionType.Play:
				RunAsyncAndBlockedResume(_KumadeAnimation());
				yield return null;
				break;
			case SandBox.ActionType.Build:
				RunAsyncAndBlockedResume(_BuildingAnimation(3, entryPosition, jumpPosition));
				yield return null;
				break;
			case SandBox.ActionType.Sleep:
				RunAsyncAndBlockedResume(_SleepingAnimation());
				yield return null;
				break;
			case SandBox.ActionType.JumpMove:
				RunAsyncAndBlockedResume(_JumpAroundAnimation(basePosition));
				yield return null;
				break;
			}
		}
		SetLookDirectionLR(entryPosition);
		// Without jumpMoveFlag the character jumps back to the entry point. With it, the character
		// stays and plays three glad loops without dust.
		if (!routineParam.jumpMoveFlag)
		{
			Jump(entryPosition);
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume(_GladAnimation(3, entryPosition, jumpPosition, WithParticle: false));
			yield return null;
		}
		// Cleared only when the routine runs to its end.
		playing = false;
	}

	private Bezier2 generateBezier(Vector3 from, Vector3 to, float jumpHeight)
	{
		// The control point is the midpoint of the two ends, offset by Character.JumpVector scaled
		// by jumpHeight.
		return new Bezier2(from, (from + to) * 0.5f + Character.JumpVector * jumpHeight, to);
	}

	/// <summary>
	/// Crouches for 0.3 to 0.8 seconds, then runs gathering passes until the time gathered passes a
	/// random limit, and ends with one FarmCare clip. Each pass plays Gathering 1 to 3 times
	/// (Range(1,4) excludes 4), then GatheringFast three times plus 0.1 seconds.
	/// </summary>
	private IEnumerator _KumadeAnimation()
	{
		animeManager.PlayLoop(CharaAnime.Crouch);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(0.3f, 0.8f));
		yield return null;
		float totalTime = 0f;
		// The limit is drawn again on every check, so the loop ends at the first check where
		// elapsed time exceeds that check's draw.
		while (totalTime < UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime))
		{
			int repeatNum = UnityEngine.Random.Range(1, 4);
			animeManager.Play(CharaAnime.Gathering, repeatNum);
			for (float t = 0f; t <= animeManager.GetAnimeLength(CharaAnime.Gathering) * (float)repeatNum; t += Time.deltaTime)
			{
				totalTime += Time.deltaTime;
				yield return null;
			}
			animeManager.Play(CharaAnime.GatheringFast, 3);
			for (float t = 0f; t <= animeManager.GetAnimeLength(CharaAnime.GatheringFast) * 3f + 0.1f; t += Time.deltaTime)
			{
				totalTime += Time.deltaTime;
				yield return null;
			}
		}
		animeManager.Play(CharaAnime.FarmCare);
		for (float t = 0f; t <= animeManager.GetAnimeLength(CharaAnime.FarmCare); t += Time.deltaTime)
		{
			totalTime += Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator _LookingAnimation()
	{
		animeManager.PlayLoop(CharaAnime.Crouch);
		// Crouches for between minActionTime and minActionTime plus 2 seconds.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.minActionTime + 2f));
		yield return null;
	}

	private IEnumerator _SleepingAnimation()
	{
		animeManager.Play(CharaAnime.SleepBegin);
		for (float t = 0f; t <= animeManager.GetAnimeLength(CharaAnime.SleepBegin); t += Time.deltaTime)
		{
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sleeping);
		// The integer Range gives 3 or 4 seconds of sleep.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(3, 5));
		yield return null;
		animeManager.Play(CharaAnime.SleepEnd);
		for (float t = 0f; t <= animeManager.GetAnimeLength(CharaAnime.SleepEnd); t += Time.deltaTime)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Repeats the hammer loop MaxGladCount times. Build dust is emitted on every game frame whose
	/// sprite frame index leaves remainder 2 when divided by 3 (frames 2, 5, 8, …), so a sprite
	/// frame held over several game frames emits more than once.
	/// </summary>
	private IEnumerator _BuildingAnimation(int MaxGladCount, Vector3 entryPosition, Vector3 jumpPosition)
	{
		SandBox sandBox = decoparts.GetComponent<SandBox>();
		int count = 0;
		while (count < MaxGladCount)
		{
			animeManager.PlayLoop(CharaAnime.HammerNoTool);
			exSpriteAnimation anime = animeManager.exSpriteAnime;
			while (animeManager.IsPlaying())
			{
				if (anime.GetCurFrameIndex() % 3 == 2)
				{
					sandBox.EmitDustParticle(SandBox.DustMode.Build, entryPosition.x < jumpPosition.x);
				}
				yield return null;
			}
			count++;
			yield return null;
		}
	}

	private IEnumerator _GladAnimation(int MaxGladCount, Vector3 entryPosition, Vector3 jumpPosition, bool WithParticle = true)
	{
		SandBox sandBox = decoparts.GetComponent<SandBox>();
		animeManager.PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(0.5f, 1.5f));
		yield return null;
		int count = 0;
		while (count < MaxGladCount)
		{
			animeManager.PlayLoop(CharaAnime.GladMute);
			exSpriteAnimation anime = animeManager.exSpriteAnime;
			while (animeManager.IsPlaying())
			{
				// Glad dust is tied to sprite frame 6 and only happens when WithParticle is set.
				if (anime.GetCurFrameIndex() == 6 && WithParticle)
				{
					sandBox.EmitDustParticle(SandBox.DustMode.Glad, entryPosition.x < jumpPosition.x);
				}
				yield return null;
			}
			count++;
			yield return null;
		}
	}

	/// <summary>
	/// Jumps through JumpingPoints as offsets from basePosition. The first half of the points are
	/// faced back and the rest front; with 5 points, 5/2 is 2, so indices 0 and 1 face back and 2
	/// to 4 face front.
	/// </summary>
	private IEnumerator _JumpAroundAnimation(Vector3 basePosition)
	{
		int i = 0;
		while (i < routineParam.JumpingPoints.Length)
		{
			if (routineParam.JumpingPoints.Length / 2 <= i)
			{
				character.SetFront();
			}
			else
			{
				character.SetBack();
			}
			PlayJumpMotionAsync(routineParam.JumpingPoints[i] + basePosition, DEFAULT_JUMP_SPEED, 1.5f, null);
			yield return null;
			i++;
		}
	}
}
