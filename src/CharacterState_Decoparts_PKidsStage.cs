/*
 * Drives one audience member at a stage decoration. The routine claims a visitor slot from the
 * stage and keeps walking to that slot's position. Once there, it plays one of three things: a
 * queued reaction, a cheer while a performer is entering, or an occasional glad motion during a
 * performance. Other code pushes reactions in through Action and ends the stay through Quit or the
 * stage's performer abort; the main loop checks both on each pass. When the state finishes,
 * OnFinished hands the slot back, and _Exit walks the character to the nearest point on one of
 * three line segments around the stage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PKidsStage : CharacterState_DecopartsBase
{
    //------------------------------------------------
    // routine

    PKidsStage stage;     // 親ステートの現在のPKidsStage
    PKidsStage.RoutineParam param;       // 親ステートの受け取った多くのデコパーツで使われている固有のパラメーター
    PKidsStage.Visitor visitor; // 親が割り当てたお客さん

    /// <summary>
    /// Pending reaction set by Action. None means nothing is queued, and the routine resets it to
    /// None after handling it, whether or not it played.
    /// </summary>
    PKidsStage.VisitorAction action;
    /// <summary>
    /// Deadline compared against GameController.GetNowTime(). A reaction that is checked after this
    /// time is dropped without playing.
    /// </summary>
    long period;
    /// <summary>
    /// Set by Quit and read in the main loop condition, so the routine leaves at its next pass
    /// rather than at once.
    /// </summary>
    bool quit = false;

    public CharacterState_Decoparts_PKidsStage(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PKidsStage)
    {
    }

    public override void OnFinished()
    {
        playing = false;
        // Hands the visitor slot back before the base cleanup so the stage can reassign it. The
        // null checks cover a finish that happens before the routine has assigned stage or
        // visitor.
        if (stage != null && visitor != null)
        {
            stage.ReleaseVisitor(visitor);
        }
        SetNormalizePosition();
        base.OnFinished();
    }

    public void Action(PKidsStage.VisitorAction action_, long period_ = -1)
    {
        // A period_ of -1 means no deadline was given, so a deadline of 0.5 seconds ahead is taken
        // from GetAfterTime. A later call overwrites any reaction that has not yet played.
        if (period_ == -1)
        {
            period_ = GameController.GetAfterTime(0.5f);
        }
        action = action_;
        period = period_;
    }

    Vector3 _TransformPoint(Vector3 p)
    {
        return stage.TransformPoint(p);
    }

    public void Quit()
    {
        quit = true;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        stage = (PKidsStage)decoparts; // StateBaseが保持しているdecopartsをstageにするだけ
        param = (PKidsStage.RoutineParam)param_;
        visitor = stage.AssignVisitor(character, this);
        if (visitor == null)
        {
            // 候補地の数を書き換えただけでお客さん満員になる危険性
            PlayAnimeAsync(CharaAnime.Angry, false);
            yield return null;
            QuitCurrentState();
            yield return null;
        }

        float actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
        playing = true;
        while (RequestingAbort() == false && stage.IsPerformerAbort() == false && quit == false)
        {
            var target = stage.GetVisitorPosition(visitor);
            // The arrival test uses squared distance, so 0.001 corresponds to about 0.03 units.
            if ((target - GetPosition()).sqrMagnitude < 0.001f)
            {
                if (action != PKidsStage.VisitorAction.None)
                {
                    // Only a reaction still within its period plays; an expired one is simply
                    // discarded by the reset that follows.
                    if (GameController.GetNowTime() < period)
                    {
                        RunAsyncAndBlockedResume(_Action());
                        yield return null;
                    }
                    action = PKidsStage.VisitorAction.None;
                }
                else if (stage.EntryPerformer)
                {
                    stage.PlayCheerSE();
                    PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(1, 4), false);
                    yield return null;
                    WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), true);
                    yield return null;
                }
                else
                {
                    // The countdown runs whether or not a performance is on. If the interval has
                    // already run out, the glad motion comes on the first pass where
                    // NowPerformance is true.
                    actionInterval -= Time.deltaTime;
                    if (stage.NowPerformance && actionInterval < 0.0f)
                    {
                        actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
                        PlayAnimeAsync(CharaAnime.GladMute2, false);
                        yield return null;
                        PlayLoop(CharaAnime.Wait);
                    }
                }
                WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), false);
                yield return null;
            }
            else
            {
                // Not yet at the slot: run to it, then face the stage's look point and idle, so
                // that a later pass finds the character arrived.
                GotoRunningLinerNoNormalize(target, false);
                yield return null;
                SetLookDirection(stage.GetLookPoint());
                animeManager.PlayLoop(CharaAnime.Wait, false);
            }
        }
        playing = false;
        if (stage.IsPerformerAbort() == true)
        {
            // Random.Range(0, 100) gives 0 to 99. Values below 80 show heartbroken, 80 to 89 show
            // angry, and the remaining 10 values leave without a reaction.
            int random = UnityEngine.Random.Range(0, 100);
            if (random < 80)
            {
                PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);
                yield return null;
            }
            else if (random < 90)
            {
                PlayAnimeAsync(CharaAnime.Angry, false);
                yield return null;
            }
        }
        RunAsyncAndBlockedResume(_Exit());
        yield return null;
    }

    IEnumerator _Action()
    {
        switch (action)
        {
            case PKidsStage.VisitorAction.Glad:
                PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4), false);
                yield return null;
                break;

            case PKidsStage.VisitorAction.AngryOrHeartBroken:
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
                break;
        }
        PlayLoop(CharaAnime.Wait);
    }


    IEnumerator _Exit()
    {
        Vector3 decoBasePosition = decoparts.transform.localPosition;
        // The position is taken relative to the decoration and passed through RevisionTurn, and
        // the chosen point is passed back through it, so the segment tables below are in the frame
        // RevisionTurn produces.
        Vector2 charaPosition = stage.RevisionTurn(GetPosition() - decoBasePosition);

        Vector2[] d = new Vector2[]{
            new Vector2( 0.5f, 1.0f),
            new Vector2( 0.5f, -1.0f),
            new Vector2( 0.5f, 1.0f),
        };
        float[] t = new float[]{0.0f, 0.0f, -6.0f};
        float eps = 0.001f;
        float[,] limit = new float[,]{
            {0.0f - eps, 2.5f + eps},
            {-6.0f - eps, 0.0f + eps},
            {-6.0f - eps, -4.5f + eps},
        };
        float[,] c = new float[,]
        {
            {0.5f, 0.0f}, {-0.5f, 0.0f}, {0.5f, 6.0f}
        };
        Vector2 nearExitPoint = Vector3.zero;
        float distance = float.MaxValue;

        // For each segment i, x = dot(d[i], pos) + t[i], kept only inside limit[i], and y = c[i,0]
        // * x + c[i,1]; the closest such point wins. Example with pos (1, 0): segment 0 gives x
        // 0.5, y 0.25, squared distance 0.3125; segment 1 rejects x 0.5; segment 2 gives x -5.5, y
        // 3.25, distance 52.8. So (0.5, 0.25) is picked. If no segment accepts its x,
        // nearExitPoint stays zero.
        for (int i = 0; i < d.Length; ++i)
        {
            float x = Vector2.Dot(d[i], charaPosition) + t[i];
            if (x < limit[i,0] || limit[i,1] < x)
            {
                continue;
            }
            float y = c[i,0] * x + c[i,1];
            var p = new Vector2(x, y);
            float newDistance = ( p - charaPosition).sqrMagnitude;
            if(newDistance > distance)
            {
                continue;
            }
            nearExitPoint = p;
            distance = newDistance;
        }
        Vector3 exitPoint = stage.RevisionTurn(nearExitPoint);
        exitPoint += decoBasePosition;
        exitPoint.z = exitPoint.y - 0.2f;
        GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
        yield return null;
    }
}
