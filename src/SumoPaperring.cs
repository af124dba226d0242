/*
 * Runs a two-slot sumo attraction. A character close enough to a free entry point claims it, and
 * once both are claimed and no locks remain, two animated paper wrestlers jostle until one is
 * picked to topple. Update drives the states: READY passes straight to WAIT, and WAIT collects
 * claims made through IsUsable. PLAY moves the wrestlers and decides the loser, and RESULT tips
 * the loser over. Claims are bits in m_Used, released by Finish. Clear exits registered characters
 * and restores rest poses; it runs on the last release, a 4-second stall, a move, a turn, or while
 * the object manager is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

// ---------------------------------------------------------
// 壁紙敷き相撲場
// ---------------------------------------------------------
public class SumoPaperring : DecopartsManager
{
    // ---------------------------------------------------------
    // 行動識別
    // ---------------------------------------------------------
    public enum ActionType : int
    {
        WAIT=0,     // WAIT
        EXIT,       // 土俵の外
        END,        // 取り組み後に観客席へ散る

        PLAYER1,    // PLAYER1
        PLAYER2,    // PLAYER2

        NUM
    };

    // ---------------------------------------------------------
    // ステート
    // ---------------------------------------------------------
    public enum STATE : int
    {
        READY = 0,      // 準備
        WAIT,           // 起動待ち
        END,            // 終了
        PLAY,           // 再生
        RESULT,         // 結果

        NUM
    };
    /// <summary>
    /// Advanced only by Update's state handlers and put back to READY by Clear; IsUsable hands out
    /// slots only while it is WAIT.
    /// </summary>
    STATE m_State = STATE.READY;        // ステート

    // ---------------------------------------------------------
    // GIZMOで作成したエントリーポイント
    // 1番目..紅
    // 2番目..青
    // ---------------------------------------------------------
    public Vector3[] entryPoints = null;
    
    // ---------------------------------------------------------
    // ルートパラメタ
    // ---------------------------------------------------------
    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;     // タイプ
        public Vector3[] path;      // 座標リスト
        /// <summary>
        /// Compared only when looking up WAIT routes in GetRouteParam; other types match on type
        /// alone.
        /// </summary>
        public int index;           // 番号
    };
    public RouteParam[] routeParam = null;  // ルートパラメタ

    // ---------------------------------------------------------
    // ルーチンワークパラメタ
    // ---------------------------------------------------------
    public class RoutineParam
    {
        public Vector3 entryPoint;          // アセットに設定した座標( 必ずアセットの位置に行くようにしよう )
        public Vector3 actionPoint;         // 仮想ポイント
        public ActionType actionType;       // アクションタイプ
        public int index;                   // インデックス
        /// <summary>
        /// Holds the single bit this slot set in m_Used, so Finish can release exactly that bit.
        /// </summary>
        public int useFlag;                 // 使用済みフラグ
        public RouteParam param;            // 直接参照ルートパラメタ
    };

    // ---------------------------------------------------------
    // 相撲アニメ
    // ---------------------------------------------------------
    public Animation sumouRed = null;
    public Animation sumouBlue = null;
    /// <summary>
    /// Seconds of jostling before PLAY starts checking whether the wrestlers are close enough to
    /// end the bout.
    /// </summary>
    public float fightTimeMax;

    /// <summary>
    /// Captured in Awake before any movement; Clear, SumouPlay and ExecStatePlay mirror it with
    /// RevisionTurn when the part is turned.
    /// </summary>
    private Vector3 m_SumouRedPos = Vector3.zero;           // アニメーションした相撲台の初期座標
    private Vector3 m_SumouBluePos = Vector3.zero;          // アニメーションした相撲台の初期座標

    /// <summary>
    /// Bit i is set while entry point i is claimed; with two entry points the full mask is 3.
    /// </summary>
    private int m_Used = 0;                                 // 使用状態ビット
    /// <summary>
    /// Lets ExecStateWait notice any change in claims and restart the 4-second wait.
    /// </summary>
    private int m_PrevUsed = 0;                             // 前回の使用状態ビット

    private float m_WaitTime = 0f;                          // 次の再生が始まるまでの時間
    private float m_WaitTimeMax = 0f;                       // 待つ時間の最大値

    /// <summary>
    /// Incremented once per claim in IsUsable; the bout cannot start until it is back to zero.
    /// </summary>
    private int m_LockRefCount = 0;                         // ロックの参照カウンタ
    private float m_FightTime = 0f;                         // 戦ってる時間かぞえる

    /// <summary>
    /// Characters that claimed a slot; Clear calls Exit on their sumo state before emptying the
    /// list.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    // ---------------------------------------------------------
    // 相撲パラメータ
    // ---------------------------------------------------------
    public class SumouParam
    {
        public float time;              // 移動開始からの時間
        public float timeMax;           // timeの最大値
        public Vector3 prevPos;         // 移動開始地点
        public Vector3 tarPos;          // 目的地点
        public bool rightFlag = false;  // 右に曲げるかどうか
        public bool loseFlag = false;   // 負けた
        public Quaternion prevQua;      // 開始時のクォータニオン
        public float loseTime = 0f;     // 負けた場合の時間
        public bool actionFlag = false; // 行動開始していいフラグ

        /// <summary>
        /// Starts a new leg from pos to a random point within 0.25 of basePos on x and y, lasting 1
        /// to 2 seconds; rightFlag is left as it was.
        /// </summary>
        public void Init(Vector3 basePos, Vector3 pos)
        {
            time = 0f;
            timeMax = Random.Range(1f, 2f);
            loseTime = 0f;
            prevPos = pos;
            tarPos = basePos + new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(-0.25f, 0.25f), 0f);
            prevQua = Quaternion.identity;

            loseFlag = false;
            actionFlag = false;
        }

        /// <summary>
        /// Advances the leg by the frame time and returns the interpolated position; finish turns
        /// true on the frame time reaches timeMax, and time is clamped so the result lands exactly
        /// on tarPos. Example: timeMax 1.5 and time 0.75 give the midpoint.
        /// </summary>
        public Vector3 Update(ref bool finish)
        {
            finish = false;

            time += Time.deltaTime;
            if (time >= timeMax)
            {
                time = timeMax;
                finish = true;
            }

            return Vector3.Lerp(prevPos, tarPos, time / timeMax);
        }

        /// <summary>
        /// Rotates the loser about z from prevQua toward a fixed tilt over 0.2 seconds, then holds
        /// it there; after 0.1 seconds it is halfway.
        /// </summary>
        public void LoseUpdate( DecopartsManager deco, Transform trans )
        {
            float loseTimeMax = 0.2f;

            loseTime += Time.deltaTime;
            if (loseTime >= loseTimeMax)
            {
                loseTime = loseTimeMax;
            }

            if (deco != null)
            {
                // Red gets rightFlag from SumouPlay and tips to -107 degrees, blue keeps false and
                // tips to 72; when turned the signs flip so the fall mirrors with the part.
                if (rightFlag == true)
                {
                    if (deco.IsTurned() == false)
                    {
                        trans.localRotation = Quaternion.Lerp(prevQua, Quaternion.Euler(0f, 0f, -107f), loseTime / loseTimeMax);
                    }
                    else
                    {
                        trans.localRotation = Quaternion.Lerp(prevQua, Quaternion.Euler(0f, 0f, 107f), loseTime / loseTimeMax);
                    }
                }
                else
                {
                    if (deco.IsTurned() == false)
                    {
                        trans.localRotation = Quaternion.Lerp(prevQua, Quaternion.Euler(0f, 0f, 72f), loseTime / loseTimeMax);
                    }
                    else
                    {
                        trans.localRotation = Quaternion.Lerp(prevQua, Quaternion.Euler(0f, 0f, -72f), loseTime / loseTimeMax);
                    }
                }
            }
        }
    };
    /// <summary>
    /// Per-wrestler movement and result state; both are reinitialised by SumouPlay at the start of
    /// each bout, which also clears their lose and action flags.
    /// </summary>
    SumouParam m_SumouRed = new SumouParam();
    SumouParam m_SumouBlue = new SumouParam();

    // ---------------------------------------------------------
    // クリア
    // ---------------------------------------------------------
    private void Clear()
    {
        m_State = STATE.READY;      // ステートを準備に
        m_Used = 0;                 // 行動フラグをクリア
        m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;
        m_LockRefCount = 0;         // ロックカウンタをクリア

        m_FightTime = 0f;           // 戦ってる時間をゼロクリア

        // キャラクタの状態を初期化
        for (int i = 0; i < m_CharaList.Count; i++)
        {
            // Each character's sumo state is told to exit so nobody stays in the routine once the
            // slots are wiped.
            CharacterState_Decoparts_SumoPaperring chara = m_CharaList[i].GetStateClass<CharacterState_Decoparts_SumoPaperring>();
            if (chara != null)
            {
                chara.Exit();
            }
        }
        m_CharaList.Clear();        // キャラリストをクリア

        // 相撲台を初期化
        Vector3 pos = Vector3.zero;
        if (sumouRed != null)
        {
            // When turned, the stored rest position is mirrored so the wrestler resets on the
            // matching side.
            if (IsTurned() == false)
            {
                pos = m_SumouRedPos;
            }
            else
            {
                pos = RevisionTurn(m_SumouRedPos);
            }

            sumouRed.transform.localRotation = Quaternion.identity;
            sumouRed.transform.localPosition = pos;
            // Speed, time and normalizedTime are zeroed before Stop so the clip sits on its first
            // frame until SumouPlay restarts it.
            sumouRed["SUMOPAPERRING_red"].speed = 0f;
            sumouRed["SUMOPAPERRING_red"].time = 0f;
            sumouRed["SUMOPAPERRING_red"].normalizedTime = 0f;
            sumouRed.Stop();
        }
        if (sumouBlue != null)
        {
            if (IsTurned() == false)
            {
                pos = m_SumouBluePos;
            }
            else
            {
                pos = RevisionTurn(m_SumouBluePos);
            }

            sumouBlue.transform.localRotation = Quaternion.identity;
            sumouBlue.transform.localPosition = pos;
            sumouBlue["SUMOPAPERRING_blue"].speed = 0f;
            sumouBlue["SUMOPAPERRING_blue"].time = 0f;
            sumouBlue["SUMOPAPERRING_blue"].normalizedTime = 0f;
            sumouBlue.Stop();
        }
    }

    // ---------------------------------------------------------
    // 相撲停止
    // ---------------------------------------------------------
    public void SumouStop()
    {
        if (sumouRed != null)
        {
            sumouRed["SUMOPAPERRING_red"].speed = 0f;
            sumouRed.Stop();
        }
        if (sumouBlue != null)
        {
            sumouBlue["SUMOPAPERRING_blue"].speed = 0f;
            sumouBlue.Stop();
        }
    }

    // ---------------------------------------------------------
    // 相撲開始
    // ---------------------------------------------------------
    public void SumouPlay()
    {
        Vector3 pos = Vector3.zero;
        if (sumouRed != null)
        {
            if (IsTurned() == false)
            {
                pos = m_SumouRedPos;
            }
            else
            {
                pos = RevisionTurn(m_SumouRedPos);
            }

            sumouRed.transform.localRotation = Quaternion.identity;
            // Restarts the clip from its beginning at normal speed; Init below gets the rest
            // position as both start and base, so the first leg begins there.
            sumouRed["SUMOPAPERRING_red"].speed = 1f;
            sumouRed["SUMOPAPERRING_red"].time = 0f;
            sumouRed["SUMOPAPERRING_red"].normalizedTime = 0f;
            sumouRed.Play();

            // 目的地を初期化
            m_SumouRed.Init(pos, pos);
            // Only red is given rightFlag here, which decides which way it falls in LoseUpdate.
            m_SumouRed.rightFlag = true;
        }
        if (sumouBlue != null)
        {
            if (IsTurned() == false)
            {
                pos = m_SumouBluePos;
            }
            else
            {
                pos = RevisionTurn(m_SumouBluePos);
            }

            sumouBlue.transform.localRotation = Quaternion.identity;
            sumouBlue["SUMOPAPERRING_blue"].speed = 1f;
            sumouBlue["SUMOPAPERRING_blue"].time = 0f;
            sumouBlue["SUMOPAPERRING_blue"].normalizedTime = 0f;
            sumouBlue.Play();

            // 目的地を初期化
            m_SumouBlue.Init(pos, pos);
        }
    }

    // ---------------------------------------------------------
    // パス参照
    // ---------------------------------------------------------
    public RouteParam GetRouteParam(ActionType type, int index = -1)
    {
        // パス設定を全てチェック
        for (int i = 0; i < routeParam.Length; i++)
        {
            // WAIT routes must also match index; any other type returns the first entry of that
            // type, so the index passed from IsUsable does not affect PLAYER1 or PLAYER2 lookups.
            if (routeParam[i].type == type)
            {
                if (type == ActionType.WAIT)
                {
                    if (routeParam[i].index == index)
                    {
                        return routeParam[i];
                    }
                }
                else
                {
                    return routeParam[i];
                }
            }
        }
        // Null when no entry matches; IsUsable stores the result in RoutineParam.param as is.
        return null;
    }

    // ---------------------------------------------------------
    // トランスフォームかけたエントリポイント
    // ---------------------------------------------------------
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    // ---------------------------------------------------------
    // 初期化
    // ---------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // アニメした場所を記憶
        if (sumouRed != null)
        {
            // Rest positions are stored before the first Clear, which needs them to put the
            // wrestlers back.
            m_SumouRedPos = sumouRed.transform.localPosition;
        }
        if (sumouBlue != null)
        {
            m_SumouBluePos = sumouBlue.transform.localPosition;
        }
        Clear();
    }

    // ---------------------------------------------------------
    // ビルド座標の変更通知
    // ---------------------------------------------------------
    protected override void OnChangePosition()
    {
        // Moving or turning the part invalidates claimed slots and wrestler positions, so
        // everything is reset.
        Clear();
    }

    // ---------------------------------------------------------
    // ターン変更通知
    // ---------------------------------------------------------
    protected override void OnChangeTurn()
    {
        Clear();
    }

    // ---------------------------------------------------------
    // 終了
    // ---------------------------------------------------------
    public void Finish(int useFlag, Character chara, int index)
    {
        // Releases only this character's bit; once every bit is clear the whole attraction resets.
        m_Used &= (~useFlag);

        if (m_CharaList.Contains(chara) == true)
        {
            m_CharaList.Remove(chara);
        }

        if (m_Used == 0)
        {
            Clear(); // クリア
        }
    }

    // ---------------------------------------------------------
    // ステートのチェック
    // ---------------------------------------------------------
    public bool IsState(STATE check)
    {
        return (m_State == check) ? true : false;
    }

    // ---------------------------------------------------------
    // 行動作成
    // ---------------------------------------------------------
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // 待ち状態じゃない
        if (IsState(STATE.WAIT) == false)
        {
            // Slots are only handed out while waiting, so nobody joins during a bout or its
            // result.
            return null;
        }

        // キャラクタとビルドの距離を計算
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        // アクションしたい地点を検索
        for (int i = 0; i < entryPoints.Length; i++)
        {
            int entryPointsCount = i;
            Vector3 entryPoint = RevisionTurn(entryPoints[entryPointsCount]);
            int useFlag = 1 << entryPointsCount;

            // 使用中か？
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            // 行動する距離の距離か超えたか？
            Vector3 diff = entryPoint - charaPos;
            // Only x and y count; the squared distance must be at most 2, so a character within
            // about 1.41 units of a free point can claim it. Example: an offset of (1, 1) gives 2
            // and is accepted, (1.5, 0) gives 2.25 and is skipped.
            float dist = new Vector2(diff.x, diff.y).sqrMagnitude;
            if (dist > 2)
            {
                continue;
            }

            // 行動用パラメタを作成
            m_Used |= useFlag;
            RoutineParam param = new RoutineParam();
            if (entryPointsCount == 0)
            {
                param.actionType = ActionType.PLAYER1;
            }
            else
            {
                param.actionType = ActionType.PLAYER2;
            }
            param.index = entryPointsCount;
            param.useFlag = useFlag;
            // The position given to the character is the stored point passed through
            // TransformPoint.
            param.entryPoint = TransformPoint(entryPoints[entryPointsCount]);
            param.param = GetRouteParam(param.actionType, entryPointsCount);
            
            // キャラクタを登録
            if (m_CharaList.Contains(chara) == false)
            {
                // A character is listed once even if it claims again.
                m_CharaList.Add(chara);
            }

            // ロックカウンタを増やす
            AddLockRefCount();
            
            // The loop returns on the first free slot in range, so a character near both points
            // claims slot 0.
            return CreateParam(CharacterState.Decoparts_SumoPaperring, param);
        }

        return null;
    }

    // ---------------------------------------------------------
    // ロックカウンタを増やす
    // ---------------------------------------------------------
    public void AddLockRefCount()
    {
        m_LockRefCount++;
    }

    // ---------------------------------------------------------
    // ロックカウンタを減らす
    // ---------------------------------------------------------
    public void DecLockRefCount()
    {
        // Clamped so extra releases cannot drive the count negative.
        if (m_LockRefCount > 0)
        {
            m_LockRefCount--;
        }
    }

    // ---------------------------------------------------------
    // ロックチェック
    // false..ロックしていない
    // true..ロックしている
    // ---------------------------------------------------------
    public bool CheckLock()
    {
        if (m_LockRefCount == 0)
        {
            return false;
        }
        return true;
    }
    
    public override void TapAction()
    {
        base.TapAction();
    }

    // ---------------------------------------------------------
    // 更新
    // ---------------------------------------------------------
    protected override void Update()
    {
        base.Update();

        // 立て直し中
        if (objManager.IsFixed() == false)
        {
            // 壁紙を初期化
            Clear();
            // While the object manager reports not fixed, Clear runs every frame and no state
            // handler runs.
            return;
        }
        
        switch (m_State)
        {
            case STATE.READY:   // 準備
                ExecStateReady();
                break;
            case STATE.WAIT:    // 待ち
                ExecStateWait();
                break;
            case STATE.END:     // 終了
                ExecStateEnd();
                break;
            case STATE.PLAY:    // 再生
                ExecStatePlay();
                break;
            case STATE.RESULT:  // 結果
                ExecStateResult();
                break;
        }
    }

    private void ExecStateReady()
    {
        // READY lasts a single frame before slots can be claimed.
        m_State = STATE.WAIT;
    }

    private void ExecStateWait()
    {
        // 使用中
        if (m_Used != 0)
        {
            // Any new claim or release restarts the wait timer, so the 4-second limit counts from
            // the latest change.
            if (m_PrevUsed != m_Used)
            {
                m_WaitTime = 0f;
            }
            m_PrevUsed = m_Used;

            // ウェイトを計測
            m_WaitTime += Time.deltaTime;

            // 全部使用
            int check = 0;
            for (int i = 0; i < entryPoints.Length; i++)
            {
                // Builds the all-claimed mask with one bit per entry point; i & 0x1f keeps the
                // shift within 0 to 31. Two entry points give 3.
                check |= (1 << (i & 0x1f));
            }

            // 全部使用して
            if (m_Used == check &&          // 全部使用
                m_LockRefCount <= 0)        // ロック状態がない
            {
                // Play starts only when every slot is claimed and every lock has been released.
                m_WaitTime = 0f;
                SumouPlay();
                m_State = STATE.PLAY;
            }
            
            // ウェイトタイムを超えたら初期化
            if (m_WaitTime >= 4f)
            {
                // If claims stay incomplete or locked for 4 seconds without change, everyone is
                // sent away.
                m_WaitTime = 0f;
                Clear();
            }
        }
    }

    private void ExecStateEnd()
    {
        // 終了
        if (m_Used == 0)
        {
            // END waits for every claim to be released before resetting.
            Clear();    // クリア    
        }
    }

    private void ExecStatePlay()
    {
        bool finishFlag = false;
        Vector3 pos = Vector3.zero;

        // Counts seconds since the bout began, toward fightTimeMax and the 60-second limit.
        m_FightTime += Time.deltaTime;

        // 相撲アニメ進行
        if (sumouRed != null)
        {
            // Each wrestler wanders between random points near its rest position; when a leg
            // finishes, a new one starts from where it stopped. finishFlag is shared but Update
            // resets it each call.
            sumouRed.transform.localPosition = m_SumouRed.Update(ref finishFlag);
            if (finishFlag == true)
            {
                if (IsTurned() == false)
                {
                    pos = m_SumouRedPos;
                }
                else
                {
                    pos = RevisionTurn(m_SumouRedPos);
                }
                m_SumouRed.Init(pos, sumouRed.transform.localPosition);
            }
        }

        if (sumouBlue != null)
        {
            sumouBlue.transform.localPosition = m_SumouBlue.Update(ref finishFlag);
            if (finishFlag == true)
            {
                if (IsTurned() == false)
                {
                    pos = m_SumouBluePos;
                }
                else
                {
                    pos = RevisionTurn(m_SumouBluePos);
                }
                m_SumouBlue.Init(pos, sumouBlue.transform.localPosition);
            }
        }

        if (m_FightTime >= fightTimeMax)
        {
            // After fightTimeMax the bout ends on the first frame the wrestlers are within 0.4
            // units, or at 60 seconds whatever the distance.
            float dist = Vector3.Distance(sumouRed.transform.localPosition, sumouBlue.transform.localPosition);

            if( dist <= 0.4f || m_FightTime >= 60f )
            {
                // Both action flags rise together so characters polling CheckSumouRedAction and
                // CheckSumouBlueAction react on the same frame.
                m_SumouRed.actionFlag = true;
                m_SumouBlue.actionFlag = true;

                // Random.Range with ints excludes 100, so values 0 to 50 make red lose: 51 chances
                // in 100, against 49 for blue.
                if (Random.Range(0, 100) <= 50)
                {
                    m_SumouRed.loseFlag = true;
                    // The loser's current rotation becomes the start of its fall in LoseUpdate.
                    m_SumouRed.prevQua = sumouRed.transform.localRotation;
                }
                else
                {
                    m_SumouBlue.loseFlag = true;
                    m_SumouBlue.prevQua = sumouBlue.transform.localRotation;
                }

                SumouStop();
                m_State = STATE.RESULT;
            }
        }
    }
    
    /// <summary>
    /// Returns whether the bout has been decided and reports through loseFlag whether red lost;
    /// both stay set until the next SumouPlay.
    /// </summary>
    public bool CheckSumouRedAction(ref bool loseFlag)
    {
        loseFlag = m_SumouRed.loseFlag;
        return m_SumouRed.actionFlag;
    }

    public bool CheckSumouBlueAction(ref bool loseFlag)
    {
        loseFlag = m_SumouBlue.loseFlag;
        return m_SumouBlue.actionFlag;
    }

    private void ExecStateResult()
    {
        // Only the loser rotates; nothing here leaves RESULT, so the part stays there until a
        // reset through Clear.
        if (m_SumouRed.loseFlag == true && sumouRed != null)
        {
            m_SumouRed.LoseUpdate(this, sumouRed.transform);
        }
        if (m_SumouBlue.loseFlag == true && sumouBlue != null)
        {
            m_SumouBlue.LoseUpdate(this, sumouBlue.transform);
        }
    }
}
