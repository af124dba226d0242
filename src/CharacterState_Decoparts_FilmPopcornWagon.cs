/*
 * Sends a character to a popcorn wagon decoration, has it work there for a random time, and then
 * sends it back to the entry point. The routine caches the wagon and its RoutineParam. OnFinished
 * and OnDecopartsMoving use them to release the use mask through Finish and to restore the shadow.
 * The wagon's popcorn particles and goods animation run for the duration of the work and are
 * stopped just before the character leaves.
 */
using System.Collections;
using UnityEngine;

/// 映画祭 車
public class CharacterState_Decoparts_FilmPopcornWagon : CharacterState_DecopartsBase 
{
    /// <summary>
    /// Both fields are null until DecopartsRoutine starts. The cleanup methods check them before
    /// calling Finish.
    /// </summary>
    private FilmPopcornWagon m_Decoparts = null;
    private FilmPopcornWagon.RoutineParam m_Param = null;

    public CharacterState_Decoparts_FilmPopcornWagon(Character chara, CharacterAnimeManager anime, object param, bool resume) 
    : base(chara, anime, CharacterState.Decoparts_FilmPopcornWagon)
    {
    }

    public override void OnFinished()
    {
        // Unlike the tent state, the mask is released before base.OnFinished runs.
        if( m_Decoparts != null && m_Param != null )
        {
            m_Decoparts.Finish( m_Param.useMask );
        }

        RestoreShadow();
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if( m_Decoparts != null && m_Param != null )
        {
            // 設置フラグを解放して終わりきる
            m_Decoparts.Finish( m_Param.useMask );
        }

        RestoreShadow();
        // This method is not an iterator, so Finish and RestoreShadow run at the moment it is
        // called, before the base enumerator is ever advanced.
        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
    {
        m_Param = (FilmPopcornWagon.RoutineParam)param_;
        m_Decoparts = (FilmPopcornWagon)decoparts;

        SetLookDirection( m_Param.actionPoint );
        GotoRunningLinerNoDirection( m_Param.actionPoint, false, true, true );
        yield return null;

        SetLookDirection( m_Param.lookPoint );
        animeManager.PlayLoop( CharaAnime.Wait, false );
        WaitForSecondWithRequestingAbort( 1f );
        yield return null;

        // 一定時間作業をさせる
        if( RequestingAbort() == false )
        {
            // The float Random.Range includes both ends. A value of, say, 4.2 seconds drives both
            // the particle duration and the wait, so they end together.
            float actionTime = Random.Range( m_Param.minActionTime, m_Param.maxActionTime );
            m_Decoparts.StartPopCornParticle( actionTime );
            m_Decoparts.StartGoodsAnimation();

            // A value from 0 to 99, so each of the two work loops has a 50% chance.
            int animeRandomValue = Random.Range( 0, 100 );
            if( animeRandomValue < 50 )
            {
                animeManager.PlayLoop( CharaAnime.Turn, false );
            }
            else
            {
                animeManager.PlayLoop( CharaAnime.FastDrumNoTool, false );
            }

            WaitForSecondWithRequestingAbort( actionTime );
            yield return null;
        }

        // 片付けのアニメ
        if( RequestingAbort() == true )
        {
            PlayAnimeAsync( CharaAnime.Angry, 1, false );
            yield return null;
        }
        else
        {
            PlayAnimeAsync( CharaAnime.FarmCare, 1, false );
            yield return null;

            // たまに喜ぶ
            int randomValue = Random.Range( 0, 100 );
            if( randomValue < 50 )
            {
                // The fever particles are started and stopped around the whole Surprise, FarmCare,
                // Glad chain.
                m_Decoparts.StartPopCornFeverParticle();

                PlayAnimeAsync( CharaAnime.Surprise, 1, false );
                yield return null;

                PlayAnimeAsync( CharaAnime.FarmCare, 1, false );
                yield return null;

                PlayAnimeAsync( CharaAnime.Glad, 4, false );
                yield return null;

                m_Decoparts.StopPopCornFeverParticle();
            }
        }

        // 退去
        SetLookDirection( m_Param.entryPoint );
        yield return null;
        // Also runs on the abort path, where the particles and goods animation were never started.
        m_Decoparts.StopPopCornParticle();
        m_Decoparts.StopGoodsAnimation();
        GotoRunningLinerNoDirection( m_Param.entryPoint, false, true, true );
        yield return null;
    }
}
