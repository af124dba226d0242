/*
 * Runs one character's part in a UFO decoration show. The character gathers at a slot picked by
 * the parameter's type, is lifted 4.8 units over CATLE_TIME seconds, then comes back down
 * recolored with a random table color. Each phase waits for the deco by checking IsFlyEnd,
 * IsCatleReady and IsStateRelease. m_prevCharaColor holds the color to restore, and
 * OnDecopartsMoving, OnFinished and the routine's end all set it back through SetColor.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SpaceUFO : CharacterState_DecopartsBase {

	DecoUFO m_deco;		//装飾品
	DecoUFO.RoutineParam	m_param;	//若干の番外処理用
	Vector3 m_endPos;		//終了場所

	/// <summary>
	/// Number of seconds each for the rise and the descent.
	/// </summary>
	readonly float CATLE_TIME = 3.5f;

	//変更後のカラー
	readonly Color[] m_changeColorTable = {
		new Color(143f/255f,  85f/255f, 193f/255f),
		new Color( 75f/255f, 255f/255f,  84f/255f),
		new Color(255f/255f,  39f/255f, 249f/255f),
	};

	//色変更前のカラー(終了時に戻す)
	Color m_prevCharaColor = Color.white;

    public CharacterState_Decoparts_SpaceUFO(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SpaceUFO)
	{
    }

	protected override IEnumerator OnDecopartsMoving() {
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );	//ベース側が終わるので、うごかす

		//動作に取り繕う
		playing = false;
		SetColor( m_prevCharaColor );
		animeManager.SetActiveShadow(true);

		yield return null;
	}

    public override void OnFinished() {
        base.OnFinished();
		//終了処理
		SetColor( m_prevCharaColor );
		if( decoparts != null ){
			((DecoUFO)decoparts).Finish( m_param.type );
		}
    }

	//色の変更
	void SetColor( Color color ){
		// Sets both the rendered color and character.charaColor, so later reads of charaColor
		// match what is shown.
		animeManager.SetColor( color, true );
		character.charaColor = color;
	}

    //UFO動作
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		float timer = 0f;
		// The color is picked before anything else, uniformly from the three table entries.
		Color col = GetChangeColor();
		m_deco = decoparts.GetComponent<DecoUFO>();
		m_param = (DecoUFO.RoutineParam)param_;

		//元の色は取っておく
		m_prevCharaColor = character.charaColor;

		Vector3 basePos = m_deco.transform.localPosition;
		m_endPos = basePos + m_param.entryPoint;

		//若干の調整用
		int no = (int)m_param.type;
        // The type doubles as the index into movePoints, so an out-of-range type logs an error and
        // ends the routine before any movement.
        if( no >= m_param.movePoints.Length ){
            Debug.LogError( "Move Points Length Error." );
            yield break;
        }

		//指定の位置へ移動
		GotoRunningLinerNoNormalize( m_param.entryPoint + basePos );	yield return null;

		//スタートする
		character.SetBack();
		character.SetLeftOrRight( m_deco.IsTurned() );
		PlayLoop( CharaAnime.Wait );	yield return null;

		m_deco.StartDeco();
		timer = 2f;
		// Waits for the fly phase to end, but for at most 2 seconds.
		while( (timer > 0f) && !m_deco.IsFlyEnd() ){
			timer -= Time.deltaTime;
			yield return null;
		}
		//決められた位置に移動
		GotoRunningLinerNoNormalize( m_param.movePoints[no] + basePos );	yield return null;
		PlayLoop( CharaAnime.Wait );

		//UFOが準備OK待ち
		m_deco.SetReady( m_param.type );
		while( !m_deco.IsCatleReady() ){ yield return null; }

		yield return new WaitForSeconds( 1.5f );

		//上昇移動開始
		Vector3 targetPos = new Vector3(0f, 4.8f, 0f);
		timer = CATLE_TIME;
		character.SetFront();
		PlayLoop( CharaAnime.Turn );
		while( timer >= 0f ){
			timer -= Time.deltaTime;
			// The offset grows with the elapsed fraction: after 1.75 of the 3.5 seconds, the
			// character is 2.4 units above its slot.
			SetPosition( m_param.movePoints[no] + basePos + targetPos * ((CATLE_TIME-timer)/CATLE_TIME) );
			yield return null;
		}

		//色変更待ち
		while( !m_deco.IsStateRelease() ){ yield return null; }

		//左から変更時間差
		if( no < 2 ){
			// Staggers the descent by slot. Slot 0 waits 1.0 s, slot 1 waits 0.5 s, and slot 2 and
			// above start at once.
			yield return new WaitForSeconds( 0.5f * (2 - no) );
		}

		//下降移動開始
		m_prevCharaColor = character.charaColor;
		timer = CATLE_TIME;
		PlayLoop( CharaAnime.Turn );
		SetColor( col );
		while( timer >= 0f ){
			timer -= Time.deltaTime;
			SetPosition( m_param.movePoints[no] + basePos + targetPos * (timer/CATLE_TIME) );
			yield return null;
		}

		//戻ってきた
		PlayLoop( CharaAnime.Wait );
		yield return new WaitForSeconds( 2f );

		PlayAnimeAsync( CharaAnime.Dance, 3, false );	yield return null;

		//向きを変えてもう一度ダンス
		character.FlipLR();
		PlayAnimeAsync( CharaAnime.Dance, 3, false );	yield return null;

		//数秒してから演舞を終える
		PlayLoop( CharaAnime.Wait );
		yield return new WaitForSeconds( 2f );

		//終了の時
		PlayAnimeAsync( CharaAnime.SurpriseMute, false );	yield return null;
		SetColor( m_prevCharaColor );

		PlayLoop( CharaAnime.Wait );
		yield return new WaitForSeconds( 0.5f );

		GotoRunningLinerNoNormalize( m_endPos );	yield return null;

		PlayLoop( CharaAnime.Wait );
		yield return new WaitForSeconds( 2.0f );
		PlayAnimeAsync( CharaAnime.FarmCare, false );	yield return null;
	}

	//色変更
	Color GetChangeColor(){
		int no = Random.Range( 0, m_changeColorTable.Length );
		return m_changeColorTable[ no ];
	}
}
