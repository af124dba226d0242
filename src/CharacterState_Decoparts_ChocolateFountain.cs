/*
 * Plays a character's visit to a ChocolateFountain decoration. The character keeps to the entry
 * point, moves to a middle point, then slides on a timed lerp to the action point while sitting
 * down. SitSide sits for a random time. Any other action sits sideways and plays up to ten idle
 * rounds. Both slide back to the middle point while standing and walk to the entry point. playing
 * is true from reaching the entry point until the slide back ends. OnFinished restores the shadow
 * and calls Finish with useFlag after the base handling.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ChocolateFountain : CharacterState_DecopartsBase{
    public CharacterState_Decoparts_ChocolateFountain( Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base( chara, anime, CharacterState.Decoparts_ChocolateFountain ) {
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // CharacterState
    public override void OnFinished() {
        RestoreShadow();
        base.OnFinished();

        if (decoparts != null && routineParam != null) {
            ((ChocolateFountain)decoparts).Finish( routineParam.useFlag);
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
    private ChocolateFountain ChocolateFountain;
    private ChocolateFountain.RoutineParam routineParam;

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        routineParam = (ChocolateFountain.RoutineParam)param_;
        this.ChocolateFountain = decoparts.GetComponent<ChocolateFountain>();

        Vector3 fromPosition = routineParam.entryPoint;
        Vector3 toPosition = routineParam.actionPoint;
        Vector3 middlePosition = routineParam.middlePoint;

        KeepGotoNoNormalize(fromPosition);
        yield return null;
        playing = true;
        switch ( routineParam.actionType ) {
        case ChocolateFountain.ActionType.SitSide:
            //Fountainに座る
            KeepGotoNoNormalize(middlePosition);
            yield return null;
            // Combines a horizontal and a vertical flag: Right when the action point lies to the
            // right, and Down when fromPosition.y is below toPosition.y+0.3. For example, from
            // (0,0) to (1,-0.2) gives Right|Down, since 0 < 0.1.
            character.Direction = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((fromPosition.y < toPosition.y+0.3f) ? Character.DIRECTION.Down : Character.DIRECTION.Up);
            animeManager.Play(CharaAnime.Sitdown2);

            {
                float t = 0.0f;
                float time = routineParam.actionTime;
                // Lerps over actionTime seconds. Vector3.Lerp clamps t/time to 1, so an
                // overshooting last frame stays at toPosition; a zero actionTime skips the loop.
                while ( t < time) {
                    t += Time.deltaTime;
                    SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
                    yield return null;
                }
            }
            //SitAnimation
            animeManager.PlayLoop(CharaAnime.Sit2);
            SetPosition( toPosition );
            

            // The sit length is random in [minSitTime, maxSitTime] and is cut short by an abort
            // request.
            WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
            yield return null;

            //座る終了
            SetLookDirection( fromPosition );
            animeManager.Play(CharaAnime.Situp2);
            
            {
                float t = 0.0f;
                // Standing up slides back over actionStartTiming, then snaps exactly to
                // middlePosition.
                float time = routineParam.actionStartTiming;
                while ( t < time) {
                    t += Time.deltaTime;
                    SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
                    yield return null;
                }
                SetPosition( middlePosition );
            }
            playing = false;
            GotoWalkLinerNoNormalize( fromPosition );
            yield return null;
            break;
        default:
            KeepGotoNoNormalize(middlePosition);
            yield return null;
            // The shadow stays hidden for the whole sideways sit, until RestoreShadow below or in
            // OnFinished.
            HideShadow();
            character.Direction = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((fromPosition.y < toPosition.y + 0.3f) ? Character.DIRECTION.Down : Character.DIRECTION.Up);
            animeManager.Play(CharaAnime.Sitdown2);

            {
                float t = 0.0f;
                float time = routineParam.actionTime;
                while (t < time ) {
                    t += Time.deltaTime;
                    SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ));
                    yield return null;
                }
                SetPosition( toPosition );
            }
            // Up to ten rounds: with 60% chance a 2.5-second SitSide loop, otherwise one
            // SitSide_ShakeHand. An abort request stops between rounds.
            for (int count = 0, limitCount = 10; count < limitCount; ++count) {
                if (RequestingAbort())
                    break;
                //遊びアニメ
                if(Random.value < 0.6f) {
                    //待機アニメ
                    float nowTime = 0f;
                    float endTime = 2.5f;
                    animeManager.PlayLoop(CharaAnime.SitSide);
                    while (nowTime < endTime) {
                        nowTime += Time.deltaTime;
                        yield return null;
                    }
                } else {
                    PlayAnimeAsync( CharaAnime.SitSide_ShakeHand );
                    yield return null;
                }
            }
            //座る終了
            SetLookDirection( fromPosition );
            animeManager.Play(CharaAnime.Situp2);

            {
                float t = 0.0f;
                float time = routineParam.actionStartTiming;
                while (t < time) {
                    t += Time.deltaTime;
                    SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
                    yield return null;
                }
                SetPosition( middlePosition );
            }

            RestoreShadow();
            playing = false;
            GotoWalkLinerNoNormalize( fromPosition );
            yield return null;
            break;
        }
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
