/*
 * Runs a jungle decoration that hands nearby characters a route and animates its scenery every
 * frame. IsUsable reserves one bit of m_Used per route slot, and Finish releases it. Background
 * music starts when the first bit is set and stops when the mask returns to zero. Update drives
 * three independent effects: sprite animations replayed on random timers, birds flown along
 * quadratic Bezier curves, and ropes swung like pendulums while SetRopeUse marks them in use.
 * Clear reallocates all per-object state and is rerun by Awake, OnChangePosition and OnChangeTurn,
 * so reservations do not survive a move or a turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class JungleExpedition : DecopartsManager {

    public RouteParam[] routeParam;

    /// <summary>
    /// Each entry is replayed with PlayDefault when its countdown in m_WoodBirdLimit runs out;
    /// Clear sizes that array from this list.
    /// </summary>
    public exSpriteAnimation[] woodBirdList;        // キツツキのリスト

    public exSpriteAnimation[] flyBirdList;         // 鳥のリスト

    /// <summary>
    /// SetRopeUse maps the six non-NUM action types to indices 0–5 of this list, so calling it with
    /// WOOD_WALK1 or WOOD_WALK2 needs at least five or six ropes.
    /// </summary>
    public exSprite[] ropeList;                     // ロープのリスト

    public float height = 4f;
    public float height2 = 3f;
    public float width = 1.1f;
    public float backHeight = 2.7f;
    public float backHeight2 = 2f;
    public float backWidth = 1.1f;

    public Vector3 left = Vector3.zero;
    public Vector3 right = Vector3.zero;

    /// <summary>
    /// Scales the bird tilt: the added angle is dot * aaaa with dot in [-1, 1], so the default adds
    /// up to ±20 degrees, and the sign flips when IsTurned.
    /// </summary>
    public float aaaa = 20f;

    /// <summary>
    /// Only indices 0–2 are read, as the control points of the quadratic curve flown by birds 0 and
    /// 1; birdFlyPosList2 serves every bird from index 2 on. Both pass through RevisionTurn every
    /// frame.
    /// </summary>
    public Vector3[] birdFlyPosList1;
    public Vector3[] birdFlyPosList2;
    /// <summary>
    /// Base tilt in degrees for birds 0 and 1; birdAngle2 is the base for the rest. Both are
    /// negated when IsTurned.
    /// </summary>
    public float birdAngle;
    public float birdAngle2 = 45f;

    /// <summary>
    /// 行動ビットフラグ
    /// </summary>
    private int m_Used;

    /// <summary>
    /// 前回の行動ビットフラグ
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
    /// 開始座標リスト
    /// </summary>
    private Vector3[] m_EntryPoints;

    /// <summary>
    /// 使用しているキャラクター情報
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    /// <summary>
    /// キツツキ制御用
    /// </summary>
    private float[] m_WoodBirdLimit;                            // 鳥を上げる間隔

    /// <summary>
    /// 鳥制御用
    /// </summary>
    private float[] m_FlyBirdLimit;                             // 鳥を上げる間隔
    private Vector3[] m_FlyBirdPos;                             // 鳥の座標
    /// <summary>
    /// Counts down to the next launch attempt; Clear seeds it with 1–10 s, and each expiry re-arms
    /// it with 5–10 s.
    /// </summary>
    private float m_FlyBirdTime;                                // 鳥を上げる制御用
    /// <summary>
    /// Length of one flight in seconds; flight progress t runs from 0 to 1 over this span.
    /// </summary>
    private float m_FlyBirdMaxTime = 1.5f;                      // 鳥の速度

    /// <summary>
    /// Clear places birds 0 and 1 at this local position and every later bird at m_FlyBirdPosDef2.
    /// </summary>
    private Vector3 m_FlyBirdPosDef1 = new Vector3(2.59f, 7.89f, -0.12f);
    private Vector3 m_FlyBirdPosTarget1 = new Vector3(-0.3f, 10.57f, -0.12f);

    private Vector3 m_FlyBirdPosDef2 = new Vector3(0.7f, 4.5f, -0.3f);
    private Vector3 m_FlyBirdPosTarget2 = new Vector3(-3.57f, 6.54f, -0.3f);

    /// <summary>
    /// ロープ制御用
    /// </summary>
    private bool[] m_RopeFlag;
    /// <summary>
    /// m_RopePower is the restoring acceleration, in degrees per frame per second. m_RopeForce is
    /// the number of degrees added to the rope's z angle each frame. m_RopeFlag is true while the
    /// rope is on the 0–90 degree side of vertical.
    /// </summary>
    private float[] m_RopePower;
    private float[] m_RopeForce;
    private bool[] m_RopeUse;
    /// <summary>
    /// Recomputed on every UpdateRope frame from the current angle and speed, and read through
    /// CheckRopeThrowLeft and CheckRopeThrowRight.
    /// </summary>
    private bool[] m_RopeThrowLeft;
    private bool[] m_RopeThrowRight;
    private float m_RopeDefPower = 0.5f;
    /// <summary>
    /// m_RopeDefForce is a multiplier: each crossing of vertical while in use scales m_RopePower by
    /// 1.5, up to m_RopeMaxPower. m_RopeMaxForce caps the per-frame step at ±2 degrees.
    /// </summary>
    private float m_RopeDefForce = 1.5f;
    private float m_RopeMaxPower = 2f;
    private float m_RopeMaxForce = 2f;

    /// <summary>
    /// ルートタイプ
    /// </summary>
    public enum ActionType {
        ROPE1 = 0,
        ROPE2,
        ROPE3,
        ROPE4,
        WOOD_WALK1,
        WOOD_WALK2,
        NUM
    }

    /// <summary>
    /// Built by IsUsable and passed to CreateParam; useFlag is the bit that must come back to
    /// Finish to free the slot.
    /// </summary>
    public class RoutineParam {
        public ActionType actionType;
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public int index;
        public int useFlag;
        public RouteParam routeParam;
    }
    
    [System.Serializable]
    public class RouteParam {
        public ActionType type;
        public Vector3 entryPoint;
        public Vector3[] path;
    }

    /// <summary>
    /// Array sizes follow the current list lengths, so changing the lists takes effect only after
    /// the next Clear. m_Used is zeroed directly, without Finish, and the character list is
    /// emptied.
    /// </summary>
    void Clear() {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;

        m_WoodBirdLimit = new float[woodBirdList.Length];

        m_FlyBirdLimit = new float[flyBirdList.Length];
        m_FlyBirdPos = new Vector3[flyBirdList.Length];
        m_FlyBirdTime = Random.Range(1f, 10f);

        m_RopeFlag = new bool[ropeList.Length];
        m_RopePower = new float[ropeList.Length];
        m_RopeForce = new float[ropeList.Length];
        m_RopeUse = new bool[ropeList.Length];
        m_RopeThrowLeft = new bool[ropeList.Length];
        m_RopeThrowRight = new bool[ropeList.Length];

        for (int i = 0; i < m_WoodBirdLimit.Length; ++i) {
            m_WoodBirdLimit[i] = Random.Range(3f, 10f);
        }

        for (int i = 0; i < m_FlyBirdLimit.Length; ++i) {
            m_FlyBirdLimit[i] = Random.Range(3f, 10f);
            // Birds 0 and 1 share the first start point and curve; all later birds use the second.
            if (i >= 0 && i <= 1) {
                m_FlyBirdPos[i] = m_FlyBirdPosDef1;
            } else {
                m_FlyBirdPos[i] = m_FlyBirdPosDef2;
            }
            flyBirdList[i].transform.localPosition = m_FlyBirdPos[i];
        }

        for (int i = 0; i < ropeList.Length; ++i) {
            m_RopePower[i] = m_RopeDefPower;
            Quaternion rot = ropeList[i].transform.localRotation;
            Vector3 v = rot.eulerAngles;
            // A z of -0.01 reads back from eulerAngles as about 359.99, on the m_RopeFlag == false
            // side of vertical.
            v.z = -0.01f;
            rot.eulerAngles = v;
            ropeList[i].transform.localRotation = rot;
        }

        m_CharaList.Clear();
    }

    /// <summary>
    /// Linear search returning the first entry of the given type, or null when none matches.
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

    /// <summary>
    /// Returns one Vector3.zero per routeParam entry rather than the stored entry points.
    /// </summary>
    public override Vector3[] GetEntryPoints() {
        Vector3[] pts = new Vector3[m_EntryPoints.Length];

        for (int i = 0; i < pts.Length; ++i) {
            pts[i] = Vector3.zero;
        }

        return pts;
    }

    protected override void Awake() {
        base.Awake();

        // Built once here from routeParam; Clear does not rebuild it.
        m_EntryPoints = new Vector3[routeParam.Length];
        for (int i = 0; i < routeParam.Length; ++i) {
            m_EntryPoints[i] = routeParam[i].entryPoint;
        }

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
        // Clears only the bits in useFlag. A character that is still listed is also reset to
        // identity rotation.
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara)) {
            chara.transform.localRotation = Quaternion.identity;
            m_CharaList.Remove(chara);
        }
        // The music stops only once the last reserved bit is released.
        if (m_Used == 0) {
            StopBGM();
        }
    }

#region Override

    /// <summary>
    /// Tries every free slot in shuffled order and returns a parameter for the first slot within
    /// range. It returns null when all slots are taken or out of range.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara) {
        int[] inds = new int[m_EntryPoints.Length];
        for (int i = 0; i < inds.Length; ++i) {
            inds[i] = i;
        }

        // Swaps each position with a random one; every swap keeps the array a permutation of the
        // indices.
        for (int i = 0; i < inds.Length; ++i) {
            int r = Random.Range(0, inds.Length);
            int t = inds[i];
            inds[i] = inds[r];
            inds[r] = t;
        }

        Vector3 lp = (chara.transform.localPosition - transform.localPosition);
        for (int i = 0; i < m_EntryPoints.Length; ++i) {
            int j = inds[i];
            // Every index is measured against the same point, RevisionTurn(Vector3.zero). The
            // chosen slot therefore depends only on the shuffle and the used bits.
            Vector3 entry = RevisionTurn(Vector3.zero);
            // Slot bits live in an int, so only indices 0–31 can be tracked.
            int useBit = 1 << j;
            if ((useBit & m_Used) != 0) {
                continue;
            }

            // The cast to Vector2 drops z. A squared limit of 1.3 means within about 1.14 units on
            // the XY plane.
            float sqr_diff = ((Vector2)(entry - lp)).sqrMagnitude;
            if (sqr_diff > 1.3f) {
                continue;
            }

            else {

                // Checked before the bit is set, so music starts only for the first occupant.
                if (m_Used == 0) {
                    PlayBGM(true);
                }
                m_Used |= useBit;

                RoutineParam param = new RoutineParam();
                param.index = j;
                param.useFlag = useBit;
                param.entryPoint = TransformPoint(m_EntryPoints[j]);
                param.actionType = routeParam[j].type;
                // This returns the first routeParam entry with this type. That is routeParam[j]
                // unless an earlier entry shares the type.
                param.routeParam = GetRouteParam(routeParam[j].type);

                if (!m_CharaList.Contains(chara)) {
                    m_CharaList.Add(chara);
                }

                return CreateParam(CharacterState.Decoparts_JungleExpedition, param);
            }
        }

        return null;
    }

#endregion // Override

    protected override void Update() {
        base.Update();

        UpdateWoodBird();
        UpdateFlyBird();
        UpdateRope();
    }

    public bool CheckRopeThrowRight(int index) {
        return m_RopeThrowRight[index];
    }

    public bool CheckRopeThrowLeft(int index) {
        return m_RopeThrowLeft[index];
    }

    /// <summary>
    /// Maps the action type to a rope index; any other value, such as NUM, falls back to index 0.
    /// Releasing with use false only clears m_RopeUse, and UpdateRope then damps the swing out.
    /// </summary>
    public void SetRopeUse(ActionType type, bool use, ref Transform trans) {
        int index = 0;

        switch (type) {
        case ActionType.ROPE1:
            index = 0;
            break;
        case ActionType.ROPE2:
            index = 1;
            break;
        case ActionType.ROPE3:
            index = 2;
            break;
        case ActionType.ROPE4:
            index = 3;
            break;
        case ActionType.WOOD_WALK1:
            index = 4;
            break;
        case ActionType.WOOD_WALK2:
            index = 5;
            break;
        }

        m_RopeUse[index] = use;

        if (use) {
            // Starting a ride resets power and speed to 0.5 and clears both throw flags. It also
            // hands the rope's transform back through trans.
            m_RopePower[index] = m_RopeDefPower;
            m_RopeForce[index] = m_RopePower[index];

            m_RopeThrowLeft[index] = false;
            m_RopeThrowRight[index] = false;

            trans = ropeList[index].transform;
        }
    }

#endregion

    void UpdateWoodBird() {
        for (int i = 0; i < m_WoodBirdLimit.Length; i++) {
            // The countdown is only decremented while positive. Playback therefore happens on the
            // first frame after it reaches zero, and the timer is then re-armed with 3–10 s.
            if (m_WoodBirdLimit[i] <= 0f) {
                //キツツキを再生
                woodBirdList[i].PlayDefault();

                //次の制限秒
                m_WoodBirdLimit[i] = Random.Range(3f, 10f);
            } else {
                m_WoodBirdLimit[i] -= Time.deltaTime;
            }
        }
    }

    void UpdateFlyBird() {
        if (m_FlyBirdTime > 0f) {
            m_FlyBirdTime -= Time.deltaTime;
            if (m_FlyBirdTime <= 0f) {
                m_FlyBirdTime = Random.Range(5f, 10f);
                // Picks one bird at random and launches it only if it is idle; a busy pick wastes
                // this attempt.
                int r = Random.Range(0, m_FlyBirdLimit.Length);
                if (m_FlyBirdLimit[r] <= 0f) {
                    m_FlyBirdLimit[r] = m_FlyBirdMaxTime;
                }
            }
        }

        Vector3 pos = Vector3.zero;
        // Both curves are rebuilt every frame so that they follow RevisionTurn when the part is
        // turned.
        Bezier2 curve = new Bezier2(RevisionTurn(birdFlyPosList1[0]), RevisionTurn(birdFlyPosList1[1]), RevisionTurn(birdFlyPosList1[2]));
        Bezier2 curve2 = new Bezier2(RevisionTurn(birdFlyPosList2[0]), RevisionTurn(birdFlyPosList2[1]), RevisionTurn(birdFlyPosList2[2]));

        for (int i = 0; i < m_FlyBirdLimit.Length; ++i) {
            if (m_FlyBirdLimit[i] > 0f) {
                m_FlyBirdLimit[i] -= Time.deltaTime;
                float dot = 0f;
                // t is flight progress; for example, 0.75 s left of 1.5 gives t = 0.5.
                float t = 1f - m_FlyBirdLimit[i] / m_FlyBirdMaxTime;
                if (t <= 0f) t = 0f;
                if (t >= 1f) t = 1f;
                
                float coeff = aaaa;
                float angle = 90f;

                if (i >= 0 && i <= 1) {
                    // The heading is the step from the bird's current position to this frame's
                    // curve point, measured before the bird moves, on the XY plane.
                    Vector2 be = curve.GetPointAtTime(t) - flyBirdList[i].transform.localPosition;
                    be.Normalize();
                    dot = Vector3.Dot(Vector3.down, be.normalized);
                    angle = birdAngle;
                    if (IsTurned()) {
                        coeff = -aaaa;
                        angle = -birdAngle;
                    }

                    pos = curve.GetPointAtTime(t);
                    Vector3 org = flyBirdList[i].transform.localPosition;
                    pos.z = org.z;
                    flyBirdList[i].transform.localPosition = pos;
                    // Straight-down travel gives dot 1 and a tilt of birdAngle + 20; horizontal
                    // travel gives dot 0 and just birdAngle.
                    flyBirdList[i].transform.localRotation = Quaternion.AngleAxis(angle + (dot * coeff), Vector3.forward);
                } else {
                    Vector2 be = curve2.GetPointAtTime(t) - flyBirdList[i].transform.localPosition;
                    be.Normalize();
                    dot = Vector3.Dot(Vector3.down, be.normalized);
                    angle = birdAngle2;
                    if (IsTurned()) {
                        coeff = -aaaa;
                        angle = -birdAngle2;
                    }

                    pos = curve2.GetPointAtTime(t);
                    pos.z = flyBirdList[i].transform.localPosition.z;
                    flyBirdList[i].transform.localPosition = pos;
                    flyBirdList[i].transform.localRotation = Quaternion.AngleAxis(angle + (dot * coeff), Vector3.forward);
                }
            } else {
                // Idle birds are pinned at 0 so that the launcher in this method treats them as
                // free. A finished bird stays at its curve's end point.
                m_FlyBirdLimit[i] = 0f;
            }
        }
    }

    void UpdateRope() {
        for (int i = 0; i < m_RopeUse.Length; ++i) {
            UpdateRope(i);
        }
    }

    /// <summary>
    /// Pendulum step. The angle moves by m_RopeForce each frame, and the force is pulled back
    /// toward vertical by m_RopePower. The direction of that pull switches whenever m_RopeFlag
    /// flips on crossing 0 degrees.
    /// </summary>
    void UpdateRope(int i) {
        Quaternion rot = Quaternion.identity;
        Vector3 euler = Vector3.zero;

        bool endflag = false;

        // A rope that is released but still moving keeps updating in damping mode until it
        // settles.
        if (!m_RopeUse[i] && Mathf.Abs(m_RopeForce[i]) > 0f) {
            endflag = true;
        }

        if (m_RopeUse[i] || endflag) {
            rot = ropeList[i].transform.localRotation;
            euler = rot.eulerAngles;
            // The sum is not wrapped, so values just past 360 are possible until the rotation is
            // rewritten and read back.
            euler.z = euler.z + m_RopeForce[i];

            if (m_RopeFlag[i]) {
                // A reading above 270 means the rope has crossed vertical onto the low side.
                if (euler.z > 270f) {
                    m_RopeFlag[i] = false;

                    if (!endflag) {
                        // While in use, every crossing grows the power by 1.5: 0.5, 0.75, 1.125,
                        // 1.6875, then capped at 2.
                        m_RopePower[i] *= m_RopeDefForce;
                    } else {
                        // While releasing, each crossing halves both power and speed.
                        m_RopePower[i] *= 0.5f;
                        m_RopeForce[i] *= 0.5f;

                        // Once the speed is 0.1 degrees per frame or less, every rope value is
                        // zeroed and the rope stops updating.
                        if (Mathf.Abs(m_RopeForce[i]) <= 0.1f) {
                            m_RopeThrowLeft[i] = false;
                            m_RopeThrowRight[i] = false;

                            m_RopeFlag[i] = false;
                            m_RopeForce[i] = 0f;
                            m_RopePower[i] = 0f;
                            m_RopeUse[i] = false;
                            return;
                        }
                    }

                    if (m_RopePower[i] >= m_RopeMaxPower) {
                        m_RopePower[i] = m_RopeMaxPower;
                    }
                }

                // On the high side the force decreases, pushing the angle back toward 0.
                m_RopeForce[i] -= Time.deltaTime * m_RopePower[i];
            } else {
                if (euler.z <= 90f) {
                    m_RopeFlag[i] = true;

                    if (!endflag) {
                        m_RopePower[i] *= m_RopeDefForce;
                    } else {
                        m_RopePower[i] *= 0.5f;
                        m_RopeForce[i] *= 0.5f;

                        if (Mathf.Abs(m_RopeForce[i]) <= 0.1f) {
                            m_RopeThrowLeft[i] = false;
                            m_RopeThrowRight[i] = false;

                            m_RopeFlag[i] = false;
                            m_RopeForce[i] = 0f;
                            m_RopePower[i] = 0f;
                            m_RopeUse[i] = false;
                            return;
                        }
                    }
                    if (m_RopePower[i] >= m_RopeMaxPower) {
                        m_RopePower[i] = m_RopeMaxPower;
                    }
                }

                // On the low side the force increases, pulling the angle back toward 360.
                m_RopeForce[i] += Time.deltaTime * m_RopePower[i];
            }

            m_RopeThrowLeft[i] = false;
            m_RopeThrowRight[i] = false;

            // Throw flags need a speed of at least 0.7 degrees per frame and an angle within
            // 25–120 degrees for right or 240–335 degrees for left. They are tested before the
            // angle clamp below.
            if (euler.z >= 25f && euler.z <= 120f && Mathf.Abs(m_RopeForce[i]) >= 0.7f) {
                m_RopeThrowRight[i] = true;
            }

            if (euler.z <= 335f && euler.z >= 240f && Mathf.Abs(m_RopeForce[i]) >= 0.7f) {
                m_RopeThrowLeft[i] = true;
            }

            // Keeps the step within ±m_RopeMaxForce.
            if (Mathf.Abs(m_RopeForce[i]) >= m_RopeMaxForce) {
                if (m_RopeForce[i] < 0f) {
                    m_RopeForce[i] = -m_RopeMaxForce;
                } else {
                    m_RopeForce[i] = m_RopeMaxForce;
                }
            }

            // Limits the swing to 88 degrees on the high side and 272 on the low side.
            if (m_RopeFlag[i]) {
                if (euler.z >= 88f) {
                    euler.z = 88f;
                }
            } else {
                if (euler.z <= 272f) {
                    euler.z = 272f;
                }
            }

            ropeList[i].transform.localRotation = Quaternion.Euler(0f, 0f, euler.z);
        }
    }
}
