/*
 * Runs a present box that holds up to m_MaxEnteringCount characters using a counter instead of
 * per-slot bits. IsUsable checks capacity and the distance to the single entry point, increments
 * m_EnteringCount, and packs the turned points, both Animations and the sleep, lid and jump
 * settings into a RoutineParam for CreateParam. Finish decrements the counter and puts the lid
 * back with LidSetDefault, so each successful IsUsable should be matched by exactly one Finish.
 * Every busy query reduces to IsAllBusy.
 */
using UnityEngine;
using Ellipsis;
using Ellipsis.AI;

/// <summary>
/// ボックス
/// </summary>
public class ChristmasPresentBox : DecopartsManager
{
	// 入場開始ポイント
	[SerializeField]
	private Vector3 m_EntryPoint;
	// 飛ぶ高さ
	[SerializeField]
	private Vector3 m_JumpPoint;
	// 睡眠位置
	[SerializeField]
	private Vector3 m_SleepPoint;
	// 退場位置
	[SerializeField]
	private Vector3 m_ExitPoint;

	// 箱の中の飛ぶとき&寝てるときキャラの親オブジェクト
	[SerializeField]
	private Animation ParentAnimation;

	// ふたのAnimation
	[SerializeField]
	private Animation PumpkinBox_LidAnimation;
	// 入場最大数
	[SerializeField]
	private int m_MaxEnteringCount = 1;
	// 箱での睡眠時間 Min
	[SerializeField]
	private float m_SleepingMinTime = 30.0f;
	// 箱での睡眠時間 Max
	[SerializeField]
	private float m_SleepingMaxTime = 60.0f;
	// 箱でのフタオープン時キャラジャンプフレーム Min
	[SerializeField]
	private int m_CloseMinTime = 10;
	// 箱でのフタオープン時キャラジャンプ間隔 Max
	[SerializeField]
	private int m_CloseMaxTime = 20;
	// 箱でのフタ開き率
	[SerializeField]
	private int m_SleepLibCloseRate = 50;
	// 睡眠後に箱からジャンプして出る確率
	[SerializeField]
	private int m_JumpRate = 50;


	// このペットが入場中か
	private int m_EnteringCount;
	// ペットをファンファーレロック要求中か
	private int m_LockRequestCount;
	// 退場した時刻
	private float m_LastExitTime;


	/// <summary>
	/// The lid's resting local position, restored by LidSetDefault.
	/// </summary>
	Vector3 LidDefaultLocalPosition = new Vector3(0.0f, 1.5f, -0.08f);

	/// <summary>
	/// 使用可能ポイントを取得する
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	// 使われているかどうか
	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	/// <summary>
	/// With a maximum of 1, one character inside makes the box full. A maximum of 0 or less makes
	/// it full from the start.
	/// </summary>
	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// There is only one entry point, so the index is ignored.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	// アニメーション中かどうか
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 使い終わったことを知らせる
	/// </summary>
	public void Finish()
	{
		// みんなが使ってるかどうかの判定に追加
		m_EnteringCount--;

		//箱のフタセットデフォルト
		LidSetDefault();
	}

	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;
	}

	/// <summary>
	/// オブジェクトが使われるか
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// A full box is rejected before any distance work is done.
		if (IsAllBusy())
		{
			return null;
		}

		// キャラクターのローカル位置
		// 親(家のオブジェクト)のローカル位置を引くことでワールド座標に親のコスト分の誤差が出ないようにする
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		if (0 < m_MaxEnteringCount)
		{
			// Y座標も含めた距離
			if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				// Too far away: returns null and leaves the counter unchanged.
				return null;
			}

			// The place is reserved before the parameters are built, so capacity checks see it at
			// once.
			m_EnteringCount += 1;

			RoutineParam routineParam = new RoutineParam();
			// Unlike other decorations that use TransformPoint, these points only pass through
			// RevisionTurn, which keeps them in the same local frame as the distance check.
			routineParam.entryPoint = entryPoint;
			routineParam.jumpPoint = RevisionTurn(m_JumpPoint);
			routineParam.sleepPoint = RevisionTurn(m_SleepPoint);
			routineParam.exitPoint = RevisionTurn(m_ExitPoint);

			// The lid and parent Animation components go to the routine by reference, so the
			// routine drives the box's own objects.
			routineParam.pumpkinBox_LidAnimation = PumpkinBox_LidAnimation;
			routineParam.sleepingMinTime = m_SleepingMinTime;
			routineParam.sleepingMaxTime = m_SleepingMaxTime;
			routineParam.sleepLibCloseRate = m_SleepLibCloseRate;
			routineParam.jumpRate = m_JumpRate;
			routineParam.closeMinTime = m_CloseMinTime;
			routineParam.closeMaxTime = m_CloseMaxTime;

			routineParam.parentAnimation = ParentAnimation;

			return CreateParam(CharacterState.Decoparts_ChristmasPresentBox, routineParam);
		}

		return null;
	}

	/// <summary>
	///  アニメーション中かどうか
	/// </summary>
	/// <returns> アニメーション中かどうか </returns>
	public bool IsAnimating()
	{
		// Reflects only the Animation component on this object, not the lid's animation.
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// 箱のフタをデフォルトの位置にセットする
	/// </summary>
	public void LidSetDefault()
	{
		// Resets the lid's local position but its world rotation, setting that rotation to
		// identity.
		PumpkinBox_LidAnimation.transform.localPosition = LidDefaultLocalPosition;
		PumpkinBox_LidAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// ルーチンに渡すパラメーター
	/// </summary>
	public class RoutineParam
	{
		// 入場点
		public Vector3 entryPoint;
		// 退場点
		public Vector3 exitPoint;
		// ジャンプ点
		public Vector3 jumpPoint;
		// 睡眠点
		public Vector3 sleepPoint;

		// プレゼント箱のふた
		public Animation pumpkinBox_LidAnimation;

		// 箱親
		public Animation parentAnimation;

		/// <summary>
		/// Sleep duration bounds, in seconds.
		/// </summary>
		public float sleepingMinTime;
		public float sleepingMaxTime;

		/// <summary>
		/// Lid timing bounds, copied from int fields into floats.
		/// </summary>
		public float closeMinTime;
		public float closeMaxTime;

		/// <summary>
		/// Percent-style values for closing the lid while sleeping and for jumping out afterward.
		/// </summary>
		public int sleepLibCloseRate;
		public int jumpRate;
	}
}
