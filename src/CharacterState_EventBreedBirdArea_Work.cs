/*
 * Runs a character's looping work routine at a bird-area event reward. Routine first calls the
 * reward's thicket, bird and peacock random-play methods and runs the character onto the reward.
 * It then repeats a pass that idles at the entry point and plays one guest action chosen by the
 * reward's GetNextAction. The constructor reads the EventBreedManager, ObjectManager and reward
 * components from the param GameObject, and registers a completion interrupt and a movement
 * interrupt only at reward levels 1 to 3. On finish, the shadow is restored and the reward's
 * Finish is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedBirdArea_Work : CharacterStateBase
{
    /// <summary>
    /// Taken from the same GameObject as m_EventBreed; it stays null when param carries no
    /// EventBreedManager, which OnFinished checks before calling Finish.
    /// </summary>
    BirdAreaEventReward   m_Decoparts;
    EventBreedManager     m_EventBreed;
    ObjectManager         m_ObjManager;
	/// <summary>
	/// True until Routine's loop has run its opening wait pass, then false for the rest of this
	/// state's life.
	/// </summary>
	bool                  m_IsFirstAction = true;
	/// <summary>
	/// Holds the action of the previous pass, which Routine hands to GetNextAction when choosing
	/// the next one.
	/// </summary>
	BirdAreaEventReward.ACTION_TYPE m_PreActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	BirdAreaEventReward.ACTION_TYPE m_NowActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	
    public CharacterState_EventBreedBirdArea_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedBirdArea_Work, CharacterStateType.Work)
    {
        // The cast requires param to be a GameObject; any other object type throws
        // InvalidCastException here.
        m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		m_IsFirstAction = true;
		m_PreActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
		m_NowActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
		
        if (m_EventBreed != null)
        {
            m_ObjManager  = m_EventBreed.GetComponent<ObjectManager>();
            m_Decoparts = m_EventBreed.GetComponent<BirdAreaEventReward>();
        }

		// At any reward state other than LEVEL1 to LEVEL3, no interrupts are registered, so the
		// work loop has no completion or movement check.
		BirdAreaEventUtil.STATE _state = BirdAreaEventUtil.GetBirdAreaRewardState();
		if( ( _state == BirdAreaEventUtil.STATE.LEVEL1 ) ||
			( _state == BirdAreaEventUtil.STATE.LEVEL2 ) ||
			( _state == BirdAreaEventUtil.STATE.LEVEL3 ) )
		{
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();

        // 終了時に鳥・はげ散らかしパーツを消しておく
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// Reports completion for every state except LEVEL2 and LEVEL3, so at LEVEL1 it is already true
    /// as soon as it is polled.
    /// </summary>
    bool IsRoutineCompleted()
    {
		BirdAreaEventUtil.STATE _state = BirdAreaEventUtil.GetBirdAreaRewardState();
		if( ( _state == BirdAreaEventUtil.STATE.LEVEL2 ) ||
			( _state == BirdAreaEventUtil.STATE.LEVEL3 ) )
		{
			return false;
		}

		return true;
    }

    IEnumerator OnRoutineCompleted()
    {
        // 影を消していたので戻す
        RestoreShadow();

        // The reward's objects are reset before GladAndQuitRoutine runs, and resume stays blocked
        // until that routine ends.
        m_Decoparts.ObjectReset();
        RunAsyncAndBlockedResume(GladAndQuitRoutine());

        yield return null;
    }

    bool IsDecopartsMoving()
    {
        // オブジェクト移動検知
        if (m_ObjManager == null) return false;
        // Fires once the object manager stops reporting the reward as fixed; with no manager it
        // never fires.
        return !m_ObjManager.IsFixed();
    }

    IEnumerator OnDecopartsMoving()
    {
        // 影を消していたので戻す
        RestoreShadow();

		// LEVEL1 ends the state where the character stands. Any other level resets the reward and
		// restarts from the Init state.
		BirdAreaEventUtil.STATE _state = BirdAreaEventUtil.GetBirdAreaRewardState();
		if( _state == BirdAreaEventUtil.STATE.LEVEL1 )
		{
			// 普通に途中終了 (お礼は置くのみで言わない等)
			SetPosition( NormalizePosition(GetPosition()) );
			// Stamps the current game time on the character before quitting.
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();

			yield return null;
		}
		else
		{
			m_Decoparts.ObjectReset();
			// The character is put back at the entry point and idles for one frame before
			// ChangeState, so the Init state starts from that spot.
			SetPosition(m_Decoparts.GetEntryPoint());
			animeManager.PlayLoop(CharaAnime.Wait);
			yield return null;
			ChangeState(CharacterState.EventBreedBirdArea_Init, m_EventBreed.gameObject );
			yield return null;
		}
	}


	/// <summary>
	/// The loop never exits on its own; only a registered interrupt or a state change ends this
	/// routine.
	/// </summary>
	public override IEnumerator Routine(object param, bool resumed)
    {
		m_Decoparts.ThicketsRandomFadeout();
		
		m_Decoparts.BirdsRandomPlay();
		
		m_Decoparts.PeacockRandomPlay();
		
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero );
		yield return null;
		
		
		while( true )
		{
			//1.最初のアクションは
			//Waitアクション
			if(m_IsFirstAction)
			{
				m_PreActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;

				// Cleared after the wait is started, so every later pass goes to the else branch.
				m_IsFirstAction = false;
			}
			//2.次以降はdecopartの状態をみて、次のアクションを決定する
			//3.最後はかならずWaitアクションをする
			else
			{
				m_PreActionType = m_NowActionType;
				// Every pass ends by setting both fields to WAIT, so after the first pass
				// GetNextAction always receives WAIT here.
				m_NowActionType = m_Decoparts.GetNextAction( m_PreActionType );
				
				// Any action type not listed here, such as WAIT or NONE, runs no guest action, and
				// the pass falls through to the trailing wait.
				switch( m_NowActionType )
				{
				case BirdAreaEventReward.ACTION_TYPE.LEFT_01:
					RunAsyncAndBlockedResume(_GuestLeftAction());
					yield return null;
					break;
				case BirdAreaEventReward.ACTION_TYPE.RIGHT_01:
					RunAsyncAndBlockedResume(_GuestRightAction());
					yield return null;
					break;
				case BirdAreaEventReward.ACTION_TYPE.SONG_LEFT_01:
					RunAsyncAndBlockedResume(_GuestSongLeftAction());
					yield return null;
					break;
				case BirdAreaEventReward.ACTION_TYPE.SONG_RIGHT_01:
					RunAsyncAndBlockedResume(_GuestSongRightAction());
					yield return null;
					break;
				}
				
				m_PreActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = BirdAreaEventReward.ACTION_TYPE.WAIT;
				// Each pass ends with a wait back at the entry point, so guest actions are never
				// played back to back.
				RunAsyncAndBlockedResume(_WaitAction());
				
				yield return null;
			}
		}
    }

    /// <summary>
    /// Runs to the left action's entry point and then its exit point, both converted from reward
    /// space. It faces back or back-right depending on IsTurned, idles for a random time, plays a
    /// closing cheer and returns to the entry point.
    /// </summary>
    IEnumerator _GuestLeftAction()
    {
		Debug.Log("@@@ _GuestLeftAction");

		BirdAreaEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.LEFT_01 );
		float _time = 0.0f;
		
		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
		GotoRunningLiner( TransformPoint(_actionParam.exitPoint), false, true );
		yield return null;

		// 向きの設定
		if( m_Decoparts.IsTurned() == true ){ character.Direction = Character.DIRECTION.Back;}
		else								{ character.Direction = Character.DIRECTION.BackRight;}
		yield return null;
		
		// Counts down real frame time. Random.Range(0, 100) on ints gives 0 to 99, so 0 to 10 (11
		// values) picks the cheer with voice on about 11% of frames. For example, a 4 s draw at 60
		// fps is about 240 frames, or roughly 26 cheers.
		_time = Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime );
		while( _time > 0.0f )
		{
			_time -= Time.deltaTime;
			int _rndMax = Random.Range( 0, 100 );
			if( _rndMax <= 10 )
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		
		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
    }
	
	/// <summary>
	/// Mirrors the left action with RIGHT_01 parameters; the IsTurned check picks the opposite
	/// facing.
	/// </summary>
	IEnumerator _GuestRightAction()
	{
		Debug.Log("@@@ _GuestRightAction");

		BirdAreaEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.RIGHT_01 );
		
		float _time = 0.0f;
		
		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
		GotoRunningLiner( TransformPoint(_actionParam.exitPoint), false, true );
		yield return null;
		
		// 向きの設定
		if( m_Decoparts.IsTurned() == true ){ character.Direction = Character.DIRECTION.BackRight;}
		else								{ character.Direction = Character.DIRECTION.Back;}
		yield return null;
		
		_time = Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime );
		while( _time > 0.0f )
		{
			_time -= Time.deltaTime;
			int _rndMax = Random.Range( 0, 100 );
			if( _rndMax <= 10 )
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;

		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
	}
	
	/// <summary>
	/// Same path as the left action, with a sing band added: 0 to 10 cheers (11%), 11 to 20 sings
	/// with voice (10%), and 21 to 99 idles.
	/// </summary>
	IEnumerator _GuestSongLeftAction()
	{
		Debug.Log("@@@ _GuestSongLeftAction");

		BirdAreaEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.SONG_LEFT_01 );
		float _time = 0.0f;
		
		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
		GotoRunningLiner( TransformPoint(_actionParam.exitPoint), false, true );
		yield return null;
		
		// 向きの設定
		if( m_Decoparts.IsTurned() == true ){ character.Direction = Character.DIRECTION.Back;}
		else								{ character.Direction = Character.DIRECTION.BackRight;}
		
		yield return null;
		
		_time = Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime );
		while( _time > 0.0f )
		{
			_time -= Time.deltaTime;
			int _rndMax = Random.Range( 0, 100 );
			if( _rndMax <= 10 )
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			if( _rndMax <= 20 )
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.Sing, 2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;

		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
    }
	
	/// <summary>
	/// Right-side counterpart of the song action, using SONG_RIGHT_01 parameters and the swapped
	/// facing.
	/// </summary>
	IEnumerator _GuestSongRightAction()
	{
		Debug.Log("@@@ _GuestSongRightAction");

		BirdAreaEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( BirdAreaEventReward.ACTION_TYPE.SONG_RIGHT_01 );
		float _time = 0.0f;
		
		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
		GotoRunningLiner( TransformPoint(_actionParam.exitPoint), false, true );
		yield return null;
		
		// 向きの設定
		if( m_Decoparts.IsTurned() == true ){ character.Direction = Character.DIRECTION.BackRight;}
		else								{ character.Direction = Character.DIRECTION.Back;}
		
		yield return null;
		
		_time = Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime );
		while( _time > 0.0f )
		{
			_time -= Time.deltaTime;
			int _rndMax = Random.Range( 0, 100 );
			if( _rndMax <= 10 )
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			if( _rndMax <= 20 )
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.Sing, 2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;

		GotoRunningLiner( TransformPoint(_actionParam.entryPoint), false, true );
		yield return null;
    }
	
	IEnumerator _WaitAction()
	{
		Debug.Log("@@@ _WaitAction");

		// The entry point goes in without TransformPoint, unlike the action points, which are
		// converted from reward space.
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true );
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;

		// This one-second wait stops early if an abort is requested.
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}
	
	Vector3 TransformPoint(Vector3 p)
	{
		// Converts a point in the reward's local space to the space that GotoRunningLiner takes.
		return m_Decoparts.TransformPoint(p);
	}

	
	
    void WaitForSecondWithRequestingAbort(float s)
    {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

    /// <summary>
    /// Subtracts frame time each frame and exits early on an abort request; a zero or negative s
    /// ends at once without yielding.
    /// </summary>
    IEnumerator _WaitForSecondWithRequestingAbort(float s)
    {
        while (s > 0)
        {
            s -= Time.deltaTime;
            if (RequestingAbort()) yield break;
            yield return null;
        }
    }
	
	void CatVoice()
	{
		// Random.Range(0, 80) yields 0 to 79. Voice 1 gets 21 values (0–20), voices 2 and 3 get 20
		// each, and voice 4 gets 19 (61–79).
		int _rnd = Random.Range( 0,  80 );
		if     ( _rnd <= 20 ) { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1 ); }
		else if( _rnd <= 40 ) { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2 ); }
		else if( _rnd <= 60 ) { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3 ); }
		else                  { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4 ); }


	}
	
}
