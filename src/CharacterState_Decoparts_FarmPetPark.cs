/*
 * Walks a character along a farm pet park route, runs one of four pet routines chosen by the
 * routine's action type, then walks the route in reverse and back to the entry point. Each routine
 * drives both the character's animations and the park's matching pet playback. m_deco, m_param and
 * m_type are filled when the routine starts, and m_type is passed to Finish in OnFinished.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FarmPetPark : CharacterState_DecopartsBase {
    private FarmPetPark						m_deco;
    private FarmPetPark.RoutineParam		m_param;
    private Vector3							m_entryPos;
    private FarmPetPark.ActionType			m_type;
    
    public CharacterState_Decoparts_FarmPetPark( Character chara, CharacterAnimeManager anime, object param, bool resume )
                                : base( chara, anime, CharacterState.Decoparts_FarmPetPark ) {
    }

    protected override IEnumerator OnDecopartsMoving() {
        // The base moving handling runs to completion first; then playing is cleared and the
        // shadow is restored.
        RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null );
        playing = false;
        animeManager.SetActiveShadow( true );
        yield return null;
    }

    public	override	void	OnFinished() {
        base.OnFinished();
        if ( decoparts != null ) {
            ((FarmPetPark)decoparts).Finish( m_type );
        }
    }

    protected	override	IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        m_deco = decoparts.GetComponent<FarmPetPark>();
        m_param = (FarmPetPark.RoutineParam)param_;
        Vector3 basePos = m_deco.transform.transform.localPosition;
        m_entryPos = basePos + m_param.entryPoint;
        m_type = m_param.type;

        foreach( Vector3 p in m_param.movePoints ) {
            GotoRunningLinerNoNormalize( basePos + p, false, 1.0f );
            yield return null;
        }
        PlayLoop( CharaAnime.Wait );
        yield return null;

        switch( m_type ) {
        case FarmPetPark.ActionType.CHICK:
            // Each action runs to completion before the return walk begins. A type with no case
            // skips straight to the return.
            RunAsyncAndBlockedResume( ChickAction(), null );
            break;

        case FarmPetPark.ActionType.DUCK:
            RunAsyncAndBlockedResume( DuckAction(), null );
            break;

        case FarmPetPark.ActionType.GOAT:
            RunAsyncAndBlockedResume( GoatAction(), null );
            break;

        case FarmPetPark.ActionType.HORSE:
            RunAsyncAndBlockedResume( HorseAction(), null );
            break;
        }
        yield return null;

        for ( int i = m_param.movePoints.Length-1;i>=0;i-- ) {
            GotoWalkLinerNoNormalize( basePos+ m_param.movePoints[i], null, 1.5f );
            yield return null;
        }

        GotoWalkLinerNoNormalize( m_entryPos, null, 1.5f );
        yield return null;
    }

    private IEnumerator ChickAction()
    {
        m_deco.PlayChick( true );
        float playTime = 20.0f;     // 再生時間
        float time = 0.0f;          // 経過時間
        // Each random 0.5 to 2 s wait is added to the total before it runs, and a cheer follows
        // only if the total is still within 20 s. For example, 19.2 + 1.5 = 20.7 waits but skips
        // the cheer, and the loop ends.
        while( time <= playTime )
        {
            float t = Random.Range( 0.5f, 2.0f );
            time += t;
            while( t > 0.0f ) {
                yield return null;
                t -= Time.deltaTime;
            }
            if ( time <= playTime ) {
                character.SetBack();
                PlayAnimeAsync( CharaAnime.GladMute2, false );
                yield return null;
                PlayLoop( CharaAnime.Wait );
            }
        }
        m_deco.PlayChick( false );
    }

    private IEnumerator DuckAction()
    {
        // Pauses for half a second before the character starts singing and the ducks start.
        float time = 0.5f;
        while( time > 0.0f )
        {
            yield return null;
            time -= Time.deltaTime;
        }
        PlayLoop(CharaAnime.Sing);
        yield return null;
        m_deco.PlayDuck( true );

        time = 20.0f;
        while( time > 0.0f )
        {
            yield return null;
            time -= Time.deltaTime;
        }
        PlayLoop( CharaAnime.Wait );            // ループで回るように.
        yield return null;
        // Holds for one more second after returning to Wait before the duck playback is turned
        // off.
        time = 1.0f;
        while( time > 0.0f ) {
            yield return null;
            time -= Time.deltaTime;
        }
        m_deco.PlayDuck( false );
    }

    /// <summary>
    /// ヤギのアクション
    /// </summary>
    private IEnumerator GoatAction()
    {
        float playTime = 20.0f;
        float time = 0.0f;
        // Same timing pattern as the chick routine with 1 to 3 s waits. Each cheer restarts the
        // goat through PlayGoat(true), and StopGoatJump ends it after the last one.
        while( time <= playTime )
        {
            float t = Random.Range( 1.0f, 3.0f );
            time += t;
            while( t > 0.0f ) {
                yield return null;
                t -= Time.deltaTime;
            }
            if ( time <= playTime ) {
                character.SetFront();
                PlayAnimeAsync( CharaAnime.GladMute2, false );
                yield return null;
                m_deco.PlayGoat( true );
                PlayLoop( CharaAnime.Wait );
            }
        }
        m_deco.StopGoatJump();
    }

    private IEnumerator HorseAction()
    {
        Vector3 basePos = m_deco.transform.transform.localPosition;
        Vector3[] horsePoint = m_param.subPoints;
        float timer;
        // For each sub point, the character walks there, faces back toward the side given by the
        // park's turn, paints for 1.5 s, and then triggers the horse playback for that index.
        for( int i = 0; i < horsePoint.Length; i++ )
        {
            GotoWalkLinerNoNormalize( basePos + horsePoint[i], null, 1.5f );
            yield return null;
            character.SetBack();
            character.SetLeftOrRight( m_deco.IsTurned() );
            PlayLoop( CharaAnime.Wait );
            yield return null;
            PlayAnimeAsync( CharaAnime.PaintNonBlush );

            timer = 1.5f;
            while( timer > 0.0f ) {
                yield return null;
                timer -= Time.deltaTime;
            }
            m_deco.PlayHorse( i, 3 );
        }
        // Ends at the last move point so the reverse walk in DecopartsRoutine starts from its
        // usual place.
        GotoWalkLinerNoNormalize( basePos + m_param.movePoints[ m_param.movePoints.Length-1 ], null, 1.5f );
        yield return null;
        PlayAnimeAsync( CharaAnime.FarmCare );
        yield return null;
        // Range(0, 256) < 128 is an even chance of a five-second nap.
        if( UnityEngine.Random.Range( 0, 256 ) < 128 )
        {
            PlayAnimeAsync( CharaAnime.SleepBegin, false );
            yield return null;
            animeManager.PlayLoop( CharaAnime.Sleeping, false );
            timer = 5.0f;
            while( timer > 0.0f ) {
                yield return null;
                timer -= Time.deltaTime;
            }
            PlayAnimeAsync( CharaAnime.SleepEnd );
            yield return null;
        }
    }
}
