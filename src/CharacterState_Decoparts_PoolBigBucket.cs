/*
 * Coordinates several characters at a big-bucket pool decoration. Characters of type TARGET1 to
 * TARGET3 recruit free cats, register with the decoration, jump in, and wait until every
 * registered target is READY. They then fall into the water, celebrate, and jump out. Any other
 * action type watches from an audience point and reacts to the first target's progress. A target
 * that arrives when the decoration already reports a target over ARRIVED gives up heartbroken.
 * m_TargetState is public and advances WAIT, ARRIVED, READY, GLAD so the decoration can compare
 * states across its registered targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PoolBigBucket : CharacterState_DecopartsBase {

	public TargetState		m_TargetState;
    private PoolBigBucket		m_Decoparts;
	private PoolBigBucket.RoutineParam	m_Param;

    public CharacterState_Decoparts_PoolBigBucket( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_PoolBigBucket ) {
    }

    public override void OnFinished() {
        base.OnFinished();
        RestoreShadow();

		// m_Decoparts is set by DecopartsRoutine and may still be null here
		// if the state finishes early.
		if( m_Decoparts != null ) {
			m_Decoparts.UnregisterTarget(this);
		}

        if( this.m_Decoparts != null && this.m_Param != null ) {
            (this.m_Decoparts as PoolBigBucket).Finish(this.m_Param.useMask);
        }

    }

    protected override IEnumerator OnDecopartsMoving() {
        RestoreShadow();

		// 開始位置の移動（移動中に利用可能になったとき）.
		this.SetPosition(this.m_Decoparts.EntryPointList[this.m_Param.index]);

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		m_Decoparts.UnregisterTarget(this);

		// リセット.
		this.m_Decoparts.AllResetAnimation(this.m_Param.index);

		yield return null;
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {

        m_Decoparts = (this.decoparts as PoolBigBucket);
		m_Param = (PoolBigBucket.RoutineParam)param_;

		// Each run starts at WAIT, the lowest state, so other targets cannot read a leftover state
		// from an earlier run.
		m_TargetState = TargetState.WAIT;
			
			
		switch(m_Param.actionType) {
		case PoolBigBucket.Type.TARGET1:
		case PoolBigBucket.Type.TARGET2:
		case PoolBigBucket.Type.TARGET3:

			// A latecomer does not join a round that is already under way; it plays Heartbroken
			// three times and walks back to its entry point.
			if(m_Decoparts.IsAnyTargetStateOver(TargetState.ARRIVED) ) {
				
				PlayAnimeAsync(CharaAnime.Heartbroken, 3);
				yield return null;
				GotoWalkLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index]);
				yield return null;

			} else {

				RunAsyncAndBlockedResume(this._Recruitment());
				yield return null;

				// メイン
				RunAsyncAndBlockedResume(this._TargetMode());
				yield return null;
			}

			break;
		default:
			// 離れて見守る.
			RunAsyncAndBlockedResume(this._AudienceMode());
			yield return null;
			break;
		}

    }

	private IEnumerator _TargetMode() {

		// 顔を向ける.
		this.SetLookDirection(m_Decoparts.InPointList[m_Param.index]);

		// 飛び込む.
		System.Action jumpCallback = () => {
			PlayRippleEffectParticle();
		};
		this.PlayJumpMotionAsync(
			m_Decoparts.InPointList[m_Param.index],
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, jumpCallback);
		yield return null;

		// 移動.
		this.GotoRunningLinerNoNormalize(
			m_Decoparts.WaitFallPointList[m_Param.index],
			false, 1, true);
		yield return null;

		// 待機.
		this.PlayLoop(CharaAnime.Wait);
		this.SetLookDirection(m_Decoparts.LEFT_DOWN);

		// そわそわしたり、振り向いたり.
		m_TargetState = TargetState.ARRIVED;
		if( UnityEngine.Random.Range( 0, 100 ) < 50 ) {
			PlayRippleEffectParticle();
			this.PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
		}

		// 待機ループ.
		m_TargetState = TargetState.READY;
		this.PlayLoop(CharaAnime.Wait);
		// This wait blocks until the decoration reports every target at READY or beyond; it has no
		// timeout and does not check for an abort.
		while( !m_Decoparts.IsAllTargetStateOver(TargetState.READY) ) {
			yield return null;
		}

		// 落水.
		m_Decoparts.FallWaterAnimation(m_Param.index);

		// 鳴き声.
		this.PlayRandomCatVoice();

		// 落水中.
		var nowTime = 0.0f;
		// The falling time comes from the decoration's shared target parameters, so all targets
		// wait the same length.
		var maxTime = m_Decoparts.m_TargetParams.fallingTime;
		while( nowTime < maxTime ) {
			nowTime += Time.deltaTime;
			yield return null;
		}

		// 鳴き声.
		this.PlayRandomCatVoice();

		// 落水後.
		m_Decoparts.ReverseAnimation(m_Param.index);
		// GLAD is the state that _AudienceMode waits for on the first target before the audience
		// celebrates.
		m_TargetState = TargetState.GLAD;

		// アニメーション.
		for( int index = 0; index < 2; ++ index ) {

			// Range(0, 99) yields 0 to 98, so each branch covers 33 values: 0 to 32, 33 to 65, and
			// 66 to 98, about one third each.
			var random = UnityEngine.Random.Range(0, 99);
			if( random < 33 ) {

				// びっくり、笑う.
				PlayRippleEffectParticle();
				this.PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				this.PlayAnimeAsync(CharaAnime.Heartbroken2);
				yield return null;

			} else if( random < 66 ) {

				// 笑う.
				this.PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				PlayRippleEffectParticle();
				this.PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				PlayRippleEffectParticle();
				this.PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				PlayRippleEffectParticle();

			} else {

				// びっくり、回る.
				PlayRippleEffectParticle();
				this.PlayAnimeAsync(CharaAnime.FastTurn);
				yield return null;
				PlayRippleEffectParticle();
				this.PlayAnimeAsync(CharaAnime.FastTurn);
				yield return null;
				PlayRippleEffectParticle();
				this.PlayAnimeAsync(CharaAnime.FastTurn);
				yield return null;
				this.PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}

		}

		// Glad.
		this.PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayRippleEffectParticle();
		this.PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayRippleEffectParticle();
		this.PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayRippleEffectParticle();

		// 補充して終わる.
		m_Decoparts.ReplenishAnimation(m_Param.index);

		// 移動して飛び降りる.
		this.GotoRunningLinerNoNormalize(
			m_Decoparts.OutPointList[m_Param.index],
			false, 1, true);
		yield return null;
		this.PlayJumpMotionAsync(
			m_Decoparts.ExitPointList[m_Param.index],
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;

	}

	/*
	 * 猫たちを集める.
	 */
	private IEnumerator _Recruitment() {

		// 集める時間.
		var nowWaitTime = 0.0f;
		// Recruitment stops after 15 seconds even if fewer than MAX_TARGET_COUNT targets have
		// registered.
		var maxWaitTime = 15.0f;

		// 向く時間.
		var nowDirectionTime = 0.0f;
		var maxDirectionTime = 1.0f;

		// 入口へ移動.
		this.GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], false, 1, false);
		yield return null;
		// 待機位置へ移動.
		this.GotoRunningLinerNoNormalize(m_Decoparts.WaitOtherPointList[m_Param.index], false, 1, false);
		yield return null;

		// 自分を登録.
		m_Decoparts.RegisterTarget(this);

		// 待機を繰り返す.
		this.animeManager.PlayLoop( CharaAnime.Wait );
		// The loop ends as soon as the registered target count reaches MAX_TARGET_COUNT or the
		// 15-second limit passes.
		while( m_Decoparts.GetTargetCharacters().Count < PoolBigBucket.MAX_TARGET_COUNT
		&& nowWaitTime < maxWaitTime ) {

			// 時間を進める.
			nowWaitTime += Time.deltaTime;
			nowDirectionTime += Time.deltaTime;

			// 順次メンバーを向かわせる.
			if( this.decoparts.GetGotoDecopartsChara() == 0 ) {
				character.GotoFreeCatToDecoparts(objManager, false, PoolBigBucket.MAX_TARGET_COUNT - 1);
			}

			// 向きが変わった時はアニメーションを更新.
			if( maxDirectionTime < nowDirectionTime ) {
				nowDirectionTime = 0.0f;

				// 向きを決める.
				var beforeDirection = character.Direction;
				character.SetLeftOrRight( Random.Range(0, 2) == 0 );
				character.SetFrontOrBack( Random.Range(0, 2) == 0 );

				if( character.Direction != beforeDirection ) {
					this.animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		// 顔を向ける.
		this.SetLookDirection(m_Decoparts.RIGHT_DOWN);

		// 残りの猫が揃うまで待つ.
		var nowTime = 0.0f;
		var maxTime = 5.0f;
		while( nowTime < maxTime ) {
			nowTime += Time.deltaTime;

			// 順次メンバーを向かわせる.
			if( this.decoparts.GetGotoDecopartsChara() == 0 ) {
				character.GotoFreeCatToDecoparts(objManager, false, 2);
			}

			yield return null;
		}
		
	}

	/*
	 * 猫たちを見守る.
	 */
	private IEnumerator _AudienceMode() {

		// 離れた位置へ移動.
		this.GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index], false, 1, false);
		yield return null;

		this.GotoRunningLinerNoNormalize(m_Decoparts.AudiencePointList[m_Param.index], false, 1, false);
		yield return null;

		// 待機ループ.
		this.PlayLoop(CharaAnime.Wait);

		// 募集メンバーが被っていなければ悲しむ.
		if( m_Decoparts.GetTargetCount() == 0 ) {
			this.PlayAnimeAsync(CharaAnime.Heartbroken2);
			yield return null;
		}
		// いれば喜ぶ.
		else {

			// It keeps turning toward the first registered target each frame until that target
			// reaches GLAD, then celebrates six times.
			while( m_Decoparts.GetTargetState(0) < TargetState.GLAD ){
				this.SetLookDirection(m_Decoparts.GetTargetCharacters()[0].character.transform.localPosition);
				yield return null;
			}

			this.PlayAnimeAsync(CharaAnime.Glad, 6);
			yield return null;
		}

		// 移動して消える.
		this.GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false, 1, false);
		yield return null;

	}

	/*
	 * 猫の鳴き声を再生する.
	 */
	/// <summary>The splash of the cat in the water.</summary>
	private void PlayRippleEffectParticle() {
		// Only the Ripple sound is played; no object is spawned.
		SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
	}

	private void PlayRandomCatVoice() {
		// The roll is 0 to 99: 0 to 39 is silent (40%), 40 to 55 plays CatVoice1 (16%), 56 to 70
		// plays CatVoice2 (15%), 71 to 85 plays CatVoice3 (15%), and 86 to 99 plays CatVoice4
		// (14%).
		var random = UnityEngine.Random.Range(0, 100);
		if( random < 40 ) {
			// なし.
		}
		else if( random <= 55 ) {
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice1);
		}
		else if( random <= 70 ) {
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice2);
		}
		else if( random <= 85 ) {
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice3);
		}
		else {
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}

	/// <summary>
	/// The declaration order matters, because progress is tested with ordered comparisons such as
	/// GetTargetState(0) &lt; TargetState.GLAD.
	/// </summary>
	public enum TargetState {
		WAIT = 0,
		ARRIVED,
		READY,
		GLAD,
	};

}
