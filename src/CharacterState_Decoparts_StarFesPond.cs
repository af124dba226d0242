/*
 * Moves a character across a StarFesPond decoration by jumps. After walking to the first jump
 * point, it either rides the boat or hops along the edge, as chosen by param.actionType.
 * DecopartsRoutine shifts every jump point by the decoration's position in place, so OnActBoat and
 * OnActEdge use the points as given. JumpToPoint flies each jump on a curve, with takeoff and
 * landing callbacks that the boat path uses for the boat animation and splash.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterState_Decoparts_StarFesPond : CharacterState_DecopartsBase
{
	private StarFesPond.RoutineParam param = null;

	public CharacterState_Decoparts_StarFesPond(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarFesPond)
	{
	}
	
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && param != null)
		{
			(decoparts as StarFesPond).Finish(param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (StarFesPond.RoutineParam)_param;

		Vector3 basePosition = decoparts.transform.localPosition;
		for (int i = 0; i < param.jumpPoints.Count; i++)
		{
			// Changes the parameter's own list, not a copy.
			param.jumpPoints[i] = param.jumpPoints[i] + basePosition;
		}

		// Needs at least two points and two wait times. With fewer, the routine logs an error and
		// ends after the shift above.
		if (param.jumpPoints.Count <= 1 || param.jumpWaitTimes.Length <= 1)
		{
			Debug.LogError("jumpPoints.Count <= 1");
			yield break;			
		}
		
		character.SetFront();
		SetDirection(false);
		GotoWalkLinerNoNormalize(param.jumpPoints[0]);
		yield return null;
		
		if (param.jumpWaitTimes[0] > 0)
		{
			WaitForSecondWithRequestingAbort(param.jumpWaitTimes[0]);
		}

		switch (param.actionType)
		{
			case StarFesPond.ActionType.BOAT :
			{
				RunAsyncAndBlockedResume(OnActBoat(param));
				yield return null;
			}break;
				
			case StarFesPond.ActionType.STEP_EDGE :
			{
				RunAsyncAndBlockedResume(OnActEdge(param));
				yield return null;
			}break;
				
			default :
			{
				Debug.LogError("Unknown Action Type! type = " + param.actionType);
			}break;
		}
	}
	
	/// <summary>
	/// Jumps onto the boat at jumpPoints[1] and sinks 0.5 into a seat over the Sitdown length. It
	/// rides for jumpWaitTimes[1] seconds, then jumps to jumpPoints[2]. ElementAtOrDefault gives
	/// Vector3.zero for a missing index.
	/// </summary>
	private IEnumerator OnActBoat(StarFesPond.RoutineParam param)
	{
		float t = 0f;
		StarFesPond pond = decoparts as StarFesPond;
		
		// 船に乗る
		RunAsyncAndBlockedResume(
			JumpToPoint(
				param.jumpPoints.ElementAtOrDefault(1),
				true,
				true,
				null,
				()=>
				{
	 				pond.PlayBoatAnim(StarFesPond.BoatAnimType.LANDING);
					pond.PlaySplash();
					// Runs after JumpToPoint turns the shadow back on, so the shadow stays hidden
					// while seated.
					animeManager.SetActiveShadow(false);
				})
		);
		yield return null;

		// 座る
		SetDirection(false);
		animeManager.Play(CharaAnime.Sitdown);
		float sitTime = animeManager.GetAnimeLength(CharaAnime.Sitdown);
		Vector3 basePos = GetPosition();
		while (t < sitTime)
		{
			// Linear descent: halfway through Sitdown the character is 0.25 below basePos.
			SetPosition(basePos - Vector3.up * (t / sitTime) * 0.5f);
			yield return null;
			t = t + Time.deltaTime;
		}
		animeManager.Play(CharaAnime.Sit);
		SetPosition(basePos - Vector3.up * 0.5f);
		yield return null;

		// 待機
		Vector3 boatBasePos = pond.GetBoatTrans().localPosition;
		Vector3 charaBasePos = GetPosition();
		pond.StopBoatAnim();
		pond.PlayBoatAnim(StarFesPond.BoatAnimType.STAY);
		for (float waitTime = param.jumpWaitTimes.ElementAtOrDefault(1); waitTime > 0; waitTime = waitTime - Time.deltaTime)
		{
			// Adds the boat's movement since the wait began, so the sitter moves with the STAY
			// animation.
			SetPosition(charaBasePos + (pond.GetBoatTrans().localPosition - boatBasePos));
			yield return null;
		}
		
		pond.StopBoatAnim();		
		// Undoes the 0.5 seat offset before jumping off.
		SetPosition(GetPosition() + Vector3.up * 0.5f);
		
		// 降りる
		RunAsyncAndBlockedResume(
			JumpToPoint(
				param.jumpPoints.ElementAtOrDefault(2),
				false,
				false,
				()=>{
					// Passed as _onJump, so the boat reacts and splashes at takeoff rather than at
					// landing.
					pond.PlayBoatAnim(StarFesPond.BoatAnimType.LANDING);
					pond.PlaySplash();
				})
			);
		yield return null;
	}

	/// <summary>
	/// Jumps to each point after the first and waits its matching time. A missing wait time reads
	/// as 0 and skips the wait, so three points with waits [1, 2] give: jump to point 1, wait 2,
	/// jump to point 2.
	/// </summary>
	private IEnumerator OnActEdge(StarFesPond.RoutineParam param)
	{
		for (int i = 1; i < param.jumpPoints.Count; i++)
		{
			Vector3 pos = param.jumpPoints.ElementAtOrDefault(i);
			RunAsyncAndBlockedResume(JumpToPoint(pos));
			yield return null;

			float waitTime = param.jumpWaitTimes.ElementAtOrDefault(i);
			if (waitTime > 0)
			{
				WaitForSecondWithRequestingAbort(waitTime);
				yield return null;
			}
		}
	}

	#region utils

	/// <summary>
	/// Unlike the castle version, this follows the curve on all three axes and calls _onLand after
	/// the shadow is restored.
	/// </summary>
	private IEnumerator JumpToPoint(Vector3 pos, bool isFront = true, bool isReverse = false, System.Action _onJump = null, System.Action _onLand = null)
	{
		SetDirection(isReverse);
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
		
		animeManager.SetActiveShadow(false);
		
		SetDirection(isReverse);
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
		
		while(animeManager.IsPlaying())
		{
			SetPosition(bezier.GetPointAtTime(Mathf.Clamp01(t / time)));
			yield return null;
			t = t + Time.deltaTime;
		}
		
		// 最終位置を決め打ち
		SetPosition(bezier.GetPointAtTime(1));
		
		// 影を戻す
		animeManager.SetActiveShadow(true);		
		
		// 内部通知
		if (_onLand != null) _onLand();
		
		SetDirection(isReverse);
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

	#endregion // utils
}
