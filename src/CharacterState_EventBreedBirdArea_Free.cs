/*
 * Drives a character through guest actions at a bird-area event deco part. DecopartsRoutine looks
 * up EventBreedManager on the part and BirdAreaEventReward beside it, then waits at the entry
 * point. It then repeatedly asks the reward for the next action, runs the matching guest coroutine
 * and returns to a wait. This continues until an abort is requested or 11 cycles have run. Each
 * guest action runs to entry and exit points passed through the reward's TransformPoint and faces
 * a side-dependent direction. It idles with random cat voices and animations for a random time,
 * then returns to the entry point. Both finish and moving-away restore the shadow and call Finish
 * on the reward.
 */
using UnityEngine;
using System.Collections;
using System;

public class CharacterState_EventBreedBirdArea_Free : CharacterState_DecopartsBase
{
	/*========================================================================================*/
	/*===                                   メンバー変数                                  ===*/
	/*======================================0==================================================*/

	BirdAreaEventReward						m_Decoparts;
	/// <summary>
	/// Filled only in DecopartsRoutine, which also fills the reward component.
	/// </summary>
	EventBreedManager						m_EventBreed;
	ObjectManager							m_ObjManager;
	bool									m_IsWaitAction;

	/// <summary>
	/// Both are set to WAIT when the routine starts and again after every action, so GetNextAction
	/// is always given WAIT.
	/// </summary>
	BirdAreaEventReward.ACTION_TYPE			m_PreActionType = BirdAreaEventReward.ACTION_TYPE.NONE;
	BirdAreaEventReward.ACTION_TYPE			m_NowActionType = BirdAreaEventReward.ACTION_TYPE.NONE;

	/*========================================================================================*/
	/*===                                   メンバー関数                                  ===*/
	/*========================================================================================*/

	/*==========================================*/
	//生成・初期化
	/*==========================================*/

	/** コンストラクタ */
	public CharacterState_EventBreedBirdArea_Free( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.EventBreedBirdArea_Free )
	{
	}
	
	/** 正常終了処理 */
	public override void OnFinished()
	{
		base.OnFinished();
		// The null check covers finishing before DecopartsRoutine has looked up the reward
		// component.
		RestoreShadow();

		if (m_Decoparts != null) {
			m_Decoparts.Finish();
		}
	}

	/** 状態遷移用アニメーション開始 */
	protected override IEnumerator OnDecopartsMoving() {
		// The same cleanup as OnFinished runs before the base moving enumerator is handed back.
		RestoreShadow();

		if (m_Decoparts != null) {
			m_Decoparts.Finish();
		}

		return base.OnDecopartsMoving();
	}

	/*==========================================*/
	//更新
	/*==========================================*/

	/** 画面遷移直後の挙動は? */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// EventBreedManager sits on the part; ObjectManager and BirdAreaEventReward are looked up
		// on the manager's object.
		m_EventBreed										= decoparts.GetComponent<EventBreedManager>();
		m_IsWaitAction										= false;
		m_ObjManager										= m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts											= m_EventBreed.GetComponent<BirdAreaEventReward>();
		m_PreActionType										= BirdAreaEventReward.ACTION_TYPE.WAIT;
		m_NowActionType										= BirdAreaEventReward.ACTION_TYPE.WAIT;

		// The character first waits at the entry point before the first action is chosen.
		RunAsyncAndBlockedResume(_WaitAction());
		yield return null;

		// The break fires when nowLoopindex passes 10, so at most 11 cycles (index 0 through 10)
		// run.
		Int32						maxLoopIndex			= 10;
		Int32						nowLoopindex			= 0;

		while( !RequestingAbort() )
		{
			if (maxLoopIndex < nowLoopindex) {
				break;
			}

			m_PreActionType = m_NowActionType;
			m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);

			// Action types other than these four skip to the wait; the cycle still counts.
			switch (m_NowActionType)
			{
			case (BirdAreaEventReward.ACTION_TYPE.LEFT_01):
				RunAsyncAndBlockedResume(_GuestLeftAction());
				yield return null;
				break;

			case (BirdAreaEventReward.ACTION_TYPE.RIGHT_01):
				RunAsyncAndBlockedResume(_GuestRightAction());
				yield return null;
				break;

			case (BirdAreaEventReward.ACTION_TYPE.SONG_LEFT_01):
				RunAsyncAndBlockedResume(_GuestSongLeftAction());
				yield return null;
				break;

			case (BirdAreaEventReward.ACTION_TYPE.SONG_RIGHT_01):
				RunAsyncAndBlockedResume(_GuestSongRightAction());
				yield return null;
				break;
			}

			m_PreActionType									= BirdAreaEventReward.ACTION_TYPE.WAIT;
			m_NowActionType									= BirdAreaEventReward.ACTION_TYPE.WAIT;

			RunAsyncAndBlockedResume(_WaitAction());
			yield return null;

