/*
 * Plays a character's visit to a ChocolatePond decoration. After keeping to the entry point, the
 * character runs one of three actions by actionType: sleeping, watching fish while crouched, or
 * walking a bridge route. The bridge walk pairs two characters through Bridge1Flag and Bridge2Flag
 * on the pond. Slot 0 raises the first flag and slot 1 the second, and when both are up the
 * walkers celebrate. Each walker lowers its own flag when done. OnFinished lowers it too, so an
 * interrupted walk leaves no flag raised, before calling Finish with useFlag.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ChocolatePond : CharacterState_DecopartsBase{
    public CharacterState_Decoparts_ChocolatePond( Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base( chara, anime, CharacterState.Decoparts_ChocolatePond ) {
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // CharacterState
    public override void OnFinished() {
        RestoreShadow();
        base.OnFinished();

        if (decoparts != null && routineParam != null) {
            if(routineParam != null && routineParam != null) {
                // Only indices 0 and 1 map to a flag; other indices leave both flags as they are.
                if (routineParam.index == 0) {
                    ((ChocolatePond)decoparts).Bridge1Flag = false;
                } 
                if (routineParam.index == 1) {
                    ((ChocolatePond)decoparts).Bridge2Flag = false;
                }
            }

            ((ChocolatePond)decoparts).Finish( routineParam.useFlag);
        }
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // Overrides
    protected override IEnumerator OnDecopartsMoving() {
        RestoreShadow();
        // Resets the decoration's local scale and rotation before the base handling runs.
        if (decoparts != null) {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.identity;
        }
        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // My
    private ChocolatePond choco;
    private ChocolatePond.RoutineParam routineParam;

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        routineParam = (ChocolatePond.RoutineParam)param_;

        Vector3 fromPosition = routineParam.entryPoint;
        int index = routineParam.index;

        KeepGotoNoNormalize(fromPosition);
        yield return null;
        playing = true;

        // An unknown action type runs nothing, and playing is cleared after the next frame.
        switch (routineParam.actionType) {
        case ChocolatePond.ActionType.SleepNearbyPond:
            RunAsyncAndBlockedResume( SleepNearByPond( routineParam, resumed ) );
            break;
        case ChocolatePond.ActionType.WalkThroughBridge:
            RunAsyncAndBlockedResume( WalkThroughBridge( routineParam, index, resumed ) );
            break;
        case ChocolatePond.ActionType.WatchFishes:
            RunAsyncAndBlockedResume( WatchFishes( routineParam, resumed ) );
            break;
        }

        yield return null;
        playing = false;
    }

    //チョコの池のそばで寝るアクション
    private IEnumerator SleepNearByPond( ChocolatePond.RoutineParam param, bool resumed ){
        choco = decoparts.GetComponent<ChocolatePond>();
        KeepGotoNoNormalize( param.actionPoint );
        yield return null;

        PlayAnimeAsync( CharaAnime.SleepBegin );
        yield return null;
        animeManager.PlayLoop( CharaAnime.Sleeping );

        // The bound is drawn again on every check, so the loop stops on the first frame whose draw
        // is at or below t. The sleep therefore lasts at least minActionTime and at most about
        // maxActionTime, unless an abort ends it early.
        for (float t = 0.0f; t < Random.Range (param.minActionTime, param.maxActionTime) && !RequestingAbort(); t += Time.deltaTime) {
            yield return null;
        }

        PlayAnimeAsync( CharaAnime.SleepEnd );
        yield return null;

        GotoWalkLinerNoNormalize( param.entryPoint );
        yield return null;
    }

    //チョコの川の前後を歩くアクション
    private IEnumerator WalkThroughBridge( ChocolatePond.RoutineParam param, int index, bool resumed ){
        choco = decoparts.GetComponent<ChocolatePond>();
        KeepGotoNoNormalize (param.actionPoint);
        yield return null;

        // Slot 0 uses bridge route 0 and any other index uses route 1. Route points are
        // decoration-local and are transformed before each walk.
        Vector3[] myRoute;
        //二つあるから、index変数を使って振り分ける。
        if (param.index == 0) {
            myRoute = choco.m_BridgeRoute[0].getRoute ();
        } else {
            myRoute = choco.m_BridgeRoute[1].getRoute ();
        }

        for (int i = 0; i < myRoute.Length; i++) {
            // An abort stops before the next point, leaving the character where it last arrived.
            if (RequestingAbort()) {
                //終了時の挙動
                break;
            }
            GotoWalkLinerNoNormalize (TransformPoint(myRoute[i]));
            yield return null;

            // At the second point the walker raises its flag and waits until both flags are up or
            // 5 seconds pass.
            if (i == 1) {
                float waitTime = 0;
                if (param.index == 0) {
                    choco.Bridge1Flag = true;
                }
                if (param.index == 1) {
                    choco.Bridge2Flag = true;
                }
                //待ち時間
                while (true) {
                    waitTime += Time.deltaTime;

                   // Wait(=立ち止まった時)の待機アニメ
                    PlayLoop( CharaAnime.Wait );
                    yield return null;
                    bool clear = false;

                    // With both flags up, the walker spawns a heart at (0,2,-1) from its local
                    // position and plays Glad three times.
                    if (choco.Bridge1Flag && choco.Bridge2Flag) {
                        clear = true;
                        choco.CreateHeartEffect (character.transform.localPosition + new Vector3(0, 2, -1));
                        PlayAnimeAsync( CharaAnime.Glad );
                        yield return null;
                        PlayAnimeAsync( CharaAnime.Glad );
                        yield return null;
                        PlayAnimeAsync( CharaAnime.Glad );
                        yield return null;
                    }
                
                    //タイムアウトかクリア
                    if (clear || waitTime >= 5) {
                        // After success or timeout only this walker's own flag is lowered, and the
                        // walk continues to the remaining points.
                        if (param.index == 0) {
                            choco.Bridge1Flag = false;
                        }
                        if (param.index == 1) {
                            choco.Bridge2Flag = false;
                        }
                        break;
                    }
                }
            }
        }
    }

    private IEnumerator WatchFishes( ChocolatePond.RoutineParam param, bool resumed ){
        this.choco = decoparts.GetComponent<ChocolatePond>();
        KeepGotoNoNormalize( param.actionPoint );
        yield return null;

        // The heart appears once on arrival. The crouch loop below uses the same re-drawn bound as
        // SleepNearByPond.
        choco.CreateHeartEffect (character.transform.localPosition + new Vector3 (0, 2, -1));
        animeManager.PlayLoop( CharaAnime.Crouch );

        float time = 0.0f;
        while (!RequestingAbort() && time < Random.Range (param.minActionTime, param.maxActionTime)) {
            time += Time.deltaTime;
            yield return null;
        }

        GotoWalkLinerNoNormalize (param.entryPoint);
        yield return null;
    }

    //あまり良い名前が思い浮かばないので、このままに。
    private void InstantiateRippleBesideDrarivan(GameObject rippleeffect, Vector3 drarivanPosition){
        // Spawns two copies of the effect under the decoration, 0.5 left and right of the given
        // position, and plays the Ripple sound.
        GameObject ripple1 = (GameObject)Object.Instantiate (rippleeffect);
        GameObject ripple2 = (GameObject)Object.Instantiate (rippleeffect);
        ripple1.SetParent(decoparts.transform);
        ripple2.SetParent(decoparts.transform);
        ripple1.transform.position = drarivanPosition + new Vector3(-0.5f, 0, 0);
        ripple2.transform.position = drarivanPosition + new Vector3(0.5f, 0, 0);
        EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple );
    }
}
