/*
 * Runs a palette seat that characters use through the same bit-per-entry occupancy scheme as the
 * other decoration parts. IsUsable claims the first free, reachable entry and fills a RoutineParam
 * whose points are all converted with TransformPoint. Entry, sit and middle points are taken per
 * entry index, while the center, tumble, slip and exit points are shared by every slot. SetPaint
 * shows m_Paint and forwards a color index to m_Timer, a PaletteSeat_paint that tints its sprite.
 * Finish only frees the caller's bit.
 */
using UnityEngine;
using XUI;

/// <summary>
/// パレットシート.
/// </summary>
public class PaletteSeat : DecopartsManager
{
	/// <summary>
	/// Every point in this class is stored after TransformPoint, unlike PaintsSofa, which stores
	/// RevisionTurn output.
	/// </summary>
	public class RoutineParam
	{
		// 入口ポイント.
		public Vector3 entryPoint;
		// 行為ポイント.
		public Vector3 actionPoint;
		//行為の中間.
		public Vector3 middlePoint;
		// 停止ポイント.
		public Vector3 centerPoint;
		// 続行ポイント.
		public Vector3 tumblePoint;
		//滑る地点.
		public Vector3 slipPoint;
		//終了地点.
		public Vector3 exitPoint;
		// 使用フラグ.
		public int useFlag;
		
		// 座ってる時間最低値.
		public float minSitTime;
		// 座ってる時間最高値.
		public float maxSitTime;

	}
	[SerializeField]
	public Vector3[] entryPoints; // ３２個まで.
	[SerializeField]
	public Vector3[] sitPoints;   // ３２個まで.
	/// <summary>
	/// Indexed by the same entry index as sitPoints, so it needs at least as many elements as
	/// entryPoints.
	/// </summary>
	[SerializeField]
	public Vector3[] middlePoints;

	/// <summary>
	/// The center, exit, slip and tumble points are shared, so every slot's RoutineParam receives
	/// the same converted values.
	/// </summary>
	[SerializeField]
	public Vector3 m_CenterPoint;//停止ポイント.
	[SerializeField]
	public Vector3 m_ExitPoint;
	
	[SerializeField]
	public Vector3 m_SlipPoint;//滑る地点.
	
	[SerializeField]
	public Vector3 m_TumblePoint;//続ける地点.
	
	[SerializeField]
	private float[] sitTimes;		// 座る時間.  
	[SerializeField]
	private float[] sitStartTimings;	// 座る開始時期.

	private int used;

	/// <summary>
	/// Defaults to true, so unless changed in the inspector each entry point is occupied
	/// independently.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse = true;	// 同時利用するかどうか.

	[SerializeField]
	private float minSitTime = 5f;		// 座ってる時間最低値.
	[SerializeField]
	private float maxSitTime = 10f;		// 座ってる時間最高値.

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PaletteSeat; // 切り替えるステート.

	/// <summary>
	/// Hidden in Awake and made visible again by SetPaint.
	/// </summary>
	[SerializeField]
	public exSprite m_Paint;//色を塗る対象.

	[SerializeField]
	public PaletteSeat_paint m_Timer;//呼び出し先.

	
	/// <summary>
	/// 入口ポイントの取得.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// 使用中かどうか.
	/// </summary>
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	/// <summary>
	/// 全部使われているかどうか.
	/// </summary>
	public override bool IsAllBusy()
	{
		// Example: 4 entry points give a mask of 15, and all are busy only when used == 0b1111.
		return	((simultaneousUse == false) && (used != 0)) ||
				((simultaneousUse == true) && (used == ((1 << entryPoints.Length) - 1)));
	}
	
	/// <summary>
	/// アニメーション中かどうか.
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return (simultaneousUse == true) ? IsAllBusy() : IsBusy();
	}

	/// <summary>
	/// インデックスを使った使用状況の確認.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void	Awake( )
	{
		base.Awake();
		m_Paint.gameObject.SetActive(false);

		used = 0;
	}

	/// <summary>
	/// 色を塗る.
	/// </summary>
	public void SetPaint(int index){
		//塗るくんに新しい色を上書き.
		m_Paint.gameObject.SetActive(true);
		// The index selects one of PaletteSeat_paint's three color flags, so it must be 0 to 2.
		m_Timer.SetFlagAndColor(index);
	}

	public int GetMixedColorCount(){
		// Returns how many distinct color flags are currently set, from 0 to 3.
		return m_Timer.GetMixedColorCount();
	}
	
	/// <summary>
	/// デコパーツを終了する.
	/// </summary>
	/// <param name="useFlag">使用フラグ.</param>
	public void	Finish(int useFlag)
	{
		used &= (~useFlag);
	}
	
	/// <summary>
	/// このオブジェスクトを使用できるかどうか.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// In exclusive mode a single occupant blocks every entry.
		if ( (simultaneousUse == false) && (used != 0) ) {
			return null;
		}

		var charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			var entry = RevisionTurn(entryPoints[i]);
			int maskPOS = 1 << i;

			if ((maskPOS & used) != 0) {
				continue;
			}
			// The distance test uses the RevisionTurn point, while the stored entryPoint below
			// comes from TransformPoint.
			if ((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// The bit is claimed before returning, and param.useFlag carries it back to Finish.
			used |= maskPOS;
			RoutineParam param = new RoutineParam();
			
			param.actionPoint = TransformPoint( sitPoints[i] );
			param.entryPoint = TransformPoint( entryPoints[i] );
			param.middlePoint = TransformPoint( middlePoints[i] );

			param.centerPoint = TransformPoint(m_CenterPoint);
			param.tumblePoint = TransformPoint(m_TumblePoint);
			param.slipPoint = TransformPoint(m_SlipPoint);
			param.exitPoint = TransformPoint(m_ExitPoint);
			
			param.useFlag = maskPOS;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			return CreateParam(changeState, param );
		}
		
		return null;
	}
	
	
}
