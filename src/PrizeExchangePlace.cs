/*
 * Runs a two-role prize counter: each entry point carries an ActionType from types (Clerk or
 * Customer) and has its own middle and action points. IsUsable reserves the first free entry point
 * near a character by setting its bit in used, then returns a RoutineParam holding points
 * converted by TransformPoint. The character state then calls Assign, can reach the other occupant
 * through GetPartner, and ends with Release or Finish; Finish also frees the bit. The ball and
 * lottery sprites are driven from outside through SetBallColor, PlayBallAnimation, ResetBallParam
 * and PlayLotteryAnimation, all of which rely on the components Awake caches.
 */
using UnityEngine;

/// <summary>
/// 景品交換所
/// </summary>
public class PrizeExchangePlace : DecopartsManager
{
	/// <summary>
	/// Base clip name; PlayBallAnimation appends a suffix to it when the part is turned.
	/// </summary>
	private const string ANIM_NAME = "PrizeExchangePlace_Ball";

	/// <summary>
	/// 同時使用を行ってよいか
	/// </summary>
    [SerializeField]
    [Tooltip("同時使用を行ってよいか")]
	private bool		simultaneousUse = true;
	/// <summary>
	/// 次のアクションが起こるまでの間隔
	/// </summary>
    [SerializeField]
    [Tooltip("次のアクションが起こるまでの間隔")]
	public float		waitActionInterval = 0.5f;
	/// <summary>
	/// 店員・客それぞれの待ち時間の最大値
	/// </summary>
    [SerializeField]
    [Tooltip("店員・客それぞれの待ち時間の最大値")]
	public float		maxWaitTime = 10.0f;
	/// <summary>
	/// 当たりの確率
	/// </summary>
    [SerializeField]
    [Tooltip("当たりの確率")]
	public float		winningRate = 0.5f;
	/// <summary>
	/// ボールアニメーション回数の最小値
	/// </summary>
    [SerializeField]
    [Tooltip("ボールアニメーション回数の最小値")]
	public int			minActionCount = 20;
	/// <summary>
	/// ボールアニメーション回数の最大値
	/// </summary>
    [SerializeField]
    [Tooltip("ボールアニメーション回数の最大値")]
	public int			maxActionCount = 30;

	/// <summary>
	/// 出入り口を識別する番号毎のアクション種別
	/// </summary>
    [SerializeField]
    [Tooltip("出入り口を識別する番号毎のアクション種別")]
	private ActionType[]	types;

	/// <summary>
	/// Per-entry role, copied into RoutineParam.type by IsUsable from types at the same index.
	/// </summary>
	public enum ActionType
	{
		Clerk,
		Customer,
	}

	/// <summary>
	/// 出入り口位置
	/// </summary>
    [SerializeField]
	[Tooltip("出入り口位置")]
	public	Vector3[]	entryPoints;
	/// <summary>
	/// 途中の通過点位置
	/// </summary>
	[SerializeField]
	[Tooltip("途中の通過点位置")]
	public	Vector3[]	middlePoints;
	/// <summary>
	/// アクション位置
	/// </summary>
    [SerializeField]
    [Tooltip("アクションを起こす時の待機位置")]
	public	Vector3[]	actionPoints;

