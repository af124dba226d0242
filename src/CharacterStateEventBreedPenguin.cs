/*
 * Drives the character around the penguin event reward. The Init state reads the EventBreedManager
 * and PenguinEventReward from its GameObject param, places the character on the entry point and
 * changes to EventBreedPenguin_Work with the same param. In the Free state, DecopartsRoutine
 * fetches the components from the base class's decoparts, runs to the object and waits. It then
 * plays up to ten rounds of a push or jump action chosen by GetNextAction, with a wait after each
 * round. Ending the state or moving the object restores the shadow and finishes the reward.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



public class
CharacterState_EventBreedPenguin_Free

	:

	CharacterState_DecopartsBase

{

	//=========================================

	// メンバ変数

	//=========================================



	private	PenguinEventReward	m_Decoparts;					// 情報

	/// <summary>
	/// These are set in DecopartsRoutine, not in the constructor, so they stay null until the
	/// routine has run.
	/// </summary>
	private	EventBreedManager	m_EventBreed;

	private ObjectManager		m_ObjManager;					// OBJ情報

	private bool				m_IsWaitAction;

	/// <summary>
	/// Both hold WAIT whenever GetNextAction is called in this state. The action chosen each round
	/// only lasts until the wait that follows it.
	/// </summary>
	private	PenguinEventReward.ACTION_TYPE	m_PreActionType	= PenguinEventReward.ACTION_TYPE.NONE;

	private	PenguinEventReward.ACTION_TYPE	m_NowActionType	= PenguinEventReward.ACTION_TYPE.NONE;



	public

	CharacterState_EventBreedPenguin_Free(

		Character chara,

		CharacterAnimeManager anime,

		object param,

		bool resume

	)

		:

		base(chara, anime, CharacterState.EventBreedPenguin_Free)

	{

	}



	public override void

	OnFinished()

	{

		base.OnFinished();

		RestoreShadow();



		// m_Decoparts is null if the state ends before DecopartsRoutine assigns it.
		if(m_Decoparts != null)

		{

			m_Decoparts.Finish();

		}

	}



	//=========================================

	// 処理中断前提処理

	//=========================================

	override protected IEnumerator

	OnDecopartsMoving()

	{

		// Wait状態のモーション終了時に、アニメーションをShadowにすると警告が出る

		// 矛盾させないため、遷移の瞬間、shadowをshadow_uiにしておく。

		RestoreShadow();



		if(m_Decoparts != null)

		{

			m_Decoparts.Finish();

		}



		// The base class handles the rest of the move after the local cleanup.
		return base.OnDecopartsMoving();

	}



	override protected IEnumerator

	DecopartsRoutine(

		object	param_,

		bool resumed

	)

	{

		// decoparts comes from the base class; the other components are read from its
		// EventBreedManager.
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();

		m_IsWaitAction = false;



		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();

		m_Decoparts = m_EventBreed.GetComponent<PenguinEventReward>();



		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero);

		yield return null;



		m_PreActionType	= PenguinEventReward.ACTION_TYPE.WAIT;

		m_NowActionType	= PenguinEventReward.ACTION_TYPE.WAIT;

		RunAsyncAndBlockedResume( _WaitAction() );

		yield return null;



		int		maxLoopIndex = 10;

		int		nowLoopindex = 0;



		// There are at most ten action rounds. RequestingAbort is checked only at the top of each
		// round, so a round already started runs through its remaining steps.
		for(; !RequestingAbort() && nowLoopindex < maxLoopIndex; nowLoopindex++)

		{

			// 次のアクション再生

			// 必ず待機状態から（移動の中断処理との兼ね合いもあるので)

			m_PreActionType	= m_NowActionType;

			m_NowActionType	= m_Decoparts.GetNextAction(m_PreActionType);



			// Any value other than PUSH or JUMP starts nothing, and the round goes straight to the
			// wait.
			switch(m_NowActionType)

			{

				case PenguinEventReward.ACTION_TYPE.PUSH:	RunAsyncAndBlockedResume( _GuestPushAction() );	break;

				case PenguinEventReward.ACTION_TYPE.JUMP:	RunAsyncAndBlockedResume( _GuestJumpAction() );	break;

			}



			yield return null;



			m_PreActionType	= PenguinEventReward.ACTION_TYPE.WAIT;

			m_NowActionType	= PenguinEventReward.ACTION_TYPE.WAIT;

			RunAsyncAndBlockedResume( _WaitAction() );

			yield return null;

		}

	}



	//-------------------------------------------------

	// 待機アクション

	//-------------------------------------------------

	IEnumerator

	_GuestPushAction()

	{

		PenguinEventReward.ActionParam	param	= m_Decoparts.GetActionParam(PenguinEventReward.ACTION_TYPE.PUSH);



		// Runs through every action point, each mapped by the reward's TransformPoint.
		for(int i = 0; i < param.actionPointList.Count; i++)

		{

			GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[i]),false,1f,false);

			yield return null;

		}



		// 向き補正

		{

			SetLookDirection(m_Decoparts.RIGHT_DOWN);

			WaitAsync(1f, true);

			yield return null;

		}



		// ビンクス、ペンギン押す動作

		{

			m_Decoparts.PenguinPosGoPush();

			WaitAsync(1f, true);

			yield return null;



		// アクション数

			float	maxcount	= UnityEngine.Random.Range(param.minActionTime, param.maxActionTime);

			for(int	count = 0; count < maxcount; count++)

			{



				// 腰振り軽快

				if(UnityEngine.Random.value < 0.5f)

				{

					// 向き補正

					SetLookDirection(m_Decoparts.LEFT_DOWN);

					m_Decoparts.PenguinPosPush();



					PlayAnimeAndWaitTime(

						CharaAnime.HipDance,

						m_Decoparts.m_HipDanceTime

					);



					yield return null;



					m_Decoparts.PenguinPosPush();

					PlayAnimeAndWaitTime(

						CharaAnime.HipDance,

						m_Decoparts.m_HipDanceTime

					);



					yield return null;

				}

				else

				{

					// 向き補正

					SetLookDirection(m_Decoparts.RIGHT_DOWN);

					PlayAnimeAsync(CharaAnime.Sing);



					yield return null;

				}



			}

		}



		// 押す反復動作終了

		{

			// Runs once after the push rounds, before the character heads back to the entry point.
			m_Decoparts.PenguinPosBackPush();

		}



		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(),false,1f,false);

		yield return null;

	}



	IEnumerator

	_GuestJumpAction()

	{

		PenguinEventReward.ActionParam	param	= m_Decoparts.GetActionParam(PenguinEventReward.ACTION_TYPE.JUMP);



		// The raw points are stored so the route can be retraced backwards; TransformPoint is
		// applied again on the way back.
		List<Vector3>	revers	= new List<Vector3>();



		for(int i = 0; i < param.actionPointList.Count; i++)

		{

			revers.Add(param.actionPointList[i]);



			GotoRunningLinerNoNormalize(TransformPoint(param.actionPointList[i]),false,1f,false);

			yield return null;

		}



		// 向き補正

		SetLookDirection(m_Decoparts.LEFT_DOWN);

		{

			float	maxcount	= UnityEngine.Random.Range(param.minActionTime, param.maxActionTime);

			for(int	count = 0; count < maxcount; count++)

			{

				m_Decoparts.PenguinRandomJump();

				// The integer range excludes 3, so the second argument is 1 or 2.
				PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(1, 3));

				yield return null;



				WaitAsync(UnityEngine.Random.Range(0.5f, 1.0f), true);

				yield return null;

			}

		}



		revers.Reverse();

		for(int i = 0; i < revers.Count; i++)

		{

			GotoRunningLinerNoNormalize(TransformPoint(revers[i]),false,1f,false);

			yield return null;

		}



		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(),false,1f,false);

		yield return null;

	}



	IEnumerator

	_WaitAction()

	{

		// Unlike the action paths, the entry point is reached with GotoRunningLiner.
		GotoRunningLiner(m_Decoparts.GetEntryPoint());

		yield return null;



		animeManager.PlayLoop(CharaAnime.Wait, false);

		yield return null;



		WaitForSecondWithRequestingAbort(1);

		yield return null;

	}



	private Vector3

	TransformPoint( Vector3 p )

	{

		return m_Decoparts.TransformPoint(p);

	}



	void

	WaitForSecondWithRequestingAbort(float s)

	{

		RunAsyncAndBlockedResume(

			_WaitForSecondWithRequestingAbort(s)

		);

	}



	IEnumerator

	_WaitForSecondWithRequestingAbort(float s)

	{

		for(; s > 0; )

		{

			// Each frame subtracts deltaTime and stops early when an abort is requested.
			s -= UnityEngine.Time.deltaTime;

			if(RequestingAbort())

			{

				yield break;

			}



			yield return null;

		}

	}

}



public class
CharacterState_EventBreedPenguin_Init

	:

	CharacterStateBase

{

	//=========================================

	// メンバ変数

	//=========================================



	private	PenguinEventReward	m_Decoparts;

	private	EventBreedManager	m_EventBreed;



	public

	CharacterState_EventBreedPenguin_Init(

		Character chara,

		CharacterAnimeManager anime,

		object param,

		bool resume

	)

		:

		base(chara, anime, CharacterState.EventBreedPenguin_Init, CharacterStateType.Work)

	{

		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();



		// If the GameObject has no EventBreedManager, m_Decoparts stays null.
		if(m_EventBreed != null)

		{

			m_Decoparts = m_EventBreed.GetComponent<PenguinEventReward>();

		}

	}



	public override IEnumerator

	Routine(object param, bool resumed)

	{

		// 移動位置から登場位置へすぐに移動する。

		for(; ; )

		{

			// The character is placed on the entry point at once, with no walk. Then the state
			// changes to Work, passing the same param.
			SetPosition( m_Decoparts.GetEntryPoint() );



			ChangeState(CharacterState.EventBreedPenguin_Work, param);

			yield return null;

		}

	}

}
