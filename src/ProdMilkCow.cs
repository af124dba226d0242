/*
 * Hands action slots to characters and plays two sprite layers. IsUsable ignores where the
 * character stands, takes the first free slot and sets its bit in sits. It returns a RoutineParam
 * with turned entry, middle, action and exit points plus that slot's time range. Finish, given the
 * returned useMask, frees the slot; IsBusy, IsAllBusy and IsBusyByEntryPoint read the same bits.
 * PlaySpriteAnimation and StopSpriteAnimation start or stop the front and back layers together,
 * guarded by IsFrontOrBackAnimating. All six lists are indexed by the same slot number, so each
 * must be at least as long as m_EntryPoint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ProdMilkCow : DecopartsManager
{
    /// <summary>
    /// Built per reservation; useMask is the value to hand back to Finish.
    /// </summary>
    public class RoutineParam
    {
        /// <summary>
        /// アクション座標
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// アクション座標
        /// </summary>
        public Vector3 middlePoint;
        /// <summary>
        /// アクション座標
        /// </summary>
        public Vector3 actionPoint;
        /// <summary>
        /// アクション座標
        /// </summary>
        public Vector3 exitPoint;
        /// <summary>
        /// アクション最短時間
        /// </summary>
        public float minActionTime;
        /// <summary>
        /// アクション最大時間
        /// </summary>
        public float maxActionTime;
        /// <summary>
        /// インデックス番号
        /// </summary>
        public int index;
        /// <summary>
        /// 使用マスク
        /// </summary>
        public int useMask;
    }

    /// <summary>
    /// Serialized so a prefab can choose which CharacterState IsUsable asks CreateParam for.
    /// </summary>
    [SerializeField]
    private CharacterState  changeState = CharacterState.Decoparts_ProdMilkCow;
    /// <summary>
    /// アクション座標リスト
    /// </summary>
    [SerializeField]
    private List<Vector3>   m_EntryPoint;
    /// <summary>
    /// アクション座標リスト
    /// </summary>
    [SerializeField]
    private List<Vector3>   m_MiddlePoint;
    /// <summary>
    /// アクション座標リスト
    /// </summary>
    [SerializeField]
    private List<Vector3>   m_ActionPoint;
    /// <summary>
    /// アクション座標リスト
    /// </summary>
    [SerializeField]
    private List<Vector3>   m_ExitPoint;
    /// <summary>
    /// アクション最短時間リスト
    /// </summary>
    [SerializeField]
    private List<float>     m_MinActionTime;
    /// <summary>
    /// アクション最大時間リスト
    /// </summary>
    [SerializeField]
    private List<float>     m_MaxActionTime;
    /// <summary>
    /// 前面スプライトアニメーション
    /// </summary>
    [SerializeField]
    private exSpriteAnimation   m_FrontAnimation;
    /// <summary>
    /// 背面スプライトアニメーション
    /// </summary>
    [SerializeField]
    private exSpriteAnimation   m_BackAnimation;

    /// <summary>
    /// 座るビットフラグ
    /// </summary>
    private int             sits;

    /// <summary>
    /// 出入り口位置を取得する
    /// </summary>
    public  override  Vector3[] GetEntryPoints()
    {
        // The list is copied to an array for RevisionTurn; positions are stored for the unturned
        // facing.
        return RevisionTurn(m_EntryPoint.ToArray());
    }

    /// <summary>
    /// 現在、一つでも利用中の位置があるかどうか
    /// </summary>
    public  override  bool        IsBusy()
    {
        return (sits != 0);
    }

    /// <summary>
    /// 現在、全ての位置が利用中かどうか
    /// </summary>
    public  override  bool        IsAllBusy()
    {
        // The full mask comes from m_ActionPoint.Count. With 3 points it is (1 << 3) - 1 = 7, so
        // this is true only when bits 0 to 2 are all set.
        int			useFullFlag = (1 << m_ActionPoint.Count) - 1;

        return (sits & useFullFlag) == useFullFlag;
    }

    /// <summary>
    /// 現在、該当の出入口が利用中かどうか
    /// </summary>
    public  override  bool        IsBusyByEntryPoint(int entryPointIndex)
    {
        // Index 1 tests mask 2.
        return ((1 << (entryPointIndex)) & sits) != 0;
    }

    /// <summary>
    /// 演出中かどうかを判定する
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        // Counts as animating only when every slot is taken.
        return IsAllBusy();
    }

    /// <summary>
    /// アクション終了時に呼ばれる
    /// </summary>
    public void Finish(int useMask)
    {
        // Takes the mask, not an index, so RoutineParam.useMask clears exactly that slot; clearing
        // an already clear bit changes nothing.
        sits &= ~useMask;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        sits = 0;
    }

    /// <summary>
    /// 使えるか見る
    /// </summary>
	protected override Param IsUsable(Character chara)
	{
        // Returns early when no slot is free.
        if (IsAllBusy() == true)
        {
            return null;
        }

        for (int i = 0; i < m_EntryPoint.Count; i++)
        {
            // The points are turned for the current facing and passed on as they are, without
            // TransformPoint.
            Vector3 entryPoint  = RevisionTurn(m_EntryPoint[i]);
            Vector3 middlePoint = RevisionTurn(m_MiddlePoint[i]);
            Vector3 actionPoint = RevisionTurn(m_ActionPoint[i]);
            Vector3 exitPoint   = RevisionTurn(m_ExitPoint[i]);
            int useMask         = 1 << i;

            // First-fit with no distance check, so any character gets the lowest free slot.
            if ((sits & useMask) != 0)
            {
                continue;
            }

            RoutineParam param   = new RoutineParam();
            param.entryPoint     = entryPoint;
            param.middlePoint    = middlePoint;
            param.actionPoint    = actionPoint;
            param.exitPoint      = exitPoint;
            // Per-slot time range, read from both time lists with the same i.
            param.minActionTime  = m_MinActionTime[i];
            param.maxActionTime  = m_MaxActionTime[i];
            param.index          = i;
            param.useMask        = useMask;

			// The slot is reserved as soon as the parameters are built.
			sits                |= param.useMask;  // ビットフラグ格納

			return CreateParam(changeState, param);
        }
        // null when every slot in m_EntryPoint is taken.
        return null;
	}

    /// <summary>
    /// アニメーションを再生中かどうかを取得
    /// </summary>
    public bool IsAnimating()
    {
        // Polls the Animation on this part's own GameObject.
        Animation ani = this.GetComponent<Animation>();

        return ani.isPlaying;
    }

    public bool IsFrontOrBackAnimating()
    {
        // Checks only each layer's default clip; true if either layer is playing it.
        return m_FrontAnimation.IsPlaying(m_FrontAnimation.defaultAnimation.name) || m_BackAnimation.IsPlaying(m_BackAnimation.defaultAnimation.name);
    }

    public void PlaySpriteAnimation()
    {
        // Does nothing while either layer is playing, so both layers are only ever started
        // together.
        if (!IsFrontOrBackAnimating())
        {
            m_FrontAnimation.Play(m_FrontAnimation.defaultAnimation.name);
            m_BackAnimation.Play(m_BackAnimation.defaultAnimation.name);
        }
    }

    public void StopSpriteAnimation()
    {
        // Stops both layers when either one is playing.
        if (IsFrontOrBackAnimating())
        {
            m_FrontAnimation.Stop();
            m_BackAnimation.Stop();
        }
    }
}
