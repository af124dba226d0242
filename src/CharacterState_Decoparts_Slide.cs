/*
 * Moves a character along a slide's route lists. It climbs by the main routes, waits on top and
 * picks a weighted path down. A reverse route may send it back up before it leaves or reacts.
 * _GoRoutes plays each route segment as a walk, run, jump, tumble or seated slide. It reports the
 * outcome through the exit, goReversePath and reverseSuccess fields, which DecopartsRoutine reads
 * after each call. beforeMoveType is kept across calls, so the sit-down or tumble start plays only
 * when the move type changes.
 */
using UnityEngine;

using System;
using System.Collections;

using ex2D;
using ex2D.Math;
using ex2D.Detail;

public class CharacterState_Decoparts_Slide : CharacterState_DecopartsBase {
  public CharacterState_Decoparts_Slide(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Slide) {}

  private Slide.RoutineParam routineParam = null;
  private Slide slide = null;
  public bool exit = false;
  public bool goReversePath = false;
  public bool reverseSuccess = false;
  private Slide.MoveType beforeMoveType;

  public override void OnFinished() {
    base.OnFinished();

    SetRotate(0);

    // 状態終了時
    if (decoparts != null && routineParam != null)
    {
        (decoparts as Slide).Finish(routineParam);
    }
  }

  protected override System.Collections.IEnumerator OnDecopartsMoving() {
    RestoreShadow();

    SetRotate(0);

    animeManager.SetActiveShadow(true);

    return base.OnDecopartsMoving();
  }

  /// <summary>
  /// One substitute for Slide segments is drawn per call: 0 to 2 give Slide, 3 or 4 give Tumble and
  /// 5 gives Running. That is half of calls sliding, a third tumbling and a sixth running.
  /// </summary>
  private IEnumerator _GoRoutes(Slide.Route[] routes, bool reverse = false) {
    Slide.MoveType slideConvertTo = Slide.MoveType.Slide;
    switch(UnityEngine.Random.Range(0, 6)) {
      case 0: case 1: case 2:
        slideConvertTo = Slide.MoveType.Slide;
        break;
      case 3: case 4:
        slideConvertTo = Slide.MoveType.Tumble;
        break;
      case 5:
        slideConvertTo = Slide.MoveType.Running;
        break;
    }

    for(int routeIndex = 0; routeIndex < routes.Length; routeIndex++) {
      var route = routes[routeIndex];

      Vector3 fromPosition = GetPosition();
      // Each target is offset by baseOffset times the routine's index; for example, index 2 shifts
      // every point by twice baseOffset.
      Vector3 toPosition = route.p + slide.baseOffset * routineParam.index;
      // The rotation is mirrored when the slide is turned.
      float charaRotate = decoparts.IsTurned() ? -route.charaRotate : route.charaRotate;
      float moveSpeed = character.WalkSpeed;
      CharaAnime animeType = CharaAnime.Walk;

      // 初期化
      var beforeDirection = character.Direction;
      // Faces left when moving toward smaller x, flipped when the route sets reverseLR.
      character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ route.reverseLR);
      character.SetFrontOrBack(route.front);
      var currentDirection = character.Direction;

      // タイプに応じて設定
      Slide.MoveType moveType = route.moveType;
      if(moveType == Slide.MoveType.Slide) {
        moveType = slideConvertTo;
      }
      bool moved = false;
      switch(moveType) {
        case Slide.MoveType.Running:
          moveSpeed = character.RunningSpeed * route.runningSpeed;
          animeType = CharaAnime.Run;
          break;
        case Slide.MoveType.Jump:
          PlayJumpMotionAsync(toPosition, slide.jumpSpeed, DEFAULT_JUMP_HEIGHT);
          yield return null;
          moved = true;
          break;
        case Slide.MoveType.Tumble:
          if(beforeMoveType != Slide.MoveType.Tumble) {
            Vector3 offset = reverse ? Vector3.zero : slide.RevisionTurn(slide.tumbleOffset);
            // Starts the tumble only on entering Tumble, then holds its frame 2 for the following
            // tumbling segments.
            PlayAnimeAndTransformAsync(CharaAnime.Tumble1, fromPosition + offset, charaRotate, slide.tumbleTime);
            yield return null;
            animeManager.SetFrame(CharaAnime.Tumble1, 2);
          }
          MoveRotateLinearAsync(toPosition, charaRotate, route.slideSpeed);
          yield return null;
          moved = true;
          break;
        case Slide.MoveType.Slide:
          if(beforeMoveType != Slide.MoveType.Slide) {
            // The sit-down plays with the previous facing, and then the segment's facing applies
            // to the slide itself. The shadow stays off until a walk or run segment or the end of
            // the route list.
            character.Direction = beforeDirection;
            animeManager.SetActiveShadow(false);
            PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
            yield return null;
            character.Direction = currentDirection;
          }
          // The duration is the x/y distance over slideSpeed, ignoring z: a 3-unit drop at
          // slideSpeed 1.5 takes 2 seconds.
          PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
          yield return null;
          moved = true;
          break;
        case Slide.MoveType.Walk:
        default:
          break;
      }

      if(!moved) {
        // 滑走状態から戻る
        if(beforeMoveType == Slide.MoveType.Slide || beforeMoveType == Slide.MoveType.Tumble) {
          character.Direction = beforeDirection;
          switch(beforeMoveType) {
            case Slide.MoveType.Slide:
              animeManager.SetFrame(CharaAnime.Situp, 1);
              yield return null;
              break;
            case Slide.MoveType.Tumble:
              PlayAnimeAndTransformAsync(CharaAnime.Tumble2, GetPosition(), charaRotate);
              yield return null;
              break;
          }
          character.Direction = currentDirection;
          animeManager.SetActiveShadow(true);
        }

        // 歩く・走る
        if(animeType == CharaAnime.Run) {
          PlayLoopAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
        }
        else {
          PlayAnimeAndTransformAsync(animeType, toPosition, charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed);
        }
        yield return null;
      }


      // ルート終端かどうか
      if(route.reversePoint && UnityEngine.Random.Range(0, 100) < slide.reverseParsent) {
        goReversePath = true;
        yield break;
      }
      else if(route.end && UnityEngine.Random.Range(0, 100) < slide.endParsent) {
        exit = true;
        break;
      }

      beforeMoveType = moveType;
      // reverseSuccess reflects the last segment completed, and DecopartsRoutine reads it after a
      // reverse route.
      reverseSuccess = route.reverseSuccess;
    }

