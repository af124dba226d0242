/*
 * Makes a character a spectator at an ice-stage decoration. DecopartsRoutine claims a visitor slot
 * and keeps the character at the slot's position, reacting to the performance. An abort request, a
 * performer abort or Quit ends that loop, and the character then runs to the nearest exit point.
 * Action and Quit are called from outside to queue a timed reaction or end the watch; they store
 * their requests in fields that the loop polls on each pass. OnFinished hands the slot back with
 * ReleaseVisitor.
 */
using System;
using System.Collections;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_IceStage : CharacterState_DecopartsBase
{
    IceStage IceStage;

    IceStage.RoutineParam param;

    IceStage.Visitor visitor;

    IceStage.VisitorAction action;

    /// <summary>
    /// Deadline compared with GameController.GetNowTime(); a queued action that has not run before
    /// it is dropped.
    /// </summary>
    long period;

    /// <summary>
    /// Set by Quit and checked by the watch loop; nothing here clears it.
    /// </summary>
    bool quit;

    public CharacterState_Decoparts_IceStage(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_IceStage)
    {
    }

    public override void OnFinished()
    {
        this.playing = false;
        if (this.IceStage != null && this.visitor != null)
        {
            this.IceStage.ReleaseVisitor(this.visitor);
        }

        this.SetNormalizePosition();
        base.OnFinished();
    }

    public void Action(IceStage.VisitorAction action_, long period_ = -1L)
    {
        // -1 means no deadline was given, so one is taken from GameController.GetAfterTime(0.5f).
        if (period_ == -1L)
        {
            period_ = GameController.GetAfterTime(0.5f);
        }

        this.action = action_;
        this.period = period_;
    }

    Vector3 _TransformPoint(Vector3 p)
    {
        return this.IceStage.TransformPoint(p);
    }

    public void Quit()
    {
        this.quit = true;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.IceStage = (IceStage)this.decoparts;
        this.param = (IceStage.RoutineParam)param_;
        // Null when no slot is available; the character then plays Angry and quits the state.
        this.visitor = this.IceStage.AssignVisitor(this.character, this);
        if (this.visitor == null)
        {
            this.PlayAnimeAsync(CharaAnime.Angry, false);
            yield return null;
            this.QuitCurrentState();
            yield return null;
        }

        // Countdown to the next idle cheer, drawn again between the decoration's min and max
        // visitor action intervals each time it fires.
        float actionInterval = UnityEngine.Random.Range(this.IceStage.minVisitorActionInterval, this.IceStage.maxVisitorActionInterval);
        this.playing = true;
        while (!this.RequestingAbort() && !this.IceStage.IsPerformerAbort() && !this.quit)
        {
            Vector3 target = this.IceStage.GetVisitorPosition(this.visitor);
            // Within about 0.03 units of the slot (squared distance below 0.001) the character
            // counts as arrived and reacts; otherwise it runs there first.
            if ((target - this.GetPosition()).sqrMagnitude < 0.001f)
            {
                if (this.action != IceStage.VisitorAction.None)
                {
                    if (GameController.GetNowTime() < this.period)
                    {
                        this.RunAsyncAndBlockedResume(this._Action(), null);
                        yield return null;
                    }

                    // The queued action is cleared whether or not it ran.
                    this.action = IceStage.VisitorAction.None;
                }
                else if (this.IceStage.EntryPerformer)
                {
                    this.IceStage.PlayCheerSE();
                    this.PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(1, 4), false);
                    yield return null;
                    this.WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), true);
                    yield return null;
                }
                else
                {
                    // The countdown only advances while the character is idle at its slot, and it
                    // fires only during a performance.
                    actionInterval -= Time.deltaTime;
                    if (this.IceStage.NowPerformance && actionInterval < 0f)
                    {
                        actionInterval = UnityEngine.Random.Range(this.IceStage.minVisitorActionInterval, this.IceStage.maxVisitorActionInterval);
                        this.PlayAnimeAsync(CharaAnime.GladMute2, false);
                        yield return null;
                        this.PlayLoop(CharaAnime.Wait);
                    }
                }

                this.WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), false);
                yield return null;
            }
            else
            {
                this.GotoRunningLinerNoNormalize(target, false, 1f, false);
                yield return null;
                this.SetLookDirection(this.IceStage.GetLookPoint());
                this.animeManager.PlayLoop(CharaAnime.Wait, false);
            }
        }

        this.playing = false;
        if (this.IceStage.IsPerformerAbort())
        {
            // r is 0..99: 80% Heartbroken, 10% Angry and 10% no reaction before leaving.
            int r = UnityEngine.Random.Range(0, 100);
            if (r < 80)
            {
                this.PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);
                yield return null;
            }
            else if (r < 90)
            {
                this.PlayAnimeAsync(CharaAnime.Angry, false);
                yield return null;
            }
        }

        this.RunAsyncAndBlockedResume(this._Exit(), null);
        yield return null;
        yield break;
    }

    IEnumerator _Action()
    {
        switch (this.action)
        {
            case IceStage.VisitorAction.Glad:
                this.PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4), false);
                yield return null;
                break;
            case IceStage.VisitorAction.AngryOrHeartBroken:
                this.PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
                break;
        }

        this.PlayLoop(CharaAnime.Wait);
        yield break;
    }

    IEnumerator _Exit()
    {
        Vector3 decoBasePosition = this.decoparts.transform.localPosition;
        // Takes the position relative to the decoration base and passes it through RevisionTurn
        // into the frame where the exit lines below are defined.
        Vector2 charaPosition = this.IceStage.RevisionTurn(this.GetPosition() - decoBasePosition);
        // Three exit lines. For line i, x = d[i]·p + t[i], accepted only within limit[i], and the
        // candidate exit point is (x, c[i][0]·x + c[i][1]).
        Vector2[] d = new Vector2[]
        {
            new Vector2(0.5f, 1f),
            new Vector2(0.5f, -1f),
            new Vector2(0.5f, 1f)
        };
        float[] t = new float[]
        {
            0f,
            0f,
            -6f
        };
        float eps = 0.001f;
        float[][] limit = new float[][]
        {
            new float[]
            {
                0f - eps,
                2.5f + eps
            },
            new float[]
            {
                -6f - eps,
                0f + eps
            },
            new float[]
            {
                -6f - eps,
                -4.5f + eps
            }
        };
        float[][] c = new float[][]
        {
            new float[]
            {
                0.5f,
                0f
            },
            new float[]
            {
                -0.5f,
                0f
            },
            new float[]
            {
                0.5f,
                6f
            }
        };
        Vector2 nearExitPoint = Vector3.zero;
        float distance = float.MaxValue;
        for (int i = 0; i < d.Length; i++)
        {
            float x = Vector2.Dot(d[i], charaPosition) + t[i];
            if (x < limit[i][0] || limit[i][1] < x)
            {
                continue;
            }

            float y = c[i][0] * x + c[i][1];
            Vector2 p = new Vector2(x, y);
            float newDistance = (p - charaPosition).sqrMagnitude;
            // Using <= lets a later line win a tie. If no line is in range, nearExitPoint stays
            // the zero vector.
            if (newDistance <= distance)
            {
                nearExitPoint = p;
                distance = newDistance;
            }
        }

        Vector3 exitPoint = this.IceStage.RevisionTurn(nearExitPoint);
        exitPoint += decoBasePosition;
        // z is set from y minus 0.2 before the run or walk to the exit.
        exitPoint.z = exitPoint.y - 0.2f;
        this.GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
        yield return null;
        yield break;
    }
}
