/*
 * Drives a guest through one sitting visit at the Halloween table. Routine runs to the table's
 * ObjectManager and then to the single Kine coroutine. That coroutine walks action points 0 to 3,
 * moves onto seat point 4, shakes in the seat until an abort is requested, and retraces its path
 * to the entry point. Two interrupts, registered only at reward levels 1 to 3, end the visit. When
 * the reward state is not level 2 or 3, the objects are reset with true and GladAndQuitRoutine
 * runs. When the ObjectManager stops being fixed, the character either quits at level 1 or resets
 * with false and re-enters the Init state.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHalloween16Table_Work : CharacterStateBase
{
	private Halloween16Table m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;



	public CharacterState_EventBreedHalloween16Table_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedHalloween16Table_Work, CharacterStateType.Work)
	{
		// param must be a non-null GameObject, such as the one the Init state forwards; any other
		// type makes the cast throw.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();

		if (m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<Halloween16Table>();
		}

		// Outside levels 1 to 3 neither check is registered, and in this class the sitting loop
		// then has only RequestingAbort to end it.
		Halloween16TableEventUtil.STATE state = Halloween16TableEventUtil.GetRewardState();
		if (state == Halloween16TableEventUtil.STATE.LEVEL1 ||
			state == Halloween16TableEventUtil.STATE.LEVEL2 ||
			state == Halloween16TableEventUtil.STATE.LEVEL3)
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

	bool IsRoutineCompleted()
	{
		// True at every state except levels 2 and 3, so among the levels that register it, only
		// level 1 trips it.
		Halloween16TableEventUtil.STATE state = Halloween16TableEventUtil.GetRewardState();
		if (state == Halloween16TableEventUtil.STATE.LEVEL2 ||
			state == Halloween16TableEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	IEnumerator OnRoutineCompleted()
	{
		RestoreShadow();
		// The reset here passes true, while the moving handler below passes false.
		m_Decoparts.ObjectReset( true );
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

		Halloween16TableEventUtil.STATE state = Halloween16TableEventUtil.GetRewardState();
		// At level 1 the character leaves. Its position is normalized in place,
		// LastUseDecopartsTime gets the current game time, and the state quits.
		if (state == Halloween16TableEventUtil.STATE.LEVEL1)
		{
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}

		// At levels 2 and 3 the table is reset and the character waits at the entry point. The
		// Init state is then entered with the breed manager's GameObject, which Init casts and
		// forwards back to this state's constructor.
		m_Decoparts.ObjectReset( false );
		SetPosition(m_Decoparts.GetEntryPoint());
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		ChangeState( CharacterState.EventBreedHalloween16Table_Init, m_EventBreed.gameObject );
		yield return null;
	}


	/// <summary>
	/// Runs the visit once; when the Kine coroutine returns, Routine ends without looping.
	/// </summary>
	public override IEnumerator Routine(object param, bool resumed)
	{
		// 入口に移動する
		GotoRunning( m_Decoparts.GetObjectManager(), Vector3.zero );
		yield return null;

		RunAsyncAndBlockedResume( _GuestKineAction() );
		yield return null;
	}

	private IEnumerator _GuestKineAction()
	{
		// Needs at least five action points, with the seat at index 4.
		Halloween16Table.ActionParam param = m_Decoparts.GetActionParam( Halloween16Table.ACTION_TYPE.SIT );

		//==============================================
		// 初期状態
		//==============================================
		// 入口移動　0
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false );
		yield return null;

		// 開始位置に向かう　1
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[0] ), false );
		yield return null;

		// 開始位置に向かう　2
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[1] ), false );
		yield return null;

		// 開始位置に向かう　3
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[2] ), false );
		yield return null;

		// 開始位置に向かう　4
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[3] ), false );
		yield return null;

		m_Decoparts.StartVisible();

		// 座るアニメ開始
		PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.actionPointList[4] ), -1f  );
		yield return null;

		// 顔の向き調整
		if (!m_Decoparts.IsTurned())
		{
			// Faces left on an unturned table and right on a turned one.
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop( CharaAnime.Sit );
		yield return null;

		m_Decoparts.StartGhostAnime();
		float waitTime = Random.Range( 0.5f, 1.0f );
		// Has no cycle count, so the character shakes until RequestingAbort is true. Each cycle
		// counts 0.5 to 1 second by frame time, then plays SitShake 1 or 2 times (int
		// Random.Range(1, 3)) before resuming the Sit loop.
		while (!RequestingAbort())
		{
			waitTime -= Time.deltaTime;
			if( waitTime <= 0 )
			{
				int cnt =  UnityEngine.Random.Range( 1, 3 );
				PlayAnimeAsync( CharaAnime.SitShake, cnt );
				yield return null;

				PlayLoop( CharaAnime.Sit );
				yield return null;
				waitTime = Random.Range( 0.5f, 1.0f );
			}
			yield return null;
		}

		// Leaves the seat back to point 3 with the same Sit clip used to get on, then retraces
		// points 2, 1 and 0 to the entry point.
		PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.actionPointList[3] ), -1f );
		yield return null;

		// 3 に戻る
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[2] ), false );
		yield return null;

		// 2 に戻る
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[1] ), false );
		yield return null;

		// 1 に戻る
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[0] ), false );
		yield return null;

		// 入口に移動して終了
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false );
		yield return null;
	}

	/** 座標変換 */
	private Vector3 TransformPoint( Vector3 p )
	{
		return m_Decoparts.TransformPoint( p );
	}

	// 中断要求があるまで待機
	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume( _WaitForSecondWithRequestingAbort(s) );
	}

	private IEnumerator _WaitForSecondWithRequestingAbort( float s )
	{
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
