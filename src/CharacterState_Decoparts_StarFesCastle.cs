/*
 * Plays one visit by a character to a StarFesCastle decoration, picked by param.type. ENTER walks
 * in through the door, waits out a lamp blink sequence and walks back out. CLIMB jumps onto the
 * castle, plays Glad, Wait and Sing, then jumps off. Every point is an offset added to the
 * decoration's local position. DecopartsRoutine stores the parameter that OnFinished later reads
 * for Finish, and JumpToPoint curves both jumps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StarFesCastle : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine sets it. While it is null, OnFinished neither calls Finish nor
	/// shows the shadow.
	/// </summary>
	private StarFesCastle.RoutineParam param = null;

	/// <summary>
	/// Initializes a new instance of the <see cref="CharacterState_Decoparts_StarFesCastle"/> class.
	/// </summary>
	/// <param name="chara">Chara.</param>
	/// <param name="anime">Anime.</param>
	/// <param name="param">Param.</param>
	/// <param name="resume">If set to <c>true</c> resume.</param>
	public CharacterState_Decoparts_StarFesCastle(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarFesCastle)
	{
	}

	/// <summary>
	/// Raises the finished event.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && param != null)
		{
			(decoparts as StarFesCastle).Finish(param.useMask);
			// JumpToPoint hides the shadow for each flight, so this turns it back on even when the
			// state ends mid-jump.
			animeManager.SetActiveShadow(true);
		}
	}

	/// <summary>
	/// Raises the decoparts moving event.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		animeManager.SetActiveShadow(true);

		yield return null;
	}
	/// <summary>
	/// Decoparts the routine.
	/// </summary>
	/// <param name="_param">_param.</param>
	/// <param name="resumed">If set to <c>true</c> resumed.</param>
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (StarFesCastle.RoutineParam)_param;

		Vector3 basePosition = decoparts.transform.localPosition;

		Vector3 entryPoint = basePosition + param.entryPoint;
		
		character.SetFront();
		SetDirection(false);
		// The character is placed at the entry point with no walk. ENTER walks back to it at the
		// end, while CLIMB ends where the exit jump lands.
		SetPosition(entryPoint);
		WaitForSecondWithRequestingAbort(0.5f);

		switch (param.type)
		{

			case StarFesCastle.ActionType.ENTER:
			{
				RunAsyncAndBlockedResume(OnEnterCastle(param));
				yield return null;
				GotoWalkLinerNoNormalize(entryPoint);
				yield return null;
			}
				break;

			case StarFesCastle.ActionType.CLIMB:
			{
				RunAsyncAndBlockedResume(OnClimbCastle(param));
				yield return null;
			}
				break;

			default:
			{
				Debug.LogError("Unknown Action Type!! type = " + param.type);
			}
				break;
		}
	}

	/// <summary>
	/// Needs at least four inPoints and four outPoints. The door stays open while the character
	/// walks in and while it walks out. inPoints[3], outPoints[0] and outPoints[2] are reached by
	/// SetPosition with no walk.
	/// </summary>
	private IEnumerator OnEnterCastle(StarFesCastle.RoutineParam param)
	{
		Vector3 basePos = decoparts.transform.localPosition;
		StarFesCastle deco = decoparts as StarFesCastle;

		GotoWalkLinerNoNormalize(param.inPoints[0]+basePos);
		yield return null;
		SetDirection(true);
		WaitForSecondWithRequestingAbort(0.8f);
		yield return null;
		deco.OpenDoor();
		WaitForSecondWithRequestingAbort(0.2f);
		yield return null;
		GotoWalkLinerNoNormalize(param.inPoints[1]+basePos, (TapReactionContext)null, 1.5f); // normal speed = 0.8
		yield return null;
		GotoWalkLinerNoNormalize(param.inPoints[2]+basePos, (TapReactionContext)null, 1.5f); // normal speed = 0.8
		yield return null;
		deco.CloseDoor();
		SetPosition(param.inPoints[3]+basePos);

		// 登場エフェクト
		RunAsyncAndBlockedResume(OnLighting(param.waitTime, 1f, 0f));
		yield return null;

		// 退場
		SetPosition(param.outPoints[0]+basePos);
		yield return null;
		deco.OpenDoor();
		GotoWalkLinerNoNormalize(param.outPoints[1]+basePos);
		yield return null;
		SetPosition(param.outPoints[2]+basePos);
		GotoWalkLinerNoNormalize(param.outPoints[3]+basePos);
		yield return null;
		deco.CloseDoor();
	}

	/// <summary>
	/// Needs four inPoints and one outPoints entry. The climb jump faces back and the exit jump
	/// faces front. In both jumps the callback sets the target depth once the flight turns.
	/// </summary>
	private IEnumerator OnClimbCastle(StarFesCastle.RoutineParam param)
	{
		Vector3 basePos = decoparts.transform.localPosition;
		
		// 登場
		GotoWalkLinerNoNormalize(param.inPoints[0]+basePos);
		yield return null;
		RunAsyncAndBlockedResume(
			JumpToPoint(
				param.inPoints[1]+basePos,
				false,
				null,
				()=>
				{
					Vector3 convertedPos = GetPosition();
					SetPosition(new Vector3(convertedPos.x, convertedPos.y, param.inPoints[1].z+basePos.z));
				})
			);
		yield return null;
		SetPosition(param.inPoints[2]+basePos);
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.Glad, false);
		WaitForSecondWithRequestingAbort(animeManager.GetAnimeLength(CharaAnime.Glad));
		yield return null;
		GotoWalkLinerNoNormalize(param.inPoints[3]+basePos);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait, false);
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sing, false);
		WaitForSecondWithRequestingAbort(param.waitTime);
		yield return null;

		// 退場
		RunAsyncAndBlockedResume(
			JumpToPoint(
				param.outPoints[0]+basePos,
				true,
				null,
				()=>
				{
					Vector3 convertedPos = GetPosition();
					SetPosition(new Vector3(convertedPos.x, convertedPos.y, param.outPoints[0].z+basePos.z));					
				})
			);
		yield return null;
	}

	// 非同期部分
	private IEnumerator OnLighting(float totalTime, float startTime, float endTime)
	{
		// After an idle lead-in of startTime, blinks the lamp in 5 s cycles: 0.5 s fade in, 2 s
		// on, 0.5 s fade out and 2 s off. It then hides the lamp and waits endTime.
		StarFesCastle deco = decoparts as StarFesCastle;

		if ( startTime > 0f )
		{
			WaitForSecondWithRequestingAbort(startTime);
			yield return null;
		}

		float time = totalTime - (startTime + endTime);

		float dt = 0;
		float alpha = 0;

		float startTime_ = 0.5f;
		float endTime_ = 0.5f;
		float waitTime__ = 2f;
		// Counts the whole cycles that fit. OnEnterCastle with waitTime 12 leaves time = 11, so
		// loopCount = (int)(11 / 5) = 2. Once those are done, the lamp stays off until time runs
		// out.
		int loopCount = (int)(time / (startTime_ + endTime_ + waitTime__ * 2));
		int mode = 0;

		deco.SetLump(true);
		while (time > 0f)
		{
			if (loopCount > 0){
				switch(mode)
				{
					case 0: // light off → on
					{
						// Linear ramp: at dt = 0.25 alpha is 0.5. dt restarts at 0 on each mode
						// change.
						alpha = 1f / startTime_ * dt;
						if (dt >= startTime_ )
						{
							alpha = 1f;
							mode = 1;
							dt = 0f;
						}
						deco.SetLumpAlpha(alpha);
					}
						break;
						
					case 1: // wait on
					{
						if (dt >= waitTime__)
						{
							// Hold serves both the on and the off phase. alpha shows which one
							// ended, so on goes to fade out and off goes to fade in.
							if (alpha > 0f ) mode = 2;
							else mode = 0;
							dt = 0f;
						}
					}
						break;
					
					case 2: // light on → off
					{
						alpha = 1f - 1f / endTime_ * dt;
						if (dt >= endTime_ )
						{
							alpha = 0f;
							mode = 1;
							dt = 0f;
							loopCount--;
						}
						deco.SetLumpAlpha(alpha);
					}
						break;
				}
			}
			
		    yield return null;
			
			time = time - Time.deltaTime;
		    dt = dt + Time.deltaTime;
		}

		deco.SetLump(false);
		
		if (endTime >= 0f)
		{
			WaitForSecondWithRequestingAbort(endTime);
			yield return null;
		}
	}

	private IEnumerator JumpToPoint(Vector3 pos, bool isFront = true, Action _onJump = null, Action _onReverseY = null, Action _onLand = null)
	{
		SetDirection(false);
		if (isFront)
		{
			character.SetFront();
		}
		else
		{
			character.SetBack();
		}

		animeManager.Play(CharaAnime.Jump1);
		
		// ジャンプモーションが完了するまで待つ
		while (animeManager.IsPlaying())
		{
			yield return null;
		}

		// 内部通知
		if (_onJump != null) _onJump();

		// ジャンプ軌道計算
		var bezier = new Bezier2(GetPosition(), (GetPosition() + pos) * 0.5f + Character.JumpVector * 2, pos);

		// The curve runs from the current position to pos through a control point two
		// Character.JumpVector steps off their midpoint.
		animeManager.SetActiveShadow(false);
		
		SetDirection(false);
		if (isFront)
		{
			character.SetFront();
		}
		else
		{
			character.SetBack();
		}

		animeManager.Play(CharaAnime.Jump2);
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0;
		
		// 上下移動判定
		bool isFirst = true;
		Vector3 prevMove = Vector3.zero;
		Vector3 prevPos = GetPosition();							

		while(animeManager.IsPlaying())
		{
			Vector3 curPos = bezier.GetPointAtTime(Mathf.Clamp01(t / time));
			Vector3 curMove = curPos - prevPos;
			// Only x and y follow the curve. z keeps its start value until _onReverseY or the
			// final SetPosition changes it.
			SetPosition(new Vector3(curPos.x, curPos.y, GetPosition().z));

			// 上下切り替わり判定
			if (isFirst)
			{
				// The first frame has no earlier step to compare. After that, _onReverseY fires
				// whenever the vertical step's sign differs from a nonzero previous sign, as at
				// the top of the arc, and again on any later change.
				isFirst = false;
			}
			else if (GetSign(prevMove.y) != 0 && GetSign(curMove.y) != GetSign(prevMove.y))
			{
				if (_onReverseY != null) _onReverseY();
			}

			// 座標指定に戻す
			prevPos = curPos;
			prevMove = curMove;

			yield return null;
			t = t + Time.deltaTime;
		}
		
		// 最終位置を決め打ち
		SetPosition(bezier.GetPointAtTime(1));
		
		// 内部通知
		if (_onLand != null) _onLand();

		// 影を戻す
		animeManager.SetActiveShadow(true);		
		
		SetDirection(false);
		if (isFront)
		{
			character.SetFront();
		}
		else
		{
			character.SetBack();
		}

		animeManager.Play(CharaAnime.Jump3);
		
		// ジャンプモーションが完了するまで待つ
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
	}

	// Convert -1, 1
	private int GetSign(float value)
	{
		// Gives 1, 0 or -1: for -0.3 it is 0 - 1 = -1, and for 0 both tests are false.
		return (Convert.ToInt32(value > 0) - Convert.ToInt32(value < 0));
	}
}
