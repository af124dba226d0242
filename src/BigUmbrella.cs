/*
 * Hands out a decoration's entry slots to nearby characters and tracks taken slots in the bitmask
 * sits. IsUsable returns the first free entry point close enough to the character, with its turned
 * sit point, time range, sleepPro and mask, and Finish clears that mask. While any slot is taken,
 * Update keeps starting CreateRainDrop. That coroutine spawns one rain line and one rain drop at a
 * random point pair and holds a flag until the line object is gone, so only one drop cycle runs at
 * a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BigUmbrella : DecopartsManager
{
    public class RoutineParam
    {
        public UnityEngine.Vector3 entryPoint;
        public UnityEngine.Vector3 sitPoint;
        public float minActionTime;
        public float maxActionTime;
        public int useMask;
        public int sleepPro;
    }

    [SerializeField] private Vector3[] entryPoints;
    [SerializeField] private Vector3[] sitPoints;
    /// <summary>
    /// Bit i is set while entry slot i is taken.
    /// </summary>
    private int sits;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BigUmbrella;


    [SerializeField]
    private float sideSitTime = 0.8f;

    [SerializeField]
    private float sideSitStartTiming = 0.7f;

    [SerializeField]
    private float minSitTime = 5.0f;  // 最小停止時間
    [SerializeField]
    private float maxSitTime = 10.0f; // 最大停止時間
    [SerializeField]
    private int sleepPro = 50;

    [SerializeField]
    private GameObject m_RainLine;
    [SerializeField]
    private List<Transform> m_RainLinePoints;
    [SerializeField]
    private GameObject m_RainDrop;
    [SerializeField]
    private List<Transform> m_RainDropPoints;
    [SerializeField]
    private float m_RainDropInterval = 1.5f;      // 雨粒が発生する経過時間

    /// <summary>
    /// True while a CreateRainDrop run is in progress; Update starts no second run while it is set.
    /// </summary>
    private bool m_IsCreatingRainDrop;

    // ======================================================================
    // 公開プロパティ(publicメソッド)
    // ====================================================================
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return sits != 0;
    }

    public override bool IsAllBusy()
    {
        int flags = (1 << sitPoints.Length) - 1;
        return ((sits & flags) == flags);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    // アニメーション終了時に外部からコールする
    public void Finish(int useMask)
    {
        sits &= ~useMask;
    }

    protected override void Awake()
    {
        base.Awake();
        sits = 0;
    }

    /// <summary>
    /// Each frame while a slot is taken and no run is active, a new run starts; the base Update
    /// always runs first.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // 誰も使っていないなら処理をしない。
        if (!IsBusy())
        {
            return;
        }

        if (m_IsCreatingRainDrop)
        {
            return;
        }

        StartCoroutine(CreateRainDrop());
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(this.entryPoints[i]);

            int useBit = 1 << i;

            // 使用中かどうか
            if ((sits & useBit) != 0)
            {
                continue;
            }

            // 引数で指定したキャラクタへの距離で比較します。
            Vector3 sub = entryPoint - pos;
            if (sub.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.sitPoint = RevisionTurn(this.sitPoints[i]);
            param.useMask = useBit;
            param.minActionTime = minSitTime;
            param.maxActionTime = maxSitTime;
            param.sleepPro = sleepPro;
            // The bit is set just before returning, so the same slot is skipped on the next call.
            sits |= param.useMask;
            return CreateParam(this.changeState, param);
        }
        return null;
    }

    public IEnumerator CreateRainDrop()
    {
        m_IsCreatingRainDrop = true;

        // With the default 1.5, the first drop appears 1.5 seconds after a slot becomes taken;
        // busy is not checked again after the wait.
        yield return new WaitForSeconds(m_RainDropInterval);

        // The integer Random.Range excludes its upper bound, and the same index is used for
        // m_RainLinePoints, so that list needs at least as many entries.
        int randomId = Random.Range(0, m_RainDropPoints.Count);

        GameObject rainline = Instantiate(m_RainLine);
        rainline.transform.parent = this.transform;
        rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;

        GameObject raindrop = Instantiate(m_RainDrop);
        raindrop.transform.parent = this.transform;
        raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;

        // Waits frame by frame until the spawned rain line object has been destroyed; the flag
        // stays set until then.
        while (rainline != null)
        {
            yield return null;
        }

        m_IsCreatingRainDrop = false;
    }
}
