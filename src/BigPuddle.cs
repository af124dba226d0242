/*
 * Assigns a decoration's entry slots to nearby characters and tracks taken slots in the bitmask
 * used. IsUsable gives the first free slot close enough to the character a RoutineParam with its
 * index, useFlag, turned entry, middle and action points, action time range, fade speed, the
 * ripple prefab and six turned ripple points. Finish clears the slot's bit and stops every ripple
 * animation once no slot is taken. Single ripple animations can be started and stopped by index
 * into m_RippleAnimations.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigPuddle : DecopartsManager
{
    [SerializeField] private Vector3[] m_EntryPoint;
    [SerializeField] private Vector3[] m_MiddlePoint;
    [SerializeField] private Vector3[] m_ActionPoint;
    [SerializeField] private float[] m_MinActionTime;
    [SerializeField] private float[] m_MaxActionTime;
    /// <summary>
    /// Copied unchanged into every RoutineParam as colorAlphaSpeed.
    /// </summary>
    [SerializeField] private float m_ColorAlphaSpeed = 0.5f;

    [SerializeField] private GameObject ripple;
    [SerializeField] private Vector3 ripplePoint;
    [SerializeField] private Vector3 ripplePoint1;
    [SerializeField] private Vector3 ripplePoint2;
    [SerializeField] private Vector3 ripplePoint3;
    [SerializeField] private Vector3 ripplePoint4;
    [SerializeField] private Vector3 ripplePoint5;

    [SerializeField]
    private List<exSpriteAnimation> m_RippleAnimations;

    /// <summary>
    /// Bit i is set while entry slot i is in use.
    /// </summary>
    private int used;

    public class RoutineParam
    {
        public int index;
        public int useFlag;
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public float minActionTime;
        public float maxActionTime;
        public float colorAlphaSpeed;

        public GameObject ripple;
        public Vector3 ripplePoint;
        public Vector3 ripplePoint1;
        public Vector3 ripplePoint2;
        public Vector3 ripplePoint3;
        public Vector3 ripplePoint4;
        public Vector3 ripplePoint5;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoint);
    }

    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // Exact equality with the full mask: with two entry points, only used == 3 counts as all
        // busy.
        return used == (1 << m_EntryPoint.Length) - 1;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (used & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useFlag)
    {
        // For example, used = 0b11 with useFlag = 0b01 leaves 0b10, so the ripples keep playing; a
        // later Finish(0b10) reaches zero and stops them all.
        used &= ~useFlag;

        // すべて使われていないなら波紋を停止する
        if (used == 0)
        {
            StopAllRippleAnimation();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    protected override Param IsUsable(Character chara)
    {
        // Returns early when every slot is taken, before any distance work.
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoint.Length; ++i)
        {
            int useBit = (1 << i);
            if ((useBit & used) != 0)
            {
                continue;
            }

            // GetEntryPoints turns the whole array on each pass, and only element i is taken.
            Vector3 entryPoint = GetEntryPoints ()[i];

            // 引数で指定したキャラクタへの距離で比較します。
            Vector3 sub = entryPoint - pos;
            if (sub.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            used |= useBit;

            RoutineParam param = new RoutineParam();
            // index carries the slot number i alongside the matching bit in useFlag.
            param.index = i;
            param.useFlag = useBit;
            param.entryPoint = entryPoint;
            param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
            param.actionPoint = RevisionTurn(m_ActionPoint[i]);
            param.minActionTime = m_MinActionTime[i];
            param.maxActionTime = m_MaxActionTime[i];
            param.colorAlphaSpeed = m_ColorAlphaSpeed;

            // The ripple prefab is passed by reference, and all six ripple points are turned the
            // same way for every slot.
            param.ripple = ripple;
            param.ripplePoint = RevisionTurn(this.ripplePoint);
            param.ripplePoint1 = RevisionTurn(this.ripplePoint1);
            param.ripplePoint2 = RevisionTurn(this.ripplePoint2);
            param.ripplePoint3 = RevisionTurn(this.ripplePoint3);
            param.ripplePoint4 = RevisionTurn(this.ripplePoint4);
            param.ripplePoint5 = RevisionTurn(this.ripplePoint5);

            return CreateParam(CharacterState.Decoparts_BigPuddle, param);
        }
        return null;
    }

    // アニメーション再生中かどうか
    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

    // 波紋をアニメーションで再生する
    public void PlayRippleAnimation(int index)
    {
        // Index straight into the list; a null element is skipped, and otherwise the object is
        // activated before its default animation plays.
        if (m_RippleAnimations[index] != null)
        {
            m_RippleAnimations[index].gameObject.SetActive(true);
            m_RippleAnimations[index].Play(m_RippleAnimations[index].defaultAnimation.name);
        }
    }

    // 波紋をアニメーションで停止する
    public void StopRippleAnimation(int index)
    {
        // Undoes PlayRippleAnimation for one index by stopping the animation and deactivating the
        // object.
        if (m_RippleAnimations[index] != null)
        {
            m_RippleAnimations[index].Stop();
            m_RippleAnimations[index].gameObject.SetActive(false);
        }
    }

    // 波紋をアニメーションで全て停止する
    public void StopAllRippleAnimation()
    {
        if (m_RippleAnimations != null)
        {
            // As in the single-index calls, empty elements are skipped.
            foreach (exSpriteAnimation animation in m_RippleAnimations)
            {
                if (animation == null)
                {
                    continue;
                }
                animation.Stop();
                animation.gameObject.SetActive(false);
            }
        }
    }
}
