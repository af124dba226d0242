/*
 * Lets characters start a jump-and-slide routine on an iceberg from any of several entry points.
 * Claimed entry points are kept in a bitmask, which is cleared on Awake, on a position change and
 * on a turn change. Tapping the iceberg restarts its particle systems.
 */
using UnityEngine;

public class IceBerg : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3[] jumpPoints;
        public Vector3 slideStartPos;
        public Vector3 slideEndPos;
        public Vector3 endPoint;
        public int index;
    }
    [SerializeField]
    private Vector3[] m_entryPoints;
    [SerializeField]
    private Vector3[] m_jumpPoints;
    [SerializeField]
    private Vector3 m_slideStartPos;
    [SerializeField]
    private Vector3 m_slideEndPos;
    [SerializeField]
    private Vector3 m_endPos;

    [SerializeField]
    private ParticleSystem[] m_particles;

    private int m_used;

    private void Clear()
    {
        m_used = 0;
    }
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }
    protected override void Awake()
    {
        base.Awake();
        Clear();
    }
    protected override void OnChangePosition()
    {
        Clear();
    }
    protected override void OnChangeTurn()
    {
        Clear();
    }
    public override void TapAction()
    {
        base.TapAction();
        if (m_particles != null)
        {
            foreach (var p in m_particles)
            {
                // && binds tighter than ||, so a system restarts when it is stopped, or when it is
                // playing and has run for more than 9 seconds.
                if (p.isPlaying && p.time > 9.0f || p.isPlaying == false)
                {
                    p.Play();
                }
            }
        }
    }
    public void Finish(int index)
    {
        // index & 31 keeps the shift within 0 to 31, e.g. index 33 clears bit 1.
        m_used &= ~(1 << (index & 31));
    }
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        var len = chara.transform.localPosition - base.transform.localPosition;
        for (int i = 0; i < m_entryPoints.Length; ++i)
        {
            var index = i;
            var entryPoint = RevisionTurn(m_entryPoints[index]);
            var mask = 1 << index;
            if ((mask & m_used) != 0)
            {
                continue;
            }
            var diff = entryPoint - len;
            // Only x and y are compared, against a fixed squared distance of 0.3 rather than
            // ENTRY_DISTANCE_LIMIT_SQR, so depth differences are ignored.
            if (new Vector2(diff.x, diff.y).sqrMagnitude <= 0.3f)
            {
                m_used |= mask;
                var p = new IceBerg.RoutineParam();
                {
                    p.index = index;
                    // The points passed on go through TransformPoint from the authored values, not
                    // from the RevisionTurn result used for the distance check.
                    p.entryPoint = TransformPoint(m_entryPoints[index]);
                    p.jumpPoints = TransformPoint(m_jumpPoints);
                    p.slideStartPos = TransformPoint(m_slideStartPos);
                    p.slideEndPos = TransformPoint(m_slideEndPos);
                    p.endPoint = TransformPoint(m_endPos);
                    return CreateParam(CharacterState.Decoparts_Iceberg, p);
                }
            }
        }
        return null;
    }
}
