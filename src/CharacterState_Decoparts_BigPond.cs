/*
 * Takes a character across a BigPond decopart by chained jumps. DecopartsRoutine turns every
 * parameter offset into a point relative to the part and runs to the jump start. With isSit, it
 * jumps to the landing point, sits, and jumps on to the finish point; otherwise it hops through
 * the three jump points to the finish point. Both paths end by walking to the exit point. Each hop
 * repeats one pattern: a Jump1 run-up, Jump2 while the position follows a Bezier2 arc, a snap to
 * the arc's end, and a Jump3 landing. routineParam is a field so OnFinished and OnDecopartsMoving
 * can call Finish with its useFlag once the routine has begun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 池デカパーツ
/// </summary>
public class CharacterState_Decoparts_BigPond : CharacterState_DecopartsBase
{
	private BigPond.RoutineParam routineParam;

	private Vector3 defaultPosition = Vector3.zero;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <returns></returns>
	public CharacterState_Decoparts_BigPond(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BigPond)
	{}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null && routineParam != null)
		{
			(decoparts as BigPond).Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// デカパーツが動くときの挙動
	/// </summary>
	/// <returns></returns>

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());	//参照先処理を実行

		playing = false;

		if (decoparts != null && routineParam != null)
		{
			(decoparts as BigPond).Finish(routineParam.useFlag);
		}

		yield return null;
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <returns></returns>

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (BigPond.RoutineParam)param_;

		var bigpond   = (BigPond)decoparts;

		defaultPosition = GetPosition();	//現在の位置を保存

		Vector3 jumpStartPoint   = decoparts.transform.localPosition + routineParam.jumpStartPoint;	//ジャンプ開始地点を取得

		// routineParam.jumpPoint must hold at least three entries, each an offset from the part's
		// local position.
		Vector3[] jumpPoint = new Vector3[3] {
			decoparts.transform.localPosition + routineParam.jumpPoint[0],
			decoparts.transform.localPosition + routineParam.jumpPoint[1],
			decoparts.transform.localPosition + routineParam.jumpPoint[2],
		};

		Vector3 jumpFinishPoint  = decoparts.transform.localPosition + routineParam.jumpFinishPoint;	//ジャンプ着地地点を取得

		Vector3 exitPosition     = decoparts.transform.localPosition + routineParam.exitPoint;	//退場位置を取得
		Vector3 sitPosition      = decoparts.transform.localPosition + routineParam.sitPoint;		//座る位置を取得

		Vector3 landingPosition  = decoparts.transform.localPosition + routineParam.landingPoint;	//着地地点を取得

		playing = true;

		GotoRunningLinerNoNormalize(jumpStartPoint);										//開始地点まで移動

		yield return null;

		//座る場合＝３ステップジャンプではない。
		if (routineParam.isSit)
		{
			//座りたい座標
			var bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + landingPosition) * 0.5f + Character.JumpVector * 2f, landingPosition);

			// 向きを指定する
			SetDirection(false);
			// SetDirection(false) followed by SetFront is repeated before each anime in every hop
			// of both paths.
			character.SetFront();

			//ジャンプ助走アニメーション(1)
			animeManager.Play(CharaAnime.Jump1);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				// The run-up is waited out frame by frame until IsPlaying reports false.
				yield return null;
			}

			// 向きを指定する
			SetDirection(false);
			character.SetFront();

			/**
			 * 蓮の葉を踏む処理（後方）
			 **/
			//ジャンプアニメーション
			animeManager.SetActiveShadow(false);
			// The shadow stays off from the first flight until the final landing, where it is
			// turned back on.
			animeManager.Play(CharaAnime.Jump2);

			//アニメーション時間
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

			//制限時間
			float t = 0;

			//まだアニメーションが続く場合は再生する
			while (animeManager.IsPlaying())
			{
				// Flight length follows the anime, not t: with a 0.5 s Jump2, t of 0.25 gives the
				// arc's midpoint. Clamp01 holds the end if the anime runs longer, and the snap
				// after the loop covers an anime that stops early.
				float time01 = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(time01));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier.GetPointAtTime(1f));

			//下を向いた状態で着地
			bigpond.LandingAnimation();

			//水面の波紋を広げる
			bigpond.PlayRipple();

			//下を向いた状態でのジャンプ着地アニメーション
			SetDirection(false);
			character.SetFront();

			animeManager.Play(CharaAnime.Jump3);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			// Sitting happens at sitPosition, a separate point from where the jump landed.
			animeManager.PlayLoop(CharaAnime.Sit);	//座るアニメーション再生

			SetPosition(sitPosition);				//座る位置にワープ移動させる

			//座る時間分だけ待ち時間を設ける

			float time_sit = Random.Range(routineParam.minSitTime, routineParam.maxSitTime);	//座る（待つ）時間を算出
			float t_sit = 0;

			// Counts frame time up to a random span between minSitTime and maxSitTime, then warps
			// back to the landing point for the next jump.
			while (time_sit > t_sit)
			{
				t_sit += Time.deltaTime;				//経過時間を進める
				yield return null;
			}

			SetPosition(landingPosition);			//着地地点にワープ移動


			/**
			 * 蓮の葉から野原に移る処理
			 **/
			 //着地地点から次の移動位置に向かって
			bezier = new Bezier2(landingPosition, (landingPosition + jumpFinishPoint) * 0.5f + Character.JumpVector * 2f, jumpFinishPoint);

			//ジャンプ準備の向きを下に向ける
			SetDirection(false);
			// The second jump runs from landingPosition to jumpFinishPoint, with the arc's control
			// point at their midpoint raised by twice JumpVector.
			character.SetFront();

			//ジャンプ助走アニメーション(1)
			animeManager.Play(CharaAnime.Jump1);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			//着地柱の蓮の葉モーション
			bigpond.LandingAnimation();

			//ジャンプアニメーションの成す角度を準備の向きを下に向ける
			SetDirection(false);
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			time = animeManager.GetAnimeLength(CharaAnime.Jump2);

			//制限時間
			t = 0;

			//まだアニメーションが続く場合は再生する
			while (animeManager.IsPlaying())
			{
				float time01 = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(time01));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier.GetPointAtTime(1f));

			//下を向いた状態で着地
			SetDirection(false);
			character.SetFront();

			// The shadow returns with the sit path's final landing.
			animeManager.SetActiveShadow(true);
			animeManager.Play(CharaAnime.Jump3);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		//通常移動経路を使っている＝３ステップジャンプになる。
		else
		{
			/**
			 * 3ステップジャンプ
			 **/

			//ジャンプステップ１
			//開始地点からジャンプステップ１にむかって
			var bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + jumpPoint[0]) * 0.5f + Character.JumpVector * 2f, jumpPoint[0]);

			//ジャンプ助走アニメーション(1)
			SetDirection(false);
			// Hop one of four, from jumpStartPoint to jumpPoint[0]. The next hops chain [0] to
			// [1], [1] to [2], and [2] to jumpFinishPoint. Each control point is the midpoint plus
			// 2 × JumpVector; e.g. ends at x 0 and x 4 put it at x 2, lifted by twice JumpVector.
			character.SetFront();

			//ジャンプ助走アニメーション(1)
			animeManager.Play(CharaAnime.Jump1);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			//下を向いた状態でのジャンプアニメーション
			SetDirection(false);
			character.SetFront();

			// As in the sit path, the shadow is hidden for the flights and restored only at the
			// last landing.
			animeManager.SetActiveShadow(false);
			animeManager.Play(CharaAnime.Jump2);

			//アニメーション時間
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

			//制限時間
			float t = 0;

			//まだアニメーションが続く場合は再生する
			while (animeManager.IsPlaying())
			{
				float time01 = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(time01));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier.GetPointAtTime(1f));

			SetDirection(false);
			character.SetFront();

			//ジャンプ3ステップアニメーション
			animeManager.Play(CharaAnime.Jump3);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			/**
			* ジャンプステップ２に向かって
			*/
			bezier = new Bezier2(jumpPoint[0], (jumpPoint[0] + jumpPoint[1]) * 0.5f + Character.JumpVector * 2f, jumpPoint[1]);

			//ジャンプ助走アニメーション(1)
			SetDirection(false);
			character.SetFront();

			//ジャンプ助走アニメーション(1)
			animeManager.Play(CharaAnime.Jump1);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			//下を向いた状態でのジャンプアニメーション
			SetDirection(false);
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			time = animeManager.GetAnimeLength(CharaAnime.Jump2);

			//制限時間
			t = 0;

			//まだアニメーションが続く場合は再生する
			while (animeManager.IsPlaying())
			{
				float time01 = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(time01));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier.GetPointAtTime(1f));

			//下を向いた状態で着地
			SetDirection(false);
			character.SetFront();

			//ジャンプ3ステップアニメーション
			animeManager.Play(CharaAnime.Jump3);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			/**
			* ジャンプステップ3に向かって
			*/
			bezier = new Bezier2(jumpPoint[1], (jumpPoint[1] + jumpPoint[2]) * 0.5f + Character.JumpVector * 2f, jumpPoint[2]);

			//ジャンプ助走アニメーション(1)
			SetDirection(false);
			character.SetFront();

			//ジャンプ助走アニメーション(1)
			animeManager.Play(CharaAnime.Jump1);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			//下を向いた状態でのジャンプアニメーション
			SetDirection(false);
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			//アニメーション時間
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);

			//制限時間
			t = 0;

			//まだアニメーションが続く場合は再生する
			while (animeManager.IsPlaying())
			{
				float time01 = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(time01));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier.GetPointAtTime(1f));

			//下を向いた状態で着地
			SetDirection(false);
			character.SetFront();

			//ジャンプ3ステップアニメーション
			animeManager.Play(CharaAnime.Jump3);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			/**
			* ジャンプステップ４（着地）
			*/
			bezier = new Bezier2(jumpPoint[2], (jumpPoint[2] + jumpFinishPoint) * 0.5f + Character.JumpVector * 2f, jumpFinishPoint);

			//ジャンプ助走アニメーション(1)
			SetDirection(false);
			character.SetFront();

			//ジャンプ助走アニメーション(1)
			animeManager.Play(CharaAnime.Jump1);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			//下を向いた状態でのジャンプアニメーション
			SetDirection(false);
			character.SetFront();

			animeManager.Play(CharaAnime.Jump2);

			//アニメーション時間
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);

			//制限時間
			t = 0;

			//まだアニメーションが続く場合は再生する
			while (animeManager.IsPlaying())
			{
				float time01 = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(time01));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier.GetPointAtTime(1f));

			//下を向いた状態で着地
			SetDirection(false);
			character.SetFront();
			// The shadow comes back only on the fourth landing, at jumpFinishPoint.
			animeManager.SetActiveShadow(true);

			//ジャンプ3ステップアニメーション
			animeManager.Play(CharaAnime.Jump3);

			//アニメーションが終わるの待つ
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}

		// Both paths end here with the walk to the exit point as the routine's last step.
		GotoWalkLinerNoNormalize(exitPosition);									//退場位置まで移動
	}
}
