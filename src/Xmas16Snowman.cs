/*
 * Snowman decoration part that lets characters claim one of its entry points and can swap its face
 * behind a puff of smoke. IsUsable claims the first free entry near the character by setting its
 * bit in m_Used, and returns a route built from the matching entry, move and end points. Finish
 * releases that bit, and moving or turning the part clears every claim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Xmas16Snowman : DecopartsManager
{
    [SerializeField] private Object m_smokeParticlePrefab;
    /// <summary>
    /// m_entryPoints, m_movePoints and m_endPoints are read with the same index, so the last two
    /// need at least as many elements; index i is bit i of m_Used.
    /// </summary>
    [SerializeField] private Vector3[] m_entryPoints;
    [SerializeField] private Vector3[] m_movePoints;
    [SerializeField] private Vector3[] m_endPoints;
    [SerializeField] private GameObject m_normalWear;
    [SerializeField] private GameObject m_smileWear;
    /// <summary>
    /// Bitmask of claimed entry points, cleared one bit at a time by Finish and all at once by
    /// Clear.
    /// </summary>
    int m_Used;
    int m_PrevUsed;
    float m_WaitTime;
    float m_WaitTimeMax;

    bool m_isWearChange = false; //!< 顔が切り替わっているかどうか.
    //! 内部情報をクリアする.
    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0;
        m_WaitTimeMax = 0;
    }

    //! 入口の位置配列を取得する.
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }

    //! Awake.
    protected override void Awake()
    {
        base.Awake();
        Clear();
    }

    //! 場所が変更された時のハンドラ.
    protected override void OnChangePosition()
    {
        Clear();
    }

    //! 回転が変更された時のハンドラ.
    protected override void OnChangeTurn()
    {
        Clear();
    }

    //! 使用終了.
    public void Finish(int index)
    {
        // index&31 keeps the shift inside an int's 32 bits; releasing a bit that is not set
        // changes nothing.
        m_Used &= ~(1<<(index&31));
    }

    //! 表情を切り替える
    public void ChangeFacial()
    {
        // Three smoke puffs are stacked at heights 6, 4.25 and 2.5 above the snowman, offset to z
        // -0.08.
        for (int i = 0; i < 3; i++)
        {
            GameObject smoke = (GameObject)Instantiate(m_smokeParticlePrefab);
            smoke.transform.position = transform.position + new Vector3(0f, 6f - i * 1.75f, -0.08f); 
        }   
        StartCoroutine(OnChangeWear());
    }

    /// <summary>
    /// Waits 0.3 s so the face swaps under the smoke; each call toggles, so a second ChangeFacial
    /// brings back the normal face.
    /// </summary>
    IEnumerator OnChangeWear()
    {
        yield return new WaitForSeconds(0.3f);
        m_isWearChange = !m_isWearChange;
        m_normalWear.SetActive(!m_isWearChange);
        m_smileWear.SetActive(m_isWearChange);
    }

    //! 利用チェック.
    protected override Param IsUsable(Character chara)
    {
        // Entries are tested in array order and the first free one within sqrt(0.30), about 0.55
        // units in X and Y, is taken.
        Vector3 ctrPos = chara.transform.localPosition - transform.localPosition;
        for ( int i = 0; i < m_entryPoints.Length; i++ )
        {
            int index = i;
            Vector3 entryPoint = RevisionTurn(m_entryPoints[index]);	// 入り口位置.

            int usedFlag = 1<<index;
            // 使用済みかどうか.
            if((usedFlag & m_Used)!=0) continue;

            // 距離判定.
            float distSqr = new Vector2((entryPoint-ctrPos).x, (entryPoint-ctrPos).y).sqrMagnitude;
            if(distSqr>0.30f) continue;

            // 使用済みにする.
            m_Used |= usedFlag;

            // 接近ルートを作成.
            RoutineParam param = new RoutineParam();
            param.index = index;
            // Route points are converted to world space, while the distance test used the
            // RevisionTurn-adjusted local point.
            param.entryPoint = TransformPoint(m_entryPoints[index]);   
            param.movePoint = TransformPoint(m_movePoints[index]);   
            param.endPoint = TransformPoint(m_endPoints[index]);   

            return CreateParam(CharacterState.Decoparts_Xmas16Snowman, param);
        }

        return null;
    }

    //! 更新.
    protected override void Update()
    {
        base.Update();
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 movePoint;
        public Vector3 endPoint;
        public int index;
    }
}
