/*
 * Runs one visit of this character to an event decoration whose NamekoEventReward, ObjectManager
 * and EventBreedManager share one object. DecopartsRoutine looks these components up and sends the
 * two companion characters into their working pose. It then plays up to five rounds of guest
 * actions; each round is a coroutine that places both companions at mirrored points for that
 * action and then moves this character along the matching cat points. Afterwards it resets the
 * decoration, plays the leaving routine unless an abort was requested, and returns the companions
 * to their idle spots. Every helper reads m_Decoparts, so the helpers only work after
 * DecopartsRoutine has set it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterState_EventBreedNameko_Free : CharacterState_DecopartsBase
{
	/// <summary>
	/// Reward component found in DecopartsRoutine; it stays null until then, which is why the
	/// finish paths check it.
	/// </summary>
	private NamekoEventReward	m_Decoparts;
	private EventBreedManager	m_EventBreed;
	private ObjectManager		m_ObjManager;

	/// <summary>
	/// Stays true until the opening WAIT round has run; it is reset at the start of each routine,
	/// so a resumed state starts with waiting again.
	/// </summary>
	bool m_IsFirstAction = true;
	/// <summary>
	/// The previous action type is the one GetNextAction is asked to follow.
	/// </summary>
	private NamekoEventReward.ACTION_TYPE m_PreActionType = NamekoEventReward.ACTION_TYPE.NONE;
	private NamekoEventReward.ACTION_TYPE m_NowActionType = NamekoEventReward.ACTION_TYPE.NONE;

	public CharacterState_EventBreedNameko_Free (Character chara, CharacterAnimeManager anime, object param, bool resume) : base( chara, anime, CharacterState.EventBreedNameko_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		
		// Finish runs both here and when the decoration moves, and both calls are guarded because
		// the component may not have been looked up yet.
		if (m_Decoparts != null)
			m_Decoparts.Finish();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		if (m_Decoparts != null)
			m_Decoparts.Finish();
		
		return base.OnDecopartsMoving();
	}


	/// <summary>
	/// m_EventBreed comes from the decoration, and ObjectManager and the reward are both taken from
	/// that same object; if a component is missing, the later member accesses throw.
	/// </summary>
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();

		m_IsFirstAction = true;
		m_PreActionType = NamekoEventReward.ACTION_TYPE.NONE;
		m_NowActionType = NamekoEventReward.ACTION_TYPE.NONE;

		m_ObjManager = m_EventBreed.GetComponent<ObjectManager> ();
		m_Decoparts = m_EventBreed.GetComponent<NamekoEventReward>();

		// ネムリーを仕事に戻す.
		if (m_Decoparts.m_NamekoKun.character.IsNoneWorking ()) {
			// The return-to-work coroutines run on the reward component rather than on this state,
			// so they proceed alongside this routine instead of holding it up.
			m_Decoparts.StartCoroutine(_NamekoToWork());
		}

		// ペロを仕事に戻す.
		if (m_Decoparts.m_Pero.character.IsNoneWorking ()) {
			m_Decoparts.StartCoroutine(_PeroToWork());
		}

		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;
		PlayLoop (CharaAnime.Wait);
		// Waits one companion animation delay, giving the return-to-work move time to play before
		// the guest acts.
		yield return new WaitForSeconds( m_Decoparts.m_NamekoKun.animeDelay );

		// お客さんの行動.
		int maxLoopIndex = 5;
		int nowLoopindex = 0;
		// The post-increment compares the old value: indices 0 to 4 pass and 5 fails. At most five
		// rounds run, one WAIT round and then four chosen actions, and an abort request ends the
		// loop early.
		while( !RequestingAbort() && (nowLoopindex++ < maxLoopIndex) )
		{
			if( m_IsFirstAction ) {
				// Seeding both types with WAIT makes WAIT the first value passed to GetNextAction.
				m_PreActionType = NamekoEventReward.ACTION_TYPE.WAIT;
				m_NowActionType = NamekoEventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;
				m_IsFirstAction = false;
				continue;
			}
			else {
				m_PreActionType = m_NowActionType;
				m_NowActionType = m_Decoparts.GetNextAction (m_PreActionType);
				// Only SIT, DANCE and HOUSE start an action; any other returned type leaves the
				// round with just the one-frame yield.
				switch (m_NowActionType) {
				case NamekoEventReward.ACTION_TYPE.SIT:
					RunAsyncAndBlockedResume(_GuestSitAction());
					break;
				case NamekoEventReward.ACTION_TYPE.DANCE:
					RunAsyncAndBlockedResume(_GuestDanceAction());
					break;
				case NamekoEventReward.ACTION_TYPE.HOUSE:
					RunAsyncAndBlockedResume(_GuestHouseAction());
					break;
				}
				yield return null;
			}
		}

		// お客さんの行動リセット.
		m_Decoparts.ObjectReset();

		// ゲラップ にくぴょんが帰っていく.
		if( !RequestingAbort() ) {
			// Skipped on abort, so the character goes straight to the entry point.
			RunAsyncAndBlockedResume(GladAndQuitRoutine());
			yield return null;
		}

		// ネムリーなどの仕事をなしに戻す.
		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(), false);
		// Started after the run toward the entry point is requested, and again on the reward
		// component, so both companions move in parallel with it.
		m_Decoparts.StartCoroutine(_NamekoToNoneWork());
		m_Decoparts.StartCoroutine(_PeroToNoneWork());

		yield return null;
		yield break;
	}

	/// <summary>
	/// お客さん行動(待機).
	/// </summary>
	IEnumerator _WaitAction()
	{
		// ネムリー.
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPos(m_Decoparts.m_NamekoPos.m_WaitPointList [0]);
		// Every action starts by placing both companions at the first point of that action's list,
		// mirrored by TurnPos.
		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
		
		// ペロ.
		m_Decoparts.m_Pero.transform.localPosition = TurnPos(m_Decoparts.m_PeroPos.m_WaitPointList [0]);
		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

		// にくぴょん.
		GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[0], false);
		yield return null;
		GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[1], false);
		yield return null;

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;

		// 待機時間.
		WaitForSecondWithRequestingAbort(1.0f);
		yield return null;
	}

	/// <summary>
	/// お客さん行動(座る).
	/// </summary>
	IEnumerator _GuestSitAction()
	{
		// ネムリー.
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPos(m_Decoparts.m_NamekoPos.m_SitPointList [0]);
		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.SIT);
		
		// ペロ.
		m_Decoparts.m_Pero.transform.localPosition = TurnPos(m_Decoparts.m_PeroPos.m_SitPointList [0]);
		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.SIT);

		// 初期情報.
		NamekoEventReward.ActionParam param = m_Decoparts.GetActionParam (NamekoEventReward.ACTION_TYPE.SIT);

		// にくぴょん.
		Vector3 startPoint = m_Decoparts.m_CatPos.SitPointList[0];
		Vector3 landingPoint = m_Decoparts.m_CatPos.SitPointList[1];
		Vector3 sitPoint = m_Decoparts.m_CatPos.SitPointList[2];

		// にくぴょんを動かす.
		// start point.
		GotoRunningLinerNoNormalize(startPoint, false);
		yield return null;
		// landing point.
		GotoRunningLinerNoNormalize(landingPoint, false);
		yield return null;

		// The character turns to face the seat before the sitdown animation moves it from
		// landingPoint to sitPoint over that animation's length.
		SetLookDirection(m_Decoparts.RIGHT_DOWN);

		// 着地.
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPoint, animeManager.GetAnimeLength( CharaAnime.Sitdown));
		yield return null;

		// 椅子に座る.
		animeManager.PlayLoop(CharaAnime.Sit);

		// 座っている時間.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
		// The sit time is a float drawn between the action parameters; the float overload of
		// UnityEngine.Random.Range can return either bound.
		yield return null;

		// 立ち上がる.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, landingPoint, animeManager.GetAnimeLength( CharaAnime.Situp));
		yield return null;

		// start point.
		GotoRunningLinerNoNormalize(startPoint, false);
		yield return null;
	}

	/// <summary>
	/// お客さん行動(踊る).
	/// </summary>
	IEnumerator _GuestDanceAction()
	{
		// ネムリー.
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPos( m_Decoparts.m_NamekoPos.m_DancePointList [0] );
		m_Decoparts.m_NamekoKun.character.SetAnimeType(CollaborationCharacter.AnimeType.DANCE);
		
		// ペロ.
		m_Decoparts.m_Pero.transform.localPosition = TurnPos( m_Decoparts.m_PeroPos.m_DancePointList [0] );
		m_Decoparts.m_Pero.character.SetAnimeType(CollaborationCharacter.AnimeType.DANCE);

		// 初期情報.
		NamekoEventReward.ActionParam param = m_Decoparts.GetActionParam (NamekoEventReward.ACTION_TYPE.DANCE);

		// にくぴょん.
		Vector3 startPoint = m_Decoparts.m_CatPos.DancePointList[0];
		Vector3 dancePoint = m_Decoparts.m_CatPos.DancePointList[1];
		
		// start point.
		GotoRunningLinerNoNormalize(startPoint, false);
		yield return null;
		// dance point.
		GotoRunningLinerNoNormalize(dancePoint, false);
		yield return null;

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayLoop(CharaAnime.Wait);
		WaitAsync(1.0f);
		yield return null;

		// 踊りの種類.
		var danceAnimeDatas = new List<KeyValuePair<CharaAnime,int>> ();
		danceAnimeDatas.Add (new KeyValuePair<CharaAnime,int>(CharaAnime.DrumNoTool,2));
		danceAnimeDatas.Add (new KeyValuePair<CharaAnime,int>(CharaAnime.FastDrumNoTool,4));
		danceAnimeDatas.Add (new KeyValuePair<CharaAnime,int>(CharaAnime.HipDance, 1));

		// Thirty dance beats, looking down on even i and up on odd i: i = 0 looks left-down, i = 1
		// right-up.
		for(int i = 0; i < 30; ++i) {
			// 上下に見る.
			SetLookDirection (((i % 2) != 0) ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);

			//踊る.
			int actionIndex = UnityEngine.Random.Range(0, danceAnimeDatas.Count);
			// The index is 0, 1 or 2 because the integer Random.Range excludes its upper bound, so
			// each of the three entries is equally likely; its paired int is passed along with the
			// animation.
			PlayAnimeAsync(danceAnimeDatas[actionIndex].Key, danceAnimeDatas[actionIndex].Value);
			yield return null;
		}

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayAnimeAsync(CharaAnime.FarmCare, 2);
		yield return null;

		// start point.
		GotoRunningLinerNoNormalize(startPoint, false);
		yield return null;
	}

	/// <summary>
	/// お客さん行動(家).
	/// </summary>
	IEnumerator _GuestHouseAction()
	{
		// にくぴょんを操作.
		Vector3 startPoint = m_Decoparts.m_CatPos.HousePointList[0];
		Vector3 toHousePoint = m_Decoparts.m_CatPos.HousePointList[1];
		Vector3 inHousePoint = m_Decoparts.m_CatPos.HousePointList[2];
		Vector3 fromHousePoint = m_Decoparts.m_CatPos.HousePointList[3];
		Vector3 endPoint = m_Decoparts.m_CatPos.HousePointList[4];

		// ネムリー.
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPos(m_Decoparts.m_NamekoPos.m_HousePointList[0]);
		m_Decoparts.m_NamekoKun.character.SetAnimeType( CollaborationCharacter.AnimeType.HOUSE );
		
		// ペロ.
		m_Decoparts.m_Pero.transform.localPosition = TurnPos(m_Decoparts.m_PeroPos.m_HousePointList[0]);
		m_Decoparts.m_Pero.character.SetAnimeType( CollaborationCharacter.AnimeType.HOUSE );

		// にくぴょんを動かす.
		// enter to house.
		GotoWalkLinerNoNormalize(toHousePoint);
		yield return null;
		GotoWalkLinerNoNormalize(inHousePoint);
		yield return null;

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		WaitAsync(1.0f);
		yield return null;

		// jump.
		for (int i = 0; i < UnityEngine.Random.Range(3, 10); ++i) {
			// The bound is a fresh Random.Range(3, 10) on every check, and each draw is at least 3
			// and at most 9. So three jumps always happen, and never more than nine.
			PlayJumpMotionAsync(inHousePoint);
			yield return null;
		}

		// exit from house.
		GotoWalkLinerNoNormalize(fromHousePoint);
		yield return null;
		GotoWalkLinerNoNormalize(endPoint);
		yield return null;

		// Among the guest actions, only the house action resets the companions' facing at its end.
		m_Decoparts.m_NamekoKun.character.SetDefaultDirection();
		m_Decoparts.m_Pero.character.SetDefaultDirection();
	}

	/// <summary>
	/// ペロを仕事に戻す.
	/// </summary>
	IEnumerator _PeroToWork()
	{
		m_Decoparts.m_Pero.anime.Play( "NAMEKOEVENTREWARD_Move" );
		yield return new WaitForSeconds( m_Decoparts.m_Pero.animeDelay );
		
		// After the move animation delay, the companion stops animating, switches to its WAIT pose
		// and jumps to its mirrored wait point.
		m_Decoparts.m_Pero.character.StopAnimation();
		m_Decoparts.m_Pero.character.SetAnimeType( CollaborationCharacter.AnimeType.WAIT );
		m_Decoparts.m_Pero.transform.localPosition = TurnPos(m_Decoparts.m_PeroPos.m_WaitPointList [0]);
	}

	/// <summary>
	/// ネムリーを仕事に戻す.
	/// </summary>
	IEnumerator _NamekoToWork()
	{
		// サウンド.
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NAMEKO1);

		m_Decoparts.m_NamekoKun.anime.Play( "NAMEKOEVENTREWARD_Move" );
		yield return new WaitForSeconds( m_Decoparts.m_NamekoKun.animeDelay );
		
		m_Decoparts.m_NamekoKun.character.StopAnimation();
		m_Decoparts.m_NamekoKun.character.SetAnimeType( CollaborationCharacter.AnimeType.WAIT );
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPos(m_Decoparts.m_NamekoPos.m_WaitPointList [0]);
	}

	/// <summary>
	/// ペロを仕事なしに戻す.
	/// </summary>
	IEnumerator _PeroToNoneWork()
	{
		m_Decoparts.m_Pero.anime.Play( "NAMEKOEVENTREWARD_Move" );
		yield return new WaitForSeconds( m_Decoparts.m_Pero.animeDelay );
		
		m_Decoparts.m_Pero.character.StopAnimation();
		// Unlike the to-work versions, the no-work versions also reset the facing direction before
		// moving to the first no-working point.
		m_Decoparts.m_Pero.character.SetDefaultDirection();
		m_Decoparts.m_Pero.character.SetAnimeType( CollaborationCharacter.AnimeType.NONEWORKING );
		m_Decoparts.m_Pero.transform.localPosition = TurnPos(m_Decoparts.m_PeroPos.m_NoneWorkingPointList [0]);
	}

	/// <summary>
	/// ネムリーを仕事なしに戻す.
	/// </summary>
	IEnumerator _NamekoToNoneWork()
	{
		m_Decoparts.m_NamekoKun.anime.Play( "NAMEKOEVENTREWARD_Move" );
		yield return new WaitForSeconds( m_Decoparts.m_NamekoKun.animeDelay );
		
		m_Decoparts.m_NamekoKun.character.StopAnimation();
		m_Decoparts.m_NamekoKun.character.SetDefaultDirection();
		m_Decoparts.m_NamekoKun.character.SetAnimeType( CollaborationCharacter.AnimeType.NONEWORKING );
		m_Decoparts.m_NamekoKun.transform.localPosition = TurnPos(m_Decoparts.m_NamekoPos.m_NoneWorkingPointList [0]);
	}

	/// <summary>
	/// pointを反転してかえす.
	/// </summary>
	private Vector3 TurnPos (Vector3 p)
	{
		// Mirrors only x when the decoration is turned, so (2, 1, 0) becomes (-2, 1, 0); otherwise
		// the point is returned unchanged.
		return m_Decoparts.IsTurned() ? new Vector3 (p.x * -1.0f, p.y, p.z) : p;
	}

	private Vector3 TransformPoint (Vector3 p)
	{
		return m_Decoparts.TransformPoint (p);
	}

	

	/// <summary>
	/// 指定秒数待機する.
	/// </summary>
	/// <param name="s">秒数</param>
	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort (s));
	}

	/// <summary>
	/// 指定秒数待機する.
	/// </summary>
	/// <param name="s">秒数</param>
	IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts down by frame time and stops on abort; a zero or negative s ends at once without
		// yielding.
		while (s > 0.0f) {
			
			s -= Time.deltaTime;
			if( RequestingAbort() ) {
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// 猫の鳴き声を再生.
	/// </summary>
	private void CatVoice()
	{
		// rnd runs from 0 to 79, so the first sound covers 21 values (0 to 20), the next two cover
		// 20 each and the last covers 19 (61 to 79).
		int rnd = UnityEngine.Random.Range (0, 80);
		if (rnd <= 20) {
			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.CatVoice1);
		}
		else if (rnd <= 40) {
			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.CatVoice2);
		}
		else if (rnd <= 60) {
			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.CatVoice3);
		}
		else {
			EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.CatVoice4);
		}
	}
}
