/*
 * Walks a character to a seat at a four-seat table, sits them down, optionally runs a tea
 * sequence, then stands them up and sends them back to the entry point. DecopartsRoutine stores
 * the table and its parameters in fields. OnFinished and OnDecopartsMoving read those fields to
 * call Finish on the table and to restore the shadow. Which tea sequence runs depends on
 * param.index, and each sequence drives one tea animation slot on the table from Begin to End.
 * Between steps the routine yields once after each helper call.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Table2 : CharacterState_DecopartsBase {
  /// <summary>
  /// ResetTable resets tea animation slots 0 to 3, the same four slots that the tea cases in
  /// DecopartsRoutine begin and end.
  /// </summary>
  private const int SEATCOUNT = 4;
  /// <summary>
  /// Stays null until DecopartsRoutine runs, so both finish paths test it and skip table.Finish if
  /// the routine never started.
  /// </summary>
  private Table2 table = null;
  private Table2.RoutineParam param = null;

  public CharacterState_Decoparts_Table2(
      Character chara, CharacterAnimeManager anime, object param, 
      bool resume)
      : base(chara, anime, CharacterState.Decoparts_Table2) {
  }

  /// <summary>
  /// Finishes the table use only if the routine got far enough to set both fields, then turns the
  /// shadow back on before the base cleanup runs.
  /// </summary>
  public override void OnFinished() {
    if (table != null && param != null) {
      table.Finish(param);
    }
    animeManager.SetActiveShadow(true);
    RestoreShadow();
    base.OnFinished();
  }

  protected override IEnumerator OnDecopartsMoving() {
    // Only the tea branch starts tea animations, so the table slots are reset only when that flag
    // was set.
    if (param != null && param.teaPourFlag == true) {
      ResetTable();
    }
    animeManager.SetActiveShadow(true);
    RestoreShadow();
    if (table != null && param != null) {
      table.Finish(param);
    }
    // The method has no yield, so every step above runs as soon as it is called; only the base
    // enumerator is deferred.
    return base.OnDecopartsMoving();
  }

  // MEMO: 테이블 상태를 초기 상태로 되돌린다.
  public void ResetTable() {
    // Reads table without a null check, so call this only after DecopartsRoutine has assigned it.
    for (int i = 0; i < SEATCOUNT; ++i) {
      table.PlayTeaAnimationDefault(i);
    }
  }

  private IEnumerator _JumpTo(CharaAnime sit, CharaAnime anime) {
    // Picks a total duration, then repeats rounds of an action animation, the sit loop and a short
    // pause. The end time is checked only at the top of a round. For example, with a sitTime of 4
    // s and a last round starting at 3.9 s, the whole round still plays and can run up to about 1
    // s past the end.
    float sitTime = Random.Range(table.minSitTime, table.maxSitTime);
    float sitEnd = Time.time + sitTime;
    // Rounds go on until sitTime seconds have passed.
    while (Time.time < sitEnd) {

      // The int overload of Random.Range excludes its upper bound, so this picks 1, 2 or 3.
      int random = Random.Range(1, 4);
      PlayAnimeAsync(anime, random, false);
      yield return null;

      PlayLoop(sit);
      yield return null;

      float time = Random.Range(0.2f, 1.0f);
      // Counts the random 0.2 to 1.0 s pause down by frame time, checking once per frame.
      while (0.0f < time) {
        time -= Time.deltaTime;
        yield return null;
      }
    }
  }

  protected override IEnumerator DecopartsRoutine(
      object param_, bool resumed) {
    // Both casts throw if the state is started with the wrong parameter or deco part type.
    param = (Table2.RoutineParam)param_;
    table = (Table2)decoparts;

    // 大テーブル表示位置に移動
    KeepGotoNoNormalize(param.sitStartPoint);
    yield return null;

    // 移動完了して少しだけ待ってからイスに座る
    character.Direction = character.GetDirectionByVector(
        param.sitStartPoint - param.sitPoint);
    PlayAnimeAndMoveAsync(
        CharaAnime.Sitdown2, param.sitPoint, table.sittingTime);
    yield return null;

    // 大テーブルを見る
    SetLookDirection(param.lookPoint);
    // The normal branch turns the shadow back on after standing up. The tea branches leave that to
    // OnFinished or OnDecopartsMoving.
    animeManager.SetActiveShadow(false);
    if (param.teaPourFlag == true) { // お茶入れアニメーション
      // Maps seat index to tea slot as 0→0, 2→1, 3→2 and 1→3. Any other index goes to default,
      // which skips the stand-up and the return walk as well.
      switch (param.index) {
      case 0: {
        PlayLoop(CharaAnime.Sit2);
        table.PlayTeaAnimationBegin(0);

        // 0: 食べるアニメーション
        RunAsyncAndBlockedResume(
            _JumpTo(CharaAnime.Sit2, CharaAnime.EatBackMiddle));
        yield return null;

        // 元の場所に戻る
        SetLookDirection(param.sitStartPoint);
        PlayAnimeAndMoveAsync(
            CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
        yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        table.PlayTeaAnimationEnd(0);
        yield return null;
      } break;

      case 2: {
        PlayLoop(CharaAnime.Sit2);
        table.PlayTeaAnimationBegin(1);

        // 2: 食べるアニメーション
        RunAsyncAndBlockedResume(
            _JumpTo(CharaAnime.Sit2, CharaAnime.EatBackMiddle));
        yield return null;

        // 元の場所に戻る
        SetLookDirection(param.sitStartPoint);
        PlayAnimeAndMoveAsync(
            CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
        yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        table.PlayTeaAnimationEnd(1);
        yield return null;
      } break;

      // Cases 3 and 1 pour first, using the left or right teapot. The middle pour lasts 3 s here
      // and 2 s in case 1, and the tea slot begins only at the middle step.
      case 3: {
        PlayLoop(CharaAnime.Sit2);
        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;

        // 3: 大テーブルにお茶を注ぐを左側から注ぐ
        PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
        table.PlayTeapotBeginAnimationL();
        yield return null;

        WaitForSecondWithRequestingAbort(0.25f);
        yield return null;

        PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
        table.PlayTeapotMiddleAnimationL();
        table.PlayTeaAnimationBegin(2);
        yield return null;

        WaitForSecondWithRequestingAbort(3.0f);
        yield return null;

        PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
        table.PlayTeapotEndAnimationL();
        yield return null;

        WaitForSecondWithRequestingAbort(0.25f);
        yield return null;

        // 3: 食べるアニメーション
        RunAsyncAndBlockedResume(
            _JumpTo(CharaAnime.Sit2, CharaAnime.SitShake));

        yield return null;
        PlayLoop(CharaAnime.Sit2);

        // MEMO: 腰を振るタイミングと最後にイスに座る時間が丁度になるように
        float lastSitTime = Random.Range(table.minSitTime, table.maxSitTime);
        WaitForSecondWithRequestingAbort(lastSitTime);
        yield return null;

        // 元の場所に戻る
        SetLookDirection(param.sitStartPoint);
        PlayAnimeAndMoveAsync(
            CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
        yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        table.PlayTeaAnimationEnd(2);
        yield return null;
      } break;

      case 1: {
        PlayLoop(CharaAnime.Sit2);
        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;

        // 1: 大テーブルにお茶を注ぐを右側から注ぐ
        PlayLoopOnlyOnce(CharaAnime.TeaPourBegin);
        table.PlayTeapotBeginAnimationR();
        yield return null;

        WaitForSecondWithRequestingAbort(0.25f);
        yield return null;

        PlayLoopOnlyOnce(CharaAnime.TeaPourMiddle);
        table.PlayTeapotMiddleAnimationR();
        table.PlayTeaAnimationBegin(3);
        yield return null;

        WaitForSecondWithRequestingAbort(2.0f);
        yield return null;

        PlayLoopOnlyOnce(CharaAnime.TeaPourEnd);
        table.PlayTeapotEndAnimationR();
        yield return null;

        WaitForSecondWithRequestingAbort(0.25f);
        yield return null;

        // 1: 食べるアニメーション
        RunAsyncAndBlockedResume(
            _JumpTo(CharaAnime.Sit2, CharaAnime.SitShake));
        yield return null;

        PlayLoop(CharaAnime.Sit2);

        // MEMO: 腰を振るタイミングと最後にイスに座る時間が丁度になるように
        float lastSitTime = Random.Range(table.minSitTime, table.maxSitTime);
        WaitForSecondWithRequestingAbort(lastSitTime);
        yield return null;

        SetLookDirection(param.sitStartPoint);
        PlayAnimeAndMoveAsync(
            CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
        yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        table.PlayTeaAnimationEnd(3);
        yield return null;
      } break;

      default:
        break;
      }
    } else { // 通常アニメーション
      // イスに座る時間
      PlayLoop(CharaAnime.Sit2);
      // Without tea, the character just sits for a random time between minSitTime and maxSitTime,
      // both ends included for the float overload.
      float sitTime = Random.Range(table.minSitTime, table.maxSitTime);
      WaitForSecondWithRequestingAbort(sitTime);
      yield return null;

      // 元の場所に戻る
      SetLookDirection(param.sitStartPoint);
      PlayAnimeAndMoveAsync(
          CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
      yield return null;

      animeManager.SetActiveShadow(true);

      GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
      yield return null;
    }
  }
}
