/*
 * Drives a character through one performance on a Hinadan2 decoration. DecopartsRoutine casts the
 * parameter, caches the Hinadan2 component and runs the character to entryPoint. It then hands one
 * action routine, chosen by actionType, to RunAsyncAndBlockedResume. Most action routines share
 * one shape: face the decoration, hide the placed cat at routineParam.index, reach actionPoint,
 * mark the seat with SetSitDown, and loop every frame until the decoration reports State.FINISH;
 * then they clear the seat, jump back to entryPoint and unhide the cat. Inside those loops the
 * decoration's BGMPLAYING state decides between performing and idling, and OnFinished passes
 * routineParam.useFlag back to the decoration's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Hinadan2 : CharacterState_DecopartsBase
{
 /// <summary>
 /// Hinadan2 component looked up on decoparts when the routine starts. Every action routine sends
 /// its seat, hide and state calls through it, so it is null until DecopartsRoutine has run.
 /// </summary>
 private Hinadan2 m_Decoparts;
 /// <summary>
 /// Parameter object of the current run, kept in a field so OnFinished can pass its useFlag to
 /// Finish. It stays null until DecopartsRoutine starts, and the null check in OnFinished relies on
 /// that.
 /// </summary>
 private Hinadan2.RoutineParam routineParam;

 public CharacterState_Decoparts_Hinadan2(Character chara, CharacterAnimeManager anime, object param, bool resume)
  : base(chara, anime, CharacterState.Decoparts_Hinadan2)
 {

 }

 /// <summary>
 /// Restores the shadow and, only if a routine actually started, releases the decoration with this
 /// run's useFlag before the base cleanup.
 /// </summary>
 public override void OnFinished()
 {
  RestoreShadow();

  if (decoparts != null && routineParam != null)
  {
   (decoparts as Hinadan2).Finish(routineParam.useFlag);
  }

  base.OnFinished();
 }

 /// <summary>
 /// Resets the decoration's scale to one and its rotation to zero before the base moving coroutine
 /// is handed to RunAsyncAndBlockedResume. When decoparts is null only the base step runs.
 /// </summary>
 protected override IEnumerator OnDecopartsMoving()
 {
  RestoreShadow();

  if (decoparts != null)
  {
   decoparts.transform.localScale = Vector3.one;
   decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
  }

  RunAsyncAndBlockedResume(base.OnDecopartsMoving());

  yield return null;
 }

 protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
 {
  // The cast assumes param_ is a Hinadan2.RoutineParam and throws for any other type. The action
  // routines below read this field rather than their own param argument, which holds the same
  // object.
  routineParam = (Hinadan2.RoutineParam)param_;
  m_Decoparts = decoparts.GetComponent<Hinadan2>();
  Vector3 fromPosition = routineParam.entryPoint;

  playing = true;

  // Every action starts from entryPoint, so the character runs there first. An actionType with no
  // case below ends the run at this point, and playing is cleared.
  GotoRunningLinerNoNormalize(fromPosition);
  yield return null;

  switch (routineParam.actionType)
  {
   case Hinadan2.ActionType.SITAROUND:
    RunAsyncAndBlockedResume(SitAroundRoutine(routineParam, resumed));
    break;
   case Hinadan2.ActionType.GUEST:
    RunAsyncAndBlockedResume(GuestRoutine(routineParam, resumed));
    break;
   case Hinadan2.ActionType.SONG:
    RunAsyncAndBlockedResume(SongRoutine(routineParam, resumed));
    break;

   case Hinadan2.ActionType.MAINDANCE:
    RunAsyncAndBlockedResume(MainDanceRoutine(routineParam, resumed));
    break;
   case Hinadan2.ActionType.BACKDANCE:
    RunAsyncAndBlockedResume(BackDanceRoutine(routineParam, resumed));
    break;
   case Hinadan2.ActionType.SLEEP:
    RunAsyncAndBlockedResume(SleepRoutine(routineParam, resumed));
    break;
  }
  playing = false;
 }

 IEnumerator DefaultRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;
 }

 IEnumerator SitAroundRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  // The seated pose is 0.45 units below actionPoint. After landing the character lerps down to it,
  // and it lerps back up before leaving.
  Vector3 sitPosition = routineParam.actionPoint + new Vector3(0, -0.45f, 0);
  Vector3 toPosition = routineParam.actionPoint;

  // Faces Back or BackRight for the jump in, depending on whether the decoration is turned. Once
  // seated it faces Right or Left, mirroring the same choice.
  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Back;
  }
  else
  {
   character.Direction = Character.DIRECTION.BackRight;
  }

  // Hides the placed cat at this seat while the character occupies it. The cat is shown again only
  // after the jump back to entryPoint has been started.
  m_Decoparts.SetHideCat(routineParam.index, true);

  PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Right;
  }
  else
  {
   character.Direction = Character.DIRECTION.Left;
  }

  character.SetFront();
  animeManager.Play(CharaAnime.Sitdown2);
  float t = 0.0f;
  float time = 0.2f;
  // Sinks over 0.2 s; at 60 fps t reaches 0.2 after about 12 frames. On the last pass t/time can
  // exceed 1, but Vector3.Lerp clamps it, and the SetPosition(sitPosition) that follows snaps to
  // the exact end point.
  while (t < time)
  {
   t += Time.deltaTime;
   SetPosition(Vector3.Lerp(toPosition, sitPosition, t / time));
   yield return null;
  }
  animeManager.PlayLoop(CharaAnime.Sit2);
  SetPosition(sitPosition);

  m_Decoparts.SetSitDown(routineParam.index, true);
  // Stays seated and refreshes the Sit2 loop every frame until the decoration enters State.FINISH.
  // There is no timeout, so the character leaves only once the decoration reaches FINISH.
  while (true)
  {
   if (m_Decoparts.IsState(Hinadan2.State.FINISH) == true)
   {
    break;
   }

   PlayLoop(CharaAnime.Sit2);
   yield return null;
  }
  m_Decoparts.SetSitDown(routineParam.index, false);

  SetLookDirection(fromPosition);
  animeManager.Play(CharaAnime.Situp2);
  t = 0.0f;
  time = 1.0f;
  // Rising back to actionPoint takes 1.0 s, five times as long as sitting down.
  while (t < time)
  {
   t += Time.deltaTime;
   SetPosition(Vector3.Lerp(sitPosition, toPosition, t / time));
   yield return null;
  }
  SetPosition(toPosition);

  PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;
  m_Decoparts.SetHideCat(routineParam.index, false);

  yield return null;
 }
 /// <summary>
 /// Unlike the other actions, the guest runs in and walks out on the ground instead of jumping,
 /// faces away with SetBack, and does not hide a placed cat.
 /// </summary>
 IEnumerator GuestRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  Vector3 toPosition = routineParam.actionPoint;

  GotoRunningLinerNoNormalize(toPosition);
  yield return null;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Back;
  }
  else
  {
   character.Direction = Character.DIRECTION.BackRight;
  }
  character.SetBack();
  yield return null;

  // Marks the seat as taken before waiting. The matching SetSitDown(false) runs only after FINISH,
  // just before the character walks back to entryPoint.
  m_Decoparts.SetSitDown(routineParam.index, true);
  while (true)
  {
   if (m_Decoparts.IsState(Hinadan2.State.FINISH) == true)
   {
    break;
   }

   if (m_Decoparts.IsState(Hinadan2.State.BGMPLAYING) == true)
   {
    // Integer Random.Range excludes 100, so values 0 to 10 are 11 of 100 outcomes. While music
    // plays, each loop pass therefore has about an 11% chance to play GladMute2; otherwise the
    // character keeps waiting.
    if (Random.Range(0, 100) <= 10)
    {
     PlayAnimeAsync(CharaAnime.GladMute2, false);
     yield return null;
    }
    else
    {
     PlayLoop(CharaAnime.Wait);
     yield return null;
    }
   }
   else
   {
    PlayLoop(CharaAnime.Wait);
    yield return null;
   }
  }

  m_Decoparts.SetSitDown(routineParam.index, false);

  GotoWalkLinerNoNormalize(fromPosition);
  yield return null;
 }

 /// <summary>
 /// Sings in a loop while the decoration reports BGMPLAYING and idles on Wait otherwise, until
 /// FINISH.
 /// </summary>
 IEnumerator SongRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  Vector3 toPosition = routineParam.actionPoint;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Back;
  }
  else
  {
   character.Direction = Character.DIRECTION.BackRight;
  }

  m_Decoparts.SetHideCat(routineParam.index, true);

  PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetSitDown(routineParam.index, true);

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Right;
  }
  else
  {
   character.Direction = Character.DIRECTION.Left;
  }

  character.SetFront();
  yield return null;

  while (true)
  {
   if (m_Decoparts.IsState(Hinadan2.State.FINISH) == true)
   {
    break;
   }

   if (m_Decoparts.IsState(Hinadan2.State.BGMPLAYING) == true)
   {
    PlayLoop(CharaAnime.Sing);
    yield return null;
   }
   else
   {
    PlayLoop(CharaAnime.Wait);
    yield return null;
   }
  }

  m_Decoparts.SetSitDown(routineParam.index, false);

  PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetHideCat(routineParam.index, false);

  yield return null;
 }
 IEnumerator MainDanceRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  Vector3 toPosition = routineParam.actionPoint;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Back;
  }
  else
  {
   character.Direction = Character.DIRECTION.BackRight;
  }

  m_Decoparts.SetHideCat(routineParam.index, true);

  PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetSitDown(routineParam.index, true);

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Right;
  }
  else
  {
   character.Direction = Character.DIRECTION.Left;
  }

  character.SetFront();
  yield return null;

  // count advances only on passes made while music plays, cycling through three dances: 0 plays
  // Dance, 1 HipDance, 2 FastDance, and 3 is Dance again. A pause in the music keeps the next
  // dance in order.
  int count = 0;

  while (true)
  {
   if (m_Decoparts.IsState(Hinadan2.State.FINISH) == true)
   {
    break;
   }

   if (m_Decoparts.IsState(Hinadan2.State.BGMPLAYING) == true)
   {
    if (count % 3 == 0)
    {
     PlayAnimeAsync(CharaAnime.Dance, 2, false);
     yield return null;
    }
    else if (count % 3 == 1)
    {
     PlayAnimeAsync(CharaAnime.HipDance, false);
     yield return null;
    }
    else if (count % 3 == 2)
    {
     PlayAnimeAsync(CharaAnime.FastDance, 2, false);
     yield return null;
    }
    count++;
   }
   else
   {
    PlayLoop(CharaAnime.Wait);
    yield return null;
   }
  }


  m_Decoparts.SetSitDown(routineParam.index, false);
  PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetHideCat(routineParam.index, false);

  yield return null;
 }
 IEnumerator BackDanceRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  Vector3 toPosition = routineParam.actionPoint;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Back;
  }
  else
  {
   character.Direction = Character.DIRECTION.BackRight;
  }

  m_Decoparts.SetHideCat(routineParam.index, true);

  PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetSitDown(routineParam.index, true);

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Right;
  }
  else
  {
   character.Direction = Character.DIRECTION.Left;
  }

  character.SetFront();
  yield return null;

  // count advances once per music-playing pass, and count % 4 selects one of four moves. Each move
  // is staggered across seats 5 to 9 by a per-seat frame number, so the seats move one after
  // another.
  int count = 0;

  while (true)
  {
   if (m_Decoparts.IsState(Hinadan2.State.FINISH) == true)
   {
    break;
   }

   if (m_Decoparts.IsState(Hinadan2.State.BGMPLAYING) == true)
   {
    if (count % 4 == 0)
    {
     // For moves 0 and 2, frame orders the seats 9, 7, 5, 6, 8; moves 1 and 3 use the reverse
     // order, 8, 6, 5, 7, 9. Any other index keeps frame 0. The wait before the move is 0.2 s per
     // frame, and the wait after is the rest of 1.0 s, so every seat stays on the same one-second
     // grid. Example: index 6 on move 0 waits 0.6 s, plays Glad, then waits 0.4 s.
     int frame = 0;
     if (routineParam.index == 9)
     {
      frame = 0;
     }
     if (routineParam.index == 7)
     {
      frame = 1;
     }
     if (routineParam.index == 5)
     {
      frame = 2;
     }
     if (routineParam.index == 6)
     {
      frame = 3;
     }
     if (routineParam.index == 8)
     {
      frame = 4;
     }
     WaitForSecondWithRequestingAbort(0.2f * frame);
     yield return null;
     PlayAnimeAsync(CharaAnime.Glad, false);
     yield return null;
     PlayLoop(CharaAnime.Wait);
     WaitForSecondWithRequestingAbort(1.0f - 0.2f * frame);

     yield return null;
    }

    // Same pattern with FastTurn and the reversed seat order, so the wave runs the other way
    // across the seats.
    if (count % 4 == 1)
    {
     int frame = 0;
     if (routineParam.index == 8)
     {
      frame = 0;
     }
     if (routineParam.index == 6)
     {
      frame = 1;
     }
     if (routineParam.index == 5)
     {
      frame = 2;
     }
     if (routineParam.index == 7)
     {
      frame = 3;
     }
     if (routineParam.index == 9)
     {
      frame = 4;
     }
     WaitForSecondWithRequestingAbort(0.2f * frame);
     yield return null;
     PlayAnimeAsync(CharaAnime.FastTurn, false);
     yield return null;
     PlayLoop(CharaAnime.Wait);
     WaitForSecondWithRequestingAbort(1.0f - 0.2f * frame);

     yield return null;
    }

    // Repeats the seat order of move 0, but plays FastTurn instead of Glad.
    if (count % 4 == 2)
    {
     int frame = 0;
     if (routineParam.index == 9)
     {
      frame = 0;
     }
     if (routineParam.index == 7)
     {
      frame = 1;
     }
     if (routineParam.index == 5)
     {
      frame = 2;
     }
     if (routineParam.index == 6)
     {
      frame = 3;
     }
     if (routineParam.index == 8)
     {
      frame = 4;
     }
     WaitForSecondWithRequestingAbort(0.2f * frame);
     yield return null;
     PlayAnimeAsync(CharaAnime.FastTurn, false);
     yield return null;
     PlayLoop(CharaAnime.Wait);
     WaitForSecondWithRequestingAbort(1.0f - 0.2f * frame);
     yield return null;
    }

    // Reversed order again, ending the four-step cycle with Glad.
    if (count % 4 == 3)
    {
     int frame = 0;
     if (routineParam.index == 8)
     {
      frame = 0;
     }
     if (routineParam.index == 6)
     {
      frame = 1;
     }
     if (routineParam.index == 5)
     {
      frame = 2;
     }
     if (routineParam.index == 7)
     {
      frame = 3;
     }
     if (routineParam.index == 9)
     {
      frame = 4;
     }
     WaitForSecondWithRequestingAbort(0.2f * frame);
     yield return null;
     PlayAnimeAsync(CharaAnime.Glad, false);
     yield return null;
     PlayLoop(CharaAnime.Wait);
     WaitForSecondWithRequestingAbort(1.0f - 0.2f * frame);
     yield return null;
    }


    count++;
   }
   else
   {
    PlayLoop(CharaAnime.Wait);
    yield return null;
   }
  }


  m_Decoparts.SetSitDown(routineParam.index, false);
  PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;
  m_Decoparts.SetHideCat(routineParam.index, false);

  yield return null;
 }
 /// <summary>
 /// Hides all five placed cats at indices 5 to 9, not just its own seat. It then crawls out and
 /// back between sleepPoint[0] and sleepPoint[1], so sleepPoint must hold at least two points. The
 /// routine runs for a fixed time and never checks State.FINISH.
 /// </summary>
 IEnumerator SleepRoutine(Hinadan2.RoutineParam param, bool resumed)
 {
  Vector3 fromPosition = routineParam.entryPoint;
  Vector3 toPosition = routineParam.actionPoint;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Back;
  }
  else
  {
   character.Direction = Character.DIRECTION.BackRight;
  }

  m_Decoparts.SetHideCat(5, true);
  m_Decoparts.SetHideCat(6, true);
  m_Decoparts.SetHideCat(7, true);
  m_Decoparts.SetHideCat(8, true);
  m_Decoparts.SetHideCat(9, true);

  PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetSitDown(routineParam.index, true);

  yield return null;
  float t = 0.0f;
  // Each crawl leg takes 10.4225 s, so the pair of legs lasts about 20.8 s plus the two jumps.
  float time = 10.4225f;
  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.BackRight;
  }
  else
  {
   character.Direction = Character.DIRECTION.Back;
  }

  character.SetBack();
  animeManager.PlayLoop(CharaAnime.CrawlBack);
  yield return null;

  while (t < time)
  {
   t += Time.deltaTime;
   SetPosition(Vector3.Lerp(routineParam.sleepPoint[0], routineParam.sleepPoint[1], t / time));
   yield return null;
  }
  // t is reset so the return leg also gets its full duration.
  t = 0.0f;

  yield return null;

  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Left;
  }
  else
  {
   character.Direction = Character.DIRECTION.Right;
  }
  character.SetFront();
  animeManager.PlayLoop(CharaAnime.CrawlFront);
  yield return null;

  while (t < time)
  {
   t += Time.deltaTime;
   SetPosition(Vector3.Lerp(routineParam.sleepPoint[1], routineParam.sleepPoint[0], t / time));
   yield return null;
  }
  yield return null;
  // Faces Right or Left, the same seated facing the other actions use, before the jump back to
  // entryPoint.
  if (decoparts.IsTurned() == true)
  {
   character.Direction = Character.DIRECTION.Right;
  }
  else
  {
   character.Direction = Character.DIRECTION.Left;
  }

  m_Decoparts.SetSitDown(routineParam.index, false);

  PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  yield return null;

  m_Decoparts.SetHideCat(5, false);
  m_Decoparts.SetHideCat(6, false);
  m_Decoparts.SetHideCat(7, false);
  m_Decoparts.SetHideCat(8, false);
  m_Decoparts.SetHideCat(9, false);

  yield return null;
 }

}
