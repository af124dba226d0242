/*
 * Drives a character through a ball-pool decoration. DecopartsRoutine turns the
 * BallPool.RoutineParam offsets into positions around the decoration, then runs either a Jump or a
 * Dive sequence, followed by a shared jump-out arc to the exit. Each stage yields once per frame
 * while the anime manager reports playing, and moves the character along Bezier2 curves sampled by
 * elapsed time. The playing flag, the shadow and BallPool.Finish are reset both at the end of the
 * routine and in OnDecopartsMoving. defaultPosition is captured when the routine starts and is
 * OnFinished's walk-back target.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;

public class CharacterState_Decoparts_BallPool : CharacterState_DecopartsBase
{
	/// <summary>
	/// Start position of the routine; it is still Vector3.zero if OnFinished runs before
	/// DecopartsRoutine sets it.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_BallPool(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BallPool)
	{
	}

	public override void OnFinished()
	{
		// 出口へ移動しながら通常モードへ移行
		GotoWalkLiner(defaultPosition);
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// ギブしてもオブジェクトを消せないので１アニメーション完了まで待つ必要あり
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (decoparts != null)
		{
			// The jump sequences hide the shadow, so it is turned back on before the decoration is
			// finished.
			animeManager.SetActiveShadow(true);
			((BallPool)decoparts).Finish();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		BallPool.RoutineParam routineParam = (BallPool.RoutineParam)param_;
		// Captured before any movement so that OnFinished can walk the character back here.
		defaultPosition = GetPosition();
		Vector3 basePosition = decoparts.transform.localPosition;

		// Every param point is an offset from the decoration's local position, e.g. base (2,0,0)
		// plus entryPoint (-1,1,0) gives (1,1,0).
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;
		Vector3 particlePosition = basePosition + routineParam.particlePoint;

		playing = true;
		// Passing true takes the entering branch: back-facing, with the left or right side picked
		// from objManager.HasTurned.
		UpdateCharacterDivision(true);

		if (routineParam.actionType == BallPool.ActionType.Jump) {
			int jumpCountMax = routineParam.jumpCountMax;
			int jumpCountMin = routineParam.jumpCountMin;
			int termCountMax = routineParam.termCountMax;
			int termCountMin = routineParam.termCountMin;


			// ジャンプ開始位置へ飛び込むような軌跡で移動

			Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + jumpPosition) * 0.5f + Character.JumpVector * 2f, jumpPosition);
			// The curve built above runs from entryPosition to jumpPosition, with the midpoint
			// raised by twice Character.JumpVector as its control point, so the path arcs upward.
			SetLookDirection(jumpPosition);

			character.SetBack();
			animeManager.Play(CharaAnime.Jump1);
			animeManager.SetActiveShadow(false);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}

			// ジャンプ開始
			SetLookDirection(jumpPosition);
			animeManager.Play(CharaAnime.Jump2);
			// rate is elapsed time over the clip length, clamped to 0..1; with a 0.5 s clip, 0.25
			// s gives rate 0.5. t grows after SetPosition, so the first frame sits at the start
			// point.
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0f;
			while (animeManager.IsPlaying())
			{
				float rate = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(rate));
				t += Time.deltaTime;
				yield return null;
			}
			// プール上昇波紋
			((BallPool)decoparts).PlaySE();
			CreateParticle(routineParam.particle, particlePosition);

			// プール上で動作
			SetDirection(false);
			character.SetFront();
			// Snaps exactly onto jumpPosition, because the last sampled rate may have stayed below
			// 1.
			SetPosition(jumpPosition);
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			character.SetFront();
			int term_count = 0;
			// Integer Random.Range excludes the max: min 2, max 4 gives 2 or 3 rest cycles, equal
			// values give min, and 0 skips the loop.
			int term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);

			// Both loops also stop on an abort request, which falls through to the jump-out.
			while (term_count < term_playCount && !RequestingAbort())
			{
				int count = 0;
				// Remembers which jump has already rippled, because frame 6 can stay current over
				// several updates; without this the sound and particle would repeat within one
				// jump.
				int lastRippleCount = -1;
				int playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
				while (count < playCount && !RequestingAbort())
				{
					SetDirection(false);
					character.SetFront();
					animeManager.Play(CharaAnime.GladMute);
					exSpriteAnimation anime = animeManager.exSpriteAnime;
					while (animeManager.IsPlaying())
					{
						if (anime.GetCurFrameIndex() == 6 && lastRippleCount != count)
						{
							((BallPool)decoparts).PlaySE();
							CreateParticle(routineParam.particle, particlePosition);
							lastRippleCount = count;
						}
						yield return null;
					}
					++count;
					yield return null;
				}
				// 休憩
				animeManager.Play(CharaAnime.Wait);
				while (animeManager.IsPlaying())
				{
					yield return null;
				}

				++term_count;
				yield return null;
			}
			yield return null;
		} else if (routineParam.actionType == BallPool.ActionType.Dive) {

			Vector3 fromPosition = basePosition + routineParam.entryPoint;
			Vector3 toPosition = basePosition + routineParam.actionPoint;
			// The dive starts part-way along the line from entry to actionPoint; e.g.
			// actionStartTiming 0.3 starts 30% of the way along.
			Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
			SetLookDirection(toPosition);
			character.SetBack();
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
			PlayAnimeAsync(CharaAnime.Jump1);			
			animeManager.SetActiveShadow(false);
			yield return null;

			animeManager.Play(CharaAnime.Jump2);
			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;

			// This arc is timed by actionTime, not by the clip length. Once rate passes
			// action2StartTiming, the Dive clip replaces Jump2, and switchAnime keeps that to one
			// switch.
			while (t < time) {
				t += Time.deltaTime;
				float rate = Mathf.Clamp01(t / time);

				if (!switchAnime && rate > routineParam.action2StartTiming) {
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				SetPosition(bezier.GetPointAtTime(rate));

				yield return null;
			}
			// 水面波紋SE
			((BallPool)decoparts).PlaySE();
			CreateParticle(routineParam.particle, particlePosition);
			middlePosition = fromPosition + routineParam.diveLandingOffset;
			SetPosition(toPosition);
			// Float Random.Range picks a sit time between minSitTime and maxSitTime, both ends
			// included.
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;

			// Only the left or right facing is turned back toward fromPosition before Tumble2
			// plays.
			SetLookDirectionLR(fromPosition);
			animeManager.Play(CharaAnime.Tumble2);
			yield return null;
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			character.SetFront();

		}
		////// JUMP-OUT

		Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
		// The jump-out arc starts from jumpPosition after either branch, with the same
		// raised-midpoint control point as the entry jump.
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}

		// ジャンプ開始
		animeManager.Play(CharaAnime.Jump2);
		float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t_a = 0f;
		while (animeManager.IsPlaying())
		{
			float rate = Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(rate));
			t_a += Time.deltaTime;
			yield return null;
		}
		animeManager.SetActiveShadow(true);
		// イベント終了処理
		playing = false;
		// decoparts is null-checked here just as in OnDecopartsMoving, which applies the same
		// cleanup.
		if (decoparts != null)
		{
			((BallPool)decoparts).Finish();
		}
		// ルーチン終了
		// 出口へ移動しながら通常モードへ移行
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;

	}

	/// <summary>
	/// Spawns a copy of the prefab under the decoration at the given world position. It then
	/// overrides only the local z with -0.1, keeping the resulting local x and y, and activates the
	/// object after it is placed.
	/// </summary>
	private void CreateParticle(GameObject particle, Vector3 pos) {
		GameObject particleObject = UnityEngine.Object.Instantiate(particle);
		particleObject.SetParent(decoparts.transform);
		particleObject.transform.position = pos;

		Vector3 particleLocalPos = particleObject.transform.localPosition;
		particleObject.transform.localPosition = new Vector3(particleLocalPos.x, particleLocalPos.y, -0.1f);
		particleObject.SetActive(true);
	}

	/// <summary>
	/// Entering means back-facing, turned right if objManager.HasTurned and left otherwise; leaving
	/// mirrors this with front-facing and the opposite side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom) {
		if (IsEnteringRoom) {
			character.SetBack();
			if (objManager.HasTurned) {
				character.SetRight();
			}
			else {
				character.SetLeft();
			}
		}
		else {
			character.SetFront();
			if (objManager.HasTurned) {
				character.SetLeft();
			}
			else {
				character.SetRight();
			}
		}
	}
}
