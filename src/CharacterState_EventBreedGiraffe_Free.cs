/*
 * Plays a guest character around a giraffe event reward as a decoparts state. DecopartsRoutine
 * reads the EventBreedManager, ObjectManager and GiraffeEventReward from the base's decoparts
 * object. It starts the giraffe body, head and tail plays and runs the character onto the reward.
 * Then up to ten times it picks an action with GetNextAction (ride, sing, tree or circuit), each
 * followed by a wait at the entry point. The actions move between points from the action
 * parameters' actionPointList, converted out of reward space by TransformPoint. Both the movement
 * interrupt and OnFinished restore the shadow and call the reward's Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedGiraffe_Free : CharacterState_DecopartsBase
{
    GiraffeEventReward   m_Decoparts;
    EventBreedManager    m_EventBreed;
    ObjectManager		 m_ObjManager;
	bool				 m_IsWaitAction;
	GiraffeEventReward.ACTION_TYPE m_PreActionType = GiraffeEventReward.ACTION_TYPE.NONE;
	GiraffeEventReward.ACTION_TYPE m_NowActionType = GiraffeEventReward.ACTION_TYPE.NONE;

    public CharacterState_EventBreedGiraffe_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedGiraffe_Free)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();

        // 終了時にパーツを消しておく
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// No yield appears here, so this is not an iterator. RestoreShadow and Finish run at the call
    /// itself, before the base coroutine is returned.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // 影を消していたので戻す
        RestoreShadow();

        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }

		return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // These fields are only set here, so they are null before DecopartsRoutine runs;
        // OnFinished and OnDecopartsMoving check m_Decoparts for that reason.
        m_EventBreed = this.decoparts.GetComponent<EventBreedManager>();
		m_IsWaitAction = false;
        m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
        m_Decoparts = m_EventBreed.GetComponent<GiraffeEventReward>();

		m_Decoparts.GiraffeBodyPlay();
		
		m_Decoparts.GiraffeHeadPlay();

		m_Decoparts.GiraffeTailPlay();
		
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero );
		yield return null;

		m_PreActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
		m_NowActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
		RunAsyncAndBlockedResume(_WaitAction());
		yield return null;

		// The abort check is evaluated first, so the counter only advances on passes that run.
		// That allows at most 10 passes, with _nowLoop taking values 0 to 9.
		int _maxLoop = 10;
		int _nowLoop = 0;
		while(!RequestingAbort() && _nowLoop++ < _maxLoop )
		{
			m_PreActionType = m_NowActionType;
			m_NowActionType = m_Decoparts.GetNextAction( m_PreActionType );
			
			// Any other action type runs nothing, but the wait below still follows.
			switch( m_NowActionType )
			{
			case GiraffeEventReward.ACTION_TYPE.RIDE:
				RunAsyncAndBlockedResume(_GuestRideAction());
				break;
			case GiraffeEventReward.ACTION_TYPE.SING:
				RunAsyncAndBlockedResume(_GuestSingAction());
				break;
			case GiraffeEventReward.ACTION_TYPE.TREE:
				RunAsyncAndBlockedResume(_GuestTreeAction());
				break;
			case GiraffeEventReward.ACTION_TYPE.CIRCUIT:
				RunAsyncAndBlockedResume(_GuestCircutAction());
				break;
			}
			yield return null;

			m_PreActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
			m_NowActionType = GiraffeEventReward.ACTION_TYPE.WAIT;
			RunAsyncAndBlockedResume(_WaitAction());
			yield return null;
		}
	}
	
	
	
	IEnumerator _GuestRideAction()
	{
		// Needs at least three points: [0] where the jump starts, [1] the landing spot on the
		// giraffe and [2] the seat. All are in reward space.
		GiraffeEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.RIDE );
		
		Vector3 baseP    = TransformPoint(Vector3.zero);
		Vector3 startP   = TransformPoint(_actionParam.actionPointList[0]);
		Vector3 landing  = TransformPoint(_actionParam.actionPointList[1]);
		Vector3 siteP    = TransformPoint(_actionParam.actionPointList[2]);
		
		GotoRunningLinerNoNormalize( startP, false, 1.0f );
		yield return null;
		SetLookDirection( landing );
		PlayJumpMotionAsync( landing );
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		
		WaitForSecond( 0.5f );
		yield return null;
		
		SetLookDirection( baseP );
		WaitForSecond( 0.5f );
		yield return null;
		
		
		
		// The move to the seat lasts one Sitdown clip, so the slide and the animation end
		// together.
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, siteP, animeManager.GetAnimeLength( CharaAnime.Sitdown) );
		yield return null;

		
		animeManager.PlayLoop(CharaAnime.Sit);
		// The sitting time is drawn between the min and max action times and ends early if an
		// abort is requested.
		WaitForSecondWithRequestingAbort( Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime ) );
		yield return null;
		
		// The character stands back up onto the landing spot and then jumps back to the start
		// point, which reverses the way up.
		PlayAnimeAndMoveAsync( CharaAnime.Situp, landing, animeManager.GetAnimeLength( CharaAnime.Situp ) );
		yield return null;

		SetLookDirection( startP );
		PlayJumpMotionAsync( startP );
		yield return null;
		
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false, 1.0f );
		yield return null;
	}
	
	IEnumerator _GuestSingAction()
	{
		GiraffeEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.SING );
		
		Vector3 baseP    = TransformPoint(Vector3.zero);
		Vector3 singP    = TransformPoint(_actionParam.actionPointList[0]);

		GotoRunningLinerNoNormalize( singP, false, 1.0f );
		yield return null;
		SetLookDirection( baseP );
		
		float _nowTime = 0.0f;
		// Time is advanced by one Sing clip length per iteration, not by frame time. For example,
		// a 5 s draw with a 2 s clip gives totals of 2, 4 and 6, so Sing plays 3 times.
		float _endTime = Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime );
		while( _nowTime < _endTime )
		{
			_nowTime += animeManager.GetAnimeLength( CharaAnime.Sing );
			CatVoice();
			PlayAnimeAsync( CharaAnime.Sing );
			yield return null;
		}
		
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false, 1.0f );
		yield return null;
	}
	
	IEnumerator _GuestTreeAction()
	{
		// Needs at least four points: start, scaffold, landing and last, in that order.
		GiraffeEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.TREE );
		
		Vector3 baseP     = TransformPoint(Vector3.zero);
		Vector3 startP    = TransformPoint(_actionParam.actionPointList[0]);
		Vector3 scaffoldP = TransformPoint(_actionParam.actionPointList[1]);
		Vector3 landingP  = TransformPoint(_actionParam.actionPointList[2]);
		Vector3 lastP     = TransformPoint(_actionParam.actionPointList[3]);
		
		GotoRunningLinerNoNormalize( startP, false, 1.0f );
		yield return null;

		SetLookDirection( scaffoldP );
		PlayJumpMotionAsync( scaffoldP );
		yield return null;
		
		SetLookDirection( landingP );
		// Faces the character front before the second jump onto the landing point.
		character.SetFront();
		PlayJumpMotionAsync( landingP );
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		
		WaitForSecond( 0.5f );
		yield return null;
		
		SetLookDirection( baseP );
		WaitForSecond( 0.5f );
		yield return null;
		
		
		float _nowTime = 0.0f;
		float _endTime = Random.Range(_actionParam.minActionTime, _actionParam.maxActionTime );
		// Random.Range(0, 2) on ints returns 0 or 1, so each animation has an even chance. The
		// choice is made once per tree action.
		CharaAnime _targetAnime = ( Random.Range(0, 2) == 0 ? CharaAnime.EventPlay1 : CharaAnime.EventPlay2 );
		
		while( _nowTime < _endTime )
		{
			_nowTime += animeManager.GetAnimeLength( _targetAnime );
			PlayAnimeAsync( _targetAnime );
			yield return null;
		}
		
		
		SetLookDirection( lastP );
		PlayJumpMotionAsync( lastP );
		yield return null;
		
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false, 1.0f );
		yield return null;
	}
	
	IEnumerator _GuestCircutAction()
	{
		GiraffeEventReward.ActionParam _actionParam = m_Decoparts.GetActionParam( GiraffeEventReward.ACTION_TYPE.CIRCUIT );
		
		Vector3 startP    = TransformPoint(_actionParam.actionPointList[0]);
		
		GotoRunningLinerNoNormalize( startP, false, 1.0f );
		yield return null;
		
		// Min and max action times are truncated to whole laps, and the int overload of
		// Random.Range excludes the max. For example, min 2.7 and max 4.9 give 2 or 3 laps. Each
		// lap visits every listed point, including point 0.
		int _maxCount = Random.Range( (int)_actionParam.minActionTime ,  (int)_actionParam.maxActionTime );
		int _nowCount = 0;
		while( _nowCount < _maxCount )
		{
			_nowCount++;
			for( int _n=0 ; _n < _actionParam.actionPointList.Count ; ++_n )
			{
				GotoRunningLinerNoNormalize( TransformPoint(_actionParam.actionPointList[_n]), false, 1.0f );
				yield return null;
			}
		}
		
		GotoRunningLinerNoNormalize( startP, false, 1.0f );
		yield return null;
		PlayAnimeAsync( CharaAnime.FarmCare, 2 );
		yield return null;
		
		
		GotoRunningLinerNoNormalize( m_Decoparts.GetEntryPoint(), false, 1.0f );
		yield return null;
	}
	
	IEnumerator _WaitAction()
	{
		// Unlike the actions above, the wait uses GotoRunningLiner, and the entry point is passed
		// without conversion.
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false, true );
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;

		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}
	

	
	
	Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}
	
    void WaitForSecondWithRequestingAbort(float s)
    {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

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
		// Same split as the bird state: 0 to 79 gives voice 1 21 values, voices 2 and 3 20 each,
		// and voice 4 19.
		int _rnd = Random.Range( 0,  80 );
		if( _rnd <= 20 )
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1 );
		}
		else if(_rnd <= 40 ) 
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2 );
		}
		else if(_rnd <= 60 ) 
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3 );
		}
		else 
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4 );
		}
	}
}
