/*
 * Runs the character to the action point of a snowman, then plays rounds of picking up snow and
 * putting it down, facing the snowman's center. If the snowman has melted, it is rebuilt partway
 * through the rounds. The character then returns to the entry point and the snowman is finished.
 * The round counts come from the snowman itself, not from the routine parameter.
 */
using System.Collections;
using UnityEngine;

//======================================================================================================
public class CharacterState_Decoparts_SnowMan2 : CharacterState_DecopartsBase
{
    SnowMan2 snowman;
    SnowMan2.RoutineParam param;

    public CharacterState_Decoparts_SnowMan2( Character chara, CharacterAnimeManager anime, object param, bool resume ) :
        base( chara, anime, CharacterState.Decoparts_SnowMan2 )
    {
    }

    public override void OnFinished()
    {
        // snowman is set only by DecopartsRoutine, so Finish is skipped if the state ends before
        // the routine starts.
        if( snowman != null )
        {
            snowman.Finish();
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if( snowman != null )
        {
            snowman.Finish();
        }
        return base.OnDecopartsMoving();
    }

    //-------------------------------------------------------------------------------------
    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        param = (SnowMan2.RoutineParam)param_;
        snowman = (SnowMan2)decoparts;
        snowman.m_DeltaTime = 0.0f; // この時だけは 雪だるまに向かってくるので 中の m_DeltaTime が同期しないと正常位置に行かない

        // The action point is used as given, without the part's position added as the other parts
        // do.
        GotoRunningLinerNoNormalize( param.actionPoint, false );
        yield return null;
        SetLookDirection( param.actionPoint );

        // Random.Range with ints excludes the maximum, so there are minTermCount to maxTermCount -
        // 1 rounds, each with minActionCount to maxActionCount - 1 puts. An abort request ends the
        // loops early.
        int term_count = Random.Range( snowman.minTermCount, snowman.maxTermCount );
        int term_playCount = 0;
        while( term_playCount < term_count && RequestingAbort() == false )
        {
            // 雪を拾う
            SetLookDirection( decoparts.GetCenter() );
            PlayAnimeAsync( CharaAnime.Pickup );
            yield return null;
            int action_count = Random.Range( snowman.minActionCount, snowman.maxActionCount );
            int action_playCount = 0;
            // 雪を置く
            while( action_playCount < action_count && RequestingAbort() == false )
            {
                SetLookDirection( decoparts.GetCenter() );
                PlayAnimeAsync( CharaAnime.Put );
                yield return null;
                action_playCount++;
            }
            term_playCount++;

            // term_playCount has already been increased here, so the check fires after the
            // second-to-last round. For example, with 3 rounds it fires after round 2, before the
            // last round. With a single round the check never matches, and an abort before that
            // round also skips it.
            if( snowman.m_IsMelt && term_playCount == term_count - 1 )
            {
                snowman.SnowManCreate();
            }
        }

        GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );
        yield return null;
        // Finish runs after the return trip, and it runs again from OnFinished.
        snowman.Finish();
    }
}
