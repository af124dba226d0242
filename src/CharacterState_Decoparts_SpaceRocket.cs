/*
 * Runs one character's part in a rocket decoration show, either as the pilot or as one of several
 * spectators, chosen by the routine parameter's type. DecopartsRoutine stores the deco component,
 * the parameter and the end position in fields, then runs the matching role coroutine.
 * OnDecopartsMoving and OnFinished later read those same fields to place the character and to tell
 * the deco which role ended. Both roles move along movePoints, which are offsets from the deco's
 * local position, and follow the show by checking IsShot and IsStateEnd every frame.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SpaceRocket : CharacterState_DecopartsBase {

	DecoRocket m_deco;		//装飾品
	DecoRocket.RoutineParam	m_param;	//若干の番外処理用
	/// <summary>
	/// This is the deco's local position plus entryPoint. Both roles walk back here at the end, and
	/// the pilot is snapped here when moved.
	/// </summary>
	Vector3 m_endPos;		//終了場所

    public CharacterState_Decoparts_SpaceRocket(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SpaceRocket)
	{
    }

	protected override IEnumerator OnDecopartsMoving() {
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );	//ベース側が終わるので、うごかす

		//動作に取り繕う
		playing = false;

		// パイロットの時は、終了位置に置く
		if( m_param.type == DecoRocket.ActionType.PILOT ){
			// The pilot's position was set relative to the rocket during flight, so it is reset to
			// the end point instead of staying at a rocket-relative spot.
			SetPosition( m_endPos );
		}
		animeManager.SetActiveShadow(true);

		yield return null;
	}

    public override void OnFinished() {
        base.OnFinished();
		//終了処理
		if( decoparts != null ){
			((DecoRocket)decoparts).Finish( m_param.type );
		}
    }

    //ロケット動作
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_deco = decoparts.GetComponent<DecoRocket>();
		m_param = (DecoRocket.RoutineParam)param_;

		Vector3 basePos = m_deco.transform.localPosition;
		m_endPos = basePos + m_param.entryPoint;


		switch( m_param.type ){
		case DecoRocket.ActionType.PILOT:		//操縦士
			RunAsyncAndBlockedResume( ActionOnRocket(), null );
			break;
		case DecoRocket.ActionType.CUSTOMER_00:	//観客：上
		case DecoRocket.ActionType.CUSTOMER_01:	//観客：下
		case DecoRocket.ActionType.CUSTOMER_02:	//観客：上(小)
		case DecoRocket.ActionType.CUSTOMER_03:	//観客：下(小)
		case DecoRocket.ActionType.CUSTOMER_04:	//観客：下(大)
			RunAsyncAndBlockedResume( ActionOnCustomer(), null );
			break;
		}
		yield return null;
	}

	//ロケットを操作する人
	IEnumerator ActionOnRocket() {
		Vector3 basePos = m_deco.transform.localPosition;

		//ロケット前まで移動
		float timer = 0f;
		character.SetBack();
		character.SetLeftOrRight( m_deco.IsTurned() );
		PlayLoop( CharaAnime.Wait );	yield return null;
		GotoRunningLinerNoNormalize( m_param.movePoints[0] + basePos, false );	yield return null;
		GotoRunningLinerNoNormalize( m_param.movePoints[1] + basePos, false );	yield return null;

		//一瞬待ち
		character.SetFront();
		PlayLoop( CharaAnime.Wait );
		yield return new WaitForSeconds(1.0f);

		//向いてる方向がたまに変わる
		timer = 2f;
		while( timer > 0f ){
			timer -= Time.deltaTime;
			// Facing flips every half second. With timer 1.7, (int)3.4 is 3, which is odd, so the
			// flag is true. With timer 1.3 the value is 2, which is even, so the flag is false.
			character.SetLeftOrRight( (int)(timer*2.0f)%2 == 1 );
			yield return null;
		}

		//操縦位置まで移動
		GotoWalkLinerNoNormalize( m_param.movePoints[2] + basePos );	yield return null;

		//装飾開始、ロケットに合わせて移動
		m_deco.StartDeco();

		// This start position is captured once. Each frame the rocket's position is added to it: a
		// start x of 1 and a rocket offset of (0, 2) put the pilot at (1, 2), and z is kept.
		Vector3 pos = GetPosition();

		while( !m_deco.IsStateEnd() ){
			Vector3 p = m_deco.GetRocketPos();
			SetPosition( new Vector3(pos.x+p.x, pos.y+p.y, pos.z) );
			yield return null;
		}

		//横の位置へ移動
		GotoWalkLinerNoNormalize( m_param.movePoints[1] + basePos );	yield return null;

		//ロケット目視
		PlayAnimeAsync( CharaAnime.Glad, 3, false );	yield return null;

		//正面まで戻る
		GotoWalkLinerNoNormalize( m_param.movePoints[0] + basePos );	yield return null;

		//元の場所に戻る
		GotoWalkLinerNoNormalize( m_endPos );	yield return null;
	}

	//観客
	IEnumerator ActionOnCustomer() {
		Vector3 basePos = m_deco.transform.localPosition;

		float timer = 0f;
		// The spectator slot is the enum value minus one. It is checked against movePoints before
		// being used as an index.
		int no = (int)m_param.type - 1;

		//移動先のチェック
        if( no >= m_param.movePoints.Length ){
            Debug.LogError( "movePoints Length Error." );
            yield break;
        }

		character.SetBack();
		character.SetLeftOrRight( m_deco.IsTurned() );
		PlayLoop( CharaAnime.Wait );	yield return null;
		GotoRunningLinerNoNormalize( m_param.movePoints[no] + basePos );	yield return null;

		//発射待ち
		character.SetBack();
		character.SetLeftOrRight( m_deco.IsTurned() );
		PlayLoop( CharaAnime.Wait );

		timer = 15.0f;
		while( !m_deco.IsShot() && timer > 0.0f ){
			timer -= Time.deltaTime;
			yield return null;
		}
		// If the rocket is not shot within 15 seconds, the routine ends here and skips the
		// reactions and the walk back.
		if( timer <= 0.0f ){
			yield break;
		}

		//煙を確認
		yield return new WaitForSeconds( (float)Random.Range(1,5)/5.0f );
		PlayAnimeAsync( CharaAnime.GladMute2, Random.Range(3,5), false );	yield return null;
		PlayLoop( CharaAnime.Wait );

		//しばらくするとロケットが見えるようになる
		timer = 2f;
		while( !m_deco.IsStateEnd() ){
			timer -= Time.deltaTime;
			if( timer <= 0f ){
				// This runs every 2 seconds. A rate of 0–40 (41 of 100) dances, 41–80 turns, and
				// 81–99 just keeps waiting.
				int rate = Random.Range(0,100);
				if( rate <= 40 ){
					PlayAnimeAsync( CharaAnime.Dance, 3, false );
				}else if( rate <= 80 ){
					PlayAnimeAsync( CharaAnime.Turn, 2, false );
				}
				yield return null;
				PlayLoop( CharaAnime.Wait );
				timer = 2f;
			}
			yield return null;
		}

		//現れた
		yield return new WaitForSeconds( (float)Random.Range(1,5)/5.0f );
		character.SetFront();
		PlayAnimeAsync( CharaAnime.GladMute, 3, false );	yield return null;

		character.SetBack();
		PlayLoop( CharaAnime.Wait );
		yield return new WaitForSeconds( 2.0f );

		PlayAnimeAsync( CharaAnime.GladMute2, 3, false );	yield return null;

		//元の場所に戻る
		GotoWalkLinerNoNormalize( m_endPos, null, 1.5f );	yield return null;
	}
}