	/// <summary>
	/// Built fresh by IsUsable for each reservation; characterIndex is the entry-point index, which
	/// also selects the charas slot and the bit in used.
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// キャラクターを識別する番号(0 か 1 のどちらか。-1 は無い事を示す)
		/// </summary>
		public	int						characterIndex;
		/// <summary>
		/// 出入り口位置
		/// </summary>
		public	Vector3					entryPoint;
		/// <summary>
		/// 途中の通過点位置
		/// </summary>
		public	Vector3					middlePoint;
		/// <summary>
		/// アクション位置
		/// </summary>
		public	Vector3					actionPoint;
		/// <summary>
		/// アクション種別
		/// </summary>
		public	ActionType				type;
	}

	/// <summary>
	/// 現在利用している CharacterState_Decoparts_PrizeExchangePlace。
	/// null は現在空いている事を示す。
	/// </summary>
	private CharacterState_Decoparts_PrizeExchangePlace[]	charas;

	/// <summary>
	/// ビットフラグ(エントリーポイント対応)
	/// </summary>
	private int				used;

    [SerializeField]
    private exSprite		lottery;
    [SerializeField]
    private GameObject		ball;
	private exSpriteAnimation	lotteryAnimation;
	private Animation		ballAnimation;
    [SerializeField]
    public	Color			winningBallColor;
    [SerializeField]
    public	Color			losingBallColor;
	private Vector3			ballDefaultPos;

	protected override void Awake()
	{
		base.Awake();

		// One slot per entry point, so middlePoints, actionPoints and types must be at least this
		// long, because IsUsable indexes them with the same i.
		charas = new CharacterState_Decoparts_PrizeExchangePlace[entryPoints.Length];
		used = 0;

		lotteryAnimation = lottery.transform.GetComponent<exSpriteAnimation>();
		ballAnimation = UnityUtils.GetComponent<Animation>(ball.transform, true);
		// Saved before any clip moves the ball, so ResetBallParam has a position to return to.
		ballDefaultPos = ball.transform.localPosition;
	}

	/// <summary>
	/// 割り当て。
	/// 1 ルーチンにつき 1 回のみ呼び出して下さい。
	/// </summary>
	public void Assign(CharacterState_Decoparts_PrizeExchangePlace chara, RoutineParam param)
	{
		// Overwrites the slot without checking who holds it; the index comes from the reservation
		// IsUsable made.
		charas[param.characterIndex] = chara;
	}

	/// <summary>
	/// 割り当て解除。
	/// 1 ルーチンにつき 1 回のみ呼び出して下さい。
	/// </summary>
	public void Release(CharacterState_Decoparts_PrizeExchangePlace chara, RoutineParam param)
	{
		int		characterIndex = param.characterIndex;

		// The slot is cleared only if this character still holds it, so a late Release cannot
		// evict a newer occupant; the used bit is left set for Finish to clear.
		if (charas[characterIndex] == chara)
		{
			charas[characterIndex] = null;
		}
	}

	/// <summary>
	/// このキャラクターを識別する番号のもう一人を取得。
	/// 割り当てを行っていない場合は null を返すので注意。
	/// </summary>
	public CharacterState_Decoparts_PrizeExchangePlace GetPartner(RoutineParam param)
	{
		int		characterIndex = param.characterIndex;

		// Pairs slots as 0 and 1: index 0 reads slot 1 and index 1 reads slot 0, so it assumes the
		// holder's index is 0 or 1.
		return charas[1 - characterIndex];
	}

    /// <summary>
    /// ボールの色を設定する
    /// </summary>
    /// <param name="win">事前に乱数比較しているならtrue　ハズレならfalse</param>
    public void SetBallColor(bool win)
    {
        if (win)
        {
            ball.GetComponent<exSprite>().color = winningBallColor;
            ball.transform.GetComponent<NonColorChange>().m_DefaultColor = winningBallColor;
        }
        else
        {
            ball.GetComponent<exSprite>().color = losingBallColor;
            ball.transform.GetComponent<NonColorChange>().m_DefaultColor = losingBallColor;
        }
    }

	/// <summary>
	/// ボールアニメーション再生
	/// </summary>
	public void PlayBallAnimation()
	{
        ball.SetActive(true);

		// Any running clip is stopped before Play, so a clip from an earlier draw or the other
		// facing does not keep running.
		if (ballAnimation.isPlaying == true)
		{
			ballAnimation.Stop();
		}

		// Chooses the mirrored clip when the part is turned, matching the RevisionTurn handling of
		// positions.
		if (IsTurned() == true)
		{
			ballAnimation.Play(ANIM_NAME + "___turn");
		}
		else
		{
			ballAnimation.Play(ANIM_NAME);
		}
	}

	/// <summary>
	/// ボールリセット
	/// </summary>
	public void ResetBallParam()
	{
		ballAnimation.Stop();
		// RevisionTurn adjusts the saved position for the current facing before the ball is
		// hidden.
		ball.transform.localPosition = RevisionTurn(ballDefaultPos);
        ball.SetActive(false);
	}

	/// <summary>
	/// 抽選アニメーション再生
	/// </summary>
	public void PlayLotteryAnimation()
	{
		lotteryAnimation.Play(lotteryAnimation.defaultAnimation.name);
	}

	/// <summary>
	/// 出入り口位置を取得する
	/// </summary>
	public  override	Vector3[]	GetEntryPoints()
	{
		// Entry points are stored for the unturned facing; RevisionTurn adapts them to the current
		// one.
		return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// 現在、一つでも利用中の出入口があるかどうか
	/// </summary>
	public  override  bool        IsBusy()
	{
		// used holds one bit per entry point, so any set bit means a reservation is active.
		return (used != 0);
	}

	/// <summary>
	/// 現在、全ての出入口が利用中かどうか
	/// </summary>
	public  override  bool        IsAllBusy()
	{
		// Example: with two entry points the full mask is (1 << 2) - 1 = 3, so this is true only
		// when bits 0 and 1 are both set.
		return used == ((1 << entryPoints.Length) - 1);
	}

	/// <summary>
	/// 演出中かどうかを判定する
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		// Counts as animating as soon as any single entry is reserved.
		return IsBusy();
	}

	/// <summary>
	/// 現在、該当の出入口が利用中かどうか
	/// </summary>
	public  override  bool        IsBusyByEntryPoint(int entryPointIndex)
	{
		// Index 1 tests mask 2; index 0 tests mask 1.
		return ((1 << (entryPointIndex)) & used) != 0;
	}

	public void Finish(RoutineParam param)
	{
		int		characterIndex = param.characterIndex;

		// Masking with 31 keeps the shift within a 32-bit int. Clearing the bit lets IsUsable hand
		// this entry out again.
		used &= ~(1 << (characterIndex & 31));

		// Unlike Release, this empties the slot whoever holds it.
		charas[characterIndex] = null;
	}

	/// <summary>
	/// 利用可能かどうか
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		// The character's offset from the part is mapped into the part's unturned frame, so it can
		// be compared directly with the stored entryPoints.
		Vector3		localPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		for (int i = 0; i < entryPoints.Length; i++)
		{
			int			useFlag = 1 << i;

			// Reserved entries are skipped; the loop is first-fit, so the lowest free index in
			// range wins.
			if ((used & useFlag) != 0)
			{
				continue;
			}

			// Compares the squared 3D distance with the inherited ENTRY_DISTANCE_LIMIT_SQR, which
			// avoids a square root.
			if ((entryPoints[i] - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is set here, before the routine starts, so a later check cannot hand out the
			// same entry; only Finish clears it.
			used |= useFlag;

			RoutineParam		param = new RoutineParam();
			// The stored arrays stay in the part's own frame; the character receives the positions
			// TransformPoint produces from them.
			param.entryPoint	= TransformPoint(entryPoints[i]);
			param.middlePoint	= TransformPoint(middlePoints[i]);
			param.actionPoint	= TransformPoint(actionPoints[i]);
			param.characterIndex = i;
			param.type			= types[i];
			return CreateParam(CharacterState.Decoparts_PrizeExchangePlace, param);
		}

		// null means every entry is reserved or none is close enough.
		return null;
	}
}
