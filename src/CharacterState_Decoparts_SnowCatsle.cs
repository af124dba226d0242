/*
 * Walks the character to the action point of a snow castle part, then plays one of two activities.
 * When fixedFlag is set it repeats pickup and put animations for random counts; otherwise it
 * crouches or sleeps for a random time. Afterwards it walks back to the entry point.
 * DecopartsRoutine stores the parameter and the castle in fields, and OnFinished and
 * OnDecopartsMoving call Finish with the parameter's useMask only once those fields are set.
 */
using System.Collections;
using UnityEngine;

//======================================================================================================
public class CharacterState_Decoparts_SnowCatsle : CharacterState_DecopartsBase
{
    SnowCatsle snowCatsle;
    SnowCatsle.RoutineParam param;

    public CharacterState_Decoparts_SnowCatsle( Character chara, CharacterAnimeManager anime, object param, bool resume ) :
        base( chara, anime, CharacterState.Decoparts_SnowCatsle )
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // param stays null until DecopartsRoutine has run, so Finish is skipped if the state ends
        // before the routine starts.
        if( decoparts != null && param != null )
        {
            ((SnowCatsle)decoparts).Finish( param.useMask );
        }
    }

    //-------------------------------------------------------------------------------------
    protected override IEnumerator OnDecopartsMoving()
    {
        if( snowCatsle != null && param != null )
        {
            snowCatsle.Finish( param.useMask );
        }
        // The castle is finished before the base moving routine is returned, so a moved part does
        // not keep its in-use state.
        return base.OnDecopartsMoving();
    }

    //-------------------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
    {
        param = (SnowCatsle.RoutineParam)_param;
        snowCatsle = (SnowCatsle)decoparts;
        // The entry and action points are offsets from the part's local position.
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + param.entryPoint;
        Vector3 actionPosition = basePosition + param.actionPoint;

        // 目的地へ移動開始
        character.SetFront();
        SetDirection( false );
        GotoWalkLinerNoNormalize( actionPosition );
        yield return null;

        int random = param.sleepPro;
        if( param.fixedFlag )
        {
            // Random.Range with ints excludes the maximum, so there are minTermCount to
            // maxTermCount - 1 pickup rounds, and each round has minActionCount to maxActionCount
            // - 1 puts. An abort request stops both loops.
            int count = Random.Range( param.minTermCount, param.maxTermCount );
            for( int playCount = 0;
                playCount < count && RequestingAbort() == false;
                playCount++ )
            {
                // かまくらを拾う
                SetLookDirection( decoparts.GetCenter() );
                PlayAnimeAsync( CharaAnime.Pickup );
                yield return null;

                int actionCount = Random.Range( param.minActionCount, param.maxActionCount );
                for( int i = 0;
                    i < actionCount && RequestingAbort() == false;
                    i++ )
                {
                    // かまくらを置く
                    SetLookDirection( decoparts.GetCenter() );
                    PlayAnimeAsync( CharaAnime.Put );
                    yield return null;
                }
            }
        }
        else
        {
            // Random.Range(0, 100) gives 0 to 99, and the character crouches only when the roll is
            // greater than sleepPro. For example, with sleepPro at 30, rolls 31 to 99 crouch (69
            // percent) and rolls 0 to 30 sleep (31 percent).
            if( Random.Range( 0, 100 ) > random )
            {
                // うずくまる
                animeManager.PlayLoop( CharaAnime.Crouch );
                WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime ) ); // 一定秒待つ
                yield return null;

            }
            else
            {
                // 寝る
                SetLookDirectionLR( decoparts.transform.localPosition );
                PlayAnimeAsync( CharaAnime.SleepBegin );
                yield return null;

                animeManager.PlayLoop( CharaAnime.SleepingOpenEye );
                WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime ) ); // 一定秒待つ
                yield return null;

            }


        }

        // 元の位置に戻る
        GotoWalkLiner( entryPosition );
        yield return null;
    }
}
