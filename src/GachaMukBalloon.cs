/*
 * Balloon decoration with one seat per entry point, tracked both as bits in used and as the
 * rider's state in charas at the same index. IsUsable claims a seat and passes its points through
 * TransformPoint, together with shared balloon references and the seat index. Assign, Release,
 * GetPartner and the balloon setters all key on that characterIndex, and Finish frees both the bit
 * and the charas slot. LidSetDefault returns the balloon, the shadow and the on-top flag to their
 * start.
 */
using System.Collections.Generic;

using UnityEngine;

public class GachaMukBalloon : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 ridePoint;
        public Vector3 flyPoint;
        public float charaOffset;
        public int characterIndex;
        public Animation balloonAnimation;
        public Transform balloonObjects;
    }

    [SerializeField]
    private Vector3[] m_EntryPoints;

    [SerializeField]
    private Vector3[] m_JumpPoints;

    [SerializeField]
    private Vector3[] m_RidePoints;

    [SerializeField]
    public float maxWaitTime = 10.0f;

    [SerializeField]
    public float waitActionInterval = 0.5f;

    [SerializeField]
    public float charaOffset = 2.0f;

    /// <summary>
    /// One slot per entry point, holding the state currently riding that seat.
    /// </summary>
    private CharacterState_Decoparts_GachaMukBalloon[] charas;

    /// <summary>
    /// Bit i is set while seat i is held.
    /// </summary>
    private int used;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_GachaMukBalloon;

    [SerializeField]
    private Animation m_BalloonAnimation;

    [SerializeField]
    private Transform m_BalloonObjects;

    private Vector3 BalloonDefaultLocalPosition = new Vector3(0.0f, 0.0f, 0f);

    [SerializeField]
    private exSprite m_Shadow;

    private Vector2 ShadowDefaultScale = new Vector2(0.03f, 0.03f);

    [SerializeField]
    private List<GachaMuk_FlyBalloon> m_balloonList;

    // 【入口】
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    /// 入場者がいるかどうか
    public override bool IsBusy()
    {
        // True while any seat bit is set.
        return 0 != used;
    }

    /// 指定された入場口が入場待機中かどうか
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return 0 != ((1 << entryPointIndex) & used);
    }

    // 【設定】何のアニメを再生しているか
    // 排他制御用
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(RoutineParam param)
    {
        int index = param.characterIndex;
        // The & 31 keeps the shift within an int's 32 bits. For indices 0 to 31 this equals 1 <<
        // index.
        used &= ~(1 << (index & 31));
        // Also drops the state reference, so GetPartner returns null for this seat afterwards.
        charas[index] = null;
    }

    protected override void Awake()
    {
        base.Awake();
        // Sized from m_EntryPoints at wake, so seat indices from IsUsable always fit.
        charas = new CharacterState_Decoparts_GachaMukBalloon[m_EntryPoints.Length];
        used = 0;
    }

    public void ShowBalloon(RoutineParam param, bool isShow)
    {
        // An out-of-range index logs and returns instead of throwing. A null list entry is skipped
        // silently.
        if (m_balloonList.Count <= param.characterIndex)
        {
            Debug.LogError("m_balloonList Index Over!!");
            return;
        }

        if (m_balloonList[param.characterIndex] == null)
        {
            return;
        }

        m_balloonList[param.characterIndex].Show(isShow);
    }

    public void SetBalloon(RoutineParam param, Vector3 pos)
    {
        if (m_balloonList.Count <= param.characterIndex)
        {
            Debug.LogError("m_balloonList Index Over!!");
            return;
        }

        if (m_balloonList[param.characterIndex] == null)
        {
            return;
        }

        m_balloonList[param.characterIndex].SetPos(pos);
    }

    public void SetBalloonLR(RoutineParam param, bool isFlip)
    {
        if (m_balloonList.Count <= param.characterIndex)
        {
            Debug.LogError("m_balloonList Index Over!!");
            return;
        }

        if (m_balloonList[param.characterIndex] == null)
        {
            return;
        }

        // When the decoration is turned, the flip flag is inverted: isFlip true on a turned object
        // sends false.
        m_balloonList[param.characterIndex].SetLR(IsTurned() ? !isFlip : isFlip);
    }

    [SerializeField]
    private TapSound m_actionSound;

    public void PlayFlySE()
    {
    }

    /// <summary>
    /// While true, PlayOnTopSE stays silent. LidSetDefault clears it.
    /// </summary>
    bool m_onTopFlag = false;
    public void SetOnTop(bool flag)
    {
        m_onTopFlag = flag;
    }

    public void PlayOnTopSE()
    {
        // Plays only when a TapSound is assigned and the on-top flag is off.
        if(m_actionSound != null && !m_onTopFlag)
            m_actionSound.PlayForceRandomSE();
    }

    public void Assign(CharacterState_Decoparts_GachaMukBalloon chara, RoutineParam param)
    {
        charas[param.characterIndex] = chara;
    }

    public void Release(CharacterState_Decoparts_GachaMukBalloon chara, RoutineParam param)
    {
        Debug.Log("index:" + param.characterIndex);
        int index = param.characterIndex;
        // Clears the slot only if it still holds this caller, so an old release cannot remove a
        // newer rider. Unlike Finish, it leaves the used bit set.
        if (charas[index] == chara)
        {
            charas[index] = null;
        }
    }

    public CharacterState_Decoparts_GachaMukBalloon GetPartner(RoutineParam param)
    {
        int index = param.characterIndex;
        // Pairs seats 0 and 1 (index 0 reads 1, index 1 reads 0), so it relies on a two-seat
        // layout.
        return charas[1 - index];
    }

    protected override Param IsUsable(Character chara)
    {
        // Unlike the other decorations, this turns the character offset instead of the entry
        // points and compares it against the raw m_EntryPoints.
        Vector3 local = RevisionTurn(chara.transform.localPosition - transform.localPosition);
        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            int useBit = (1 << i);

            if ((useBit & used) != 0)
            {
                continue;
            }

            if ((m_EntryPoints[i] - local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // 状態遷移
            used |= useBit;

            // The seat bit is set just above, before the param is built, so a second character
            // near the same entry moves on.
            RoutineParam param = new RoutineParam();
            param.entryPoint = TransformPoint(m_EntryPoints[i]);
            param.jumpPoint = TransformPoint(m_JumpPoints[i]);
            param.ridePoint = TransformPoint(m_RidePoints[i]);
            param.balloonAnimation = m_BalloonAnimation;
            param.balloonObjects = m_BalloonObjects;
            param.characterIndex = i;
            param.charaOffset = charaOffset;
            return CreateParam<RoutineParam>(changeState, param);
        }

        // Reached when every seat is taken or the character is not near any free entry.
        return null;
    }

    /// アニメーションをしているかどうか
    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }
    
    /// 初期化設定
    public void LidSetDefault()
    {
        m_BalloonAnimation.Stop();

        // Moves the balloon group back to the origin of its parent.
        m_BalloonObjects.transform.localPosition = BalloonDefaultLocalPosition;

        // Restores the shadow to its start scale of 0.03.
        m_Shadow.scale = ShadowDefaultScale;

        // This exSprite is taken from this object and is separate from m_Shadow. Its offset is set
        // to (0, 1) only when one is present.
        exSprite ShadowSprite = GetComponent<exSprite>();
        if (ShadowSprite != null) ShadowSprite.offset = new Vector2(0f, 1f);

        SetOnTop(false);
    }

}
