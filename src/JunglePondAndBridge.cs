/*
 * Runs a pond and bridge decoration that gives a nearby character one of several routes and
 * animates two alligators on random timers. IsUsable visits entry points in shuffled order and
 * reserves a bit in m_Used; Finish releases it. Entries 0 and 1 block each other, and so do
 * entries 2 and 3. Update replays each alligator's JunglePond clip every 6–12 s unless its flag,
 * set through SetAlligator1Flag or SetAlligator2Flag, pauses the countdown. Clear is rerun by
 * Awake, OnChangePosition and OnChangeTurn; it drops reservations and freezes both clips at their
 * first frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class JunglePondAndBridge : DecopartsManager {

    public Vector3[] entryPoints;

    public RouteParam[] routeParam;

    /// <summary>
    /// ワニ１のアニメーション
    /// </summary>
    public Animation allligator1Anim;

    /// <summary>
    /// ワニ２のアニメーション
    /// </summary>
    public Animation allligator2Anim;

    /// <summary>
    /// ワニ１のフラグ
    /// </summary>
    bool m_Alligator1Flag;

    /// <summary>
    /// ワニ２のフラグ
    /// </summary>
    bool m_Alligator2Flag;

    /// <summary>
    /// 行動中フラグ
    /// </summary>
    private int m_Used;

    /// <summary>
    /// 前回の行動中フラグ
    /// </summary>
    private int m_PrevUsed;

    /// <summary>
    /// 待ち時間
    /// </summary>
    private float m_WaitTime;

    /// <summary>
    /// 最大待ち時間
    /// </summary>
    private float m_WaitTimeMax;

    /// <summary>
    /// ワニ１の時間
    /// </summary>
    private float m_Alligator1Time;

    /// <summary>
    /// ワニ２の時間
    /// </summary>
    private float m_Alligator2Time;

    /// <summary>
    /// 使用人のリスト
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    /// <summary>
    /// 行動の種類
    /// </summary>
    public enum ActionType {
        /// <summary>
        /// IsUsable takes routeParam[j].type by entry index, so the table order ties each entry
        /// point to its action.
        /// </summary>
        BRIDGE1 = 0,
        BRIDGE2,
        JUMP1,
        JUMP2,
        LOOK1,
        LOOK2,
        LOOK3,
        NUM
    }

    /// <summary>
    /// ルーチンパラメータ
    /// </summary>
    public class RoutineParam {
        public ActionType actionType;
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public int index;
        public int useFlag;
        public RouteParam routeParam;
    }

    /// <summary>
    /// ルートパラメータ
    /// </summary>
    [System.Serializable]
    public class RouteParam {
        public ActionType type;
        public Vector3[] path;
    }

    void Clear() {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;
        m_Alligator1Flag = false;
        m_Alligator2Flag = false;
        m_CharaList.Clear();

        m_Alligator1Time = Random.Range(6f, 12f);
        m_Alligator2Time = Random.Range(6f, 12f);

        if (allligator1Anim != null) {
            // Both time fields and speed are set to zero, which holds the clip on its first frame
            // until Update plays it again. Each Animation needs a state named JunglePond.
            allligator1Anim["JunglePond"].normalizedTime = 0f;
            allligator1Anim["JunglePond"].time = 0f;
            allligator1Anim["JunglePond"].speed = 0f;
        }

        if (allligator2Anim != null) {
            allligator2Anim["JunglePond"].normalizedTime = 0f;
            allligator2Anim["JunglePond"].time = 0f;
            allligator2Anim["JunglePond"].speed = 0f;
        }
    }

    /// <summary>
    /// Linear search for the first route of the given type; null when none matches.
    /// </summary>
    public RouteParam GetRouteParam(ActionType type) {
        for (int i = 0; i < routeParam.Length; ++i) {
            if (routeParam[i].type == type) {
                return routeParam[i];
            }
        }

        return null;
    }

    #region DecopartsManager

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake() {
        base.Awake();

        Clear();
    }

    protected override void OnChangePosition() {
        Clear();
    }

    protected override void OnChangeTurn() {
        Clear();
    }

    /// <summary>
    /// 行動終了
    /// </summary>
    /// <param name="useFlag">使用中フラグ</param>
    /// <param name="chara">キャラクター</param>
    /// <param name="index">行動インデックス</param>
    public void Finish(int useFlag, Character chara, int index) {
        // Frees only the bits in useFlag and drops the character from the list.
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara)) {
            m_CharaList.Remove(chara);
        }
    }

#region Override

    /// <summary>
    /// Returns a parameter for the first shuffled entry that is free, in range and not blocked by
    /// its partner. It returns null if no entry qualifies.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara) {
        int[] inds = new int[entryPoints.Length];
        for (int i = 0; i < inds.Length; ++i) {
            inds[i] = i;
        }

        // Swaps each position with a random one; the array stays a permutation of the indices.
        for (int i = 0; i < inds.Length; ++i) {
            int r = Random.Range(0, inds.Length);
            int t = inds[i];
            inds[i] = inds[r];
            inds[r] = t;
        }

        Vector3 lp = (chara.transform.localPosition - transform.localPosition);
        for (int i = 0; i < entryPoints.Length; ++i) {
            int j = inds[i];
            Vector3 entry = RevisionTurn(entryPoints[j]);
            int useBit = 1 << j;
            if ((useBit & m_Used) != 0) {
                continue;
            }

            // XY distance only; a squared limit of 3.3 is about 1.82 units.
            float sqr_diff = ((Vector2)(entry - lp)).sqrMagnitude;
            if (sqr_diff > 3.3f) {
                continue;
            }

            // Bit 2 is entry 1 and bit 8 is entry 3. For example, with m_Used = 2 entry 0 is
            // skipped, while entries 2 and 3 stay open.
            if (j == 0 && (m_Used & 2) != 0) {
                continue;
            }

            if (j == 1 && (m_Used & 1) != 0) {
                continue;
            }

            if (j == 2 && (m_Used & 8) != 0) {
                continue;
            }

            if (j == 3 && (m_Used & 4) != 0) {
                continue;
            }

            else {
                m_Used |= useBit;

                RoutineParam param = new RoutineParam();
                param.index = j;
                param.useFlag = useBit;
                param.entryPoint = TransformPoint(entryPoints[j]);
                // routeParam is indexed by entry, so it needs at least as many elements as
                // entryPoints.
                param.actionType = routeParam[j].type;
                param.routeParam = GetRouteParam(routeParam[j].type);

                if (!m_CharaList.Contains(chara)) {
                    m_CharaList.Add(chara);
                }

                return CreateParam(CharacterState.Decoparts_JunglePondAndBridge, param);
            }
        }

        return null;
    }

#endregion // Override

    protected override void Update() {
        base.Update();

        // The countdown only runs while the flag is false. Setting the flag does not stop a clip
        // that is already playing.
        if (!m_Alligator1Flag) {
            m_Alligator1Time -= Time.deltaTime;
            if (m_Alligator1Time <= 0f) {
                m_Alligator1Time = Random.Range(6f, 12f);

                if (allligator1Anim != null) {
                    allligator1Anim["JunglePond"].normalizedTime = 0f;
                    allligator1Anim["JunglePond"].time = 0f;
                    // A speed of 1 undoes the freeze applied by Clear before the clip restarts.
                    allligator1Anim["JunglePond"].speed = 1f;
                    allligator1Anim.Play();
                }
            }
        }

        if (!m_Alligator2Flag) {
            m_Alligator2Time -= Time.deltaTime;
            if (m_Alligator2Time <= 0f) {
                m_Alligator2Time = Random.Range(6f, 12f);

                if (allligator2Anim != null) {
                    allligator2Anim["JunglePond"].normalizedTime = 0f;
                    allligator2Anim["JunglePond"].time = 0f;
                    allligator2Anim["JunglePond"].speed = 1f;
                    allligator2Anim.Play();
                }
            }
        }
    }

    /// <summary>
    /// Pauses or resumes alligator 1's replay timer, keeping its remaining time.
    /// </summary>
    public void SetAlligator1Flag(bool flag) {
        m_Alligator1Flag = flag;
    }

    public void SetAlligator2Flag(bool flag) {
        m_Alligator2Flag = flag;
    }
#endregion
}
