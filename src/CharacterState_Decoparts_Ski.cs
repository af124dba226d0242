/*
 * Takes one character through a ski cycle: it queues at the ski's wait points, rides a lift, jumps
 * onto a randomly chosen run, skis it, and then either loops back to the entrance or ends. The
 * queue is shared through the Ski object. WaitPoint hands out positions, and WaitPointNumber and
 * waitCharacter decide who is at the head. The head clears waitCharacter once its lift comes, so
 * the next character can claim it. Abort requests are checked between phases, and the routine also
 * ends when no wait point is granted.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using ex2D;
using ex2D.Math;
using ex2D.Detail;

public class CharacterState_Decoparts_Ski : CharacterState_DecopartsBase {
  public CharacterState_Decoparts_Ski(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Ski) {}

  private Ski.RoutineParam routineParam = null;

  public override void OnFinished() {
    base.OnFinished();

    RestoreShadow();
  }

  protected override System.Collections.IEnumerator OnDecopartsMoving() {
    // 状態終了時にSkiを必ず設置フラグを落とす。
    if(decoparts != null && routineParam != null) {
      (decoparts as Ski).Finish(routineParam.useFlag);
    }

    return base.OnDecopartsMoving();
  }

  protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
    routineParam = param_ as Ski.RoutineParam;

    // 座標を取得
    Vector3 basePosition = decoparts.transform.localPosition;

    bool abort = false;

    // スキー板を取得
    Ski ski = decoparts.GetComponent<Ski>();

    while(true){
      if(RequestingAbort()){
        abort = true;
        break;
      }
      bool firstSuccess = false;
      // If no wait point is granted, the break below ends the whole routine.
      Vector3 firstPos = ski.WaitPoint(base.character, ref firstSuccess) + basePosition;
      if(firstSuccess){
        this.GotoRunningLinerNoNormalize(firstPos); 
        yield return null;
      }
      if(!firstSuccess){
        break;
      }

      // Seconds until an idle fidget animation; float Random.Range includes both ends, so the
      // value lies between 1 and 10.
      float actionInterval = UnityEngine.Random.Range(1.0f , 10.0f);

      bool success = false;

      // Stays queued until this character holds wait point 0 and is also registered as the ski's
      // waitCharacter.
      while(ski.WaitPointNumber(base.character) != 0 || ski.waitCharacter != base.character) {
        if(RequestingAbort()){
          abort = true;
          break;
        }
        // While WaitCheck reports a move is due, the character gives up its lift wait and runs to
        // the next granted point. An abort breaks only this inner loop; the abort checks that
        // follow then stop the queue loop and the routine.
        while(ski.WaitCheck(base.character)){
          if(RequestingAbort()){
            abort = true;
            break;
          }

          ski.FreeLiftWaitCharacter(base.character);

          Vector3 pos = ski.WaitPoint(base.character, ref success) + basePosition;

          if(success){
            this.GotoRunningLinerNoNormalize(pos); 
            yield return null;
          }else{
            break;
          }
          yield return null;
        }

        actionInterval -= Time.deltaTime;

        // 待ってる待ち時間が0になったらアニメーションを変える(繋ぎ)
        if(actionInterval <= 0.0f){
          actionInterval = UnityEngine.Random.Range(1.0f , 10.0f);
          this.PlayAnimeAsync(CharaAnime.GladMute2);
          yield return null;
        }else{
          this.PlayLoop(CharaAnime.Wait);
          yield return null;
        }

        // Claims the head-of-queue slot only while nobody holds it, so only the first character to
        // reach point 0 while the slot is free becomes waitCharacter.
        if (ski.WaitPointNumber(base.character) == 0 && ski.waitCharacter == null) {
          ski.waitCharacter = base.character;
        }
        yield return null;
      }

      if(RequestingAbort()){
        abort = true;
        break;
      }

      ski.FreeLiftWaitCharacter(base.character);

      // Runs to the boarding spot in two legs: the sub ride wait point first, then the ride wait
      // point.
      this.GotoRunningLinerNoNormalize(routineParam.subridewaitPoint + basePosition);
      yield return null;
      this.GotoRunningLinerNoNormalize(routineParam.ridewaitPoint + basePosition); 
      yield return null;

      SkiLift nearLift = null;
      // Polls every frame for a lift at point 10; if several match, the last one in the array is
      // taken.
      while(nearLift == null){
        for(int i = 0; i < ski.skiLift.Length; i++) {
          if(ski.skiLift[i].liftPointNum == 10){
            nearLift = ski.skiLift[i];
          }
        }
        this.PlayLoop(CharaAnime.Wait);
        yield return null;
      }

      // Waits out a busy lift before boarding.
      while(nearLift.busy){
        this.PlayLoop(CharaAnime.Wait);
        yield return null;
      }

      bool comeLift = false;

      // Until the lift reports arrival, the character is pinned to it every frame with a pose and
      // a seat offset chosen by the lift's current point number.
      while(!nearLift.arrive){
        if(!comeLift){
          // Releases the head-of-queue slot once, on the first frame of the ride, so the next
          // queued character can claim it.
          ski.waitCharacter = null;
          comeLift = true;
        }
        Vector3 charaPos = nearLift.transform.localPosition + basePosition;
        Vector3 offset = ski.sitOffSet;

        // Points 10 to 14 face one side and points 15, 16 and 0 to 4 face the other, with
        // ski.IsTurned() mirroring both; points 5 to 7 face front or back. Example: at point 12 on
        // an unturned ski the offset is sitOffSet plus (0.4, 0, 0.5), and the character faces
        // right.
        if(nearLift.liftPointNum == 10){
          offset.x += 0.5f;
          offset.z -= 0.1f;
          this.PlayLoop(CharaAnime.SitSide);
          if(ski.IsTurned()) {
            character.SetLeft();
          } else {
            character.SetRight();
          }
        }
        if(nearLift.liftPointNum == 11){
          offset.x += 0.5f;
          offset.z -= 0.1f;
          this.PlayLoop(CharaAnime.SitSide);
          if(ski.IsTurned()) {
            character.SetLeft();
          } else {
            character.SetRight();
          }
        }
        if(nearLift.liftPointNum == 12){
          offset.x += 0.4f;
          offset.z += 0.5f;
          this.PlayLoop(CharaAnime.Sit2);
          if(ski.IsTurned()) {
            character.SetLeft();
          } else {
            character.SetRight();
          }
        }
        if(nearLift.liftPointNum == 13){
          offset.x += 0.1f;
          offset.y += 0.2f;
          offset.z += 0.2f;
          this.PlayLoop(CharaAnime.SitBack);
          if(ski.IsTurned()) {
            character.SetLeft();
          } else {
            character.SetRight();
          }
        }
        if(nearLift.liftPointNum == 14){
          offset.x += 0.1f;
          offset.y += 0.2f;
          offset.z += 0.2f;
          this.PlayLoop(CharaAnime.SitBack);
          if(ski.IsTurned()) {
            character.SetLeft();
          } else {
            character.SetRight();
          }
        }
        if(nearLift.liftPointNum == 15){
          offset.x -= 0.2f;
          offset.y += 0.2f;
          offset.z += 1.5f;
          this.PlayLoop(CharaAnime.Sit2);
          if(ski.IsTurned()) {
            character.SetRight();
          } else {
            character.SetLeft();
          }
        }
        if(nearLift.liftPointNum == 16){
          offset.x -= 0.2f;
          offset.y += 0.2f;
          offset.z += 1.5f;
          this.PlayLoop(CharaAnime.Sit2);
          if(ski.IsTurned()) {
            character.SetRight();
          } else {
            character.SetLeft();
          }
        }
        if(nearLift.liftPointNum == 0 || nearLift.liftPointNum == 1){
          offset.x -= 0.2f;
          offset.y += 0.2f;
          offset.z += 0.5f;
          this.PlayLoop(CharaAnime.Sit2);
          if(ski.IsTurned()) {
            character.SetRight();
          } else {
            character.SetLeft();
          }
        }
        if(nearLift.liftPointNum == 2 || nearLift.liftPointNum == 3){
          offset.x -= 0.2f;
          offset.z -= 0.1f;
          this.PlayLoop(CharaAnime.SitSide);
          if(ski.IsTurned()) {
            character.SetRight();
          } else {
            character.SetLeft();
          }
        }
        if(nearLift.liftPointNum == 4){
          offset.y -= 0.2f;
          offset.z -= 0.1f;
          this.PlayLoop(CharaAnime.Sit);
          if(ski.IsTurned()) {
            character.SetRight();
          } else {
            character.SetLeft();
          }
        }
        if(nearLift.liftPointNum == 5 || nearLift.liftPointNum == 6 || nearLift.liftPointNum == 7){
          offset.x += 0.1f;
          offset.z -= 0.1f;
          this.PlayLoop(CharaAnime.SitFront);
          if(ski.IsTurned()) {
            character.SetBack();
          } else {
            character.SetFront();
          }
        }

        // The seat offset goes through RevisionTurn before it is added, so the adjustment follows
        // the ski's turned state.
        charaPos += ski.RevisionTurn(offset);

        this.SetPosition(charaPos);
        yield return null;
      }

      // After arrival the character is placed at the lift's seat position, moved 5 units back on
      // z.
      Vector3 readyPos = nearLift.transform.localPosition + basePosition + ski.sitOffSet;
      readyPos.z -=  5.0f;
      this.SetPosition(readyPos);

      // Collects every change-clothes entry that shares the lowest time, then picks one of them at
      // random. For example, times 3, 1, 1 keep entries 1 and 2. changeClothes must hold at least
      // one entry.
      List<Ski.ChangeClothInfo> changeClothList = new List<Ski.ChangeClothInfo>();
      
      changeClothList.Add(ski.changeClothes[0]);

      for(int i = 1; i < ski.changeClothes.Length; i++){
        if(changeClothList[0].time > ski.changeClothes[i].time){
          changeClothList.Clear();
          changeClothList.Add(ski.changeClothes[i]);
        }else if(changeClothList[0].time == ski.changeClothes[i].time){
          changeClothList.Add(ski.changeClothes[i]);
        }
      }

      Ski.ChangeClothInfo clothInfo = changeClothList[UnityEngine.Random.Range(0, changeClothList.Count)];

      Ski.SpurRouteInfo[] spurPoints = ski.spurRoute01_01;

      // A value from 0 to 9 picks the route. The two 40 percent bands (6 to 9 and 2 to 5) go to
      // _01 and _03 for index 0, and to _01 and _02 for indexes 1 and 2. Values 0 and 1 take 10
      // percent each. Any other index keeps spurRoute01_01.
      int random = UnityEngine.Random.Range(0, 10); 

      if(clothInfo.Index == 0){
        if(6 <= random && random <= 9){
          spurPoints = ski.spurRoute01_01;
        }
        if(random == 0){
          spurPoints = ski.spurRoute01_02;
        }
        if(2 <= random && random <= 5){
          spurPoints = ski.spurRoute01_03;
        }
        if(random == 1){
          spurPoints = ski.spurRoute01_04;
        }
      }else if(clothInfo.Index == 1){
        if(6 <= random && random <= 9){
          spurPoints = ski.spurRoute02_01;
        }
        if(2 <= random && random <= 5){
          spurPoints = ski.spurRoute02_02;
        }
        if(random == 0){
          spurPoints = ski.spurRoute02_03;
        }
        if(random == 1){
          spurPoints = ski.spurRoute02_04;
        }
      }else if(clothInfo.Index == 2){
        if(6 <= random && random <= 9){
          spurPoints = ski.spurRoute03_01;
        }
        if(2 <= random && random <= 5){
          spurPoints = ski.spurRoute03_02;
        }
        if(random == 0){
          spurPoints = ski.spurRoute03_03;
        }
        if(random == 1){
          spurPoints = ski.spurRoute03_04;
        }
      }

      clothInfo.time = 10.0f;

      // The first spur point is the jump target, turned with the ski and moved 5 units back on z
      // like the lift seat.
      Vector3 jumpPosition = ski.RevisionTurn(spurPoints[0].Point) + basePosition;
      jumpPosition.z -=  5.0f;

      this.PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

      if(ski.IsTurned()){
        character.SetFront();
        character.SetLeft();
      }else{
        character.SetFront();
        character.SetRight();
      }
      yield return null;

      int spurCount = 1;

      bool angerFlag = false;

      // Only the first spur point's Anger flag decides whether the run ends with Angry instead of
      // Glad.
      if(spurPoints[0].Anger){
        angerFlag = true;
      }

      this.PlayAnimeAsync(CharaAnime.Glad, 1);
      yield return null;

      // Points 1 to Length - 2 are skied, each with its own animation, target and duration. The
      // last point is kept for the run-out below, so an array of three points skis only index 1.
      while(spurCount < spurPoints.Length - 1){
        // Left-type animations face left and right-type animations face right, swapped when the
        // ski is turned; the same facing is set again after the move starts.
        if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnLeft || spurPoints[spurCount].AnimeKind == CharaAnime.SkiLeft){
          if(ski.IsTurned()){
            character.SetRight();
          }else{
            character.SetLeft();
          }
        }
        if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnRight || spurPoints[spurCount].AnimeKind == CharaAnime.SkiRight){
          if(ski.IsTurned()){
            character.SetLeft();
          }else{
            character.SetRight();
          }
        }
        this.PlayAnimeAndMoveAsync(spurPoints[spurCount].AnimeKind, ski.RevisionTurn(spurPoints[spurCount].Point) + basePosition, spurPoints[spurCount].TimeLength);
        if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnLeft || spurPoints[spurCount].AnimeKind == CharaAnime.SkiLeft){
          if(ski.IsTurned()){
            character.SetRight();
          }else{
            character.SetLeft();
          }
        }
        if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnRight || spurPoints[spurCount].AnimeKind == CharaAnime.SkiRight){
          if(ski.IsTurned()){
            character.SetLeft();
          }else{
            character.SetRight();
          }
        }
        if(spurPoints[spurCount].Loop){
          this.PlayLoop(spurPoints[spurCount].AnimeKind);
        }
        yield return null;

        spurCount++;
      }
      if(!angerFlag){
        // Integer Random.Range(1, 2) always returns 1, so the reaction plays once.
        this.PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(1,2));
        yield return null;
      }else{
        this.PlayAnimeAsync(CharaAnime.Angry, UnityEngine.Random.Range(1,2));
        yield return null;
      }
      if(RequestingAbort()){
        abort = true;
        break;
      }

      this.GotoRunningLinerNoNormalize(ski.RevisionTurn(spurPoints[spurPoints.Length - 1].Point) + basePosition);
      yield return null;
      // Values 7 to 9 out of 0 to 9 give a 30 percent chance of leaving after a run. Otherwise the
      // character runs back to the first entry point and queues again.
      if(UnityEngine.Random.Range(0, 10) >= 7){
        if(RequestingAbort()){
          abort = true;
          break;
        }
        abort = false;
        break;
      }
      this.GotoRunningLinerNoNormalize(ski.RevisionTurn(ski.entryPoints[0]) + basePosition);
      yield return null;
    }
  }
}
