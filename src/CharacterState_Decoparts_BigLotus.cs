/*
 * Moves a character onto a BigLotus decopart and back. DecopartsRoutine first goes to a point
 * partway between the entry and action points. It then reaches the action point by one of three
 * action types: Sit slides there, Jump hops via jumpPoint, and Dive follows an arc. After sitting
 * for a random time it rises toward middlePosition and walks back to the entry point. routineParam
 * is a field so OnFinished and OnDecopartsMoving can call Finish with its useFlag, which they skip
 * if the routine never stored it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 蓮デカパーツ
/// </summary>
public class CharacterState_Decoparts_BigLotus : CharacterState_DecopartsBase
{
	private BigLotus.RoutineParam routineParam;

	public CharacterState_Decoparts_BigLotus(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BigLotus)
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			(decoparts as BigLotus).Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// デカパーツが動くときの挙動
	/// </summary>
	/// <returns></returns>

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			(decoparts as BigLotus).Finish(routineParam.useFlag);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());	//参照先処理を実行

		yield return null;
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <returns></returns>

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		//パラメータを取得
		routineParam = (BigLotus.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		var lotus = decoparts.GetComponent<BigLotus>();

		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;

		// actionStartTiming is the fraction of the way from entry to action point; e.g. entry x 0,
		// action x 10 and 0.3 give a middle x of 3.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

		KeepGotoNoNormalize(middlePosition);

		yield return null;

		//アクションタイプによって挙動を分ける
		if (routineParam.actionType == BigLotus.ActionType.Sit)
		{
			//蓮の葉に雨粒のアニメーションを流し始める
			lotus.PlayRainDropAnimation();

			//座る向きを指定
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right);

			//向きを指定する
			character.Direction = sitDirection;

			//しゃがみアニメを再生
			animeManager.Play(CharaAnime.Sitdown);

			//指定アニメーション時間で座る場所まで移動する
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				// Vector3.Lerp clamps its fraction at 1, so the frame where t passes time lands
				// exactly on toPosition; a zero actionTime skips the loop and the snap after the
				// branches places it there.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			//座るアニメーションに切り替え
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else if (routineParam.actionType == BigLotus.ActionType.Jump)
		{
			//落ちに行くジャンプ座標
			Vector3 jumpPosition = basePosition + routineParam.jumpPoint;

			//中継地点に立ち上がったモーションで移動
			SetLookDirection(jumpPosition);
			PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

			yield return null;

			//向きを戻す
			SetDirection(true);

			//座る向きを指定
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right);

			//向きを指定する
			character.Direction = sitDirection;

			//しゃがみモーション、着地
			PlayAnimeAndMoveAsync(CharaAnime.Sitdown, basePosition + routineParam.actionPoint);

			yield return null;

			//蓮の葉に雨粒のアニメーションを流し始める
			lotus.PlayRainDropAnimation();
		}
		else if (routineParam.actionType == BigLotus.ActionType.Dive)
		{
			//着地地点の方向を向く
			SetLookDirection(toPosition);

			// The control point is the midpoint raised by JumpVector times diveJumpHeight, so a
			// larger height gives a higher arc.
			var bezier = new Bezier2(	middlePosition,	//開始
				(toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight,	//中間点
				toPosition);	//終点

			//助走アニメ
			PlayAnimeAsync(CharaAnime.Jump1, false);	//下を向く前にだす

			yield return null;

			//立ちアニメ(向きはまだ下を向かない
			animeManager.Play(CharaAnime.Jump2);

			//中間点から移動先まで
			{
				float t = 0f;
				float time = routineParam.actionTime;
				bool switchAnime = false;

				while (t < time)
				{
					t += Time.deltaTime;
					// time01 drives both the curve and the anime switch; e.g. actionTime 2 and
					// action2StartTiming 0.5 switch to Dive once more than 1 second has passed,
					// and switchAnime stops it restarting every frame.
					float time01 = Mathf.Clamp01(t / time);

					//アニメーション開始タイミングを指定する(1.0が最後)
					if (!switchAnime && time01 > routineParam.action2StartTiming)
					{
						//下を向いて飛び込むアニメ
						animeManager.Play(CharaAnime.Dive);

						switchAnime = true;
					}

					SetPosition(bezier.GetPointAtTime(time01));
					yield return null;
				}
			}

			//着水しぶきを上げるパーティクルを出す
			if (lotus != null)
			{
				lotus.EmmitDustParticle();
			}

			// Replaces the stand-up target, so after a dive the character rises toward entry point
			// plus diveLandingOffset instead of the original middle point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// Every action type, and any unlisted one, ends exactly on the action point before
		// sitting.
		SetPosition(toPosition);

		//指定時間座る
		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));

		yield return null;

		//向きを移動元へ変える
		SetLookDirectionLR(fromPosition);

		//立ち上がるアニメーションを指定
		animeManager.Play(CharaAnime.Situp);

		//指定アニメーション時間で中間点まで移動する
		{
			float t = 0f;
			float time = routineParam.situpTime;
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}
		}

		SetPosition(middlePosition);

		//通常移動で開始位置まで移動する
		GotoWalkLinerNoNormalize(fromPosition);

		yield return null;
	}
}
