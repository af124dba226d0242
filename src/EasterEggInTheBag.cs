/*
 * Runs a bag decoration that holds one character at a time even though it has several routes.
 * IsUsable picks route 0 or 1 at random and rejects the character if that route's entry is out of
 * range. Otherwise it marks every route busy and returns the turned entry, action and exit points
 * with the sleep time range; Finish frees them all again. isEntry keeps one flag per route, filled
 * in Awake to match actionRoute.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 袋の中。
/// </summary>
public class EasterEggInTheBag : DecopartsManager
{
    [System.Serializable]
    public class ActionRoute
    {
        // 入る座標
        public Vector3 entryPoint;

        // アクション座標
        public List< Vector3 > actionPoint;

        // 出口座標
        public Vector3 exitPoint;
    }

    /// <summary>
    /// ルーチンのパラメータ。
    /// </summary>
    public class RoutineParam
    {
        // 入口のインデックス
        public int entryIndex;

        public Vector3 entryPoint; // 入る座標
        public List< Vector3 > actionPoint; // アクション座標
        public Vector3 exitPoint; // 出口座標

        public float sleepMaxTime;

        public float sleepMinTime;
    }

    public enum ActionType
    {
        SLEEP,

        END
    }

	public float m_SleepMinTime = 10f;

	public float m_SleepMaxTime = 20f;

    [ SerializeField ]
    List< ActionRoute > actionRoute;

    /// <summary>
    /// Filled in Awake with one false per route; IsBusyByEntryPoint indexes it directly.
    /// </summary>
    List< bool > isEntry = new List< bool >();

    // 使っている場所の数
    private int enteringCount = 0;

    // Kyubiのstateを定義.
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_EasterEggInTheBag;

    /// <summary>
    /// 入場ポイントを返す。
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        List< Vector3 > list = new List<Vector3>();

        foreach( ActionRoute route in actionRoute )
        {
            list.Add( route.entryPoint );
        }

        return RevisionTurn( list.ToArray() );
    }

    // 2014.09.02 追加
    //使用中かどうか。
    public override bool IsBusy()
    {
        return enteringCount > 0;
    }

    // 2014.09.02 追加
    //全部使用中かどうか。
    public override bool IsAllBusy()
    {
        // IsUsable sets the count straight to actionRoute.Count, so one user already makes the bag
        // full.
        return enteringCount >= actionRoute.Count;
    }

    // 2014.09.02 追加
    //入口を使用しているかどうか。
    public override bool IsBusyByEntryPoint( int entryPointIndex)
    {
       return isEntry[ entryPointIndex ];
    }

    /// <summary>
    /// 終了。
    /// </summary>
    public void Finish()
    {
        // Both overloads clear every route; the index argument is not read.
        enteringCount = 0;
        for ( int i = 0; i < actionRoute.Count; i++ )
        {
            isEntry[ i ] = false;
        }
    }
    public void Finish(int index)
    {
        enteringCount = 0;
        for ( int i = 0; i < actionRoute.Count; i++ )
        {
            isEntry[ i ] = false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        enteringCount = 0;
        for ( int i = 0; i < actionRoute.Count; i++ )
        {
            isEntry.Add( false );
        }
    }

    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        //誰か使っていたら
        if( IsBusy() )
        {
            //終わり
            return null;
        }

        // キャラクターからみた相対位置
        Vector3 rel_pos = chara.transform.localPosition - this.transform.localPosition;

        // どっちの入口から入ろうかな
        int entryRouteIndex = Random.Range( 0, 2 );
        // The int overload of Random.Range excludes 2, so the index is 0 or 1, and actionRoute
        // needs at least two routes.
        if ( entryRouteIndex != 0 )
        {
            entryRouteIndex = 1;
        }

        // 入口座標を取得
        Vector3 entryPoint = GetEntryPoints()[ entryRouteIndex ];
        List< Vector3 > actionPoint = actionRoute[ entryRouteIndex ].actionPoint;
        Vector3 exitPoint = actionRoute[ entryRouteIndex ].exitPoint;


        // Only the chosen route's entry is tested; if it is too far, the call fails instead of
        // trying the other route.
        if( ( entryPoint - rel_pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
        {
            // この場所は使えません
            return null;
        }

        // 使用している場所の数を最大にする
        enteringCount = actionRoute.Count;

        // 使用中フラグをたてる
        for ( int i = 0; i < actionRoute.Count; i++ ) {
            isEntry[ i ] = true;
        }

        // パラメータ
        EasterEggInTheBag.RoutineParam param = new RoutineParam();
        param.entryIndex = entryRouteIndex;
        param.entryPoint = entryPoint;

        // アクション座標
        List< Vector3 > action_global_points = new List< Vector3 >( );
        // Each action point is turned separately, so the list follows the current facing.
        for ( int i = 0; i < actionPoint.Count; i++ ) {
            action_global_points.Add( RevisionTurn( actionPoint[ i ] ) );
        }
        param.actionPoint = action_global_points;

        Vector3 exit_global_points = RevisionTurn( exitPoint );
        param.exitPoint = exit_global_points;

        param.sleepMaxTime = m_SleepMaxTime;
        param.sleepMinTime = m_SleepMinTime;

        return CreateParam( changeState, param );
    }

    /// <summary>
    /// アニメーションを再生しているかどうか
    /// </summary>
    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }
}
