using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パスタ屋デコパーツ
/// </summary>
public class CharacterState_Decoparts_PastaShopDecoparts : CharacterState_DecopartsBase
{
    // /////////////////////////////////////////////////
    // private number

    // /////////////////////////////////////////////////
    // private object

    // /////////////////////////////////////////////////
    // private object

    // /////////////////////////////////////////////////
    // private variable
    private PastaShopDecoparts.RoutineParam m_RoutineParam = null;

    /// <summary>
    /// Set when the routine starts; OnFinished checks it for null because finishing can happen
    /// before that.
    /// </summary>
    private PastaShopDecoparts m_Facility = null;

    // キャラの入場地点
    private Vector3 m_EntryPosition = Vector3.zero;

    // キャラの中間地点
    private List<Vector3> m_ThreshouldPositions = new List<Vector3>();
    // キャラの座る地点
    private Vector3 m_SitPosition = Vector3.zero;

    // /////////////////////////////////////////////////
    // private function

    // /////////////////////////////////////////////////
    // public function

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="chara">Chara.</param>
    /// <param name="anime">Anime.</param>
    /// <param name="param">Parameter.</param>
    /// <param name="resume">If set to <c>true</c> resume.</param>
    public CharacterState_Decoparts_PastaShopDecoparts(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_PastaShopDecoparts)
    {
    }

    /// <summary>
    /// Ons the finished.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        // パスタ隠す
        if ( null != m_Facility ) { m_Facility.HidePasta(); }

        // 影復活
        RestoreShadow();

        if ( null != m_Facility )
        {
            m_Facility.Finish();
        }
    }

    /// <summary>
    /// Decoparts Move Routine.
    /// </summary>
    /// <param name="param_">Parameter.</param>
    /// <param name="resumed">If set to <c>true</c> resumed.</param>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_RoutineParam = (PastaShopDecoparts.RoutineParam)param_;
        m_Facility = (PastaShopDecoparts)decoparts;

        m_EntryPosition = m_RoutineParam.entryPoint;
        m_ThreshouldPositions = m_RoutineParam.threthouldPoints;
        m_SitPosition = m_RoutineParam.sitPoint;

        // If the shop cannot serve, the visitor only plays the angry animation and releases the
        // facility without sitting.
        if ( m_Facility.IsFacilityPlayable() )
        {
            // 座るコルーチン開始
            RunAsyncAndBlockedResume(_SitDown());
            yield return null;
        }
        else
        {
            // 怒り
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            m_Facility.Finish();
            yield break;
        }
    }


    /// <summary>
    /// 座るまで
    /// </summary>
    private IEnumerator _SitDown()
    {
        // とりあえず決まった２箇所へ移動
        GotoWalkLinerNoNormalize( m_EntryPosition );
        yield return null;

        // The threshold points are walked in order on the way in; the same list is reversed for
        // the way out.
        GotoWalkLinerNoNormalize( m_ThreshouldPositions.ToArray() );
        yield return null;

        //方向きめ
        SetLookDirection( m_EntryPosition );

        // 座るモーションと移動
        PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, m_SitPosition, m_Facility.m_SitTime );
        yield return null;

        // 座る
        SetPosition( m_SitPosition );

        //パスタ見せる
        m_Facility.ShowPasta();

        // 影削除
        HideShadow();

        SetLookDirection( m_Facility.transform.localPosition );

        // 座って待っている
        animeManager.PlayLoop(CharaAnime.Sit2);

        // Ends when the shop stops creating, an abort is requested, or the random sit time runs
        // out.
        float waitTime = UnityEngine.Random.Range( m_Facility.m_MinSitTime, m_Facility.m_MaxSitTime );
        float waitDeltaTime = 0;
        float waitStartTime = Time.time;

        while (!this.RequestingAbort() && ( m_Facility.GetFacilityManager().IsCreating ) && ( waitDeltaTime < waitTime ) )
        {
            // The time elapsed since sitting down is counted, including each pass's wait of about a second.
            waitDeltaTime = Time.time - waitStartTime;

            animeManager.PlayLoop( CharaAnime.Sit2 );
            WaitForSecondWithRequestingAbort(1f);
            yield return null;

            // About a 59% chance per pass of playing a short shake of 2 to 4 repeats, since
            // Random.Range with ints excludes the maximum.
            if ( 40 < UnityEngine.Random.Range( 0, 100 ) )
            {
                PlayAnimeAsync( CharaAnime.SitShake, UnityEngine.Random.Range( 2, 5 ) );
                yield return null;
            }
        }

        // Reverses the list that came from the routine parameter in place, since it is assigned
        // without copying, so the way out retraces the way in.
        m_ThreshouldPositions.Reverse();

        // パスタ隠す
        m_Facility.HidePasta();

        // 影復活
        RestoreShadow();

        // 座るモーションと移動
        SetLookDirection( m_EntryPosition );
        // Stands up toward the last threshold point walked on the way in; an empty list throws
        // here.
        PlayAnimeAndMoveAsync( CharaAnime.Situp2, m_ThreshouldPositions[ 0 ], m_Facility.m_SitTime );
        yield return null;

        // 立ち上がる
        SetPosition( m_ThreshouldPositions[ 0 ] );

        //　帰る！
        GotoWalkLinerNoNormalize( m_ThreshouldPositions.ToArray() );
        yield return null;
        // 入口
        GotoWalkLinerNoNormalize( m_EntryPosition );
        yield return null;
    }
}
