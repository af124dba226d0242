/*
 * Runs the character's work routine while the event reward object is in place. The constructor
 * reads the EventBreedManager from the GameObject param and takes the ObjectManager and
 * NamekoEventReward from it; every coroutine here shares these. Routine first brings the two
 * companion figures (m_NamekoKun, m_Pero) out of their non-working pose. It then loops over a wait
 * action and a chain of sit, dance or house actions chosen by NamekoEventReward.GetNextAction, and
 * the companions are moved to matching points. Only when the reward state is LEVEL1 to LEVEL3 are
 * two interrupts registered: one sends the companions back to non-working, the other leaves or
 * restarts the state once the object is no longer fixed.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class
CharacterState_EventBreedNameko_Work

	:

	CharacterStateBase

{

	//=========================================

	// メンバ変数

	//=========================================



	private	NamekoEventReward	m_Decoparts;

	/// <summary>
	/// Comes from the constructor's GameObject param; its components fill m_ObjManager and
	/// m_Decoparts, and its gameObject is handed to the Init state when the object moves.
	/// </summary>
	private	EventBreedManager	m_EventBreed;

	private ObjectManager			m_ObjManager;		// OBJ情報

	/// <summary>
	/// Previous and current action; Routine passes the previous one to GetNextAction to choose the
	/// next. Both start as NONE and become WAIT on the first loop pass.
	/// </summary>
	private	NamekoEventReward.ACTION_TYPE	m_PreActionType		= NamekoEventReward.ACTION_TYPE.NONE;

	private	NamekoEventReward.ACTION_TYPE	m_NowActionType		= NamekoEventReward.ACTION_TYPE.NONE;

	/// <summary>
	/// True until the first loop pass in Routine has played the wait action; after that every pass
	/// asks GetNextAction.
	/// </summary>
	private	bool			m_IsFirstAction		= true;



	public

	CharacterState_EventBreedNameko_Work(

		Character chara,

		CharacterAnimeManager anime,

		object param,

		bool resume

	)

		:

		base(chara, anime, CharacterState.EventBreedNameko_Work, CharacterStateType.Work)

	{

		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();

		m_IsFirstAction = true;

		m_PreActionType = NamekoEventReward.ACTION_TYPE.NONE;

		m_NowActionType = NamekoEventReward.ACTION_TYPE.NONE;



		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();

		m_Decoparts = m_EventBreed.GetComponent<NamekoEventReward>();



		NamekoEventUtil.STATE	nowState	= NamekoEventUtil.GetRewardState();



		// For any other reward state neither interrupt is installed, so the state runs its loop
		// with no completion or moving check.
		if(nowState == NamekoEventUtil.STATE.LEVEL1 || nowState == NamekoEventUtil.STATE.LEVEL2 || nowState == NamekoEventUtil.STATE.LEVEL3)

		{



			// IsRoutineCompleted is true for any state except LEVEL2 and LEVEL3, so under LEVEL1
			// this condition already holds.
			RegisterInterrupt(

				IsRoutineCompleted,

				OnRoutineCompleted

			);





			// Fires when the ObjectManager reports the object as not fixed.
			RegisterInterrupt(

				IsDecopartsMoving,

				OnDecopartsMoving

			);



		}

	}



	public override void

	OnFinished()

	{

		base.OnFinished();

		// Runs after the base cleanup, and again in each interrupt handler, so the shadow is
		// restored however the state ends.
		RestoreShadow();



		if(m_Decoparts != null)

		{

			m_Decoparts.Finish();

		}

	}

	private bool

	IsRoutineCompleted()

	{



		// Gives false only for LEVEL2 or LEVEL3. A change to LEVEL1 or to any other state gives
		// true and triggers OnRoutineCompleted.
		NamekoEventUtil.STATE	nowState	= NamekoEventUtil.GetRewardState();

		if(nowState == NamekoEventUtil.STATE.LEVEL2 || nowState == NamekoEventUtil.STATE.LEVEL3)

		{

			return false;

		}



		return true;

	}



	private IEnumerator

	OnRoutineCompleted()

	{

		RestoreShadow();



		// 向き・位置をOBJのあるべき位置に補正する。

		m_Decoparts.ObjectReset();

		// ObjectReset runs before the entry point is read, so the character lands on the corrected
		// object position.
		SetPosition(m_Decoparts.GetEntryPoint());



		// Started on the reward component rather than through this state, so both companion moves
		// run alongside each other and alongside GladAndQuitRoutine.
		m_Decoparts.StartCoroutine( _NamekoToNoneWork() );

		m_Decoparts.StartCoroutine( _PeroToNoneWork() );

		// Resume stays blocked until GladAndQuitRoutine finishes.
		RunAsyncAndBlockedResume( GladAndQuitRoutine() );



		yield return null;

	}



	private bool

	IsDecopartsMoving()

	{

		// Without an ObjectManager the object is treated as never moving.
		if(m_ObjManager == null)

		{

			return false;

		}



		return !m_ObjManager.IsFixed();

	}



	private IEnumerator

	OnDecopartsMoving()

	{

		RestoreShadow();

		{

			// 出現情報を取得する。

			NamekoEventUtil.STATE	state	= NamekoEventUtil.GetRewardState();

			// Under LEVEL1 the state records the time of use and quits without reinitialising.
			// yield break keeps the reset and Init change below from running.
			if(state == NamekoEventUtil.STATE.LEVEL1)

			{

				// The current position is normalized in place instead of snapping to the entry
				// point.
				SetPosition( NormalizePosition(GetPosition()) );

				character.LastUseDecopartsTime = GameController.GetNowTime();

				QuitCurrentState();



				yield return null;

				yield break;

			}

		}



		// 向き・位置をOBJのあるべき位置に補正する。

		m_Decoparts.ObjectReset();

		SetPosition(m_Decoparts.GetEntryPoint());

		// Face LEFT_DOWN and loop Wait so the character stands still for the frame before Init
		// takes over.
		SetLookDirection(m_Decoparts.LEFT_DOWN);

		animeManager.PlayLoop(CharaAnime.Wait, false);

		yield return null;



		// Passes the same kind of GameObject param that this constructor casts, so Init can find
		// the EventBreedManager.
		ChangeState(CharacterState.EventBreedNameko_Init, m_EventBreed.gameObject);



		yield return null;

	}



	//-------------------------------------------------

	// 待機アクション

	//-------------------------------------------------

	IEnumerator

	_PeroToWork()

	{



		// Plays the move clip, then after animeDelay switches Pero to WAIT and places it on wait
		// point 0. TurnPosition mirrors that point when the object is turned.
		m_Decoparts.m_Pero.anime.Play("NAMEKOEVENTREWARD_Move");

		yield return new WaitForSeconds(m_Decoparts.m_Pero.animeDelay);



		m_Decoparts.m_Pero.character.StopAnimation();

		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

		m_Decoparts.m_Pero.transform.localPosition = TurnPosition(m_Decoparts.m_PeroPos.m_WaitPointList[0]);

	}



	IEnumerator

	_NamekoToWork(bool isResumed)

	{
		// The sound plays only on a fresh start, so a resumed state does not replay it.
		if (! isResumed) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NAMEKO1);
		}
		m_Decoparts.m_NamekoKun.anime.Play("NAMEKOEVENTREWARD_Move");

		yield return new WaitForSeconds(m_Decoparts.m_NamekoKun.animeDelay);



		m_Decoparts.m_NamekoKun.character.StopAnimation();

		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPosition(m_Decoparts.m_NamekoPos.m_WaitPointList[0]);

	}



	IEnumerator

	_PeroToNoneWork()

	{

		m_Decoparts.m_Pero.anime.Play("NAMEKOEVENTREWARD_Move");

		yield return new WaitForSeconds(m_Decoparts.m_Pero.animeDelay);



		m_Decoparts.m_Pero.character.StopAnimation();

		// Unlike the work transition, the direction is reset before the NONEWORKING pose is set at
		// non-working point 0.
		m_Decoparts.m_Pero.character.SetDefaultDirection();

		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);

		m_Decoparts.m_Pero.transform.localPosition = TurnPosition(m_Decoparts.m_PeroPos.m_NoneWorkingPointList[0]);

	}



	IEnumerator

	_NamekoToNoneWork()

	{

		m_Decoparts.m_NamekoKun.anime.Play("NAMEKOEVENTREWARD_Move");

		yield return new WaitForSeconds(m_Decoparts.m_NamekoKun.animeDelay);



		m_Decoparts.m_NamekoKun.character.StopAnimation();

		m_Decoparts.m_NamekoKun.character.SetDefaultDirection();

		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);

		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPosition(m_Decoparts.m_NamekoPos.m_NoneWorkingPointList[0]);

	}



	//-------------------------------------------------

	// ランダムアクション

	//-------------------------------------------------

	public override IEnumerator

	Routine(object param, bool resumed)

	{



		// Companions are brought into work only if they are currently non-working; the transitions
		// run on the reward component while this routine goes on.
		if(m_Decoparts.m_NamekoKun.character.IsNoneWorking())

		{

			m_Decoparts.StartCoroutine( _NamekoToWork(resumed) );

		}



		if(m_Decoparts.m_Pero.character.IsNoneWorking())

		{

			m_Decoparts.StartCoroutine( _PeroToWork() );

		}



		// Runs to the object managed by the reward, with a zero offset.
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero);

		yield return null;



		// _NamekoToWork changes the anime type only after animeDelay, so a companion still
		// non-working here makes the character loop Wait for that same delay.
		if(m_Decoparts.m_NamekoKun.character.IsNoneWorking())

		{

			PlayLoop(CharaAnime.Wait);



			yield return new WaitForSeconds(m_Decoparts.m_NamekoKun.animeDelay);

		}



		// This loop has no exit condition of its own.
		for(; ; )

		{

			// 待機アクション再生

			if( m_IsFirstAction )

			{

				m_PreActionType	= NamekoEventReward.ACTION_TYPE.WAIT;

				m_NowActionType	= NamekoEventReward.ACTION_TYPE.WAIT;

				RunAsyncAndBlockedResume( _WaitAction() );

				yield return null;



				m_IsFirstAction = false;

			}

			else

			{

				// 次のアクション再生

				// 必ず待機状態から（移動の中断処理との兼ね合いもあるので)

				m_PreActionType	= m_NowActionType;

				// GetNextAction gets the previous action. Any result other than SIT, DANCE or
				// HOUSE starts nothing, and the loop yields a frame and asks again.
				m_NowActionType	= m_Decoparts.GetNextAction(m_PreActionType);



				switch(m_NowActionType)

				{

					case NamekoEventReward.ACTION_TYPE.SIT:		RunAsyncAndBlockedResume( _GuestSitAction() );		break;

					case NamekoEventReward.ACTION_TYPE.DANCE:	RunAsyncAndBlockedResume( _GuestDanceAction() );	break;

					case NamekoEventReward.ACTION_TYPE.HOUSE:	RunAsyncAndBlockedResume( _GuestHouseAction() );	break;

				}



				yield return null;

			}

		}

	}



	IEnumerator

	_WaitAction()

	{

		// Companions go to their wait points, and the character runs through cat wait points 0 and
		// 1.
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPosition(m_Decoparts.m_NamekoPos.m_WaitPointList[0]);

		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

		m_Decoparts.m_Pero.transform.localPosition = TurnPosition(m_Decoparts.m_PeroPos.m_WaitPointList[0]);

		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);



		GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[0],false,1f,false);

		yield return null;



		GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[1],false,1f,false);

		yield return null;



		// 向き補正

		{

			SetLookDirection(m_Decoparts.LEFT_DOWN);

			animeManager.PlayLoop(CharaAnime.Wait, false);

		}

		yield return null;



		// One second that ends early when an abort is requested.
		WaitForSecondWithRequestingAbort(1);

		yield return null;

	}



	IEnumerator

	_GuestSitAction()

	{

		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPosition(m_Decoparts.m_NamekoPos.m_SitPointList[0]);

		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.SIT);

		m_Decoparts.m_Pero.transform.localPosition = TurnPosition(m_Decoparts.m_PeroPos.m_SitPointList[0]);

		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.SIT);



		// minActionTime and maxActionTime bound how long the character stays seated.
		NamekoEventReward.ActionParam	param	= m_Decoparts.GetActionParam(NamekoEventReward.ACTION_TYPE.SIT);



		// SitPointList must hold at least three points: 0 is the approach, 1 is the landing spot
		// in front of the bench and 2 is the seat.
		Vector3		startPoint	= m_Decoparts.m_CatPos.SitPointList[0];

		Vector3		landingPoint= m_Decoparts.m_CatPos.SitPointList[1];

		Vector3		sitPoint	= m_Decoparts.m_CatPos.SitPointList[2];



		// The path goes start, landing, jump to the seat, sit, climb back down to landing, then
		// start.
		GotoRunningLinerNoNormalize(startPoint,false,1f,false);

		yield return null;



		GotoRunningLinerNoNormalize(landingPoint,false,1f,false);

		yield return null;



		// ベンチに飛び乗る

		{

			// 向き補正

			SetLookDirection(m_Decoparts.RIGHT_DOWN);



			// アニメーション補正

			PlayAnimeAndMoveAsync(

				CharaAnime.Sitdown,

				sitPoint,

				animeManager.GetAnimeLength(CharaAnime.Sitdown)

			);



			yield return null;

		}



		// 座る

		{

			animeManager.PlayLoop(CharaAnime.Sit, false);

			// The float Random.Range lies between min and max. With 3 and 5 this could give 4.2
			// seconds, which an abort can cut short.
			WaitForSecondWithRequestingAbort(

				UnityEngine.Random.Range(param.minActionTime, param.maxActionTime)

			);



			yield return null;

		}



		// ベンチ降りる

		{

			// The Situp clip's length is used as the move time, so the descent to the landing
			// point finishes with the clip.
			PlayAnimeAndMoveAsync(

				CharaAnime.Situp,

				landingPoint,

				animeManager.GetAnimeLength(CharaAnime.Situp)

			);



			yield return null;

		}





		GotoRunningLinerNoNormalize(startPoint,false,1f,false);

		yield return null;



	}



	IEnumerator

	_GuestDanceAction()

	{

		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPosition(m_Decoparts.m_NamekoPos.m_DancePointList[0]);

		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.DANCE);

		m_Decoparts.m_Pero.transform.localPosition = TurnPosition(m_Decoparts.m_PeroPos.m_DancePointList[0]);

		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.DANCE);



		NamekoEventReward.ActionParam	param	= m_Decoparts.GetActionParam(NamekoEventReward.ACTION_TYPE.DANCE);



		// DancePointList needs at least two points: the approach and the dance spot.
		Vector3		startPoint = m_Decoparts.m_CatPos.DancePointList[0];

		Vector3		dancePoint = m_Decoparts.m_CatPos.DancePointList[1];



		GotoRunningLinerNoNormalize(startPoint,false,1f,false);

		yield return null;



		GotoRunningLinerNoNormalize(dancePoint,false,1f,false);

		yield return null;



		// 向き補正

		{

			SetLookDirection(m_Decoparts.LEFT_DOWN);

			PlayLoop(CharaAnime.Wait);

		}



		// One-second wait, facing LEFT_DOWN, before the dance moves begin.
		WaitAsync(1f, true);

		yield return null;





		// レパートリー数種類

		List<KeyValuePair<CharaAnime, int>>	action	= new List<KeyValuePair<CharaAnime, int>>();

		action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.DrumNoTool, 2));		// アニメーション速度:2

		action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.FastDrumNoTool, 4));	// アニメーション速度:4

		action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.HipDance, 1));			// アニメーション速度:1



		// Thirty dance moves. Even i faces LEFT_DOWN and odd i faces RIGHT_UP, so i=0 faces
		// LEFT_DOWN and i=1 faces RIGHT_UP.
		for(int		i = 0; i < 30; i++)

		{

			// 向き反転

			{

				SetLookDirection(i % 2 != 0 ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);



				// The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2 for
				// these three entries.
				int		index	= UnityEngine.Random.Range(0, action.Count);

				PlayAnimeAsync(action[index].Key, action[index].Value);

				yield return null;

			}

		}



		// 向き補正

		SetLookDirection(m_Decoparts.LEFT_DOWN);

		// The closing FarmCare clip is played with the value 2 before the character runs back to
		// the approach point.
		PlayAnimeAsync(CharaAnime.FarmCare, 2);

		yield return null;



		GotoRunningLinerNoNormalize(startPoint,false,1f,false);

		yield return null;



	}



	IEnumerator

	_GuestHouseAction()

	{

		// HousePointList must hold at least five points. The walk uses 1, 2, 3 and 4 in order.
		Vector3		startPoint		= m_Decoparts.m_CatPos.HousePointList[0];

		Vector3		toHousePoint	= m_Decoparts.m_CatPos.HousePointList[1];

		Vector3		inHousePoint	= m_Decoparts.m_CatPos.HousePointList[2];

		Vector3		fromHousePoint	= m_Decoparts.m_CatPos.HousePointList[3];

		Vector3		endPoint		= m_Decoparts.m_CatPos.HousePointList[4];



		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPosition(m_Decoparts.m_NamekoPos.m_HousePointList[0]);

		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.HOUSE);

		m_Decoparts.m_Pero.transform.localPosition = TurnPosition(m_Decoparts.m_PeroPos.m_HousePointList[0]);

		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.HOUSE);



		// The house action walks instead of running.
		GotoWalkLinerNoNormalize(toHousePoint);

		yield return null;



		GotoWalkLinerNoNormalize(inHousePoint);

		yield return null;



		// 家に入る

		{

			// 向き補正

			SetLookDirection(m_Decoparts.LEFT_DOWN);



			WaitAsync(1f, true);



			yield return null;

		}



		// 家の中でびょんびょん跳ねる

		for(

			int		i = 0;

			i < UnityEngine.Random.Range(3, 10);

			i++

		)

		{

			// The loop bound is drawn again on every check, from 3 to 9. Indices 0, 1 and 2 are
			// always below it, so at least three jumps happen; the loop stops at the first i that
			// is not below a fresh draw.
			PlayJumpMotionAsync(inHousePoint);

			yield return null;

		}



		// 家から出る

		{

			GotoWalkLinerNoNormalize(fromHousePoint);

			yield return null;

		}



		GotoWalkLinerNoNormalize(endPoint);

		yield return null;



		// The companions' facing is reset after the house action.
		m_Decoparts.m_NamekoKun.character.SetDefaultDirection();

		m_Decoparts.m_Pero.character.SetDefaultDirection();

	}





	//=========================================

	// Async系

	//=========================================

	void

	WaitForSecondWithRequestingAbort(float s)

	{

		// The countdown coroutine runs with resume blocked until it ends or is aborted.
		RunAsyncAndBlockedResume(

			_WaitForSecondWithRequestingAbort(s)

		);

	}





	IEnumerator

	_WaitForSecondWithRequestingAbort(float s)

	{

		// Each frame subtracts deltaTime. For s=1 at 60 frames per second that is about 60 frames,
		// and RequestingAbort is checked every frame before the yield.
		for(; s > 0; )

		{

			s -= Time.deltaTime;

			if(RequestingAbort())

			{

				yield break;

			}



			yield return null;

		}

	}





	//=========================================

	// その他

	//=========================================

	private Vector3

	TurnPosition( Vector3 p )

	{

		// Mirrors x when the object is turned, so (2, 0, 1) becomes (-2, 0, 1). y and z stay
		// unchanged.
		return m_Decoparts.IsTurned() ? new Vector3(p.x * -1,p.y,p.z) : p;

	}



	private Vector3

	TransformPoint( Vector3 p )

	{

		return m_Decoparts.TransformPoint(p);

	}

}