			nowLoopindex++;
		}

		yield break;
	}

	/** 左側、何もしない */
	private IEnumerator _GuestLeftAction()
	{
		Debug.Log("@@@ _GuestLeftAction");
		// The reward's ActionParam supplies entry and exit points, which go through
		// TransformPoint, and the range for the idle time.
		BirdAreaEventReward.ActionParam			param			= m_Decoparts.GetActionParam(BirdAreaEventReward.ACTION_TYPE.LEFT_01);

		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
		GotoRunningLiner(TransformPoint(param.exitPoint));
		yield return null;
		// A left-side action faces Back on a turned part and BackRight otherwise; right-side
		// actions use the mirror of this.
		if (m_Decoparts.IsTurned())
		{
			character.Direction						= Character.DIRECTION.Back;
		}
		else
		{
			character.Direction						= Character.DIRECTION.BackRight;
		}
		yield return null;

		// The idle time is random between minActionTime and maxActionTime and is counted down by
		// frame time.
		Single									time			= UnityEngine.Random.Range(param.minActionTime, param.maxActionTime);

		while (0.0f < time) {
			time -= Time.deltaTime;

			Int32							rnd				= UnityEngine.Random.Range(0, 100);
			
			// rnd runs 0 to 99, so rnd <= 10 hits 11 values: a voice and GladMute2 on about 11% of
			// frames, and Wait otherwise.
			if (rnd <= 10)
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
		// A closing voice and GladMute2, with 2 as the second argument, come before the return to
		// the entry point.
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
	}
	
	
	/** 右側、何もしない */
	private IEnumerator _GuestRightAction()
	{
		Debug.Log("@@@ _GuestRightAction");
		BirdAreaEventReward.ActionParam			param			= m_Decoparts.GetActionParam(BirdAreaEventReward.ACTION_TYPE.RIGHT_01);

		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
		GotoRunningLiner(TransformPoint(param.exitPoint));
		yield return null;
		// Mirrors the left action: BackRight when the part is turned, Back otherwise.
		if (m_Decoparts.IsTurned())
		{
			character.Direction						= Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction						= Character.DIRECTION.Back;
		}
		yield return null;

		Single									time			= UnityEngine.Random.Range(param.minActionTime, param.maxActionTime);
		
		while (0.0f < time) {
			time -= Time.deltaTime;

			Int32							rnd				= UnityEngine.Random.Range(0, 100);
			
			if (rnd <= 10)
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
		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
	}	
	
	/** 左側歌う */
	private IEnumerator _GuestSongLeftAction()
	{
		Debug.Log("@@@ _GuestSongLeftAction");
		BirdAreaEventReward.ActionParam			param			= m_Decoparts.GetActionParam(BirdAreaEventReward.ACTION_TYPE.SONG_LEFT_01);
		
		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
		GotoRunningLiner(TransformPoint(param.exitPoint));
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction						= Character.DIRECTION.Back;
		}
		else
		{
			character.Direction						= Character.DIRECTION.BackRight;
		}
		yield return null;
		
		Single									time			= UnityEngine.Random.Range(param.minActionTime, param.maxActionTime);
		
		while (0.0f < time) {
			time -= Time.deltaTime;
			
			Int32							rnd				= UnityEngine.Random.Range(0, 100);
			
			// The singing split is 0–10 for GladMute2, 11–20 for Sing (10 of 100 values) and Wait
			// for the rest.
			if (rnd <= 10)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else if (rnd <= 20)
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
		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
	}		
	
	/** 右側歌う */
	private IEnumerator _GuestSongRightAction()
	{
		Debug.Log("@@@ _GuestSongRightAction");
		BirdAreaEventReward.ActionParam			param			= m_Decoparts.GetActionParam(BirdAreaEventReward.ACTION_TYPE.SONG_RIGHT_01);
		
		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
		GotoRunningLiner(TransformPoint(param.exitPoint));
		yield return null;
		// Same mirrored facing as the plain right action.
		if (m_Decoparts.IsTurned())
		{
			character.Direction						= Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction						= Character.DIRECTION.Back;
		}
		yield return null;
		
		Single									time			= UnityEngine.Random.Range(param.minActionTime, param.maxActionTime);
		
		while (0.0f < time) {
			time -= Time.deltaTime;
			
			Int32							rnd				= UnityEngine.Random.Range(0, 100);
			
			if (rnd <= 10)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else if (rnd <= 20)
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
		GotoRunningLiner(TransformPoint(param.entryPoint));
		yield return null;
	}

	private IEnumerator _WaitAction()
	{
		Debug.Log("@@@ _WaitAction");
		// GetEntryPoint is used as given, without TransformPoint.
		GotoRunningLiner(m_Decoparts.GetEntryPoint());
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;

		// A half-second pause that an abort request cuts short.
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
	}

	private Vector3 TransformPoint(Vector3 p)
	{
		// Converts an ActionParam point through the reward component's own TransformPoint.
		return m_Decoparts.TransformPoint(p);
	}

	private void WaitForSecondWithRequestingAbort(Single s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}
	
	private IEnumerator _WaitForSecondWithRequestingAbort(Single s)
	{
		// Counts down by frame time and stops early as soon as an abort is requested.
		while (0.0f < s) {
			s -= Time.deltaTime;
			if (RequestingAbort()) {
				yield break;
			}
			yield return null;
		}
	}	

	private void CatVoice()
	{
		// Range(0, 80) gives 0 to 79: 0–20 plays CatVoice1 (21 values), 21–40 CatVoice2, 41–60
		// CatVoice3 and 61–79 CatVoice4 (19 values).
		int rand = UnityEngine.Random.Range(0, 80);

		if (rand <= 20) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		} else if (rand <= 40) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		} else if (rand <= 60) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		} else {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
