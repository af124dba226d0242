/*
 * Runs a dropped-dharma decoration that characters walk up to and use. IsUsable hands out one free
 * entry slot per call, as a RoutineParam wrapped by CreateParam, and Finish releases it. Occupancy
 * lives in the int sits, where bit i belongs to entry point i and its matching action point; every
 * busy query reads that same mask. The Play…Animation methods stop the dharma Animation and start
 * a clip whose name is built from ANIM_PREFIX, with a "___turn" variant when the object is turned.
 */
using UnityEngine;

/// <summary>
/// 落ちているだるま。
/// </summary>
public class DroppedDharma : DecopartsManager
{
    /// <summary>
    /// だるまの種類。
    /// </summary>
    public enum DroppedDharmaType
    {
        DEFAULT,	// 普通
    };

    /// <summary>
    /// ルーチンのパラメータ。
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;      // 入る座標
        public Vector3 actionPoint;     // 座標
        /// <summary>
        /// Single bit 1 &lt;&lt; i for the slot taken; pass it back to Finish to free the slot.
        /// </summary>
        public int useMask;             // 使うマスク

        public float minActionTime;       // アクション時間(最小)
        public float maxActionTime;       // アクション時間(最大)
        public float succeedRate;       // 成功する確率
        public float restRate;			// 休憩する確率

        public DroppedDharmaType type;    // タイプ
    };

    /// <summary>
    /// Index i here pairs with actionPoints[i] in IsUsable, so actionPoints must be at least as
    /// long as this array.
    /// </summary>
    [SerializeField]
    Vector3[] entryPoints;          // 入場ポイントリスト

    [SerializeField]
    Vector3[] actionPoints;          // アクションポイントリスト

    [SerializeField]
    float minActionTime = 5.0f;       // アクション時間(最小)

    [SerializeField]
    float maxActionTime = 10.0f;      // アクション時間(最大)

    [SerializeField]
    float succeedActionRate = 0.7f;   // 成功する確率

    [SerializeField]
    float restRate = 0.1f;			  // 休憩する確率

    // KyubiのStateを定義.
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_DroppedDharma;

    [SerializeField]
    GameObject stableObject;

    // だるまのアニメーション
    [SerializeField]
    Animation dharmaAnimation;
    [SerializeField]
    string ANIM_PREFIX = string.Empty;
    [SerializeField] private DroppedDharmaType droppedDharmaType;

    /// <summary>
    /// Bit i set means entry i is taken; IsUsable sets it, Finish clears it, and Awake resets the
    /// mask to 0.
    /// </summary>
    int sits;   // 使っている場所のマスクリスト。

    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(entryPoints);
    }

    // 使用中かどうか。
    public override bool IsBusy()
    {
        return (sits != 0);
    }

    // 2014.09.02 追加
    // 全部使用済みかどうか。
    public override bool IsAllBusy()
    {
        // One bit per action point: with 3 points, full = (1 << 3) - 1 = 7, so sits = 5 (binary
        // 101) is not full while 7 is.
        var full = (1 << actionPoints.Length) - 1;
        return (sits & full) == full;
    }

    // 2014.09.02 追加
    // 指定の入口を使用しているかどうか。
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((sits & (1 << entryPointIndex)) != 0);
    }

    // 2014.09.02 追加 演出中かどうか
    public override bool IsPlayingAnimation()
    {
        // 全て使用中なら
        if (IsAllBusy())
        {
            // 演出中
            return true;
        }

        return false;
    }

    // 叩くアニメーション
    public void PlayStrikeAnimation(int index)
    {
        // オブジェクト or アニメ or 演出名が入っていない？
        if (stableObject == null || dharmaAnimation == null || ANIM_PREFIX == string.Empty)
        {
            // 関数終了
            return;
        }

        // アニメーションを停止させる
        dharmaAnimation.Stop();
        // With a prefix P and index 2 this plays "P2", or "P2___turn" when the object is turned.
        if (IsTurned())
        {
            dharmaAnimation.Play(ANIM_PREFIX + index.ToString() + "___turn");
        }
        else 
        {
            dharmaAnimation.Play(ANIM_PREFIX + index.ToString());
        }
    }

    // 全部崩すアニメーション
    public void PlayBreakAllAnimation()
    {
        // オブジェクト or アニメ or 演出名が入っていない？
        if (stableObject == null || dharmaAnimation == null || ANIM_PREFIX == string.Empty)
        {
            // 関数終了
            return;
        }
        // アニメーションを停止させる
        dharmaAnimation.Stop();
        if (IsTurned()) 
        {
            dharmaAnimation.Play(ANIM_PREFIX + "All___turn");
        }
        else
        {
            dharmaAnimation.Play(ANIM_PREFIX + "All");
        }
    }

    // 元に戻すアニメーション
    public void PlayRepairAnimation(bool success)
    {
        // オブジェクト or アニメ or 演出名が入っていない？
        if (stableObject == null || dharmaAnimation == null || ANIM_PREFIX == string.Empty)
        {
            // 関数終了
            return;
        }
        // アニメーションを停止させる
        dharmaAnimation.Stop();

        // 成功していたら
        if(success) {
            // A successful repair plays the Repair clip and a failed one plays RepairAll; neither
            // has a turned variant.
            dharmaAnimation.Play(ANIM_PREFIX + "Repair");
        }
        // 失敗していたら
        else {
            dharmaAnimation.Play(ANIM_PREFIX + "RepairAll");
        }
    }

    protected override void Awake()
    {
        base.Awake();

        sits = 0;
    }

    /// <summary>
    /// 終了。
    /// </summary>
    public void Finish(int useMask)
    {
        // Clears only the given bits, so other characters' slots stay taken; passing 0 changes
        // nothing.
        sits &= ~useMask;
    }

    /// <summary>
    /// Scans entry points in order and claims the first one that is free and within
    /// ENTRY_DISTANCE_LIMIT_SQR (a squared distance) of the character's position relative to this
    /// object; returns null when none qualifies.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // キャラクターからみた相対位置
        Vector3 relative_pos = chara.transform.localPosition - base.transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            // 入場ポイント
            Vector3 ent = RevisionTurn(entryPoints[i]);

            // i番目のマスク値。
            int useMask = (1 << i);

            // iは使用済みか？
            if ((sits & useMask) != 0)
            {
                // 次へ
                continue;
            }

            // 相対距離がある規定より大きいなら
            if ((ent - relative_pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                // 次へ
                continue;
            }

            // RoutineParam関連
            {
                // The slot bit is set before returning, so a second call skips this entry until
                // Finish clears it.
                var param = new RoutineParam();

                param.entryPoint = ent;
                param.actionPoint = RevisionTurn(actionPoints[i]);
                param.useMask = useMask;

                param.minActionTime = minActionTime;
                param.maxActionTime = maxActionTime;
                param.succeedRate = succeedActionRate;
                param.restRate = restRate;

                param.type = droppedDharmaType;

                // ビットマスクのORを行って今回使用する場所としてマーキング.
                sits |= param.useMask;

                // CreateParam-> decopartsManagerに定義
                return CreateParam(changeState, param);
            }
        }

        return null;
    }
}
