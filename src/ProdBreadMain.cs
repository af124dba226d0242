/*
 * Hands out entry points of a balloon part to characters and records who holds each one. IsUsable
 * picks the first free entry point near the character, sets its bit in used and returns a
 * RoutineParam. That object carries converted entry, jump and ride points, the shared balloon
 * animation and object transform, and charaOffset. The character state then uses Assign,
 * GetPartner, Release and Finish against charas, indexed by the entry-point index. LidSetDefault
 * and IsAnimating let that state reset or poll the balloon and its shadow. Awake sizes charas from
 * m_EntryPoints and must run before IsUsable or Assign.
 */
using UnityEngine;

public class ProdBreadMain : DecopartsManager
{
    /// <summary>
    /// 出入り口位置
    /// </summary>
    [SerializeField]
    private Vector3[] m_EntryPoints;
    /// <summary>
    /// ジャンプポイント位置
    /// </summary>
    [SerializeField]
    private Vector3[] m_JumpPoints;
    /// <summary>
    /// 気球に乗る時の待機位置
    /// </summary>
    [SerializeField]
    private Vector3[] m_RidePoints;
    /// <summary>
    /// 現在利用している CharacterState_Decoparts_ProdBreadMain。
    /// null は現在空いている事を示す。
    /// </summary>
    private CharacterState_Decoparts_ProdBreadMain[]    charas;
	
    /// <summary>
    /// ビットフラグ(エントリーポイント対応)
    /// </summary>
    private int                         used;
    /// <summary>
    /// 気球の蓋用アニメーション
    /// </summary>
    [SerializeField]
    private Animation                   m_BalloonAnimation;
    /// <summary>
    /// 気球に付いている初期Objectのオブジェクト
    /// </summary>
    [SerializeField]
    private Transform                   m_BalloonObjects;
    /// <summary>
    /// このObjectの影の位置を調整するのに使用する
    /// </summary>
    [SerializeField]
    private exSprite                    m_Shadow;
    /// <summary>
    /// 気球初期位置
    /// </summary>
    private     Vector3                 BalloonDefaultLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// 影の初期設定
    /// </summary>
    private     Vector2                 ShadowDefaultScale = new Vector2(0.03f, 0.03f);
    /// <summary>
    /// 待ち時間の最大値
    /// </summary>
    [SerializeField]
    [Tooltip("次のアクションが起こるまでの間隔")]
    public      float                   maxWaitTime = 10.0f;
    /// <summary>
    /// 次のアクションが起こるまでの間隔
    /// </summary>
    [SerializeField]
    [Tooltip("次のアクションが起こるまでの間隔")]
    public      float                   waitActionInterval = 0.5f;
    /// <summary>
    /// キャラクター位置のそれぞれの横のずれ量
    /// </summary>
    [SerializeField]
    [Tooltip("キャラクターの搾乳位置のそれぞれの横のずれ量")]
    public      float                   charaOffset = 2.0f;

    /// <summary>
    /// Serialized so a prefab can choose which CharacterState IsUsable asks CreateParam for; it
    /// defaults to Decoparts_ProdBreadMain.
    /// </summary>
    [SerializeField]
    CharacterState                      changeState = CharacterState.Decoparts_ProdBreadMain;

    /// <summary>
    /// Built per reservation. balloonAnimation and balloonObjects are references to the part's own
    /// objects, so every character holding a reservation drives the same balloon.
    /// </summary>
    public class RoutineParam
    {
        /// <summary>
        /// 出入り口位置
        /// </summary>
        public  Vector3                 entryPoint;
        /// <summary>
        /// ジャンプポイント位置
        /// </summary>
        public  Vector3                 jumpPoint;
        /// <summary>
        /// 気球に乗る時の待機位置
        /// </summary>
        public  Vector3                 ridePoint;
        /// <summary>
        /// charaOffset
        /// </summary>
        public  float                   charaOffset;
        /// <summary>
        /// キャラクター識別番号
        /// </summary>
        public int                      characterIndex;
        /// <summary>
        /// 気球の蓋用アニメーション
        /// </summary>
        public Animation                balloonAnimation;
        /// <summary>
        /// 気球に付いている初期Objectのオブジェクト
        /// </summary>
        public Transform                balloonObjects;
    }

    protected override void Awake()
    {
        base.Awake();

        // One slot per entry point; m_JumpPoints and m_RidePoints must be at least as long,
        // because IsUsable indexes them with the same i.
        charas = new CharacterState_Decoparts_ProdBreadMain[m_EntryPoints.Length];
        used = 0;
    }

    /// <summary>
    /// 出入り口位置を取得する
    /// </summary>
    public  override	Vector3[]	GetEntryPoints()
    {
        // The stored points are for the unturned facing; RevisionTurn adapts them to the current
        // one.
        return RevisionTurn(m_EntryPoints);
    }

