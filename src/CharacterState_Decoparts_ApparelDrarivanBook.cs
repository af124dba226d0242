/*
 * Drives a character through a chain of scripted actions on an ApparelDrarivanBook part, one
 * action at a time. DecopartsRoutine takes the starting RoutineParam and runs the action routine
 * for its ActionType. When that routine returns, it adopts whatever ChangePrivateState has queued
 * in changeAction, changeRoutine and changeRoute, and it stops once END is adopted. Each action
 * routine places and poses the character, runs a timed or effect-gated sequence, calls
 * DecLockRefCount once, then idles until a change is queued. ChangePrivateState needs routineParam
 * and m_Decoparts already set by DecopartsRoutine, and a queued change takes effect only when the
 * running routine reaches its final idle loop.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ApparelDrarivanBook : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine fetches it from decoparts; ChangePrivateState and the
	/// action routines read entry points, route data, chest points and flags from it.
	/// </summary>
	private ApparelDrarivanBook m_Decoparts;
	/// <summary>
	/// DecopartsRoutine swaps this for changeRoutine on each adopted change. ChangePrivateState
	/// copies index and useFlag forward, so the slot index of the first param carries through every
	/// later one.
	/// </summary>
	private ApparelDrarivanBook.RoutineParam routineParam;      // 初期パラメータ
	private ApparelDrarivanBook.RouteParam routeParam;          // 行動用パラメータ
	/// <summary>
	/// The pending replacement built by ChangePrivateState. It is null when nothing is queued and
	/// is cleared as soon as DecopartsRoutine adopts it.
	/// </summary>
	private ApparelDrarivanBook.RoutineParam changeRoutine;     // 再生成時パラメータ
	private ApparelDrarivanBook.RouteParam changeRoute;         // 再生成時行動用パラメータ

	private ApparelDrarivanBook.ActionType actionType = ApparelDrarivanBook.ActionType.NUM;
	/// <summary>
	/// The queued next action, where NUM means nothing is pending. Every action routine's final
	/// idle loop polls it, and DecopartsRoutine resets it to NUM after adopting it.
	/// </summary>
	private ApparelDrarivanBook.ActionType changeAction = ApparelDrarivanBook.ActionType.NUM;

	/// <summary>
	/// Ignores param and resume; the starting parameters arrive later through DecopartsRoutine's
	/// param_.
	/// </summary>
	public CharacterState_Decoparts_ApparelDrarivanBook(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ApparelDrarivanBook)
	{

	}

	/// <summary>
	/// Hands the character back to the part through Finish, using the useFlag and slot index of the
	/// current routineParam. After any switches, that is the last adopted changeRoutine, whose
	/// fields were copied from the first param.
	/// </summary>
	public override void OnFinished()
	{
		// 影と姿勢を戻す
		RestoreShadow();


		if (decoparts != null)
		{
			// ルーチンパラメータnullはありえねぇんだけど。一応確認
			if(routineParam != null)
			{
				((ApparelDrarivanBook)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
			}
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// 影と姿勢を戻す
		RestoreShadow();

		if (decoparts != null)
		{
			// Scale and rotation of the part are reset before the base moving routine runs, so it
			// starts from a unit scale and zero rotation.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// 出現するまでは強制的に状態を持つ
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// Maps a season and the current slot index to an action. The index comes from routineParam, or
	/// is -1 without it. Season NUM, or an index outside 0 to 3, gives NUM. Any other season first
	/// gets WAIT, then PLANING, MEASUREMENT, CREATE and COMPLETION override it per index, and COVER
	/// keeps WAIT. Example: MEASUREMENT with index 1 gives MEASURE_SIT; COMPLETION gives
	/// COMPLETION_RIGHT for index 0 and COMPLETION_LEFT for 1 to 3.
	/// </summary>
	public ApparelDrarivanBook.ActionType GetSeasonAction(ApparelDrarivanBook.SEASON season)
	{
		ApparelDrarivanBook.ActionType action = ApparelDrarivanBook.ActionType.NUM;
		int index = -1;
		if (routineParam != null)
		{
			index = routineParam.index;
		}

		if (season != ApparelDrarivanBook.SEASON.NUM)
		{
			if(index == 0)
			{
				action = ApparelDrarivanBook.ActionType.WAIT;
			}

			if (index == 1)
			{
				action = ApparelDrarivanBook.ActionType.WAIT;
			}

			if (index == 2)
			{
				action = ApparelDrarivanBook.ActionType.WAIT;
			}

			if (index == 3)
			{
				action = ApparelDrarivanBook.ActionType.WAIT;
			}

			if (season == ApparelDrarivanBook.SEASON.COVER)
			{
				if (index == 0)
				{
					action = ApparelDrarivanBook.ActionType.WAIT;
				}

				if (index == 1)
				{
					action = ApparelDrarivanBook.ActionType.WAIT;
				}

				if (index == 2)
				{
					action = ApparelDrarivanBook.ActionType.WAIT;
				}

				if (index == 3)
				{
					action = ApparelDrarivanBook.ActionType.WAIT;
				}
			}

			// お題選択
			if (season == ApparelDrarivanBook.SEASON.PLANING)
			{
				if (index == 0)
				{
					action = ApparelDrarivanBook.ActionType.PLANING;
				}

				if (index == 1)
				{
					action = ApparelDrarivanBook.ActionType.PLANING;
				}

				if (index == 2)
				{
					action = ApparelDrarivanBook.ActionType.PLANING;
				}

				if (index == 3)
				{
					action = ApparelDrarivanBook.ActionType.PLANING;
				}
			}

			// 採寸
			if (season == ApparelDrarivanBook.SEASON.MEASUREMENT)
			{
				if (index == 0)
				{
					action = ApparelDrarivanBook.ActionType.MEASURE_CRAWL;
				}

				if (index == 1)
				{
					action = ApparelDrarivanBook.ActionType.MEASURE_SIT;
				}

				if (index == 2)
				{
					action = ApparelDrarivanBook.ActionType.MEASURE_FRONT;
				}

				if (index == 3)
				{
					action = ApparelDrarivanBook.ActionType.MEASURE_BACK;
				}
			}

			// 製作
			if (season == ApparelDrarivanBook.SEASON.CREATE)
			{
				if (index == 0)
				{
					action = ApparelDrarivanBook.ActionType.CREATE_POOL;
				}

				if (index == 1)
				{
					action = ApparelDrarivanBook.ActionType.CREATE_SLEEP;
				}

				if (index == 2)
				{
					action = ApparelDrarivanBook.ActionType.CREATE_CHEST;
				}

				if (index == 3)
				{
					action = ApparelDrarivanBook.ActionType.CREATE_TORSO;
				}
			}

			// 完成
			if (season == ApparelDrarivanBook.SEASON.COMPLETION)
			{
				if (index == 0)
				{
					action = ApparelDrarivanBook.ActionType.COMPLETION_RIGHT;
				}

				if (index == 1)
				{
					action = ApparelDrarivanBook.ActionType.COMPLETION_LEFT;
				}

				if (index == 2)
				{
					action = ApparelDrarivanBook.ActionType.COMPLETION_LEFT;
				}

				if (index == 3)
				{
					action = ApparelDrarivanBook.ActionType.COMPLETION_LEFT;
				}
			}
		}

		return action;
	}

	/// <summary>
	/// Queues the next action for DecopartsRoutine. An explicit type wins over the season mapping.
	/// With the default season NUM the mapping yields NUM, so only type counts. If both end up NUM,
	/// changeAction stays NUM and the loop never adopts the params built here. This needs an entry
	/// point that exists for routineParam.index.
	/// </summary>
	public void ChangePrivateState(ApparelDrarivanBook.ActionType type, ApparelDrarivanBook.SEASON season = ApparelDrarivanBook.SEASON.NUM)
	{
		changeAction = GetSeasonAction(season);

		// 再生成時行動用パラメータ
		if (type != ApparelDrarivanBook.ActionType.NUM)
		{
			changeAction = type;
		}

		ApparelDrarivanBook.RoutineParam rParam = new ApparelDrarivanBook.RoutineParam();
		// Route data is looked up for the chosen action and the same slot index, so the character
		// keeps its slot across actions.
		changeRoute = m_Decoparts.GetRouteParam(changeAction, routineParam.index);

		rParam.season = season;
		rParam.index = routineParam.index;
		rParam.useFlag = routineParam.useFlag;
		// The part's entry point for this slot is offset by the part's own local position.
		rParam.entryPoint = m_Decoparts.GetEntryPoints()[rParam.index] + m_Decoparts.transform.localPosition;
		rParam.actionType = changeAction;
		rParam.param = changeRoute;
		changeRoutine = rParam;
	}

	/// <summary>
	/// param_ must be a RoutineParam, and decoparts must carry an ApparelDrarivanBook component; each
	/// action routine relies on m_Decoparts being set here.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// 初期パラメータ
		routineParam = (ApparelDrarivanBook.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<ApparelDrarivanBook>();

		// An initial ActionType of NUM skips the loop and ends the routine at once. END, or a type
		// with no case, yields one frame per pass and repeats until a change is queued.
		ApparelDrarivanBook.ActionType type = routineParam.actionType;
		while (type != ApparelDrarivanBook.ActionType.NUM)
		{

			switch (type)
			{
				// Each case hands off to its action routine. The change check after the switch
				// relies on that routine having returned, and every action routine returns only
				// after changeAction is set.
				case ApparelDrarivanBook.ActionType.WAIT:
					{
						// 待機
						RunAsyncAndBlockedResume(WaitRoutine(routineParam, resumed));
						yield return null;
						break;
					}

				case ApparelDrarivanBook.ActionType.IN:
					{
						// 入る
						RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
						yield return null;
						break;
					}

				case ApparelDrarivanBook.ActionType.OUT:
					{
						// 出る
						RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
						yield return null;
						break;
					}

				case ApparelDrarivanBook.ActionType.EXIT:
					{
						// 出る
						RunAsyncAndBlockedResume(ExitRoutine(routineParam, resumed));
						yield return null;
						break;
					}

				case ApparelDrarivanBook.ActionType.PLANING:
					{
						// お題選択
						RunAsyncAndBlockedResume(PlaningRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.MEASURE_CRAWL:
					{
						// 採寸
						RunAsyncAndBlockedResume(CrawlRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.MEASURE_SIT:
					{
						// 採寸
						RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.MEASURE_FRONT:
					{
						// 採寸
						RunAsyncAndBlockedResume(SitFrontRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.MEASURE_BACK:
					{
						// 採寸
						RunAsyncAndBlockedResume(SitBackRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.CREATE_POOL:
					{
						// プール
						RunAsyncAndBlockedResume(PoolRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.CREATE_SLEEP:
					{
						// 就寝
						RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.CREATE_CHEST:
					{
						// ぶら下げ
						RunAsyncAndBlockedResume(ChestRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.CREATE_TORSO:
					{
						// 胴体
						RunAsyncAndBlockedResume(TorsoRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.COMPLETION_LEFT:
					{
						// 左立ち
						RunAsyncAndBlockedResume(CompletionLeftRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				case ApparelDrarivanBook.ActionType.COMPLETION_RIGHT:
					{
						// 右立ち
						RunAsyncAndBlockedResume(CompletionRightRoutine(routineParam, resumed));
						yield return null;
						break;
					}
				// END runs nothing, so an unchanged END keeps passing through here each frame
				// until a change arrives.
				case ApparelDrarivanBook.ActionType.END:
					{
						// 終わり
						yield return null;
						break;
					}
				default:
					{
						yield return null;
						break;
					}
			}

			// Adopting a change makes the pending action and params current. Clearing the pending
			// fields stops the next pass from adopting them again. Example: queuing MEASURE_SIT
			// while WaitRoutine idles ends its loop, and the next pass runs SitRoutine with the
			// new params.
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				type = changeAction;
				routineParam = changeRoutine;
				routeParam = changeRoute;

				changeAction = ApparelDrarivanBook.ActionType.NUM;
				changeRoutine = null;
				changeRoute = null;

				// An adopted END ends the whole routine here instead of idling in its case.
				if (type == ApparelDrarivanBook.ActionType.END)
				{
					yield return null;
					break;
				}
			}
		}

	}

	// 待機
	private IEnumerator WaitRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		GotoRunningLiner(param.entryPoint, false);
		yield return null;

		// Here the whole path goes to TransformPoint, whereas the other routines use only path[0]
		// or fixed points.
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path), true);
		yield return null;

		// A turned part makes the character face Back, and an unturned one BackRight.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		// If a change was queued earlier in this routine, the loop breaks on its first check.
		// Otherwise Wait is replayed each frame until ChangePrivateState sets changeAction.
		while (true)
		{
			if(changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			PlayLoop(CharaAnime.Wait);
			yield return null;
		}

		// One more Wait call and frame after the break, before control returns to
		// DecopartsRoutine.
		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	// 入る
	private IEnumerator InRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		PlayJumpMotionAsync(param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		// Holds until the part clears its effect flag. The tap lock is released only after that.
		while (m_Decoparts.IsEffectWaitFlag())
		{
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			PlayLoop(CharaAnime.Wait);
			yield return null;
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	// 出る
	private IEnumerator OutRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 出る
	private IEnumerator ExitRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// Facing is set before the jump starts, so the character faces Right when turned and Left
		// otherwise for the whole jump.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// まずは入口まで移動させる
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// Wait loops while the effect flag holds the routine below.
		PlayLoop(CharaAnime.Wait);

		while (m_Decoparts.IsEffectWaitFlag())
		{
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			PlayLoop(CharaAnime.Wait);
			yield return null;
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	// 幕
	private IEnumerator CoverRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// Runs to the first route point, holds Wait for about 3 seconds of frame time, then
		// unlocks.
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
		yield return null;

		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		// This counts down by each frame's delta time; at 60 frames per second it lasts about 180
		// frames.
		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 就寝
	private IEnumerator SleepRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// ふわっと上に移動して
		PlayAnimeAndMoveAsync(CharaAnime.Sleeping, TransformPoint(param.param.path[0] + (Vector3.up * 0.1f)), 0.3f);
		yield return null;

		// Sleeping then loops for the 3-second hold.
		PlayLoop(CharaAnime.Sleeping);

		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 左待機
	private IEnumerator StandLeftRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		// Here a turned part makes the character face Left and an unturned one Right, the reverse
		// of StandRightRoutine.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 右待機
	private IEnumerator StandRightRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// Facing is set right after the jump starts and before any frame passes, so it holds
		// during the jump.
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// お題選択
	private IEnumerator PlaningRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		// A 3-second hold with random gestures. Range(0,100) returns 0 to 99, so rand <= 2 hits 3
		// values in 100 each frame. Each GladMute2 takes an extra second off the budget on top of
		// frame time. Example: two gestures leave about 1 second of plain frames.
		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			int rand = UnityEngine.Random.Range(0,100);
			if(rand <= 2)
			{
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				time -= 1f;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 採寸（這う）
	private IEnumerator CrawlRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayLoop(CharaAnime.CrawlBack);

		yield return null;

		// The crawling pose holds for 9 seconds, three times the 3 seconds used by the other
		// measuring poses.
		float time = 9.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 採寸（座り）
	private IEnumerator SitRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		// ふわっと上に移動して
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[0] + (Vector3.up * 0.1f)), 0.3f);
		yield return null;

		PlayLoop(CharaAnime.Sit);
		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 採寸（前）
	private IEnumerator SitFrontRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// Holds the low front pose on loop for 3 seconds, with no movement after the snap to the
		// route point.
		PlayLoop(CharaAnime.StarCake_Low_Front_01);

		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 採寸（後ろ）
	private IEnumerator SitBackRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// Holds the low back pose on loop for 3 seconds, with no movement after the snap to the
		// route point.
		PlayLoop(CharaAnime.StarCake_Low_Back_00);

		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// プール
	private IEnumerator PoolRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// A 6-second hold where Range(0,100) <= 10 hits 11 values in 100 each frame. Each hit
		// emits the button particle, hops in place with height 1.0 and takes an extra second off
		// the budget. Example: three hits leave about 3 seconds of plain frames.
		float time = 6.0f;
		while (time > 0)
		{
			if (UnityEngine.Random.Range(0, 100) <= 10)
			{
				m_Decoparts.EmitButtonParticle();

				// The jump target is the character's current local position, so the hop starts and
				// ends at the same point.
				PlayJumpMotionAsync(character.transform.localPosition, DEFAULT_JUMP_SPEED, 1.0f);
				yield return null;
				time -= 1f;
				PlayLoop(CharaAnime.Wait);
			}

			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// ぶら下げ
	private IEnumerator ChestRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(m_Decoparts.chestPoints[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;

		for(int i = 0; i < 3; i++)
		{
			// Each chest point gets one second of hold after its box is shown.
			float time = 1.0f;
			// Range(0,4) returns 0 to 3, which is passed as the second argument when this point's
			// box is switched on.
			int rand = UnityEngine.Random.Range(0, 4);
			// Chest boxes are switched off before each run, and the i-th one is switched back on
			// after the reaching animation.
			m_Decoparts.SetActiveChestBox(false);
			// On the first pass the character already stands at chestPoints[0], so this run covers
			// no distance.
			GotoRunningLinerNoNormalize(TransformPoint(m_Decoparts.chestPoints[i]), true);
			yield return null;

			if (decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}

			PlayAnimeAsync(CharaAnime.StarCake_Low_Back_01, false);

			yield return null;

			m_Decoparts.SetActiveChestBox(i, rand, true);

			PlayLoop(CharaAnime.Wait);
			yield return null;

			while (time > 0)
			{
				time -= Time.deltaTime;
				yield return null;
			}
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;
		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 胴体
	private IEnumerator TorsoRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		// The facing here is the reverse of the other back-facing routines: a turned part gives
		// BackRight and an unturned one Back.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		float time = 3.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 完成左
	private IEnumerator CompletionLeftRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// CheckSuccessFlag picks the pose: Wait on success, Heartbroken otherwise. The failure
		// pose loops for the whole hold.
		if (m_Decoparts.CheckSuccessFlag())
		{
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		else
		{
			PlayLoop(CharaAnime.Heartbroken);
			yield return null;
		}

		float time = 3.0f;
		while (time > 0)
		{
			// About 3 frames in 100 roll for Glad, but it plays only on success. Unlike
			// PlaningRoutine, it takes no extra time off the 3-second budget.
			if (UnityEngine.Random.Range(0, 100) <= 2)
			{
				if (m_Decoparts.CheckSuccessFlag())
				{
					PlayAnimeAsync(CharaAnime.Glad, 1, false);
					yield return null;
					PlayLoop(CharaAnime.Wait);
				}
			}
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}

	// 完成右
	private IEnumerator CompletionRightRoutine(ApparelDrarivanBook.RoutineParam param, bool resumed)
	{
		// まずは入口まで移動させる
		SetPosition(TransformPoint(param.param.path[0]));
		// Facing is mirrored from CompletionLeftRoutine: a turned part gives Left and an unturned
		// one Right. The rest of the sequence is the same.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		if (m_Decoparts.CheckSuccessFlag())
		{
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		else
		{
			PlayLoop(CharaAnime.Heartbroken);
			yield return null;
		}

		float time = 3.0f;
		while (time > 0)
		{
			if (UnityEngine.Random.Range(0, 100) <= 2)
			{
				if (m_Decoparts.CheckSuccessFlag())
				{
					PlayAnimeAsync(CharaAnime.Glad, 1, false);
					yield return null;
					PlayLoop(CharaAnime.Wait);
				}
			}
			time -= Time.deltaTime;
			yield return null;
		}

		// 移動完了したためタップ解放
		if (m_Decoparts != null)
		{
			m_Decoparts.DecLockRefCount();
		}

		while (true)
		{
			if (changeAction != ApparelDrarivanBook.ActionType.NUM)
			{
				break;
			}

			yield return null;
		}
	}
}
