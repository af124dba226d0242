using UnityEngine;

/// <summary>
/// ウユニ塩湖.
/// </summary>
public class SalarDeUyuni : DecopartsManager
{
	/// <summary>
	/// ルーティンパラメータ.
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// インデックス.
		/// ウユニで使う乗り場を指定.
		/// </summary>
		public int		index;

		/// <summary>
		/// 使用中のフラグ立て用ビット.
		/// </summary>
		public int		useFlag;

		public Vector3	entryPoint;
		/// <summary>
		/// 中間の座標.
		/// 中間点がある場合は入口から実行時座標に向かう。
		/// </summary>
		public Vector3	middlePoint;
		public Vector3	actionPoint;
		public float	minActionTime;					///< 最小アクション時間.
		public float	maxActionTime;					///< 最大アクション時間.
		public float	colorAlphaSpeed;				///< 色情報のα速度.
	}
	
	[SerializeField]
	private Vector3[]	m_EntryPoint;			///< 入口の座標.
	
	[SerializeField]
	private Vector3[]	m_MiddlePoint;			///< 中間の座標.

	[SerializeField]
	private Vector3[]	m_ActionPoint;			///< アクション時の座標.
	
	[SerializeField]
	private float[]		m_MinActionTime;		///< 最小アクション時間.

	[SerializeField]
	private float[]		m_MaxActionTime;		///< 最大アクション時間.

	[SerializeField]
	private float		m_ColorAlphaSpeed	= 0.5f;				///< 色情報のα速度.

	[SerializeField] private GameObject m_Mask;             ///< マスク用（アルファ待ち調整用）
	
	/// <summary>
	/// Bit i marks m_EntryPoint[i] as taken; IsAllBusy expects every bit below the entry count to
	/// be set.
	/// </summary>
	private int		used;						// 使用中の乗り場(ビット)

	/// <summary>
	/// 回転した座標を元に戻して返す.
	/// </summary>
	/// <returns>回転していない座標.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	/// <summary>
	/// 全体が使用中かを確認.
	/// </summary>
	/// <returns>true : 使用中. false : 使用可能.</returns>
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	/// <summary>
	/// すべての入り口が使用中かを確認.
	/// </summary>
	/// <returns>true : すべての入り口が使用中. false : 使用可能.</returns>
	public override bool IsAllBusy()
	{
		// For 3 entries this is 0b111 = 7; used must equal it exactly.
		int exit = (1 << m_EntryPoint.Length) - 1;
		return used == exit;
	}
	
	/// <summary>
	/// 指定した入り口が使用中かを確認.
	/// </summary>
	/// <returns>true : 指定した入り口が使用中. false : 使用可能.</returns>
	/// <param name="entryPointIndex">入り口の番号.</param>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((1 << entryPointIndex) & used) != 0;
	}
	
	/// <summary>
	/// アニメーションしているかを確認する
	/// </summary>
	/// <returns>true : アニメーション. false : 通常</returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 以後、このオブジェクトを使えるようにする.
	/// </summary>
	/// <param name="useFlag">フラグ.</param>
	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}
	
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}
	
	/// <summary>
	/// Entries are tried in array order and the first free one within reach is claimed; its bit is
	/// set before the param is returned, and Finish must clear it.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		// 使えるスロットを確保できない
		if (IsAllBusy()) {
			return null;
		}
		
		Vector3 position = chara.transform.localPosition - transform.localPosition;
		
		for (int i = 0; i < m_EntryPoint.Length; ++i) {

			int bit = 1 << i;

			// 使用中
			if ((bit & used) != 0) {
				continue;
			}
			
			// GetEntryPoints turns the whole array on each loop pass, though only element i is
			// used.
			Vector3 entryPoint = GetEntryPoints()[i];

			// キャラクターと入口の距離が短い
			if ((entryPoint - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// この入り口は使われる確定
			used |= bit;
			
			RoutineParam param = new RoutineParam();
			param.index				= i;
			param.useFlag			= bit;
			param.entryPoint		= entryPoint;
			// m_MiddlePoint, m_ActionPoint and both time arrays are indexed by the entry, so each
			// needs at least as many elements as m_EntryPoint.
			param.middlePoint		= RevisionTurn(m_MiddlePoint[i]);
			param.actionPoint		= RevisionTurn(m_ActionPoint[i]);
			param.minActionTime		= m_MinActionTime[i];
			param.maxActionTime		= m_MaxActionTime[i];
			param.colorAlphaSpeed	= m_ColorAlphaSpeed;
			
			return CreateParam(CharacterState.Decoparts_SalarDeUyuni, param);
		}
		
		return null;
	}


	public bool IsAnimating()
	{
		return( ( this.GetComponent<Animation>() ).isPlaying );
	}

	public void SetActiveMask( bool enabled )
	{
		m_Mask.SetActive( enabled );

		return;
	}
}