    // 終了後の処理
    animeManager.SetActiveShadow(true);
  }

  protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
    slide = decoparts as Slide;
    routineParam = param_ as Slide.RoutineParam;

    // 坂道を歩き始める
    RunAsyncAndBlockedResume(_GoRoutes(routineParam.routes), null);
    yield return null;

    while(true) {
      // 待つ
      animeManager.PlayLoop(CharaAnime.Wait);
      WaitForSecond(slide.waitTimeOnTop);
      yield return null;

      // 移動先を決める
      var param = new Hashtable();
      param.Add(routineParam.jumpPath1, slide.jumpPath1Parsent);
      param.Add(routineParam.jumpPath2, slide.jumpPath2Parsent);
      param.Add(routineParam.slide, slide.slideParsent);
      float allPercentage = 0.0f;
      foreach(float value in param.Values) {
        allPercentage += value;
      }
      float lotValue = UnityEngine.Random.Range(0.0f, allPercentage);
      float baseValue = 0.0f;
      var route = routineParam.slide;
      foreach(Slide.Route[] key in param.Keys) {
        if(lotValue < baseValue + (float)param[key]) {
          route = key;
          break;
        }
        else {
          baseValue += (float)param[key];
        }
      }

      // 再生
      slide.PlayRandomSE();
      RunAsyncAndBlockedResume(_GoRoutes(route), null);
      var directionOnTop = character.Direction;
      yield return null;


      // 結果に応じて行動
      if(RequestingAbort()) {
        yield break;
      }
      else if(goReversePath) {
        goReversePath = false;
        var reverseRoutes = new Slide.Route[][] { routineParam.reverse, routineParam.reverse2 };
        // Picks reverse or reverse2 at random, and reverse mode drops the tumble start offset.
        RunAsyncAndBlockedResume(_GoRoutes(reverseRoutes[UnityEngine.Random.Range(0, reverseRoutes.Length)], true), null);
        yield return null;
        // A successful reverse restores the facing held on top and loops back to wait there again;
        // otherwise the character leaves.
        if(reverseSuccess) {
          reverseSuccess = false;
          character.Direction = directionOnTop;
          PlayAnimeAsync(CharaAnime.FarmCare);
          yield return null;
        }
        else {
          break;
        }
      }
      else {
        break;
      }
    }

    // 退場
    if(exit == false) {
      character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.TargetParam(objManager));
      yield return null;
      Exit();
      yield return null;
    }

    // 喜ぶ
    switch(UnityEngine.Random.Range(0, 2)) {
      case 0:
        PlayAnimeAsync(CharaAnime.Glad, 3);
        yield return null;
        break;
      case 1:
        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;
        break;
    }
  }
}
