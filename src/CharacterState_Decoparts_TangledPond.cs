/*
 * Moves a character over a pond deco part with a series of jumps. Every point in the parameters is
 * an offset from the part's local position. With isSit set, the character jumps onto the pond,
 * sits for a random time and jumps out to jumpFinishPoint. Otherwise they hop through three jump
 * points to jumpFinishPoint. Each hop plays Jump1, follows a curve during Jump2 and lands with
 * Jump3. The routine ends with a walk to the exit point. routineParam is kept in a field so that
 * OnFinished and OnDecopartsMoving can call Finish with useFlag.
 */
using UnityEngine;
using System.Collections;

/** @class   CharacterState_Decoparts_TangledPond
 *  @brief   池に入る用の状態
 */

public class CharacterState_Decoparts_TangledPond : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set by DecopartsRoutine. Both finish paths skip Finish while it is null.
    /// </summary>
    TangledPond.RoutineParam routineParam = null;
    Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_TangledPond(
        Character chara, CharacterAnimeManager anime, object param, 
        bool resume) : base(chara, anime, CharacterState.Decoparts_TangledPond)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // The base cleanup runs first, then the pond is released only if the routine stored its
        // parameters.
        if (decoparts != null && routineParam != null)
        {
            ((TangledPond)decoparts).Finish(routineParam.useFlag);
        }

    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Runs the base moving routine before clearing playing and releasing the pond.
        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        playing = false;
        if (decoparts != null && routineParam != null)
        {
            ((TangledPond)decoparts).Finish(routineParam.useFlag);
        }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (TangledPond.RoutineParam)param_;

        TangledPond bigpond = (TangledPond)decoparts;

        defaultPosition = GetPosition();

        // Turns each parameter offset into a position by adding the part's local position. For
        // example, an offset of (1,0,0) on a part at (5,0,2) gives (6,0,2).
        Vector3 jumpStartPoint = decoparts.transform.localPosition + routineParam.jumpStartPoint;
        // jumpPoint must hold at least three entries, or the indexing here throws.
        Vector3[] jumpPoint = 
        {
            decoparts.transform.localPosition + routineParam.jumpPoint[0],
            decoparts.transform.localPosition + routineParam.jumpPoint[1],
            decoparts.transform.localPosition + routineParam.jumpPoint[2],
        };
        Vector3 jumpFinishPoint = decoparts.transform.localPosition + routineParam.jumpFinishPoint;

        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
        Vector3 sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;

        Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;

        // playing stays true until OnDecopartsMoving clears it.
        playing = true;

        // ジャンプの準備場所まで移動
        GotoRunningLinerNoNormalize(jumpStartPoint);
        yield return null;
        
        if (routineParam.isSit == true)
        {
            // Each jump curve runs from its start point to its end point through the midpoint of
            // the two, raised by twice Character.JumpVector.
            Bezier2 bezier;

            // 池に向かってのジャンプ
            bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + landingPosition) * 0.5f + Character.JumpVector * 2.0f, landingPosition);

            SetDirection(false);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump1);
            // Waits for the take-off animation to finish before moving, so the character leaves
            // the ground only during Jump2.
            while( animeManager.IsPlaying() ){ yield return null; }

            SetDirection(false);
            character.SetFront();
            animeManager.SetActiveShadow(false);
            animeManager.Play(CharaAnime.Jump2);
            
            // The curve position follows elapsed time over the Jump2 length. For example, with a
            // length of 0.8 s and t = 0.4 s, f = 0.5. The clamp keeps f at 1 if the animation runs
            // longer than its length.
            float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0.0f;
            while (animeManager.IsPlaying())
            {
                float f = Mathf.Clamp01(t / time);
                SetPosition(bezier.GetPointAtTime(f));

                t += Time.deltaTime;
                yield return null;
            }
            // Snaps to the curve's end point in case the last frame stopped short of f = 1.
            SetPosition(bezier.GetPointAtTime(1.0f));

            // The pond plays its landing animation and ripple just after the character reaches the
            // pond.
            bigpond.LandingAnimation();
            bigpond.PlayRipple();

            SetDirection(false);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying()) { yield return null; }

            animeManager.PlayLoop(CharaAnime.Sit);
            SetPosition(sitPosition);

            // The sit time is a random float between minSitTime and maxSitTime, counted only by
            // frame time.
            float time_sit = Random.Range(routineParam.minSitTime, routineParam.maxSitTime);
            float t_sit = 0.0f;
            while (time_sit>t_sit)
            {
                t_sit += Time.deltaTime;
                yield return null;
            }

            // Moves the character back to the landing point, where the curve out to
            // jumpFinishPoint starts.
            SetPosition(landingPosition);

            // 座ったらジャンプ
            bezier = new Bezier2(landingPosition, (landingPosition + jumpFinishPoint) * 0.5f + Character.JumpVector * 2.0f, jumpFinishPoint);

            SetDirection(false);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump1);
            while( animeManager.IsPlaying() ){ yield return null; }

            bigpond.LandingAnimation();

            SetDirection(false);
            character.SetFront();
            animeManager.Play(CharaAnime.Jump2);

            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0.0f;
            while (animeManager.IsPlaying())
            {
                float f = Mathf.Clamp01(t / time);
                SetPosition(bezier.GetPointAtTime(f));

                t += Time.deltaTime;
                yield return null;
            }
            SetPosition(bezier.GetPointAtTime(1.0f));

            SetDirection(false);
            character.SetFront();

            // The shadow, turned off before the first jump, comes back on only for the final
            // landing.
            animeManager.SetActiveShadow(true);
            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying()) { yield return null; }
        }
        else
        {
            Bezier2 bezier;

            // The four hops chain jumpStartPoint to jumpPoint[0], jumpPoint[1], jumpPoint[2] and
            // jumpFinishPoint. Each curve starts where the last one snapped to.
            bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + jumpPoint[0]) * 0.5f + Character.JumpVector * 2.0f, jumpPoint[0]);

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump1);
            while (animeManager.IsPlaying()) { yield return null; }

            // 水面を渡ってキラキラ
            SetDirection(true);
            character.SetFront();

            animeManager.SetActiveShadow(false);
            animeManager.Play(CharaAnime.Jump2);
            
            float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0.0f;
            while (animeManager.IsPlaying())
            {
                float f = Mathf.Clamp01(t / time);
                SetPosition(bezier.GetPointAtTime(f));

                t += Time.deltaTime;
                yield return null;
            }
            SetPosition(bezier.GetPointAtTime(1.0f));

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying()) { yield return null; }

            // 飛び石を渡ってキラキラ
            bezier = new Bezier2(jumpPoint[0], (jumpPoint[0] + jumpPoint[1]) * 0.5f + Character.JumpVector * 2.0f, jumpPoint[1]);

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump1);
            while (animeManager.IsPlaying()) { yield return null; }

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump2);

            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0.0f;
            while (animeManager.IsPlaying())
            {
                float f = Mathf.Clamp01(t / time);
                SetPosition(bezier.GetPointAtTime(f));

                t += Time.deltaTime;
                yield return null;
            }
            SetPosition(bezier.GetPointAtTime(1.0f));

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying()) { yield return null; }

            // 池を渡ってキラキラ        
            bezier = new Bezier2(jumpPoint[1], (jumpPoint[1] + jumpPoint[2]) * 0.5f + Character.JumpVector * 2.0f, jumpPoint[2]);

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump1);

            while (animeManager.IsPlaying()) { yield return null; }

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump2);
            
            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0.0f;
            while (animeManager.IsPlaying())
            {
                float f = Mathf.Clamp01(t / time);
                SetPosition(bezier.GetPointAtTime(f));

                t += Time.deltaTime;
                yield return null;
            }
            SetPosition(bezier.GetPointAtTime(1.0f));

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying()) { yield return null; }

            // 飛び石を渡ってキラキラ
            bezier = new Bezier2(jumpPoint[2], (jumpPoint[2] + jumpFinishPoint) * 0.5f + Character.JumpVector * 2.0f, jumpFinishPoint);

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump1);
            while (animeManager.IsPlaying()) { yield return null; }

            SetDirection(true);
            character.SetFront();

            animeManager.Play(CharaAnime.Jump2);
            
            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0.0f;
            while (animeManager.IsPlaying())
            {
                float f = Mathf.Clamp01(t / time);
                SetPosition(bezier.GetPointAtTime(f));

                t += Time.deltaTime;
                yield return null;
            }
            SetPosition(bezier.GetPointAtTime(1.0f));

            SetDirection(true);
            character.SetFront();

            // In this branch the shadow also returns only on the last landing at jumpFinishPoint.
            animeManager.SetActiveShadow(true);
            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying()) { yield return null; }
        }


        // 退場口まで移動して退場
        GotoWalkLinerNoNormalize(exitPosition);
    }
	
	
}
