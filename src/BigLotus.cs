/*
 * Hands out a decoration's entry slots to nearby characters and tracks which slots are taken in
 * the bitmask used. IsUsable picks the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of
 * the character and sets its bit. It then chooses a sit, jump or dive action and packs the points
 * and timings into a RoutineParam passed to CreateParam with changeState. The holder must later
 * hand the same useFlag to Finish, which clears the bit and stops the rain drop animations once no
 * slot is in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigLotus : DecopartsManager
{
    /// <summary>
    /// Slots 0 and 2 always get Sit in IsUsable; slot 1 gets Jump or Dive.
    /// </summary>
    public enum ActionType
    {
        Sit,
        Jump,
        Dive,
    }

    /// <summary>
    /// These point arrays and the timing arrays below are parallel and indexed by entry slot; a
    /// zero sit or dive point counts as absent for that slot.
    /// </summary>
    [SerializeField] public Vector3[] entryPoints;
    [SerializeField] public Vector3[] sitPoints;
    [SerializeField] public Vector3[] jumpPoints;
    [SerializeField] public Vector3[] divePoints;

    [SerializeField] private float[] sitTimes;
    [SerializeField] private float[] sitStartTimings;

    /// <summary>
    /// Compared against Random.value (0 to 1) in IsUsable; a larger value makes a dive more likely
    /// on a slot that has both a sit and a dive point.
    /// </summary>
    [SerializeField] private float diveParsent;
    [SerializeField] private float[] diveTimes;
    [SerializeField] private float[] diveStartTimings;
    [SerializeField] private float[] diveJumpHeight;
    [SerializeField] private float[] diveAnimeSwitchTimings;
    [SerializeField] private float[] diveSitupTimes;
    [SerializeField] private Vector3[] diveLandingOffset;

    /// <summary>
    /// Bit i is set while entry slot i is taken; for example, slots 0 and 2 taken gives 0b101 = 5.
    /// </summary>
    private int used;

    [SerializeField]
    private bool simultaneousUse=true;  // 複数同時使用の許可

    [SerializeField]
    private float minSitTime=5.0f;  // 最小停止時間
    [SerializeField]
    private float maxSitTime=10.0f; // 最大停止時間
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BigLotus;

    [SerializeField] private ParticleSystem dustParticle = null;

    [SerializeField]
    private List<exSpriteAnimation> m_RainDropAnimation;

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public float actionTime;
        public float situpTime;
        public float actionStartTiming;
        public float action2StartTiming;
        public float diveJumpHeight;
        public Vector3 diveLandingOffset;
        public int useFlag;
        public float minSitTime;
        public float maxSitTime;
    }

    public void EmmitDustParticle()
    {
        if (dustParticle != null)
        {
            dustParticle.Play();
        }
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // With three sit points, flags = (1 << 3) - 1 = 7; used = 5 gives 5 & 7 = 5, which is not
        // 7, so not all busy.
        int flags = (1 << sitPoints.Length) - 1;
        return ((used & flags) == flags);
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            // With simultaneous use, only this slot's bit counts; otherwise any taken slot makes
            // every slot report busy, although IsUsable itself checks only the slot's own bit.
            return (used & (1 << entryPointIndex)) != 0;
        }

        return used != 0;
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    // アニメーション終了時に外部からコールする
    public void Finish(int useFlag)
    {
        // Clears only the bits in useFlag: used = 0b110 with useFlag = 0b010 leaves 0b100, and
        // clearing an unset bit changes nothing.
        used &= ~useFlag;

        // すべて使われていないなら降っている雨を停止する
        if (used == 0)
        {
            StopRainDropAnimation();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        // The character position is taken relative to this object in local space, so it can be
        // compared directly with the turned entry points.
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint  = RevisionTurn(this.entryPoints[i]);

            int useBit = 1 << i;

            // 使用中かどうか
            if ((useBit & used) != 0)
            {
                continue;
            }

            // 引数で指定したキャラクタへの距離で比較します。
            Vector3 sub = entryPoint - pos;
            if (sub.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The bit is claimed before the parameters are built, so a second call for another
            // character skips this slot at once.
            used |= useBit;

            RoutineParam param = new RoutineParam();
            bool sit = true;
            // A slot with no array element, or with a zero vector, has no point of that kind.
            bool hasSitPoint = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
            bool hasDivePoint = (i < divePoints.Length && divePoints[i] != Vector3.zero);
            if (hasSitPoint && hasDivePoint)
            {
                // Only reached when both points exist: with diveParsent 0.3, a roll of 0.2 gives a
                // dive and a roll of 0.5 gives a sit.
                sit = (Random.value < diveParsent)? false : true;
            }
            else
            {
                sit = hasSitPoint;
            }

            // Slot 1 Jump reuses the sit timings plus a jump point, while Dive takes its times,
            // switch timing, jump height and landing offset from the dive arrays; the sit paths
            // use sitTimes for both actionTime and situpTime.
            switch (i)
            {
            case 0:
            case 2:
                param.actionStartTiming = sitStartTimings[i];
                param.actionTime = sitTimes[i];
                param.situpTime = sitTimes[i];
                param.actionPoint = RevisionTurn(this.sitPoints[i]);
                param.entryPoint = entryPoint;
                param.actionType = ActionType.Sit;
                break;

            case 1:
                if (sit)
                {
                    param.jumpPoint = RevisionTurn(this.jumpPoints[i]);
                    param.actionStartTiming = sitStartTimings[i];
                    param.actionTime = sitTimes[i];
                    param.situpTime = sitTimes[i];
                    param.actionPoint = RevisionTurn(this.sitPoints[i]);
                    param.entryPoint = entryPoint;
                    param.actionType = ActionType.Jump;
                }
                else
                {
                    param.actionStartTiming = diveStartTimings[i];
                    param.actionTime = diveTimes[i];
                    param.actionPoint = RevisionTurn(this.divePoints[i]);
                    param.situpTime = diveSitupTimes[i];
                    param.action2StartTiming = diveAnimeSwitchTimings[i];
                    param.diveJumpHeight = diveJumpHeight[i];
                    param.diveLandingOffset = diveLandingOffset[i];
                    param.entryPoint = entryPoint;
                    param.actionType = ActionType.Dive;
                }
                break;
            }
            param.useFlag = useBit;
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;
            return CreateParam(this.changeState, param);
        }
        // Null when every slot is taken or no free entry point is close enough to the character.
        return null;
    }

    // 降っている雨をアニメーションで再生する
    public void PlayRainDropAnimation()
    {
        if(m_RainDropAnimation != null)
        {
            foreach (exSpriteAnimation animation in m_RainDropAnimation)
            {
                // Each rain object is activated before its default animation is played, because
                // StopRainDropAnimation deactivates it.
                animation.gameObject.SetActive(true);
                animation.Play(animation.defaultAnimation.name);
            }
        }
    }

    // 降っている雨をアニメーションで停止する
    public void StopRainDropAnimation()
    {
        if(m_RainDropAnimation != null)
        {
            foreach (exSpriteAnimation animation in m_RainDropAnimation)
            {
                animation.Stop();
                animation.gameObject.SetActive(false);
            }
        }
    }
}
