/*
 * Plays a character's visit to a HinokiBath decoration. DecopartsRoutine stores the bath and
 * computes every target point as an offset from the decoration's local position. When the
 * character is lonely or the only cat, it opens the lid first. It then either hops in the water at
 * playPosition for a random number of terms or sits at sitPosition for a random time. _JumpTo and
 * _JumpFrom move along a quadratic Bezier arc that starts or ends at entryPosition and is timed to
 * the Jump2 animation. Afterwards Finish receives useMask, a random reaction plays and the
 * character walks to exitPosition.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HinokiBath : CharacterState_DecopartsBase
{
 /// <summary>
 /// Set from decoparts at routine start. _JumpTo, _JumpFrom and OnDecopartsMoving use it, and
 /// OnDecopartsMoving checks it for null first.
 /// </summary>
 HinokiBath hinoki;
 HinokiBath.RoutineParam routineParam;
 /// <summary>
 /// Character position captured when the routine starts; OnFinished walks the character back here.
 /// Before any run it is Vector3.zero.
 /// </summary>
 Vector3 defaultPosition = Vector3.zero;
 /// <summary>
 /// This field and the ones below are the decoration's local position plus the RoutineParam
 /// offsets, set in DecopartsRoutine. entryPosition is the start and end of every jump arc.
 /// </summary>
 Vector3 entryPosition;
 Vector3 jumpPosition;
 Vector3 sitPosition;
 Vector3 playPosition;
 Vector3 exitPosition;
 Vector3 particlePosition;

 public CharacterState_Decoparts_HinokiBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
  : base(chara, anime, CharacterState.Decoparts_HinokiBath)
 {

 }

 public override void OnFinished()
 {
  GotoWalkLiner(defaultPosition);

  animeManager.SetActiveShadow(true);

  RestoreShadow();

  base.OnFinished();
 }
 /// <summary>
 /// The body has no yield statement, so it runs completely when the method is called, not when the
 /// returned enumerator is iterated. What it returns is a fresh base.OnDecopartsMoving().
 /// </summary>
 protected override IEnumerator OnDecopartsMoving()
 {
  RunAsyncAndBlockedResume(base.OnDecopartsMoving());
  playing = false;
  animeManager.SetActiveShadow(true);

  RestoreShadow();

  if (hinoki != null)
  {
   hinoki.PlayLidCloseAnimation(true);
  }

  if (decoparts != null && routineParam != null)
  {
   (decoparts as HinokiBath).Finish(routineParam.useMask);
  }

  return base.OnDecopartsMoving();
 }
 protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
 {
  routineParam = (HinokiBath.RoutineParam)param_;
  hinoki = (HinokiBath)decoparts;
  defaultPosition = GetPosition();

  Vector3 basePosition = decoparts.transform.localPosition;
  entryPosition = basePosition + routineParam.entryPoint;
  jumpPosition = basePosition + routineParam.jumpPoint;
  sitPosition = basePosition + routineParam.sitPoint;
  playPosition = basePosition + routineParam.playPoint;
  exitPosition = basePosition + routineParam.exitPoint;
  particlePosition = basePosition + routineParam.particlePoint;
  Vector3 offsetPosition = new Vector3(0, 1.0f, 0);
  float sitMinTime = routineParam.actionMinTime;
  float sitMaxTime = routineParam.actionMaxTime;
  int jumpCountMax = routineParam.jumpCountMax;
  int jumpCountMin = routineParam.jumpCountMin;
  int termCountMax = routineParam.termCountMax;
  int termCountMin = routineParam.termCountMin;

  playing = true;
  if (routineParam.lonely == true || routineParam.catCount == 1)
  {

   // The low bit is 0 when entryPosition lies at a larger x than sitPosition and 1 otherwise, OR'd
   // with the Back flag. Example: entry.x 2 and sit.x 1 give 0 | Back.
   character.Direction = (Character.DIRECTION)((((entryPosition.x > sitPosition.x ? 0 : 1)) | (int)Character.DIRECTION.Back));
   // Waits out any lid animation in progress before opening the lid, then waits for the opening
   // itself to finish before jumping in.
   while (hinoki.IsLidAnimation() == true)
   {
    PlayAnimeAsync(CharaAnime.Wait, false);
    yield return null;
   }
   hinoki.PlayLidOpenAnimation();
   routineParam.smog.SetActive(true);

   while (hinoki.IsLidAnimation() == true)
   {
    PlayAnimeAsync(CharaAnime.Wait, false);
    yield return null;
   }
  }

  if (routineParam.lonely == true)
  {
   animeManager.SetActiveShadow(false);

   RunAsyncAndBlockedResume(_JumpTo(playPosition));
   yield return null;
   SetDirection(false);
   character.SetFront();
   SetPosition(playPosition);

   animeManager.Play(CharaAnime.Jump3);

   while (animeManager.IsPlaying() == true)
   {
    yield return null;
   }

   int term_count = 0;
   // Integer Random.Range excludes the max, so term_playCount runs from termCountMin to
   // termCountMax - 1; playCount below works the same way. Equal bounds return exactly the min.
   int term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);
   while (term_count < term_playCount && RequestingAbort() == false)
   {
    int count = 0;
    int lastRippleCount = -1;
    int playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
    while (count < playCount && RequestingAbort() == false)
    {

     SetDirection(false);
     character.SetFront();
     animeManager.Play(CharaAnime.GladMute);
     exSpriteAnimation anime = animeManager.exSpriteAnime;
     while (animeManager.IsPlaying() == true)
     {
      // A ripple spawns when GladMute reaches frame index 6. lastRippleCount records the jump
      // number, so a frame shown over several updates still makes only one ripple per jump; it is
      // reset to -1 each term.
      if (anime.GetCurFrameIndex() == 6 && lastRippleCount != count)
      {
       hinoki.CreateParticle(routineParam.ripple, character.transform.localPosition);
       lastRippleCount = count;
      }
      yield return null;
     }
     count++;
     yield return null;
    }
    animeManager.Play(CharaAnime.Wait);
    while (animeManager.IsPlaying() == true)
    {
     yield return null;
    }
    term_count++;
    yield return null;
   }
   RunAsyncAndBlockedResume(_JumpFrom(playPosition));
   yield return null;
  }
  else
  {
   animeManager.SetActiveShadow(false);

   RunAsyncAndBlockedResume(_JumpTo(jumpPosition));
   yield return null;


   // Same side-bit rule as above, combined with the Front flag for the seated pose.
   Character.DIRECTION sitDirection = (Character.DIRECTION)(((entryPosition.x > sitPosition.x ? 0 : 1)) | (int)Character.DIRECTION.Front);

   character.Direction = sitDirection;
   PlayAnimeAndMoveAsync(CharaAnime.Sit, sitPosition, -1.0f);
   yield return null;

   // Float Random.Range includes both bounds, so the sit lasts between actionMinTime and
   // actionMaxTime seconds.
   float sitTime = UnityEngine.Random.Range(sitMinTime, sitMaxTime);
   WaitForSecondWithRequestingAbort(sitTime);
   yield return null;
   animeManager.Play(CharaAnime.Situp);
   float t = 0.0f;
   float sitUpTime = 0.2f;
   while (t < sitUpTime)
   {
    t += Time.deltaTime;
    SetPosition(Vector3.Lerp(sitPosition, jumpPosition, t / sitUpTime));
    yield return null;
   }
   SetPosition(jumpPosition);

   // The jump out starts one unit above jumpPosition.
   RunAsyncAndBlockedResume(_JumpFrom(jumpPosition + offsetPosition));
   yield return null;
  }

  yield return null;
  playing = false;

  if (decoparts != null)
  {
   (decoparts as HinokiBath).Finish(routineParam.useMask);
  }

  // Values 0 to 59 of 100 give a 60% chance of GladMute with argument 3; otherwise FarmCare plays.
  if (UnityEngine.Random.Range(0, 100) < 60)
  {
   PlayAnimeAsync(CharaAnime.GladMute, 3, false);
   yield return null;
  }
  else
  {
   PlayAnimeAsync(CharaAnime.FarmCare, false);
   yield return null;
  }

  GotoWalkLinerNoNormalize(exitPosition);
  yield return null;
 }
 IEnumerator _JumpTo(Vector3 toPosition)
 {
  // The control point is the midpoint raised by twice Character.JumpVector. The side bit comes out
  // the same whether the bath is turned or not, except when the x values are equal: then turned
  // gives 1 and not turned gives 0.
  Bezier2 bezier = new Bezier2(entryPosition, ((entryPosition + toPosition) * 0.5f) + (Character.JumpVector * 2), toPosition);
  if (hinoki.IsTurned() == true)
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x > toPosition.x ? 0 : 1)) | (int)Character.DIRECTION.Back);
  }
  else
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x < toPosition.x ? 1 : 0)) | (int)Character.DIRECTION.Back);
  }
  PlayAnimeAsync(CharaAnime.Jump1, false);
  yield return null;
  if (hinoki.IsTurned() == true)
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x > toPosition.x ? 0 : 1)) | (int)Character.DIRECTION.Back);
  }
  else
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x < toPosition.x ? 1 : 0)) | (int)Character.DIRECTION.Back);
  }
  animeManager.Play(CharaAnime.Jump2);
  float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
  float now = 0.0f;
  // Progress is now/limit, with limit the Jump2 length, so the arc lasts exactly as long as the
  // animation. Each position is sampled before now advances, and the SetPosition after the loop
  // lands exactly on t = 1.
  while (now < limit)
  {
   SetPosition(bezier.GetPointAtTime(now / limit));
   now += Time.deltaTime;
   yield return null;
  }

  SetPosition(bezier.GetPointAtTime(1.0f));
  yield return null;
  if (routineParam.ripple != null)
  {
   hinoki.CreateParticle(routineParam.ripple, character.transform.position);
  }

  animeManager.PlayLoop(CharaAnime.HalfSitting);
  yield return null;
  WaitForSecond(0.2f);
  yield return null;
 }
 IEnumerator _JumpFrom(Vector3 fromPosition)
 {
  // Mirrors _JumpTo on an arc back to entryPosition, but spawns the ripple at takeoff instead of
  // at landing. When the x values are equal, the turned case picks bit 0 and the other case bit 1.
  Bezier2 bezier = new Bezier2(fromPosition, ((fromPosition + entryPosition) * 0.5f) + (Character.JumpVector * 2), entryPosition);


  if (hinoki.IsTurned() == true)
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x > fromPosition.x ? 1 : 0)) | (int)Character.DIRECTION.Front);
  }
  else
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x < fromPosition.x ? 0 : 1)) | (int)Character.DIRECTION.Front);
  }
  PlayAnimeAsync(CharaAnime.Jump1, false);

  yield return null;
  if (routineParam.ripple != null)
  {
   hinoki.CreateParticle(routineParam.ripple, character.transform.position);
  }

  if (hinoki.IsTurned() == true)
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x > fromPosition.x ? 1 : 0)) | (int)Character.DIRECTION.Front);
  }
  else
  {
   character.Direction = (Character.DIRECTION)(((entryPosition.x < fromPosition.x ? 0 : 1)) | (int)Character.DIRECTION.Front);
  }


  animeManager.Play(CharaAnime.Jump2);
  float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
  float now = 0.0f;
  while (now < limit)
  {
   SetPosition(bezier.GetPointAtTime(now / limit));
   now += Time.deltaTime;
   yield return null;
  }

  // Snaps to entryPosition so the landing is exact whatever the last frame's progress was.
  SetPosition(entryPosition);
  PlayAnimeAsync(CharaAnime.Jump3, false);

  yield return null;
 }
}
