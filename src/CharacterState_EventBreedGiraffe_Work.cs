/*
 * Drives a guest character through the giraffe event reward. The Routine coroutine first runs the
 * wait action, then loops forever: it picks an action from the GiraffeEventReward component, runs
 * it, and follows it with another wait. Each action coroutine walks points from the reward's
 * ActionParam, converted through TransformPoint, and ends back at the reward's entry point. Two
 * interrupts can break out of this loop, and both are registered only at reward levels 1 to 3: one
 * fires when the reward state is anything but level 2 or 3, the other when the ObjectManager
 * reports it is no longer fixed. The action-type fields carry the choice across loop passes, and
 * OnFinished restores the shadow and calls Finish on the reward.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedGiraffe_Work : CharacterStateBase
{
	/// <summary>
	/// Resolved from the same GameObject as the EventBreedManager. Routine and every action
	/// coroutine dereference it without a null check, so that object must carry a
	/// GiraffeEventReward.
	/// </summary>
	private GiraffeEventReward m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;

	/// <summary>
	/// Previous and current action types, handed from one pass of the Routine loop to the next.
	/// </summary>
	private GiraffeEventReward.ACTION_TYPE m_PreActionType = GiraffeEventReward.ACTION_TYPE.NONE;
	private GiraffeEventReward.ACTION_TYPE m_NowActionType = GiraffeEventReward.ACTION_TYPE.NONE;
	/// <summary>
	/// Stays true until the opening wait has run; Routine uses it to make the first pass a wait
	/// instead of a chosen action.
	/// </summary>
	private bool m_IsFirstAction = true;

	public CharacterState_EventBreedGiraffe_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedGiraffe_Work, CharacterStateType.Work)
	{
		// param must be a GameObject. Any other type makes the cast throw, and a null param leaves
		// GetComponent called on a null reference, which throws a NullReferenceException.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		m_IsFirstAction = true;
		m_PreActionType = GiraffeEventReward.ACTION_TYPE.NONE;
		m_NowActionType = GiraffeEventReward.ACTION_TYPE.NONE;

		if (m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<GiraffeEventReward>();
		}

		// At any other reward level neither check below is registered.
		GiraffeEventUtil.STATE state = GiraffeEventUtil.GetRewardState();
		if (state == GiraffeEventUtil.STATE.LEVEL1 ||
			state == GiraffeEventUtil.STATE.LEVEL2 ||
			state == GiraffeEventUtil.STATE.LEVEL3)
		{
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	/// <summary>
	/// True for every reward state except levels 2 and 3. Among the levels that register this
	/// check, it is therefore true only at level 1.
	/// </summary>
	bool IsRoutineCompleted()
	{
		GiraffeEventUtil.STATE state = GiraffeEventUtil.GetRewardState();
		if (state == GiraffeEventUtil.STATE.LEVEL2 ||
			state == GiraffeEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	IEnumerator OnRoutineCompleted()
	{
		// Resets the reward objects and puts the character back at the entry point before
		// GladAndQuitRoutine, so the quit starts from the entry point whatever action was running.
		RestoreShadow();
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		RunAsyncAndBlockedResume(GladAndQuitRoutine());
		yield return null;
	}

	bool IsDecopartsMoving()
	{
		// Without an ObjectManager this check always reports that nothing is moving.
		if (m_ObjManager == null)
		{
			return false;
		}

		return !m_ObjManager.IsFixed();
	}

	IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		GiraffeEventUtil.STATE state = GiraffeEventUtil.GetRewardState();
		// At level 1 the character leaves the event. Its position is normalized in place,
		// LastUseDecopartsTime is stamped with the current game time, and the state quits.
		if (state == GiraffeEventUtil.STATE.LEVEL1)
		{
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}

		// At levels 2 and 3 the reward objects are reset and the character waits at the entry
		// point. It then re-enters the init state with the breed manager's GameObject, the same
		// kind of param this constructor casts.
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		ChangeState( CharacterState.EventBreedGiraffe_Init, m_EventBreed.gameObject );
		yield return null;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// 体の再生
		m_Decoparts.GiraffeBodyPlay();

		// 首の再生
		m_Decoparts.GiraffeHeadPlay();

		// しっぽの再生
		m_Decoparts.GiraffeTailPlay();

		m_Decoparts.ThicketsFadeout();

		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero);
		// Every movement, animation or Run call in this class is followed by a yield return null,
		// which hands control back to whatever drives the coroutine. Without that yield, the next
		// step would be issued in the same MoveNext call.
		yield return null;

		// The loop has no exit of its own; leaving it depends on the interrupts registered in the
		// constructor.
		while (true)
		{
			//==============================================
			// 行動
			//==============================================
			// 初回は待機
			if (m_IsFirstAction)
			{
				m_PreActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = GiraffeEventReward.ACTION_TYPE.WAIT;

				RunAsyncAndBlockedResume( _WaitAction() );
				yield return null;

				m_IsFirstAction = false;
			}
			// 2回目以降は次行動を決める
			else
			{
				// The end of every pass sets both fields to WAIT, so the previous action handed to
				// GetNextAction here is always WAIT.
				m_PreActionType = m_NowActionType;
				m_NowActionType = m_Decoparts.GetNextAction( m_PreActionType );

				// 次行動
				switch (m_NowActionType)
				{
					case GiraffeEventReward.ACTION_TYPE.RIDE:
						RunAsyncAndBlockedResume( _GuestRideAction() );
						break;

					case GiraffeEventReward.ACTION_TYPE.SING:
						RunAsyncAndBlockedResume( _GuestSingAction() );
						break;

					case GiraffeEventReward.ACTION_TYPE.TREE:
						RunAsyncAndBlockedResume( _GuestTreeAction() );
						break;

					case GiraffeEventReward.ACTION_TYPE.CIRCUIT:
						RunAsyncAndBlockedResume( _GuestCircutAction() );
						break;
				}
				// A type with no case above, such as WAIT or NONE, starts nothing, and the pass
				// goes straight on to the wait action.
				yield return null;

				// Every chosen action is followed by a wait action, which returns the character to
				// the entry point and idles for up to one second.
				m_PreActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume( _WaitAction() );
				yield return null;
			}
		}
	}

	// 足場に乗る
	private IEnumerator _GuestRideAction()
	{
		// Needs at least three action points: index 0 is the start, 1 the landing spot and 2 the
		// sit point. Sitdown moves the character from the landing point to the sit point, and
		// Situp moves it back along the same path.
		GiraffeEventReward.ActionParam param = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.RIDE );

		// The reward's transform of the origin, used as the centre the character turns to face.
		Vector3 basePoint = TransformPoint( Vector3.zero );
		Vector3 startPoint = TransformPoint( param.actionPointList[0] );
		Vector3 landingPoint = TransformPoint( param.actionPointList[1] );
		Vector3 sitPoint = TransformPoint( param.actionPointList[2] );

		//==============================================
		// 初期状態
		//==============================================
		// 開始位置に向かう
		GotoRunningLinerNoNormalize( startPoint, false );
		yield return null;

		// 着地点に飛ぶ
		SetLookDirection(landingPoint);
		PlayJumpMotionAsync( landingPoint );
		yield return null;

		// 座りかけのポーズにして待つ
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.5f);
		yield return null;

		//==============================================
		// 座る
		//==============================================
		// 真ん中の方を向く
		SetLookDirection(basePoint);
		WaitForSecond(0.5f);
		yield return null;

		// 座るアニメ開始
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPoint, animeManager.GetAnimeLength( CharaAnime.Sitdown ) );
		// The sit that follows lasts a random float span between the minimum and maximum action
		// time, for example anywhere from 3 to 6 seconds for bounds of 3 and 6. An abort request
		// cuts it short.
		yield return null;

		// 座るアニメ
		animeManager.PlayLoop(CharaAnime.Sit);

		// 遊ぶ時間を待つ
		WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime ) );
		yield return null;

		//==============================================
		// 立ち上がる
		//==============================================
		// 立ち上がる
		PlayAnimeAndMoveAsync( CharaAnime.Situp, landingPoint, animeManager.GetAnimeLength( CharaAnime.Situp ) );
		yield return null;

		// 外側に飛ぶ
		SetLookDirection(startPoint);
		PlayJumpMotionAsync( startPoint );
		yield return null;

		//==============================================
		// 入口に移動して終了
		//==============================================
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false );
		yield return null;
	}

	// 歌う
	private IEnumerator _GuestSingAction()
	{
		// Needs at least one action point, the singing spot.
		GiraffeEventReward.ActionParam param = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.SING );

		Vector3 basePoint = TransformPoint( Vector3.zero );
		Vector3 singPoint = TransformPoint( param.actionPointList[0] );

		//==============================================
		// 初期状態
		//==============================================
		// 開始位置に向かう
		GotoRunningLinerNoNormalize( singPoint, false );
		yield return null;

		// 真ん中の方を向く
		SetLookDirection(basePoint);

		// ここからはループ処理
		float nowTime = 0.0f;
		// Time is counted in whole Sing clip lengths, added before each play, so the song is
		// endTime rounded up to whole clips. With endTime 5 and a 2-second clip, nowTime goes 2,
		// 4, 6 and Sing plays three times. The loop relies on a positive clip length to end.
		float endTime = Random.Range( param.minActionTime, param.maxActionTime );
		while (nowTime < endTime)
		{
			// 歌うアニメ開始
			nowTime += animeManager.GetAnimeLength( CharaAnime.Sing );
			// A new cat voice is picked for each clip.
			CatVoice();
			PlayAnimeAsync( CharaAnime.Sing, false );
			yield return null;
		}

		//==============================================
		// 入口に移動して終了
		//==============================================
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false );
		yield return null;
	}

	// 足場を飛び移って上り、叩く
	private IEnumerator _GuestTreeAction()
	{
		// Needs at least four action points: start, scaffold, landing spot, and the point it jumps
		// down to at the end.
		GiraffeEventReward.ActionParam param = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.TREE );

		Vector3 basePoint = TransformPoint( Vector3.zero );
		Vector3 startPoint = TransformPoint( param.actionPointList[0] );
		Vector3 scaffoldPoint = TransformPoint( param.actionPointList[1] );
		Vector3 landingPoint = TransformPoint( param.actionPointList[2] );
		Vector3 lastPoint = TransformPoint( param.actionPointList[3] );

		//==============================================
		// 初期状態
		//==============================================
		// 開始位置に向かう
		GotoRunningLinerNoNormalize( startPoint, false );
		yield return null;

		// 足場に飛ぶ
		SetLookDirection(scaffoldPoint);
		PlayJumpMotionAsync( scaffoldPoint );
		yield return null;

		// 着地点に飛ぶ
		SetLookDirection(landingPoint);
		character.SetFront();
		PlayJumpMotionAsync( landingPoint );
		yield return null;

		// 座りかけのポーズにして待つ
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond(0.5f);
		yield return null;

		//==============================================
		// 叩く
		//==============================================
		// 真ん中の方を向く
		SetLookDirection(basePoint);
		WaitForSecond(0.5f);
		yield return null;

		// ここからはループ処理
		float nowTime = 0.0f;
		float endTime = Random.Range(param.minActionTime, param.maxActionTime);
		// The int Random.Range(0, 2) returns 0 or 1, so each animation has even odds. The choice
		// is made once per visit and repeats for the whole loop, which is counted in clip lengths
		// as in the sing action.
		CharaAnime targetAnime = (Random.Range(0,2) == 0) ? (CharaAnime.Trace) : (CharaAnime.Tap);
		while (nowTime < endTime)
		{
			// アニメ開始
			nowTime += animeManager.GetAnimeLength( targetAnime );
			PlayAnimeAsync( targetAnime, false );
			yield return null;
		}

		//==============================================
		// 降りる
		//==============================================
		SetLookDirection(lastPoint);
		PlayJumpMotionAsync( lastPoint );
		yield return null;

		//==============================================
		// 入口に移動して終了
		//==============================================
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false );
		yield return null;
	}

	// サーキットで走る、数回走るイメージ
	private IEnumerator _GuestCircutAction()
	{
		// Only the first point serves as the start; each lap below visits every point in list
		// order.
		GiraffeEventReward.ActionParam param = m_Decoparts.GetActionParam(GiraffeEventReward.ACTION_TYPE.CIRCUIT);

		Vector3 startPoint = TransformPoint(param.actionPointList[0]);

		//==============================================
		// 初期状態
		//==============================================
		// 開始位置に向かう
		GotoRunningLinerNoNormalize( startPoint, false );
		yield return null;

		// ここからはループ処理
		int maxCount = Random.Range((int)param.minActionTime, (int)param.maxActionTime);
		int nowCount = 0;
		while (nowCount < maxCount)
		{
			// カウントアップ
			++nowCount;

			// 指定の位置まで移動する
			for( int i = 0; i < param.actionPointList.Count; ++i )
			{
				GotoRunningLinerNoNormalize( TransformPoint(param.actionPointList[i]), false );
				yield return null;
			}
		}

		//==============================================
		// 開始位置に戻り、入口に移動して終了
		//==============================================
		GotoRunningLinerNoNormalize(startPoint, false);
		yield return null;

		PlayAnimeAsync( CharaAnime.FarmCare, 2, false );
		yield return null;

		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false );
		yield return null;
	}

	// 通常待機
	private IEnumerator _WaitAction()
	{
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), false);
		yield return null;

		// 待機アニメにして待つ
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		// Idles at the entry point for one second, ending early if an abort is requested.
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	/** 座標変換 */
	private Vector3 TransformPoint( Vector3 p )
	{
		// Every action point and the origin pass through the reward component's own TransformPoint
		// before any movement uses them.
		return m_Decoparts.TransformPoint( p );
	}

	// 中断要求があるまで待機
	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume( _WaitForSecondWithRequestingAbort(s) );
	}

	private IEnumerator _WaitForSecondWithRequestingAbort( float s )
	{
		// Counts s down by each frame's Time.deltaTime, so 1.0 lasts about 60 frames at 60 frames
		// per second. The abort check runs after the subtraction and before each yield, so a
		// pending abort ends the wait in the same frame. An s of zero or less returns at once.
		while (s > 0)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				yield break;
			}
			yield return null;
		}
	}

	// キャットボイス（ランダムなので個別でいい）
	private void CatVoice()
	{
		// The int Random.Range gives 0 to 79, so the bands are uneven. Voice 1 gets 0–20 (21
		// values), voices 2 and 3 get 21–40 and 41–60 (20 values each), and voice 4 gets 61–79 (19
		// values).
		int nowVoiceNum = UnityEngine.Random.Range(0, 80);

		if (nowVoiceNum <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if (nowVoiceNum <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if (nowVoiceNum <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
