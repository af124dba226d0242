/*
 * Lets characters take one of a decoration's entry slots, either to sit or to sleep, and tracks
 * taken slots in the bitmask m_playingBitFlag. IsUsable returns the first free entry point close
 * enough to the character, with a RoutineParam holding the turned points, timing ranges, anime
 * type and the slot's useMask. The slot stays taken until the same mask is passed to Finish.
 */
using UnityEngine;

public class BigMushroom : DecopartsManager
{
    public enum ActionType
    {
        Sit,
        Jump,
        Dive,
    }

    [System.Serializable]
    public class SitParams
    {
        public UnityEngine.Vector3 sitPoint;
        public UnityEngine.Vector3 sitLandPoint;
        public float sitTiming;
        public float sitTime;
        public float minTime;
        public float maxTime;
    };

    [System.Serializable]
    public class SleepParams
    {
        public UnityEngine.Vector3 point;
        public float minTime;
        public float maxTime;
    };

    [SerializeField] Vector3[] m_EntryPoints;
    [SerializeField] SitParams[] m_SitParams;
    [SerializeField] SleepParams[] m_Sleeps;
    /// <summary>
    /// Bit i is set while entry slot i is in use.
    /// </summary>
    private int m_playingBitFlag;

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public Vector3 sitLandPoint;
        public float sitTiming;
        public float sitTime;
        public float minSitTime;
        public float maxSitTime;
        public Vector3 sleepPoint;
        public float minSleepTime;
        public float maxSleepTime;
        public int useMask;
        public CharaAnime animeType;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return m_playingBitFlag != 0;
    }

    public override bool IsAllBusy()
    {
        int playingBit = (1 << m_EntryPoints.Length) - 1;
        return ((m_playingBitFlag & playingBit) == playingBit);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (m_playingBitFlag & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public override bool IsAnimationEnable()
    {
        // Animation is allowed only while no slot at all is taken.
        return (!IsBusy());
    }

    protected override void Awake()
    {
        base.Awake();
        m_playingBitFlag = 0;
        // Sets the base-class field attractsWhenCall to 2 after the base setup has run.
        attractsWhenCall = 2;
    }

    // アニメーション終了時に外部からコールする
    public void Finish(int useMask)
    {
        // Clears only the bits of useMask; for example, 0b11 with mask 0b01 leaves 0b10.
        m_playingBitFlag &= ~useMask;
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            // Taken slots are skipped before any distance check.
            if (IsBusyByEntryPoint(i))
            {
                continue;
            }

            Vector3 entryPoint = RevisionTurn(this.m_EntryPoints[i]);

            // 引数で指定したキャラクタへの距離で比較します。
            Vector3 sub = entryPoint - pos;
            if (sub.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            // Slot 0 reads m_SitParams[0] for a sit, and slot 1 reads m_Sleeps[1 -
            // m_SitParams.Length] for a sleep, so with one SitParams entry that is m_Sleeps[0].
            // Other slots get only the entry point and mask.
            switch (i)
            {
            case 0:
                param.sitPoint = RevisionTurn(m_SitParams[i].sitPoint);
                param.sitLandPoint = RevisionTurn(m_SitParams[i].sitLandPoint);
                param.sitTiming = m_SitParams[i].sitTiming;
                param.sitTime = m_SitParams[i].sitTime;
                param.minSitTime = m_SitParams[i].minTime;
                param.maxSitTime = m_SitParams[i].maxTime;
                param.animeType = CharaAnime.Sit;
                break;

            case 1:
                param.sleepPoint = RevisionTurn(m_Sleeps[i - m_SitParams.Length].point);
                param.minSleepTime = m_Sleeps[i - m_SitParams.Length].minTime;
                param.maxSleepTime = m_Sleeps[i - m_SitParams.Length].maxTime;
                param.animeType = CharaAnime.Sleeping;
                break;
            }
            param.useMask = (1 << i);
            // The slot is marked taken only after its parameters are filled, and the first
            // matching slot wins.
            m_playingBitFlag |= param.useMask;
            return CreateParam(CharacterState.Decoparts_BigMushroom, param);
        }
        return null;
    }
}