    /// <summary>
    /// 現在、一つでも利用中の出入口があるかどうか
    /// </summary>
    public  override  bool        IsBusy()
    {
        // Any set bit means at least one entry is reserved.
        return (used != 0);
    }
    
    /// <summary>
    /// 現在、該当の出入口が利用中かどうか
    /// </summary>
    public  override  bool        IsBusyByEntryPoint(int entryPointIndex)
    {
        // Index 2 tests mask 4.
        return ((1 << (entryPointIndex)) & used) != 0;
    }

    /// <summary>
    /// 演出中かどうかを判定する
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        // Uses the inherited IsAllBusy rather than IsBusy, which this class does not override.
        return IsAllBusy();
    }

    public void Finish(RoutineParam param)
	{
        int		characterIndex = param.characterIndex;

		// Masking with 31 keeps the shift within a 32-bit int; clearing the bit frees the entry
		// for IsUsable.
		used &= ~(1 << (characterIndex & 31));

		// Empties the slot whoever holds it, unlike Release.
		charas[characterIndex] = null;
	}

	/// <summary>
	/// 割り当て。
	/// 1 ルーチンにつき 1 回のみ呼び出して下さい。
	/// </summary>
	public void Assign(CharacterState_Decoparts_ProdBreadMain chara, RoutineParam param)
	{
		// Overwrites the slot without checking; the index is the one IsUsable reserved.
		charas[param.characterIndex] = chara;
    }

	/// <summary>
	/// 割り当て解除。
	/// 1 ルーチンにつき 1 回のみ呼び出して下さい。
	/// </summary>
	public void Release(CharacterState_Decoparts_ProdBreadMain chara, RoutineParam param)
	{
        // Logs the slot index on every release.
        Debug.Log("index:" + param.characterIndex);
        int		characterIndex = param.characterIndex;

		// The slot is cleared only if this character still holds it; the used bit stays set until
		// Finish.
		if (charas[characterIndex] == chara)
		{
			charas[characterIndex] = null;
		}
	}

	/// <summary>
	/// このキャラクターを識別する番号のもう一人を取得。
	/// 割り当てを行っていない場合は null を返すので注意。
	/// </summary>
    public CharacterState_Decoparts_ProdBreadMain GetPartner(RoutineParam param)
    {
        int		characterIndex = param.characterIndex;

        // Maps 0 to 1 and 1 to 0, so it assumes the holder's index is 0 or 1.
        return charas[1 - characterIndex];
    }

	/// <summary>
	/// 利用可能かどうか
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
        // The character's offset is turned into the part's unturned frame so it can be compared
        // with m_EntryPoints as stored.
        Vector3		localPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);

        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            int useFlag = 1 << i;

            // Reserved entries are skipped; first-fit, so the lowest free index in range is taken.
            if ((useFlag & used) != 0)
            {
                continue;
            }

            // Uses the squared 3D distance against the inherited limit, with no square root.
            if ((m_EntryPoints[i] - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The entry is reserved before the routine starts, and Finish is what releases it.
            used |= useFlag;

            RoutineParam param = new RoutineParam();
            param.entryPoint        = TransformPoint(m_EntryPoints[i]);
            param.jumpPoint         = TransformPoint(m_JumpPoints[i]);
            param.ridePoint         = TransformPoint(m_RidePoints[i]);
            // The same two objects are handed to every reservation.
            param.balloonAnimation  =                m_BalloonAnimation;
            param.balloonObjects    =                m_BalloonObjects;
            param.characterIndex    =                i;
            // Every reservation gets the same offset value.
            param.charaOffset       =                charaOffset;

			return CreateParam(changeState, param);
        }
        // null when every entry is taken or none is close enough.
        return null;
	}

    /// <summary>
    /// 気球のアニメーションを再生中かどうかを取得
    /// </summary>
    public bool IsAnimating()
    {
        // Polls the Animation on this part's own GameObject, not m_BalloonAnimation.
        return this.GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// 気球と影を初期状態に戻す
    /// </summary>
    public void LidSetDefault()
    {
        // The lid clip is stopped first so it no longer drives the balloon after the reset below.
        m_BalloonAnimation.Stop();
        // BalloonDefaultLocalPosition is zero, so the balloon objects return to the part's origin.
        m_BalloonObjects.localPosition = BalloonDefaultLocalPosition;
        // Restores the shadow to 0.03 on both axes.
        m_Shadow.scale = ShadowDefaultScale;
        // The sprite on this GameObject is optional; when present, its offset is set to (0, 1).
        exSprite ux = this.GetComponent<exSprite>();
        if (ux != null)
            ux.offset = new Vector2(0.0f, 1.0f);
    }
}
