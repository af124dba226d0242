using UnityEngine;
using System.Collections;

/// <summary>
/// Character state for the trampoline: one jump onto it, 4 to 9 spring-simulated bounces that
/// squash the trampoline, then a jump off to a random entry point. Used tells the review tutorial
/// that a cat has played on it.
/// </summary>
public class CharacterState_Decoparts_Trampoline : CharacterState_DecopartsBase
{
	//----------------------------------------------------------------------
	// Public:

	public CharacterState_Decoparts_Trampoline(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Trampoline)
	{
	}

	// 破棄時処理
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			// A bounce squashes the trampoline, and an abort can stop mid-squash.
			decoparts.transform.localScale = Vector3.one;
			((Trampoline)decoparts).Finish();
		}
	}

	//----------------------------------------------------------------------
	// override methods:

	protected override IEnumerator OnDecopartsMoving()
	{
		// 座標をもとに戻す
		SetPosition(beginPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
		}

		if (shadow != null)
		{
			shadow.localPosition = shadowLocalPosition;
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Trampoline.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;

		beginPosition = GetPosition();
		trampoline = (Trampoline)decoparts;

		charaTransform = character.transform;
		shadow = character.transform.Find("Shadow");

		jumpPosition = basePosition + routineParam.jumpPosition;
		shadowLocalPosition = shadow.localPosition;

		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;

		// The landing spot of the first jump is the rest point of every bounce.
		basePositon = GetPosition();

		positionY = 0;
		velocity = 0;

		character.SetFront();

		playing = true;
		trampoline.Jumping = true;

		// 4 to 9 bounces; an abort request ends them early.
		for (int jumpCount = UnityEngine.Random.Range(4, 10); jumpCount > 0 && !RequestingAbort(); --jumpCount)
		{
			RunAsyncAndBlockedResume(_Jump());
			yield return null;
		}

		playing = false;
		decoparts.transform.localScale = Vector3.one;

		RunAsyncAndBlockedResume(_LastJump(
			basePosition + routineParam.entryPoint[UnityEngine.Random.Range(0, routineParam.entryPoint.Length)]));
		yield return null;
		trampoline.Jumping = false;
		// Playing on a friend's island does not count.
		if (FriendIslandController.In() == false)
		{
			Used = true;
		}

		if (!RequestingAbort())
		{
			GladAndQuit();
			yield return null;
		}
	}

	/// <summary>
	/// One bounce with a spring model: gravity param1 in the air, a spring force growing with the
	/// depth below zero (param2) and push-back param3 at the contact point.
	/// </summary>
	protected IEnumerator _Jump()
	{
		trampoline.PlayActionSound();

		bool quit1 = false;
		bool quit2 = false;

		// 値にプラスマイナス 1割の誤差
		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
		float dt = Time.deltaTime;

		while (true)
		{
			// 実機で挙動が変わるので値を細かく分けて計算する
			int partition = 16;
			float dtPartition = dt / partition;
			for (int i = 0; i < partition; i++)
			{
				if (positionY > 0)
				{
					// 上昇中
					velocity += trampoline.param1 * dtPartition;
					quit1 = true;
					if (quit2)
					{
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
				decoparts.transform.localScale = Vector3.one;
			}
			else
			{
				// 押される長さの割合を算出
				float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
				decoparts.transform.localScale = new Vector3(1 - (r * trampoline.param6), 1 - r, 1);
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
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		shadowEndPosition = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
	}

	IEnumerator _FirstJump()
	{
		Vector3 fromPosition = charaTransform.localPosition;
		character.Direction = character.GetDirectionByVector(_GetCenter() - fromPosition);

		animeManager.PlayLoop(CharaAnime.Jump1, true);
		yield return null;

		RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));
		yield return null;
	}

	Vector3 _GetCenter()
	{
		return decoparts.transform.localPosition + Vector3.up * 1;
	}

	IEnumerator _LastJump(Vector3 target)
	{
		character.Direction = character.GetDirectionByVector(target - _GetCenter());

		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Jump3, true);
		yield return null;
	}

	IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		_ResetShadowParam(target);

		animeManager.PlayLoop(CharaAnime.Jump2, false);

		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

		Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);

		for (float t = 0; t <= time; t += Time.deltaTime)
		{
			float a = Mathf.Clamp01(t / time);

			charaTransform.localPosition = bezier.GetPointAtTime(a);
			shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);

			yield return null;
		}

		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}

	private Trampoline.RoutineParam routineParam;

	// 影位置を取得するため
	private Transform charaTransform;
	private Transform shadow;
	private Vector3 shadowLocalPosition;
	private Vector3 shadowBeginPositon;
	private Vector3 shadowEndPosition;

	private Trampoline trampoline;

	private Vector3 jumpPosition = Vector3.zero;
	private Vector3 beginPosition = Vector3.zero;

	public static bool Used = false;

	float velocity = 0;
	float positionY = 0;
	Vector3 basePositon = Vector3.zero;
}
