/*
 * Runs a group show in which up to m_MaxEnteringCount characters enter through one shared entry
 * point, each taking the next RoutineParam slot in order. IsUsable gives each character a deep
 * copy of its slot's forward and reverse routes converted to world coordinates, plus its own sit
 * point, and counts the entry. Finish and KillPlay release slots and reset the shared timer and
 * route list. During the show, characters register routes through SetCurrentLastRoute and poll
 * GetLastRouteAction, which either waits for an acting route in a full group or runs a shared time
 * limit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スポーツデコパーツ：会場（入場口位置および座標用）
/// </summary>
public class SportsAuditorium : DecopartsManager
{

    /// <summary>
    /// ルートの情報を格納したクラス
    /// </summary>
    [System.Serializable]
    public class Route : System.ICloneable
    {
        public Vector3 point;
        public ActionType actionType;
        public bool action;
        public bool end;
        public bool eventHandleInitialize; //ルートにパスがSetされたか判別する初期化フラグ

        //キャラの移動速度調整　デフォルトはnormal
        public float runningSpeed = 1.0f;
        /// <summary>
        /// Every field of Route is a value type, so a member-wise copy is enough to make the clone
        /// independent.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone();
        }
    }

    /// <summary>
    /// 演出パラメータ
    /// </summary>
    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        public Route[] routes;
        public Route[] reverse; //リバースルート追加
        public Vector3 entryPoint;
        public Vector3 sitPoint; //85地点の移動地点
        public bool used;
        public int index;
        public int useFlag;
        public float interval = 0.2f;

        private static Route[] RoutesClone(Route[] routes)
        {
            var newRoutes = new Route[routes.Length];
            for(var i = 0; i < newRoutes.Length; i++)
            {
                newRoutes[i] = (Route)routes[i].Clone();
            }
            return newRoutes;
        }
        public object Clone()
        {
            // The member-wise copy shares the route arrays, so both arrays are rebuilt element by
            // element. IsUsable rewrites points in the copy; without this, the stored template
            // would be converted again on every entry.
            var clonedRoutineParam = (RoutineParam)this.MemberwiseClone();
            clonedRoutineParam.routes = RoutesClone(this.routes);
            clonedRoutineParam.reverse = RoutesClone(this.reverse);
            return clonedRoutineParam;
        }

    }

    [SerializeField]
    public enum ActionType
    {
        RUN, //陸上での移動用
        JUMP,//ジャンプ85→078移動用
        WAIT,//85着地後にムーヴァブルが終了するまで待機させるアクション、移動地点ではない
    }

    public bool Playing { get; set; }

    /// <summary>
    /// エントリーポイント配列取得
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// 使われている
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        // Any slot bit set in used counts as busy.
        return (used != 0);
    }

    public override bool IsAllBusy()
    {
        // Full once the entering count reaches the maximum (8 by default), or whenever Playing is
        // set, whatever the count.
        return m_EnteringCount >= m_MaxEnteringCount || Playing;
    }

    public override bool IsPlayingAnimation()
    {
        return (simultaneousUse) ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            // With simultaneous use each entry index has its own bit; otherwise any use blocks
            // every index.
            return ((1 << entryPointIndex & used) != 0);
        }
        else
        {
            return (used != 0);
        }
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    /// <param name="useFlag">処理に使われたフラグ</param>
    /// <param name="pIndex">使っている場所のインデックス</param>
    public void Finish(int useFlag, int pIndex)
    {

        // Releases one entry. The count is decremented but never below zero, and Playing drops
        // only when the last entry leaves. The shared timer and route list are reset for everyone
        // still inside.
        used &= ~useFlag;
        m_EnteringCount--;
        if (m_EnteringCount < 0)
        {
            m_EnteringCount = 0;
        }
        if (m_EnteringCount == 0)
        {
            Playing = false;
        }
        limitTime = 0;
        m_currentRoutes.Clear();
        m_param[pIndex].used = false;
    }

    /// <summary>
    /// 演出完全終了(外部からのアクセス用)
    /// </summary>
    public void KillPlay()
    {
        // Resets every counter and slot at once, so the show can be stopped from outside without
        // one Finish per character.
        used = 0;
        m_EnteringCount = 0;
        limitTime = 0;
        Playing = false;
        m_currentRoutes.Clear();
        for (int i = 0; i < m_param.Length; ++i)
        {
            m_param[i].used = false;
        }
    }


    /// <summary>
    /// 初期化
    /// </summary>
    new void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
        used = 0;
        limitTime = 0;
        Playing = false;
        m_currentRoutes = new List<Route>();
    }


    /// <summary>
    /// ルート情報の座標をワールドに変換する
    /// </summary>
    private void _NormalizeRoutes(Route[] routes)
    {
        for (int j = 0; j < routes.Length; j++)
        {
            // Overwrites the points in place, so callers pass the cloned arrays, never the
            // serialized m_param routes.
            routes[j].point = TransformPoint(routes[j].point);
        }
    }

    public void SetCurrentLastRoute(Route route, int index)
    {
        // Appends whatever the index. GetLastRouteAction scans this list, and Finish and KillPlay
        // empty it.
        m_currentRoutes.Add(route);
    }


    public bool GetLastRouteAction()
    {

        // With a full group, returns true as soon as a listed route has action set, and false if a
        // null entry comes first or no route acts. With fewer entrants, the shared time limit
        // decides instead.
        if (m_currentRoutes.Count == m_MaxEnteringCount)
        {
            for (int i = 0; i < m_currentRoutes.Count; i++)
            {

                if (m_currentRoutes[i] == null)
                {
                    return false;
                }

                if (m_currentRoutes[i].action)
                {
                    return true;
                }
            }
        }
        else //1体だけ動かす時（集会所にソロでいる時）8匹集まっていない限り演出のリミットを動かす。
        {
            return _GetLimitTimer();
        }
        return false;
    }

    private bool _GetLimitTimer()
    {
        // The loop body returns on its first pass, so each call adds one step of deltaTime divided
        // by the number of current routes. With one route and m_LimitTime 10, the result turns
        // true after about 10 s of per-frame calls; with two routes, each call adds half a frame's
        // time.
        while (limitTime < m_LimitTime)
        {
            limitTime += Time.deltaTime / m_currentRoutes.Count;
            return false;
        }
        return true;
    }

    public float GetPlayTime()
    {

        // Float Random.Range, so any value from 10 to 30 s.
        return Random.Range(minActionTime, maxActionTime);

    }

    protected override Param IsUsable(Character chara)
    {
        //全員入ったかの確認
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
        
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        for (int pIndex = 0; pIndex < m_param.Length; pIndex++)
        {
            int useFlag = 1 << pIndex;
            // Every m_param access here uses m_EntryingCount rather than pIndex. A character that
            // is too far from the entry point, or that arrives while that slot is still marked
            // used, is rejected at once instead of being tried against later slots.
            if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR
                || m_param[m_EnteringCount].used) { return null; }

            //bitを立てても良いかを確認して、可能な場合自分を表すフラグを立てます。
            //自分の場所を表すフラグ
            if ((useFlag & used) == 0)
            {

                m_param[m_EnteringCount].used = true;
                //再生時間をランダム化

                m_PlayTime = Random.Range(minActionTime, maxActionTime);
                // Integer Random.Range excludes the maximum, so the count is 5 to 9 with the
                // defaults. Both values are shared fields that each new entrant overwrites.
                m_AnimationCount = Random.Range(minActionCount, maxActionCount);

                //通常時とリバースを座標変換して、ワールドに変換。
                RoutineParam parms = (RoutineParam)m_param[m_EnteringCount].Clone();

                _NormalizeRoutes(parms.routes);
                _NormalizeRoutes(parms.reverse);

                //入場口と、座る位置を変換して、ワールドに変換。
                parms.entryPoint = TransformPoint(m_EntryPoint);
                // m_SitPoints needs at least as many entries as there are slots that can be
                // filled.
                parms.sitPoint = TransformPoint(m_SitPoints[m_EnteringCount]);

                //バグろうが死なないようにindex保存
                parms.index = m_EnteringCount;
                parms.useFlag = useFlag;
                // The count doubles as the index of the next slot to hand out.
                m_EnteringCount++;
                //実行分を呼び出しに渡す。
                return CreateParam(currentState, parms);
            }
        }

        return null;
    }

    #region Attribute

    [SerializeField]
    private CharacterState currentState = CharacterState.Decoparts_SportsAuditorium;

    [SerializeField]
    public Vector3 m_EntryPoint; //入地点
    [SerializeField]
    public Vector3 m_BaseOffset = new Vector3(0.0f, 0.0f, 0.012f);//起動地点オフセット

    [SerializeField]
    public Vector3[] m_SitPoints;

    [SerializeField]
    private int m_MaxEnteringCount = 8;

    [SerializeField]
    public Vector3 m_JumpOffset;

    [SerializeField]
    public Vector3 m_SitOffset;
    [SerializeField]
    public float m_JumpSpeed = 7.2f;

    [SerializeField]
    public float m_WaitTimeOnTop = 0.5f;

    [SerializeField]
    public float m_PlayTime;

    [SerializeField]
    public float m_LimitTime = 10f;

    [SerializeField]
    private bool simultaneousUse;

    [SerializeField]
    private float sitPercent = 90f;

    [SerializeField]
    public int m_AnimationCount;

    [SerializeField]
    public float m_AnimationInterval = 2.0f;

    [SerializeField]
    private int minActionCount = 5;

    [SerializeField]
    private int maxActionCount = 10;

    private float minActionTime = 10.0f;

    private float maxActionTime = 30.0f;

    private int m_EnteringCount = 0;

    private float limitTime;

    [SerializeField]
    public float m_WaitInterval = 0.2f;

    [SerializeField]
    public RoutineParam[] m_param;
    [SerializeField]
    public List<Route> m_currentRoutes;

    private int used;

    #endregion

    #region func
    public bool GetSitDownPercent()
    {
        // Integer draw 0..99 compared below sitPercent, so the default of 90 gives true 90 times
        // in 100.
        int rand = (Random.Range(0, 100) < sitPercent) ? 1 : 0;
        return rand == 1;
    }

    public bool IsAnimating()
    {
        // Requires an Animation component on the same object.
        return GetComponent<Animation>().isPlaying;
    }

    #endregion
}
