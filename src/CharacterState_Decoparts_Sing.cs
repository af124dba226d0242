/*
 * Walks a character to a microphone stand, sings with the vocal sound effect for a random number
 * of five-second rounds, then walks back out. DecopartsRoutine keeps the stand's routine
 * parameters in routineParam, which OnFinished and OnDecopartsMoving then use to release the
 * stand's use flag. The vocal is muted when singing starts if the stand's child named "stand"
 * isn't rendered by any camera. It is stopped when an abort is requested or when the stand is
 * moved.
 */
using UnityEngine;

using System;
using System.Collections;

using ex2D;
using ex2D.Math;
using ex2D.Detail;

public class CharacterState_Decoparts_Sing : CharacterState_DecopartsBase {
  public CharacterState_Decoparts_Sing(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Sing) {}

  private MikeStand.RoutineParam routineParam = null;

  public override void OnFinished() {
    base.OnFinished();

    // 状態終了時にMikeStandを必ず設置フラグを落とす。
    if(decoparts != null && routineParam != null) {
      (decoparts as MikeStand).Finish(routineParam.useFlag);
    }
  }

  /// <summary>
  /// Stops the vocal and releases the stand before running the base moving routine, so no singing
  /// carries on while the stand moves.
  /// </summary>
  protected override System.Collections.IEnumerator OnDecopartsMoving() {
    playing = false;
    // ボカロ音停止
    EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Vocal);

    // 状態終了時にMikeStandを必ず設置フラグを落とす。
    if (decoparts != null && routineParam != null)
    {
        (decoparts as MikeStand).Finish(routineParam.useFlag);
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

    yield return null;
  }

  protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
    routineParam = param_ as MikeStand.RoutineParam;

    // 座標を取得
    Vector3 basePosition = decoparts.transform.localPosition;
    MikeStand mikeStand = decoparts.GetComponent<MikeStand>();

    // 目標場所に設定
    Vector3 fromPosition = basePosition + routineParam.entryPoint;
    Vector3 toPosition = basePosition + routineParam.actionPoint;
    KeepGotoNoNormalize(toPosition);
    yield return null;

    // 待機アニメーション再生
    animeManager.PlayLoop(CharaAnime.Wait);
    // 登場遅延
    WaitForSecond(1.0f);
    yield return null;

    // 繰り返し回数をランダムに決める
    int  counter        = 0;
    // Integer Random.Range excludes its upper bound, so this gives 3 or 4 rounds; with seTime at 5
    // seconds that is about 15 or 20 seconds of singing.
    int  maxSingCount   = UnityEngine.Random.Range(3, 5);
    float  seTime       = 5f;
    float  t            = 0f;
    // Once Play reports failure, isEnableSE stays false and the routine makes no further attempt
    // to start the vocal.
    bool   isEnableSE   = true;

    while(counter < maxSingCount && (!RequestingAbort() )) { // 終了リクエストがくるまでループさせる
      // アニメーション再生

      if(isEnableSE && !EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Vocal)) {
        isEnableSE =EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Vocal, -1);
        if(isEnableSE) {
          Transform standTransform = mikeStand.transform.FindChild("stand");
          if(standTransform != null) {
            PlaySinging(standTransform.GetComponent<Renderer>());
          }
        }
      }
      if(animeManager.IsPlaying() == false) {
        animeManager.Play(CharaAnime.Sing);
      }

      t += Time.deltaTime;
      if(t >= seTime) {
        counter++;
        t = 0.0f;
      }

      yield return null;
    }
    // Lets the last vocal and animation finish before leaving, unless an abort is requested.
    while((EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Vocal) || animeManager.IsPlaying()) && (!RequestingAbort()) ) {
      yield return null;
    }

    // 音楽を止める
    if(RequestingAbort()) {
      EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Vocal);
    }

    GotoWalkLinerNoNormalize(fromPosition);
  }

  private void PlaySinging(Renderer renderer) {
    bool isVisible = renderer.isVisible;
    if(isVisible) {
      EL_Singleton<SoundManager>.GetInstance().DefaultVolumeSE(SoundManager.SE.Vocal);
    } else {
      EL_Singleton<SoundManager>.GetInstance().MuteSE(SoundManager.SE.Vocal);
    }
  }
}
