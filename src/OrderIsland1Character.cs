/*
 * Moves one queue character along a list of waypoints and picks its sprite clip and facing each
 * frame. Update runs the handler for the current State. SetCharaParam loads a path and a starting
 * state, and the motion states hand off to MOVESTART, which walks segment by segment and then
 * enters m_AfterMoveState. m_AnimationTimer is shared by all states and reset at each hand-off: it
 * is a 0–1 lerp fraction while moving and seconds otherwise. Every handler ends in
 * SetCatAnimationVector, which turns a direction into a clip name through the State2 table and
 * mirrors the body and its options to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Miscellaneous;

public class OrderIsland1Character : MonoBehaviour
{
    public enum State
    {
        NONE = -1,
        WAITDEFAULT,
        MOVESTART,
        WAITSHOP,
        MOVEEND,
        CLEARMOTION,
        BYEBYEMOTION,
    }

    /// <summary>
    /// Row indexes of m_AnimationTypes, so the order must match the table rows. MOVESTART is split
    /// so that the bye-bye walk gets its own row.
    /// </summary>
    private enum State2
    {
        NONE,
        WAITDEFAULT,
        MOVESTART_NORMAL,
        MOVESTART_BYEBYE,
        WAITSHOP,
        MOVEEND,
        CLEARMOTION,
        BYEBYEMOTION,
    }
    
    public enum AnimationType
    {
        NONE = -1,
        WAIT,
        WALK,
        RUN,
        GLAD,
    }

    private const float m_GetAxRate = 0.04f;
    private const float m_GetPickaxeRate = 0.04f;

    /// <summary>
    /// One row per State2 value. Column 0 is used when the order has no event type and column 1
    /// otherwise.
    /// </summary>
    private static AnimationType[][] m_AnimationTypes = new AnimationType[][]
    {
        //cat,
        //   super(pick)
        new AnimationType[] { AnimationType.NONE, AnimationType.NONE }, //NONE
        new AnimationType[] { AnimationType.NONE, AnimationType.NONE }, //WAITDEFAULT
        new AnimationType[] { AnimationType.RUN,  AnimationType.RUN },  //MOVESTART_NORMAL
        new AnimationType[] { AnimationType.WALK, AnimationType.WALK }, //MOVESTART_BYEBYE
        new AnimationType[] { AnimationType.WAIT, AnimationType.WAIT }, //WAITSHOP
        new AnimationType[] { AnimationType.NONE, AnimationType.NONE }, //MOVEEND
        new AnimationType[] { AnimationType.GLAD, AnimationType.GLAD }, //CLEARMOTION
        new AnimationType[] { AnimationType.WAIT, AnimationType.WAIT }, //BYEBYEMOTION
    };


    public State CharaState { get { return m_CharaState; } }

    /// <summary>
    /// Change it through SetCharaState, so that entering WAITSHOP also refreshes the order-line UI.
    /// </summary>
    public State m_CharaState;
    /// <summary>
    /// State entered after the last waypoint. SetCharaParam resets it to WAITSHOP, while
    /// ClearMotion and ByeByeMotion switch it to WAITDEFAULT before walking.
    /// </summary>
    public State m_AfterMoveState = State.WAITSHOP;

    public OrderIsland1CatManager m_CatManager;

    public Transform m_OptionList;

    public exSprite m_Sprite;
    public exSpriteAnimation m_SpriteAnimation;

    public Vector3 m_LastPos;
    public Vector3 m_TargetPos;

    public List<Vector3> m_TargetPosList = new List<Vector3>();

    protected float m_AnimationTimer = 0f;

    /// <summary>
    /// Seconds until WaitShop picks a new facing: 5 for the first wait, then random between 2 and
    /// 10.
    /// </summary>
    protected float m_ChangeTime = 5f;

    /// <summary>
    /// Slows MoveStart from 3 to 1 unit per second and selects the MOVESTART_BYEBYE row. It is
    /// cleared when the path ends.
    /// </summary>
    protected bool m_ByeByeFlag = false;
    /// <summary>
    /// Point the waiting character faces. It is only compared with the position and never walked
    /// to.
    /// </summary>
    protected Vector3 m_RandomVector;

    private exSpriteAnimClip m_NowPlaying = null;

    void Awake()
    {
        m_Sprite = GetComponent<exSprite>();
        m_SpriteAnimation = GetComponent<exSpriteAnimation>();
        m_OptionList = transform.FindChild("Option");
    }

    void Update()
    {
        switch (m_CharaState)
        {
            case State.WAITDEFAULT:
                break;
            case State.MOVESTART:
                MoveStart();
                break;
            case State.WAITSHOP:
                WaitShop();
                break;
            case State.CLEARMOTION:
                ClearMotion();
                break;
            case State.BYEBYEMOTION:
                ByeByeMotion();
                break;
            case State.MOVEEND:
                break;
        }
    }

    /// <summary>
    /// Unless noNormalize is set, the point is snapped by CharacterStateBase.NormalizePosition.
    /// Since SetCharaParam keeps the caller's list, points added while moving extend the current
    /// path.
    /// </summary>
    public void AddTargetPos(Vector3 position, bool noNormalize = false)
    {
        if(noNormalize == false)
        {
            position = CharacterStateBase.NormalizePosition(position);
        }
        m_TargetPosList.Add(position);
    }

    /// <summary>
    /// The first position becomes the target and is removed from the passed list, which is kept as
    /// the queue; an empty list throws. For CLEARMOTION or BYEBYEMOTION the motion plays in place
    /// first, then MOVESTART walks this path.
    /// </summary>
    public void SetCharaParam(State state, List<Vector3> positions)
    {
        m_AnimationTimer = 0;
        SetCharaState(state);
        m_LastPos = transform.localPosition;

        m_TargetPosList = positions;
        m_TargetPos = m_TargetPosList[0];
        m_TargetPosList.RemoveAt(0);

        // Bye-bye also reveals the special option part on the "MABUTA" child, if present.
        if (state == State.BYEBYEMOTION)
        {
            m_ByeByeFlag = true;

            //! 去勢済みの場合は下半身を見せる
            Transform child = m_OptionList.FindChild("MABUTA");
            if (child != null)
            {
                child.GetComponent<CatOptionManager>().m_ViewSpecialFlag = true;
            }
        }
        else
        {
            m_AfterMoveState = State.WAITSHOP;
        }
    }

    public void SetCharaState(State state)
    {
        m_CharaState = state;

        // 待機開始時に雑談回数をUIへ反映
        if (m_CharaState == State.WAITSHOP)
        {
            // The list is refreshed only when the order-line dialog exists and is foremost or
            // already open.
            GameObject dialog = UIController._GetDialog("DialogOrderLine");
            if (dialog != null)
            {
                OrderLineDialog od = dialog.GetComponent<OrderLineDialog>();
                if (Singleton<DialogManager>.I.IsForefront(od) || Singleton<DialogManager>.I.HasOpenedDialog(od))
                {
                    UIController.UpdateOrderLineList();
                }
            }
        }
    }

    /// <summary>
    /// Progress per frame is deltaTime * speed / segment length, giving a constant speed. Example:
    /// a 6-unit segment at speed 3 takes 2 seconds, and at the bye-bye speed of 1 it takes 6. Lerp
    /// clamps the last frame's overshoot to the target.
    /// </summary>
    protected void MoveStart()
    {
        m_AnimationTimer += Time.deltaTime * (m_ByeByeFlag ? 1f : 3) / Vector3.Distance(m_LastPos, m_TargetPos);
        transform.localPosition = Vector3.Lerp(m_LastPos, m_TargetPos, m_AnimationTimer);

        //! アニメーション
        AnimationType type = GetAnimationType();
        SetCatAnimationVector(m_LastPos, m_TargetPos, type);

        if (m_AnimationTimer >= 1f)
        {
            // The reached target becomes the next start, so the walk chains without stopping.
            if (m_TargetPosList.Count > 0)
            {
                m_LastPos = m_TargetPos;
                m_TargetPos = m_TargetPosList[0];
                m_TargetPosList.RemoveAt(0);

                SetCharaState(State.MOVESTART);
            }
            else
            {
                // The facing point is set one unit lower-left, so the next waiting clip shows the
                // front, facing left.
                m_TargetPos = new Vector3();
                m_RandomVector = new Vector3(transform.localPosition.x - 1, transform.localPosition.y - 1, m_LastPos.z);
                SetCharaState(m_AfterMoveState);
                m_ByeByeFlag = false;
            }
            // SetCatAnimationVector ignores requests while a clip plays, so stopping here lets the
            // next state's clip start.
            m_SpriteAnimation.Stop();
            m_AnimationTimer = 0f;
        }
    }

    /// <summary>
    /// Only turns the character in place. The head of the visit queue picks -1 on each axis 95% of
    /// the time, so it mostly faces front-left, while the others mostly get +1 and face back-right.
    /// </summary>
    protected void WaitShop()
    {
        m_AnimationTimer += Time.deltaTime;

        //! アニメーション
        AnimationType type = GetAnimationType();
        SetCatAnimationVector(transform.localPosition, m_RandomVector, type);

        if (m_AnimationTimer >= m_ChangeTime)
        {
            m_AnimationTimer = 0f;
            m_ChangeTime = UnityEngine.Random.Range(2f, 10f);
            Vector3 lastPos = transform.localPosition;

            List<OrderIsland1CatManager> cats = ShopLineManager.sInstance.m_VisitCats;
            if (cats.Count > 0 && name == cats[0].name)
            {
                m_RandomVector = new Vector3(lastPos.x + (UnityEngine.Random.value < 0.05f ? 1 : -1),
                                             lastPos.y + (UnityEngine.Random.value < 0.05f ? 1 : -1), lastPos.z);
            }
            else
            {
                m_RandomVector = new Vector3(lastPos.x + (UnityEngine.Random.value < 0.05f ? -1 : 1),
                                             lastPos.y + (UnityEngine.Random.value < 0.05f ? -1 : 1), lastPos.z);
            }
        }
    }

    /// <summary>
    /// Plays GLAD toward the front-left for 4 seconds, then walks the path loaded by SetCharaParam
    /// and ends in WAITDEFAULT.
    /// </summary>
    protected void ClearMotion()
    {
        m_AnimationTimer += Time.deltaTime;

        Vector3 vect = transform.localPosition;

        //! アニメーション
        AnimationType type = GetAnimationType();
        SetCatAnimationVector(vect, new Vector3(vect.x - 1f, vect.y - 1f, vect.z), type);

        if (m_AnimationTimer >= 4.0f)
        {
            m_AnimationTimer = 0.0f;
            m_AfterMoveState = State.WAITDEFAULT;
            SetCharaState(State.MOVESTART);
        }
    }

    /// <summary>
    /// Waits 3 seconds, then walks the loaded path at the slow bye-bye speed and ends in
    /// WAITDEFAULT.
    /// </summary>
    protected void ByeByeMotion()
    {
        m_AnimationTimer += Time.deltaTime;

        Vector3 vect = transform.localPosition;

        //! アニメーション
        AnimationType type = GetAnimationType();
        SetCatAnimationVector(vect, new Vector3(vect.x - 1f, vect.y - 1f, vect.z), type);

        if (m_AnimationTimer >= 3.0f)
        {
            m_AnimationTimer = 0.0f;
            m_ByeByeFlag = true;
            m_AfterMoveState = State.WAITDEFAULT;
            SetCharaState(State.MOVESTART);
        }
    }

    /// <summary>
    /// A running clip is never cut, so callers Stop it on state changes. The character faces right
    /// when pos2 is further right, except the queue head in WAITSHOP, which always faces left. The
    /// front clip is used when pos2 is lower.
    /// </summary>
    protected void SetCatAnimationVector(Vector3 pos1, Vector3 pos2, AnimationType type)
    {
        if (m_SpriteAnimation.IsPlaying())
            return;

        // 行列のトップのキャラで、雑談画面が開かれていない場合は右向きに振り向く
        bool f_first = false;
        List<OrderIsland1CatManager> cats = ShopLineManager.sInstance.m_VisitCats;
        if (cats.Count > 0)
        {
            f_first = cats[0] == m_CatManager && m_CharaState == State.WAITSHOP;
        }

        //! 右に移動時はフリップで表示
        bool right = (pos1.x < pos2.x && !f_first);

        if (right)
        {
            m_Sprite.scale = new Vector2(0.01062f, 0.01062f);
        }
        else
        {
            m_Sprite.scale = new Vector2(-0.01062f, 0.01062f);
        }

        //! 画像がそのまま使えないので移動の方向を計算する
        bool isFront = pos1.y > pos2.y;

        //! 設定したアニメーションを行う
        string animationName = GetAnimationName(type, isFront);

        // An empty name skips both the body update and the option update.
        if (string.IsNullOrEmpty(animationName))
        {
            Debug.LogError("animationName is null. type=" + type);
            return;
        }

        m_SpriteAnimation.Play(animationName);

        //! オプションの画像も変更する
        SetOptionVector(isFront, right, animationName);
    }

    /// <summary>
    /// キャラクターの移動タイプをオプションに設定する
    /// </summary>
    protected void SetOptionVector(bool isFront, bool isRight, string animationName)
    {
        //! いろいろ以下の都合により隠す
        if(HideOption())
        {
            return;
        }

        // Options take the body's clip and mirroring. SPECIAL parts are skipped until
        // m_ViewSpecialFlag is set.
        var optionList = m_CatManager.m_ActiveOptions;

        for (int i = 0, j = optionList.Count; i < j; ++i)
        {
            CatOptionManager option = optionList[i];
            if (option != null)
            {
                if(option.m_OptionType == CatOptionManager.PartType.SPECIAL && option.m_ViewSpecialFlag == false)
                {
                    continue;
                }

                option.SetAnimation(isFront, animationName);
                option.GetComponent<exSprite>().scale = (isRight) ? new Vector2(0.01062f, 0.01062f) : new Vector2(-0.01062f, 0.01062f);
            }
        }
    }

    private void AnimeEvent()
    {

    }

    /// <summary>
    /// Returns true and deactivates every option child only when the order has an event type and
    /// EventFunction.m_ShowEventCustomer is set.
    /// </summary>
    private bool HideOption()
    {
        if (m_CatManager.m_OrderEventType == EventArgument.EEventType.EET_None)
        {
            return false;
        }

        if(!EventFunction.m_ShowEventCustomer)
        {
            return false;
        }

        foreach(Transform ot in m_OptionList)
        {
            CatOptionManager option = ot.GetComponent<CatOptionManager>();
            if (option != null)
            {
                option.gameObject.SetActive(false);
            }
        }

        return true;
    }

    /// <summary>
    /// MOVESTART picks its row from m_ByeByeFlag. Unlisted values log an error and fall back to
    /// NONE.
    /// </summary>
    private State2 StateToState2(State state)
    {
        switch (state)
        {
            case State.NONE:
                return State2.NONE;

            case State.WAITDEFAULT:
                return State2.WAITDEFAULT;

            case State.MOVESTART:
                if (m_ByeByeFlag)
                {
                    return State2.MOVESTART_BYEBYE;
                }
                else
                {
                    return State2.MOVESTART_NORMAL;
                }

            case State.WAITSHOP:
                return State2.WAITSHOP;

            case State.MOVEEND:
                return State2.MOVEEND;

            case State.CLEARMOTION:
                return State2.CLEARMOTION;

            case State.BYEBYEMOTION:
                return State2.BYEBYEMOTION;

        }

        Debug.LogError("out of range");
        return State2.NONE;
    }

    private AnimationType GetAnimationType()
    {
        AnimationType result = AnimationType.NONE;

        State2 state = StateToState2(m_CharaState);

        if (m_CatManager.m_OrderEventType == EventArgument.EEventType.EET_None)
        {
            result = m_AnimationTypes[(int)state][0];
        }
        else
        {
            result = m_AnimationTypes[(int)state][1];
        }

        return result;
    }

    public string GetAnimationName(AnimationType animat_type, bool isFront)
    {
        string animaName = string.Empty;

        //! アニメーションの名前取得
        animaName = EventArgument.CustomerAnimationName.GetName(m_CatManager.m_OrderEventType, m_CatManager.m_CustomerType, animat_type, isFront);

        return animaName;
    }

    /// <summary>
    /// アニメーションの名前取得(static)
    /// </summary>
    /// <param name="cat_manager">CatManager</param>
    /// <param name="animat_type">AnimationType</param>
    /// <param name="isFront">isFront</param>
    /// <returns></returns>
    public static string GetAnimationName(OrderIsland1CatManager cat_manager, AnimationType animat_type, bool isFront)
    {
        // Static lookup for callers without a character: a null manager yields an empty name.
        if(cat_manager == null)
        {
            return string.Empty;
        }

        string animaName = string.Empty;

        //! アニメーションの名前取得
        animaName = EventArgument.CustomerAnimationName.GetName(cat_manager.m_OrderEventType, cat_manager.m_CustomerType, animat_type, isFront);

        return animaName;
    }
}
