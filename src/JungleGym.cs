/*
 * Lets a character take one of several gym spots, each giving a walk, sit or sleep routine chosen
 * by the entry point's index. IsUsable scans entry points in order and takes the first one that is
 * both free and close enough. It fills a RoutineParam from the matching serialized table and
 * reserves bit 1 << index in m_playingBitFlag. Finish clears the mask that is passed back. The
 * busy and animation queries all read that same bitmask.
 */
using UnityEngine;

public class JungleGym : DecopartsManager {
    /// <summary>
    /// Only the fields for the chosen routine kind are filled; the rest keep their defaults.
    /// useMask is the value to hand back to Finish.
    /// </summary>
    public class RoutineParam {
        public Vector3 entryPoint;
        public int walkActionIndex;
        public Vector3[] walkPathes;
        public float minWalkActionTime;
        public float maxWalkActionTime;

        public Vector3 sitPoint;
        public Vector3 sitRotatePoint;
        public Vector3 sitLandPoint;
        public float minSitTime;
        public float maxSitTime;

        public Vector3 sleepPoint;
        public float minSleepTime;
        public float maxSleepTime;

        public int useMask;
        public CharaAnime animeType;
    }
    
    [SerializeField]
    Vector3[] m_entryPoints;

    [System.Serializable]
    public class WalkParams {
        public int actionIndex;
        public Vector3[] pathes;
        public float minTime;
        public float maxTime;
    }

    [SerializeField]
    WalkParams[] m_Walks;

    [System.Serializable]
    public class SitParams {
        public Vector3 landPoint;
        public Vector3 rotatePoint;
        public Vector3 point;
        public float minTime;
        public float maxTime;
    }

    [SerializeField]
    SitParams[] m_SitParams;

    [System.Serializable]
    public class SleepParams {
        public Vector3 point;
        public float minTime;
        public float maxTime;
    }

    [SerializeField]
    SleepParams[] m_Sleeps;
    
    int m_playingBitFlag;

    /// <summary>
    /// 開始ポイントを取得
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_entryPoints);
    }

    /// <summary>
    /// 使用途中かどうか
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        return m_playingBitFlag != 0;
    }
    
    /// <summary>
    /// 全て使用中かどうか
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // A mask with one bit per entry point; for example, eight points give 255, so all slots
        // must be set.
        int test = (1 << m_entryPoints.Length) - 1;
        return (m_playingBitFlag & test) == test;
    }
    
    /// <summary>
    /// 引数の開始地点が使用中かどうか
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        // Index values must stay below 32, since the bits live in an int.
        return (m_playingBitFlag & (1 << entryPointIndex)) != 0;
    }

    /// <summary>
    /// 利用可能か？
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation() {
        // Reports true only when every entry point is occupied.
        return IsAllBusy();
    }

    /// <summary>
    /// アニメーションが再生可能かどうか
    /// </summary>
    /// <returns></returns>
    public override bool IsAnimationEnable() {
        return !IsBusy();
    }

    /// <summary>
    /// awake
    /// </summary>
    protected override void Awake() {
        base.Awake();
        m_playingBitFlag = 0;
        attractsWhenCall = 4;
    }
    
    /// <summary>
    /// 終了通知
    /// </summary>
    /// <param name="useMask"></param>
    public void Finish(int useMask) {
        // Clears only the bits in useMask; passing back a RoutineParam's useMask frees exactly
        // that spot.
        m_playingBitFlag &= ~useMask;
    }

    protected override DecopartsManager.Param IsUsable(Character chara) {
        // Distance is checked in full 3D against ENTRY_DISTANCE_LIMIT_SQR, after each entry point
        // is mirrored by RevisionTurn.
        Vector3 lp = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_entryPoints.Length; ++i) {
            if (IsBusyByEntryPoint(i)) {
                continue;
            }

            Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);
            float sqr_diff = (entryPoint - lp).sqrMagnitude;
            if (sqr_diff > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;

            switch (i) {
            case 0:
                {
                    Vector3[] pathes = new Vector3[m_Walks[i].pathes.Length];
                    for (int j = 0; j < m_Walks[i].pathes.Length; ++j) {
                        // Each path point is mirrored on its own so that the walk follows the
                        // turned layout.
                        pathes[j] = RevisionTurn(m_Walks[i].pathes[j]);
                    }
                    param.walkPathes = pathes;
                    param.walkActionIndex = m_Walks[i].actionIndex;
                    param.minWalkActionTime = m_Walks[i].minTime;
                    param.maxWalkActionTime = m_Walks[i].maxTime;
                    param.animeType = CharaAnime.Walk;
                }
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                // The sit table is offset by the walk count; with one walk entry, index 1 reads
                // m_SitParams[0] and index 6 reads m_SitParams[5].
                param.sitPoint = RevisionTurn(m_SitParams[i - m_Walks.Length].point);
                param.sitRotatePoint = RevisionTurn(m_SitParams[i - m_Walks.Length].rotatePoint);
                param.sitLandPoint = RevisionTurn(m_SitParams[i - m_Walks.Length].landPoint);
                param.minSitTime = m_SitParams[i - m_Walks.Length].minTime;
                param.maxSitTime = m_SitParams[i - m_Walks.Length].maxTime;
                param.animeType = CharaAnime.Sit;
                break;
            case 7:
                // With one walk and six sit entries, index 7 resolves to m_Sleeps[0]. Indices from
                // 8 up match no case, keep only entryPoint, and are still reserved below.
                param.sleepPoint = RevisionTurn(m_Sleeps[i - m_SitParams.Length - m_Walks.Length].point);
                param.minSleepTime = m_Sleeps[i - m_SitParams.Length - m_Walks.Length].minTime;
                param.maxSleepTime = m_Sleeps[i - m_SitParams.Length - m_Walks.Length].maxTime;
                param.animeType = CharaAnime.Sleeping;
                break;
            }

            param.useMask = 1 << i;
            // The spot is reserved before returning, so a second caller in the same frame skips
            // it.
            m_playingBitFlag |= param.useMask;

            return CreateParam(CharacterState.Decoparts_JungleGym, param);
        }
        
        return null;
    }
}
