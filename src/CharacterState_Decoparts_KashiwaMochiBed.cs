/*
 * Puts a character to bed in a kashiwa mochi. It runs to the start point, the bed opens, the
 * character slides in to the lay point and sleeps for a random time that can be aborted, slides
 * out to the end point, the bed closes, and the character goes back to the entry point. The mochi
 * reference is set when the routine starts; moving closes the bed and calls Finish on it, and
 * finishing calls Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_KashiwaMochiBed : CharacterState_DecopartsBase
{
    KashiwaMochiBed mochi;
    KashiwaMochiBed.RoutineParam param;

    public CharacterState_Decoparts_KashiwaMochiBed( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_KashiwaMochiBed )
	{
	}

    public override void OnFinished()
    {
        // mochi is only set in DecopartsRoutine, so a state that finishes before the routine
        // started skips this.
        if ( mochi != null )
        {
            mochi.Finish();
        }
        
        base.OnFinished();
    }


    protected override IEnumerator OnDecopartsMoving()
    { 
        if ( mochi != null )
        {
            mochi.CloseBed();
            mochi.Finish();
        }

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        param = (KashiwaMochiBed.RoutineParam)param_;
        mochi = (KashiwaMochiBed)decoparts;

        GotoRunningLinerNoNormalize (param.layStartPoint);
        yield return null;

        mochi.OpenBed();
        
        SetLookDirection( param.layPoint );
        // The slide in takes the bed's sittingTime, playing Sleeping while the character moves to
        // the lay point.
        PlayAnimeAndMoveAsync( CharaAnime.Sleeping, param.layPoint, mochi.sittingTime );
        yield return null;

        PlayLoop( CharaAnime.Sleeping );

        float layTime = Random.Range( mochi.minLayTime, mochi.maxLayTime ); 
        WaitForSecondWithRequestingAbort( layTime );
        yield return null;

        PlayAnimeAndMoveAsync( CharaAnime.Sleeping, param.layEndPoint, mochi.sittingTime );
        yield return null;

        mochi.CloseBed();
        GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint );

        mochi.Finish();
    }
}
