/*
 * Runs a decoration part where characters take numbered entry points, each tied to a route by the
 * same index. IsUsable claims a free entry point in the m_Used bitmask when the character is
 * within 2 units in x and y, records the character and hands over the route. Finish frees the
 * point, and once all points are free it resets the success, result and finish flags. Clear also
 * puts every parts object back at its set position on Awake, on position or turn changes, and on
 * every Update while the object is not fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Newyear17Fukuwarai : DecopartsManager
{
    public enum ActionType
    {
        IN,
        GUEST,  /**< 受け取り窓口 */
        NUM,
    };

    /**
     * @brief ルーティンパラメータ
     */
    public class RoutineParam
    {
        public Vector3 entryPoint;          //!< 進入先
        public Vector3 actionPoint;
        public ActionType actionType;       //!< アクションタイプ
        public int index;                   //!< インデックス
        public int useFlag;                 //!< 使用フラグ
        public RouteParam param;            //!< ルートパラメータ
    }

    [Serializable]
    public class RouteParam
    {
        /// <summary>
        /// GetRouteParam matches on this value, and IsUsable copies it into the routine's
        /// actionType.
        /// </summary>
        public ActionType type;     //<! ルート種類
        public Vector3[] path;      //<! 経路
        public int index;           //<! Indexに対応するのルート
    }

    public Vector3[] entryPoints;   //<! 進入点
    /// <summary>
    /// Read with the same index as entryPoints, so it needs at least as many entries.
    /// </summary>
    public RouteParam[] routeParam; //<! 経路

    /// <summary>
    /// Arrays read by part index in Clear, so partsSetPosition needs at least as many entries as
    /// partsObject.
    /// </summary>
    public Vector3[]  partsSuccessPosition; //!< 配置の正解位置
    public Vector3[]  partsSetPosition;     //!< 配置位置
    public exSprite[] partsObject;          //!< 配置オブジェクト

    public Vector3 rollingPosition;

    int m_Used = 0; //!< ビットフラグ
    int m_PrevUsed = 0; //!< ビットフラグ
    float      m_WaitTime; //!< 待機時間
    float      m_WaitTimeMax; //!< 待機時間

    bool m_SuccessFlag; //!< 合格フラグ
    bool m_ResultFlag;  //!< 結果フラグ

    bool m_FinishFlag;  //!< 終了フラグ

    /// <summary>
    /// Characters currently holding an entry point; a character is added at most once.
    /// </summary>
    List<Character> m_CharaList = new List<Character>();

    /// <summary>
    /// With pos false the flags and usage are reset but the parts objects stay where they are,
    /// which is what Finish uses.
    /// </summary>
    private void Clear(bool pos = true)
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;

        m_SuccessFlag = false;
        m_ResultFlag = false;
        m_FinishFlag = false;

        m_CharaList.Clear();

        if (pos)
        {
            // Every part is re-enabled at its turn-adjusted set position.
            for (int i = 0;i < partsObject.Length; ++i)
            {
                SetActivePartsObject(i, true,
                    RevisionTurn(partsSetPosition[i]));
            }
        }
    }

    public Newyear17Fukuwarai.RouteParam GetRouteParam(Newyear17Fukuwarai.ActionType type)
    {
        // Returns the first route of the given type, or null when none matches.
        for (int i = 0; i < routeParam.Length; ++i)
        {
            if (routeParam[i].type == type)
            {
                return routeParam[i];
            }
        }
        return null;
    }

    /**
     * @brief ビットチェック！
     *
     * @param index 検査インデックス
     *
     * @return ビットが立っていたら、true。
     */
    public bool IsActive(int index)
    {
        // True when entry point index is currently claimed.
        int bit = 1 << index;
        if ((m_Used & bit) != 0)
        {
            return true;
        }

        return false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    //! 位置を変更した時のハンドラ
    protected override void OnChangePosition()
    {
        // Moving or turning the part restarts everything, including the part positions.
        Clear();
    }

    //! ターンを変更した時のハンドラ
    protected override void OnChangeTurn()
    {
        Clear();
    }

    /**
     * @brief アクションの終了
     */
    public void Finish(int useFlag, Character chara, int index)
    {
        // 使用フラグの削除
        m_Used &= ~useFlag;

        // キャラクタから排除する
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }

        // When the last user leaves, every flag resets, including finish, so the part accepts
        // characters again.
        if (m_Used == 0)
        {
            Clear(false);
        }
    }

    /**
     * @brief 使用可能かどうか
     */
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // No new users are accepted once the finish flag is set, until a Clear resets it.
        if (m_FinishFlag)
        {
            return null;
        }

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i) {
            // エントリーポイントの取得
            int index = i;
            Vector3 checkPos = RevisionTurn(entryPoints[index]);

            int bitFlag = 1 << index;

            // 使用フラグ
            if ((bitFlag & m_Used) != 0)
            {
                continue;
            }

            // 座標チェック
            Vector3 diff = checkPos - charaPos;
            // Only x and y count, and the comparison uses squared length. For example, a diff of
            // (1.5, 1.5, 9) gives 4.5 > 4 and is rejected even though z is ignored, while (1, 1,
            // 9) gives 2 and passes. The limit works out to 2 units.
            float distance = new Vector2(diff.x, diff.y).sqrMagnitude;
            if (distance > 4.0f)
            {
                // A free entry point that is too far is skipped, so later entry points are still
                // tried.
                continue;
            }

            // 使用可能のため、有効処理
            m_Used |= bitFlag;

            // パラメータの取得
            RoutineParam param = new RoutineParam();
            // The route is taken by the entry point's index, not looked up by type.
            param.actionType = routeParam[i].type;
            param.index = i;
            param.useFlag = bitFlag;
            param.entryPoint = TransformPoint(entryPoints[i]);
            param.param = routeParam[i];

            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            // キャラクターのステートを取得
            return CreateParam(CharacterState.Decoparts_Newyear17Fukuwarai, param);
        }
        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

        // While the part is not fixed in place, it resets on every frame and does nothing else.
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }
    }

    public void SetActivePartsObject(int index, bool act, Vector3 pos)
    {
        // Sets the position before changing the active state; pos is a local position.
        partsObject[index].transform.localPosition = pos;
        partsObject[index].gameObject.SetActive(act);
    }

    /**
     * @brief 成功か失敗か。
     *        回転終了時にセットされる。
     *
     * @return 正解時、true
     */
    public bool CheckSucccess()
    {
        return m_SuccessFlag;
    }

    /**
     * @brief 成功処理のセット
     */
    public void SetSucccess(bool success, bool result = false)
    {
        // result defaults to false, so a call without it also clears the result flag.
        m_SuccessFlag = success;
        m_ResultFlag = result;
    }

    /**
     * @brief 結果フラグ取得
     *
     * @return 成功・失敗が表示されたら、true
     */
    public bool CheckResult() { return m_ResultFlag; }

    /**
     * @brief 終了フラグのセット
     */
    public void SetFinish(bool finish)
    {
        m_FinishFlag = finish;
    }

    /**
     * @brief 終了かどうか
     */
    public bool CheckFinish()
    {
        return m_FinishFlag;
    }
}
