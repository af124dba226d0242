/*
 * Drives one cat through a shared trampoline as a chain of coroutines. DecopartsRoutine jumps the
 * cat on along a Bezier arc, marks its route READY and cheers until the trampoline reports every
 * cat ready. It then runs one spring-model bounce per count and arcs the cat back off. The bounce
 * code and OnFinished share the squashing flag so that only the cat pressing the trampoline resets
 * its scale. OnDecopartsMoving undoes position, scale and shadow before handing over to the base
 * moving routine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Character state for the trampoline that several cats share: the cat jumps on at its own entry
/// point, joins the trampoline's route and waits (cheering) until the cats are all there or the
/// wait runs out, bounces the trampoline's count of times, then jumps back off to its entry point.
/// </summary>
public class CharacterState_Decoparts_TrampolineMulti : CharacterState_DecopartsBase
{
	//----------------------------------------------------------------------
	// Public:

	public CharacterState_Decoparts_TrampolineMulti(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TrampolineMulti)
	{
	}

	// 破棄時処理
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			// The trampoline clears its route only once every cat reports END.
			routineParam.state = TrampolineMulti.TrampolinState.END;
			// Resetting the scale only when this cat caused the squash leaves another cat's press
			// untouched.
			if (squashing)
			{
				decoparts.transform.localScale = Vector3.one;
			}
			((TrampolineMulti)decoparts).Finish(routineParam.index);
		}
	}

	//----------------------------------------------------------------------
	// override methods:

	protected override IEnumerator OnDecopartsMoving()
	{
		// 座標をもとに戻す
		SetPosition(beginPosition);
		// Restores the rest scale and stops the trampoline's playback so that moving the part
		// starts from an unsquashed state.
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			((TrampolineMulti)decoparts).KillPlay();
		}

		if (shadow != null)
		{
			shadow.localPosition = shadowLocalPosition;
		}

		// The base moving routine runs only after the cat, trampoline and shadow have been put
		// back.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (TrampolineMulti.RoutineParam)param_;
		trampoline = (TrampolineMulti)decoparts;
		// Route offsets in routineParam are relative to this local position, so the centre, jump
		// and exit points follow the trampoline.
		Vector3 basePosition = decoparts.transform.localPosition;

		beginPosition = GetPosition();

		charaTransform = character.transform;
		shadow = character.transform.Find("Shadow");

		centerPosition = basePosition + routineParam.centerPosition;
		jumpPosition = basePosition + routineParam.jumpPosition;
		// The shadow's resting offset is the reference for the shadow moves in both kinds of jump.
		shadowLocalPosition = shadow.localPosition;

		// ルートが埋まっていたら乗らない
		if (trampoline.FullCatTrampolineCount())
		{
			// A full route ends the routine before any state is set, so this cat never joins the
			// trampoline.
			yield break;
		}

		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;

		// READY is set only after the first jump lands, so the trampoline does not start while a
		// cat is still in the air.
		routineParam.state = TrampolineMulti.TrampolinState.READY;
		trampoline.SetCurrentLastRoute(routineParam);

		// ネコが揃うまで待つ
		while (!trampoline.StateReady() && !RequestingAbort())
		{
			// Cheering is replayed every frame while the cat waits; an abort also ends the wait.
			animeManager.PlayLoop(CharaAnime.GladMute, false);
			yield return null;
		}

		// The landing spot of the first jump is the rest point of every bounce.
		basePositon = GetPosition();

		// Each cat starts the bounces at rest on the surface with no speed.
		positionY = 0;
		velocity = 0;

		character.SetFront();

		routineParam.state = TrampolineMulti.TrampolinState.JUMP;
		playing = true;
		trampoline.Jumping = true;
		animeManager.PlayLoop(CharaAnime.Jump2, false);

		// The bounce count comes from this cat's route index, and an abort cuts it short while
		// still letting the cat jump off.
		for (int jumpCount = trampoline.TrampolineMultiPlayingCount(routineParam.index); jumpCount > 0 && !RequestingAbort(); --jumpCount)
		{
			RunAsyncAndBlockedResume(_Jump());
			yield return null;
		}

		playing = false;

		// The cat always returns to its own entry point, which is taken from the trampoline's base
		// position.
		RunAsyncAndBlockedResume(_LastJump(basePosition + routineParam.entryPoint));
		yield return null;
		routineParam.state = TrampolineMulti.TrampolinState.END;

		if (!RequestingAbort())
		{
			GladAndQuit();
			yield return null;
		}
	}

	/// <summary>
	/// One bounce with the trampoline's spring model (param1 gravity, param2 spring, param3
	/// push-back). Only a cat that is pressing the trampoline down squashes it, so two cats do not
	/// undo each other's squash.
	/// </summary>
	protected IEnumerator _Jump()
	{
		// ジャンプ演出
		bool action = trampoline.CanJumpingAction();
		if (action)
		{
			trampoline.PlayActionSound();
			animeManager.PlayLoop(CharaAnime.GladMute, false);
		}

		bool quit1 = false;
		bool quit2 = false;

		// 値にプラスマイナス 1割の誤差
		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
		// The frame time is read once, so every frame of this bounce advances by the same step.
		float dt = Time.deltaTime;

		while (true)
		{
			// 実機で挙動が変わるので値を細かく分けて計算する
			int partition = 16;
			// Sixteen sub-steps per frame keep the spring integration stable.
			float dtPartition = dt / partition;
			for (int i = 0; i < partition; i++)
			{
				if (positionY > 0)
				{
					// 上昇中
					velocity += trampoline.param1 * dtPartition;
					quit1 = true;
					// One bounce ends when the cat is airborne again after the surface has pushed
					// it back up (quit2).
					if (quit2)
					{
						if (action)
						{
							animeManager.PlayLoop(CharaAnime.Jump2, false);
						}
						yield break;
					}
				}
				else if (velocity <= 0)
				{
					// 下降中
					velocity += (trampoline.param1 + positionY * param2) * dtPartition;
				}
				else
				{
					// 接地中
					velocity += param3 * dtPartition;
					// quit2 is set only after the cat has been airborne (quit1), so the first
					// frames on the surface do not end the bounce at once.
					if (quit1)
					{
						quit2 = true;
					}
				}
				positionY += velocity * dtPartition;
			}

			Vector3 jump = Character.JumpVector;
			if (positionY > 0)
			{
				if (squashing)
				{
					decoparts.transform.localScale = Vector3.one;
					squashing = false;
				}
			}
			else
			{
				// 押される長さの割合を算出
				float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
				decoparts.transform.localScale = new Vector3(1 - (r * trampoline.param6), 1 - r, 1);
				squashing = true;
				// Dropping z keeps the pressed cat on the surface's depth.
				jump.z = 0;
			}
			Vector3 pos = jump * positionY;
			SetPosition(pos + basePositon);
			// 影は地面に残す
			shadow.localPosition = shadowLocalPosition - pos;

			yield return null;
		}
	}

	void _ResetShadowParam(Vector3 target)
	{
		// Both shadow endpoints are world positions, with the end shifted by the local distance to
		// the target.
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		shadowEndPosition = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
	}

	IEnumerator _FirstJump()
	{
		Vector3 fromPosition = charaTransform.localPosition;
		character.Direction = character.GetDirectionByVector(centerPosition - fromPosition);

		animeManager.PlayLoop(CharaAnime.Jump1, true);
		yield return null;

		// The cat jumps from where it stands to the route's jump point.
		RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));
		yield return null;
	}

	IEnumerator _LastJump(Vector3 target)
	{
		character.Direction = character.GetDirectionByVector(target - centerPosition);

		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
		yield return null;
		// Jump3 plays only after the landing at the exit point.
		animeManager.PlayLoop(CharaAnime.Jump3, true);
		yield return null;
	}

	IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		_ResetShadowParam(target);

		animeManager.PlayLoop(CharaAnime.Jump2, false);

		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

		// The control point is the midpoint lifted by JumpHeight along JumpVector, which gives a
		// symmetric arc.
		Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);

		// The jump lasts as long as the Jump2 animation, so the landing matches the end of the
		// animation.
		for (float t = 0; t <= time; t += Time.deltaTime)
		{
			float a = Mathf.Clamp01(t / time);

			charaTransform.localPosition = bezier.GetPointAtTime(a);
			shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);

			yield return null;
		}

		// Snapping to the exact end positions removes any shortfall left by the last frame step.
		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}

	private TrampolineMulti.RoutineParam routineParam;

	// 影位置を取得するため
	private Transform charaTransform;
	private Transform shadow;
	private Vector3 shadowLocalPosition;
	private Vector3 shadowBeginPositon;
	private Vector3 shadowEndPosition;

	private TrampolineMulti trampoline;

	private Vector3 centerPosition = Vector3.zero;
	private Vector3 jumpPosition = Vector3.zero;
	private Vector3 beginPosition = Vector3.zero;

	// この猫がトランポリンを押し下げているか
	private bool squashing = false;

	/// <summary>
	/// The bounce state (height along JumpVector, its speed and the rest point) lives in fields
	/// shared by DecopartsRoutine and _Jump.
	/// </summary>
	float velocity = 0;
	float positionY = 0;
	Vector3 basePositon = Vector3.zero;
}
