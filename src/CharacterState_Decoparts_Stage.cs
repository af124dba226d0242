/*
 * Runs one audience member at a stage decoration. DecopartsRoutine asks the Stage for a visitor
 * slot, shows anger and calls QuitCurrentState when none is returned, then loops: walk to the seat
 * the stage reports, and once seated either play a reaction queued by Action() before its
 * deadline, clap while a performer is entering, or cheer on a random timer during a performance.
 * The loop ends on an abort request, a performer abort or Quit(), after which the character may
 * sulk and _Exit walks it to the nearest of three exit lines. OnFinished hands the visitor slot
 * back.
 */
using UnityEngine;
using EL;
using System.Collections;
using System.Collections.Generic;
using ObjectModel;

//臨時ライブ会場にいるチャラの状態
public class CharacterState_Decoparts_Stage : CharacterState_DecopartsBase
{
    Stage stage;
    Stage.RoutineParam param;
    Stage.Visitor visitor;
    /// <summary>
    /// Reaction queued by Action(); the routine consumes it the next time the character is seated
    /// and resets it to None.
    /// </summary>
    Stage.VisitorAction action;
    /// <summary>
    /// Deadline for action in GameController time; a queued action found after this time is cleared
    /// without playing.
    /// </summary>
    long period;
    bool quit;

    public CharacterState_Decoparts_Stage(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Stage)
    {
    }

    /// <summary>
    /// playing is cleared first, and the visitor slot is returned only when both stage and visitor
    /// exist, so a state that ended early or found no free seat releases nothing.
    /// </summary>
    public override void OnFinished()
    {
        //家具を置いてから抜けた場合、ベンチと色が被るのでここで固有アニメを強制終了
        playing = false;

        if (stage != null && visitor != null)
        {
            stage.ReleaseVisitor(visitor);
        }

        SetNormalizePosition();

        base.OnFinished();
    }
    
    /// <summary>
    /// Passing -1, the default, takes the deadline from GameController.GetAfterTime(0.5f); a later
    /// call overwrites a reaction that hasn't played yet.
    /// </summary>
    public void Action(Stage.VisitorAction action_, long period_ = -1)
    {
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
        stage = (Stage)decoparts;
        param = (Stage.RoutineParam)param_;

        //観客になろうとしたが満席だった場合

        visitor = stage.AssignVisitor(character, this);
        if(visitor == null)
        {
            PlayAnimeAsync(CharaAnime.Angry, false);
            yield return null;

            QuitCurrentState();
            yield return null;
        }

        //ステージ上の演者が歌うタイミングでキャラが反応するためのインターバル
        float actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);

        playing = true;

