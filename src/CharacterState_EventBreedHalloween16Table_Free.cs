/*
 * Runs a guest character through one sitting visit at the Halloween table, as a free state built
 * on CharacterState_DecopartsBase. DecopartsRoutine resolves the EventBreedManager, ObjectManager
 * and Halloween16Table from the base's decoparts object, runs to the table, and then plays the
 * visit. The visit walks action points 0 to 3, moves onto seat point 4, and shakes in the seat a
 * random number of times. It then returns to point 3, resets the table objects, and retraces
 * points 2 to 0 to the entry point. The table fields stay null until DecopartsRoutine runs, so
 * OnFinished and OnDecopartsMoving check m_Decoparts before calling Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_EventBreedHalloween16Table_Free : CharacterState_DecopartsBase
{
	private Halloween16Table m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;



	/** 現在ステートを引数のステートで初期化 */
	public CharacterState_EventBreedHalloween16Table_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base( chara, anime, CharacterState.EventBreedHalloween16Table_Free )
	{
	}

	/** 擬似デストラクタ */
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Restores the shadow and finishes the table before handing control to the base class's
		// moving handler.
		RestoreShadow();

		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
		return base.OnDecopartsMoving();
	}

	/** デコパーツのルーチン表現 */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// decoparts must carry an EventBreedManager, and that object must carry an ObjectManager
		// and a Halloween16Table. m_EventBreed and m_Decoparts are dereferenced here without
		// checks.
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();
		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<Halloween16Table>();

		// 入口に移動する
		GotoRunning( m_Decoparts.GetObjectManager(), Vector3.zero );
		yield return null;

		RunAsyncAndBlockedResume( _GuestKineAction() );
		yield return null;
	}

	private IEnumerator _GuestKineAction()
	{
		// Needs at least five action points: four walk-in points and the seat at index 4.
		Halloween16Table.ActionParam param = m_Decoparts.GetActionParam( Halloween16Table.ACTION_TYPE.SIT );

		//==============================================
		// 初期状態
		//==============================================
		// 入口移動
		GotoRunningLiner( m_Decoparts.GetEntryPoint(), false );
		yield return null;

		// 開始位置に向かう
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[0] ), false );
		yield return null;

		// 開始位置に向かう
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[1] ), false );
		yield return null;

		// 開始位置に向かう
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[2] ), false );
		yield return null;

		// 開始位置に向かう
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[3] ), false );
		yield return null;

		m_Decoparts.StartVisible();

		// 座るアニメ開始
		PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.actionPointList[4] ), -1f );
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
		// Each shake cycle counts waitTime down from 0.5 to 1 second by frame time. SitShake then
		// plays 1 or 2 times, because the int Random.Range(1, 3) excludes 3, and the Sit loop
		// resumes. A loopCount of 5 to 9 cycles ends the sit; for example, 5 cycles take about 2.5
		// to 5 seconds of waiting plus the shake clips. An abort request ends it sooner.
		float waitTime = Random.Range( 0.5f, 1.0f );
		int loopCount = Random.Range( 5, 10 );
		while (!RequestingAbort() && loopCount > 0 )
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
				loopCount -= 1;
			}
			yield return null;
		}

		// The move off the seat back to point 3 uses the same Sit clip and -1 argument as the move
		// onto it.
		PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint( param.actionPointList[3] ), -1f );
		yield return null;

		// The table objects are reset with true while the character is still at point 3, before
		// the walk out.
		m_Decoparts.ObjectReset( true );
		yield return null;

		// 開始位置に向かう
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[2] ), false );
		yield return null;

		// 開始位置に向かう
		GotoRunningLinerNoNormalize( TransformPoint( param.actionPointList[1] ), false );
		yield return null;

		// 開始位置に向かう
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
