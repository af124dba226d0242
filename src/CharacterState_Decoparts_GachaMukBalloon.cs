/*
 * Runs a character's ride on the balloon decoration, which needs a partner. The character goes to
 * the jump point, registers with the balloon, waits for a partner and rides while the balloon
 * animation lifts it. It then drifts down hanging from a balloon and walks back to the entry
 * point. The balloon tracks assignments per RoutineParam, so OnFinished and OnDecopartsMoving each
 * release this character and finish the balloon for that param. If the balloon animation is
 * already playing when the routine starts, the character only shows disappointment and walks back.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterState_Decoparts_GachaMukBalloon : CharacterState_DecopartsBase
{
    private GachaMukBalloon.RoutineParam param;
    private GachaMukBalloon bal;
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_GachaMukBalloon(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_GachaMukBalloon)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // Cleanup needs both bal and param, which are only set once DecopartsRoutine has started.
        if (bal != null && param != null)
        {
            bal.ShowBalloon(param, false);
            bal.Release(this, param);
            bal.Finish(param);
        }
        RestoreShadow();
    }


    private CharacterState_Decoparts_GachaMukBalloon _GetPartner()
    {
        return bal.GetPartner(param);
    }

    private IEnumerator _Wait()
    {
        animeManager.PlayLoop(CharaAnime.Wait);

        // Starting at 0 runs an idle action on the first frame.
        float actionTimer = 0;

        float limit = bal.maxWaitTime;

        // Waits until the balloon reports a partner, an abort is requested or maxWaitTime runs
        // out.
        while (_GetPartner() == null && RequestingAbort() == false && limit > 0f)
        {
            float dt = Time.deltaTime;
            actionTimer -= dt;
            limit -= dt;

            if (actionTimer < 0f)
            {
                if (actionTimer < 0f)
                {
                    // With nobody heading to the decoration, a free cat is sent toward it;
                    // otherwise the remaining limit loses half the timer's overshoot, so 0.1 s
                    // past due takes 0.05 s off.
                    if (decoparts.GetGotoDecopartsChara() == 0)
                    {
                        // 猫出す
                        character.GotoFreeCatToDecoparts(objManager, false, 1);
                    }
                    else
                    {
                        limit += actionTimer * 0.5f;
                    }

                    Character.DIRECTION _d = character.Direction;
                    character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                    character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                    actionTimer = bal.waitActionInterval;

                    // The image is refreshed only when the random left/right and front/back picks
                    // changed the direction.
                    if (character.Direction != _d)
                    {
                        animeManager.UpdateImage();
                    }
                }
            }

            yield return null;
        }

        // A timeout or abort without a partner ends the wait with Heartbroken.
        if (_GetPartner() == null)
        {
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;
        }
    }



    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        this.param = (GachaMukBalloon.RoutineParam)_param;

        bal = (GachaMukBalloon)decoparts;

        playing = true;

        defaultPosition = GetPosition();

        Animation balloonAnimation = param.balloonAnimation;
        Transform balloonObjects = param.balloonObjects;

        // バルーンが既に稼働中なら向かわず「ガッカリ」するだけ.
        if (!balloonAnimation.IsPlaying("BalloonAnimation") && !RequestingAbort())
        {
            exSprite balSprite = bal.GetComponent<exSprite>();

            KeepGotoNoNormalize(param.jumpPoint);
            yield return null;

            // Registered only after reaching the jump point, so a partner is looked for once this
            // character is in place.
            bal.Assign(this, param);

            RunAsyncAndBlockedResume(_Wait());
            yield return null;


            if (!RequestingAbort())
            {
                character.SetFront();
                SetLookDirection(decoparts.GetCenter());

                // Balloon に乗る.
                PlayJumpMotionAsync(param.ridePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;

                // Snaps onto the exact ride point after the jump motion.
                SetPosition(param.ridePoint);

                // ゆらぎアニメーションを再生.
                PlayLoop(CharaAnime.Wait);
                balloonAnimation.Play("BalloonAnimation");

                Vector3 charadefaultPosition = GetPosition();

                // ゆらゆらうずうず
                float actionTimer = 0;
                // A 20 second ride; seTime first fires at 10 s and is then reset to 30 s, so
                // within one ride the on-top SE and SetOnTop run once.
                float gladTimer = 20f;
                float seTime = 10f;

                // Each frame y follows balloonObjects y plus charaOffset, clamped between the
                // seated height and 3 units above the balloon objects; with seat y 2, balloon y 1
                // and offset 0.5 the value 1.5 is raised to 2.
                while (gladTimer > 0f)
                {
                    // 持ち上がっている最上部を超えないように座標をclampする.
                    Vector3 newPosition = new Vector3(
                        charadefaultPosition.x,
                        Mathf.Clamp(balloonObjects.position.y + param.charaOffset, charadefaultPosition.y, balloonObjects.position.y + 3f),
                        charadefaultPosition.z);
                    if (balSprite != null)
                    {
                        // The balloon sprite's offset tracks the lifted objects, 1 unit above
                        // their local y.
                        balSprite.offset = new Vector2(0, balloonObjects.localPosition.y + 1f);
                    }

                    SetPosition(newPosition);

                    float dt = Time.deltaTime;
                    actionTimer -= dt;
                    gladTimer -= dt;
                    seTime -= dt;

                    if (seTime <= 0f)
                    {
                        bal.PlayOnTopSE();
                        bal.SetOnTop(true);
                        seTime = 30f;
                    }

                    if (actionTimer < 0f)
                    {
                        Character.DIRECTION _d = character.Direction;
                        character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                        character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                        // While riding, idle actions come one second less often than while
                        // waiting.
                        actionTimer = bal.waitActionInterval + 1f;

                        if (character.Direction != _d)
                        {
                            animeManager.UpdateImage();
                        }
                    }
                    yield return null;
                }

                // 影を隠す.
                HideShadow();

                // The lift-off target is 3.9 units above the jump point, reached by an arc whose
                // middle is 1 unit above the midpoint.
                Vector3 endPos = param.jumpPoint + Vector3.up * 3.9f;
                bal.PlayFlySE();
                SetLookDirection(endPos);
                RunAsyncAndBlockedResume(_PlayJumpMotion(GetPosition(), (GetPosition() + endPos) * 0.5f + (Vector3.up * 1f), endPos, DEFAULT_JUMP_SPEED));
                yield return null;
            }

            // 降りるポイントに移動.
            float t = 0.0f;
            // This descent also runs after an aborted wait: for 3 s the character moves linearly
            // from 1 unit below its current spot to 1 unit below the jump point, with the balloon
            // drawn at its position each frame.
            float flyTime = 3.0f;
            Vector3 _from = GetPosition() + Vector3.down * 1f;
            Vector3 _to = param.jumpPoint + Vector3.down * 1f;

            bal.ShowBalloon(param, true);
            // The balloon goes on the side given by whether the descent starts right of the
            // balloon's x.
            bal.SetBalloonLR(param, _from.x > bal.transform.position.x);

            PlayLoop(CharaAnime.Balloon);

            while (t < flyTime)
            {
                SetPosition(Vector3.Lerp(_from, _to, t / flyTime));
                bal.SetBalloon(param, GetPosition());

                yield return null;
                t += Time.deltaTime;
            }

            // 影を戻す.
            RestoreShadow();

            // 勢い良く降りない.
            SetPosition(_to + Vector3.up * 1.0f);
            // The character ends exactly at the jump point, since _to plus 1 unit up undoes the
            // downward offset.
            bal.ShowBalloon(param, false);
            PlayAnimeAsync(CharaAnime.Glad, 4);
            yield return null;

            PlayLoop(CharaAnime.Wait);

            // Waits for the balloon animation to finish while facing the balloon objects; if no
            // ride happened the animation is not playing and this is skipped.
            while (balloonAnimation.IsPlaying("BalloonAnimation"))
            {
                if (balSprite != null)
                {
                    balSprite.offset = new Vector2(0, balloonObjects.localPosition.y + 1f);
                }
                SetLookDirection(balloonObjects.position);
                yield return null;
            }

            playing = false;

            if (bal != null)
            {
                // The lid is reset only after the balloon animation has finished.
                bal.LidSetDefault();
            }

            GotoWalkLinerNoNormalize(param.entryPoint, null, 1.5f);
            yield return null;
        }
        else
        {
            // Disappointment branch: no assignment is made, so there is nothing to release here.
            playing = false;
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;

            GotoWalkLinerNoNormalize(param.entryPoint);
            yield return null;
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;

        if (bal != null)
        {
            // バルーンから離脱したので影響を軽減する.
            bal.Release(this, param);
            bal.Finish(param);
            bal.LidSetDefault();
        }

        // The shadow is restored in case the move happened while it was hidden for the ride.
        RestoreShadow();
        yield return null;
    }


    private IEnumerator _PlayJumpMotion(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed)
    {
        Bezier2 path = new Bezier2(fromPosition, middlePosition, toPosition);

        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Jump2);

        // 移動に必要な時間.
        float time = path.GetLength() / moveSpeed;
        // A path 4 units long at speed 2 takes 2 s, giving invTime 0.5.
        float invTime = 1f / time;

        float t = 0f;
        while (t < time)
        {
            float a = Mathf.Clamp01(t * invTime);

            SetPosition(path.GetPointAtTime(a));

            t += Time.deltaTime;
            yield return null;
        }

        // Snaps to the end because the loop stops on the last frame before t reaches time.
        SetPosition(toPosition);
    }
}