		while (!RequestingAbort() && !stage.IsPerformerAbort() && !quit)
		{
            Vector3 target = stage.GetVisitorPosition(visitor);
            // Seated means within about 0.032 units of the seat (squared distance under 0.001);
            // farther away, the else branch walks there first.
            if ((target - GetPosition()).sqrMagnitude < 0.001f)
            {
                //席に着いている
                if (action != Stage.VisitorAction.None)
                {
                    //歌う演者から怒られた or 失恋させてしまった
                    if (GameController.GetNowTime() < period)
                    {
                        // The reaction plays only while GetNowTime() is before period; either way
                        // action is reset to None below, so a stale reaction is dropped rather
                        // than replayed.
                        RunAsyncAndBlockedResume(_Action());
                        yield return null;
                    }
                    action = Stage.VisitorAction.None;
                }
                else if (stage.EntryPerformer)
                {
                    //演目に登場

                    //歓声
                    stage.PlayCheerSE();

                    //拍手
                    PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(1, 4), false);
                    yield return null;

                    //ちょっとしたインターバルをおいて、他のキャラの拍手とが必ずシンクロしてしまわないようにする
                    WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), true);
                    yield return null;
                }
                else
                {
                    // The countdown only advances while seated with nothing queued and no
                    // performer entering. Outside a performance it keeps falling below zero, so
                    // the first pass after NowPerformance turns true cheers at once, and the
                    // interval is then rerolled between the stage's min and max.
                    actionInterval -= Time.deltaTime;
                    if (stage.NowPerformance && actionInterval < 0.0f)
                    {
                        actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
                        //演者が歌うタイミングで喜ぶ
                        
                        PlayAnimeAsync(CharaAnime.GladMute2, false);
                        yield return null;

                        PlayLoop(CharaAnime.Wait);
                    }
                }
                
                //ちょっとしたインターバルをおいて、他のキャラのアクションとが必ずシンクロしてしまわないようにする
                WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f));
                yield return null;
            }
            else
            {
                //まだ席に着いていないので近づいていく。
                GotoRunningLinerNoNormalize(target, false);
                yield return null;


                SetLookDirection(stage.GetLookPoint());
                animeManager.PlayLoop(CharaAnime.Wait, false);
            }
        }

        playing = false;

        // From a roll of 0 to 99: below 80 (80%) plays heartbroken eight times, 80 to 89 (10%)
        // plays angry, 90 to 99 (10%) plays nothing.
        if(stage.IsPerformerAbort())
        {
            //脅かしてごめんよ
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
			case Stage.VisitorAction.Glad:
                //成功
				PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(2, 4), false);
				yield return null;
				break;
			case Stage.VisitorAction.AngryOrHeartBroken:
				//べそかき
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
				break;
		}

		PlayLoop(CharaAnime.Wait);
    }

    /// <summary>
    /// Works in the stage's own 2D frame: the offset from the stage base goes through RevisionTurn,
    /// the closest in-range line point is chosen, and that point goes back through RevisionTurn
    /// plus the base position.
    /// </summary>
    IEnumerator _Exit()
    {
        Vector3 decoBasePosition = decoparts.transform.localPosition;

        Vector2 charaPosition = stage.RevisionTurn(GetPosition() - decoBasePosition);

        //ステージを南向きに移動した後の直線の式
        Vector2[] d =
        {
            new Vector2(0.5f, 1.0f),
            new Vector2(0.5f, -1.0f),
            new Vector2(0.5f, 1.0f)
        };

        //ベクトルｄと内積をとり、原点を調整するための値
        float[] t =
        {
            0.0f,
            0.0f,
            -6.0f
        };

        //移動時のキャラの有効ライン (detaの  最小 <= dot <= 最大 を満たした地点が移動範囲内になる）
        float eps = 0.001f;

        float[,] limit =
        {
            { 0.0f - eps, 2.5f + eps },
            { -6.0f - eps, 0.0f + eps },
            { -6.0f - eps, -4.5f + eps }
        };

        //ステージを南向きに移動した後の直線の式
        float[,] c =
        {
            { 0.5f, 0.0f },
            { -0.5f, 0.0f },
            { 0.5f, 6.0f }
        };

        //直線をもとめ、座標の距離が一番近い線の移動時の地点の座標を求める
        Vector2 nearExitPoint = Vector3.zero;

        // Starts at float.MaxValue so the first line in range is taken; if no line is in range,
        // nearExitPoint stays zero.
        float distance = float.MaxValue;

        for (int i = 0; i < d.Length; ++i)
        {
            float delta = Vector2.Dot(d[i], charaPosition) + t[i];
            if (delta < limit[i, 0] || limit[i, 1] < delta)
            {
                continue;
            }

            float y = c[i, 0] * delta + c[i, 1];
            var p = new Vector2(delta, y);

            float newDistance = (p - charaPosition).sqrMagnitude;
            // Only strictly larger distances are skipped, so on a tie the later line wins.
            if (newDistance > distance)
                continue;

            nearExitPoint = p;
            distance = newDistance;
        }

        Vector3 exitPoint = (Vector3)stage.RevisionTurn(nearExitPoint);
        exitPoint = exitPoint + decoBasePosition;

        exitPoint.z = exitPoint.y - 0.2f;

        GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
        yield return null;
    }
}
