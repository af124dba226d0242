/*
 * Runs a character's visit to the trampoline decoration: an arc jump onto the trampoline, four to
 * nine spring-driven bounces, then an arc jump off to a random exit point. positionY and velocity
 * carry the bounce state from one _Jump call to the next. The character, its Shadow child and the
 * decoration's scale are all moved by hand each frame, so OnDecopartsMoving puts position, scale
 * and shadow back if the decoration is moved mid-play.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiTrampoline : CharacterState_DecopartsBase
{           
    private FunassyiTrampoline.RoutineParam routineParam;
    private Transform charaTransform;
    private Transform shadow;
    private Vector3 shadowLocalPosition;
    private FunassyiTrampoline trampoline;
    private Vector3 shadowBeginPositon;
    private Vector3 shadowEndPosition;

    /// <summary>
    /// Static, so shared by all instances; set after the exit jump whenever
    /// FriendIslandController.In() is false.
    /// </summary>
    public static bool Used;

    private Vector3 jumpPosition = Vector3.zero;
    private Vector3 beginPosition = Vector3.zero;
    /// <summary>
    /// Position reached by the first jump; each bounce places the character at this point plus
    /// JumpVector * positionY.
    /// </summary>
    private Vector3 basePositon = Vector3.zero;

    static CharacterState_Decoparts_FunassyiTrampoline()
    {
    }

    /// <summary>
    /// ベースキャラクター用ステートを生成する
    /// </summary>
    /// <param name="chara">Chara.</param>
    /// <param name="anime">Anime manager.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="resume">If set to <c>true</c> resume.</param>
    public CharacterState_Decoparts_FunassyiTrampoline(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_FunassyiTrampoline)
    {
    }

    /// <summary>
    /// 終了.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            ((FunassyiTrampoline)decoparts).Finish();
        }
    }

    /// <summary>
    /// Undoes the manual movement: back to the start position, unsquashed decoration and the shadow
    /// at its stored offset.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // 座標をもとに戻します.
        SetPosition(beginPosition);
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
        }

        // 影も初期化
        if (shadow != null)
        {
            shadow.localPosition = shadowLocalPosition;
        }
        RestoreShadow();

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// トランポリンであそぶ.
    /// </summary>
    /// <param name="_param">Parameter.</param>
    /// <param name="resumed">If set to <c>true</c> resumed.</param>
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        routineParam = (FunassyiTrampoline.RoutineParam)_param;

        Vector3 basePosition = decoparts.transform.localPosition;

        beginPosition = GetPosition();
        trampoline = (FunassyiTrampoline)decoparts;

        charaTransform = character.transform;
        shadow = character.transform.Find("Shadow");
        // The automatic shadow is off while the Shadow transform is driven by hand, and is
        // switched back on after the exit jump.
        animeManager.SetActiveShadow(false);

        jumpPosition = basePosition + routineParam.jumpPosition;
        shadowLocalPosition = shadow.localPosition;

        RunAsyncAndBlockedResume(_FirstJump());
        yield return null;

        basePositon = GetPosition();
        // Bouncing starts at rest on the surface.
        positionY = 0f;
        velocity = 0f;
        character.SetFront();

        playing = true;
        trampoline.Jumping = true;
        // The integer Random.Range excludes its upper bound, so this gives 4 to 9 bounces.
        for (int i = UnityEngine.Random.Range(4, 10); i > 0 && !RequestingAbort(); i--)
        {
            RunAsyncAndBlockedResume(_Jump());
            yield return null;
        }
        playing = false;

        // Clears any squash left by the last bounce.
        decoparts.transform.localScale = new Vector3(1, 1, 1);

        Vector3 exitPos = basePosition + routineParam.exitPoint[UnityEngine.Random.Range(0, routineParam.exitPoint.Length)];
        RunAsyncAndBlockedResume(_LastJump(exitPos));
        yield return null;

        animeManager.SetActiveShadow(true);
        trampoline.Jumping = false;
        if (!FriendIslandController.In())
        {
            Used = true;
        }

        if (!RequestingAbort())
        {
            GladAndQuit();
            yield return null;
        }
    }

    // 跳ぶ計算.
    protected IEnumerator _Jump()
    {
        trampoline.PlaySE();

        bool quit1 = false;
        bool quit2 = false;

        // The depth and rising constants vary by ±10% per bounce.
        float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
        float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
        // dt is read once per call, so every frame of this bounce advances by the same time step.
        float dt = Time.deltaTime;

        while (true)
        {
            // Each frame is split into 16 substeps so the motion is integrated in smaller steps.
            int partition = 16;
            float dt_ = dt / partition;
            for (int i = 0; i < partition; i++)
            {
                // Above the surface only param1 acts; at or below it, while falling or at rest,
                // param2 adds a term proportional to positionY, and while rising back param3 acts.
                if (positionY > 0f)
                {
                    velocity += trampoline.param1 * dt_;
                    quit1 = true;

                    // quit1 marks having been airborne and quit2 a later rise below the surface;
                    // the call returns at the first airborne substep after both, so each call
                    // covers one press into the trampoline.
                    if (quit2)
                    {
                        yield break;
                    }
                }
                else if (velocity <= 0f)
                {
                    velocity += (trampoline.param1 + positionY * param2) * dt_;
                }
                else
                {
                    velocity += param3 * dt_;
                    if (quit1)
                    {
                        quit2 = true;
                    }
                }
                positionY += velocity * dt_;
            }

            Vector3 jump = Character.JumpVector;

            // 地面にいるときはスケールを元に戻す.
            if (positionY > 0.0f)
            {
                decoparts.transform.localScale = Vector3.one;
            }
            else
            {
                // Squash while below the surface; e.g. positionY -0.2, param4 -1, param5 0.5,
                // param6 -0.5 give r 0.2 and a scale of (1.1, 0.8, 1). The z part of the jump
                // vector is also zeroed here.
                float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);

                decoparts.transform.localScale = new Vector3(1f - r * trampoline.param6, 1f - r, 1f);

                // 縮んでいる時は左右を回転しない.
                jump.z = 0f;
            }

            // The shadow gets the opposite offset so it stays at ground level under the bouncing
            // character.
            Vector3 pos = jump * positionY;
            SetPosition(pos + basePositon);
            shadow.localPosition = shadowLocalPosition - pos;

            yield return null;
        }
    }

    private void _ResetShadowParam(Vector3 target)
    {
        // Start is the shadow's current world spot; the end shifts it by the move from the current
        // local position to target.
        shadowBeginPositon = character.transform.position + shadowLocalPosition;
        shadowEndPosition  =
            character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
    }

    private void _ShadowLeap(float t)
    {
        shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, t);
    }

    private IEnumerator _FirstJump()
    {
        Vector3 fromPosition = charaTransform.localPosition;

        // Faces from the start toward the trampoline centre, a point 1 unit above the decoration.
        character.Direction = character.GetDirectionByVector(this._GetCenter() - fromPosition);

        animeManager.PlayLoop(CharaAnime.Jump1, true);
        yield return null;

        RunAsyncAndBlockedResume(this._Jump(fromPosition, jumpPosition));
        yield return null;
    }

    private Vector3 _GetCenter()
    {
        return decoparts.transform.localPosition + Vector3.up;
    }

    private IEnumerator _LastJump(Vector3 target)
    {
        character.Direction = character.GetDirectionByVector(target - this._GetCenter());

        RunAsyncAndBlockedResume(this._Jump(jumpPosition, target));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Jump3, true);
        yield return null;
    }

    private IEnumerator _Jump(Vector3 from, Vector3 target)
    {
        _ResetShadowParam(target);

        animeManager.PlayLoop(CharaAnime.FunassyiJumpDrarivanSequence, true);

        // The arc lasts exactly one play of the jump animation.
        float time = animeManager.GetAnimeLength(CharaAnime.FunassyiJumpDrarivanSequence);

        // The control point lies at the midpoint, raised by JumpHeight along JumpVector.
        Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);

        for (float t = 0; t <= time; t += Time.deltaTime)
        {
            // The clamp keeps the curve parameter within 0 to 1; the loop can stop short of 1, so
            // the end pose is set after it.
            float a = Mathf.Clamp01(t / time);
            charaTransform.localPosition = bezier.GetPointAtTime(a);
            shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
            yield return null;
        }

        // The shadow goes back to its stored offset and the character snaps exactly onto target.
        shadow.localPosition    = shadowLocalPosition;
        charaTransform.localPosition = target;
    }

    private float velocity;
    private float positionY;
}
