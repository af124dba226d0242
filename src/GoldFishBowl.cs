/*
 * A goldfish bowl with one seat for each entry point, tracked in the bitmask sits. IsUsable finds
 * the first free entry point near the character, sets its bit, and returns a RoutineParam with the
 * turn-adjusted sit point, the sit times, sleepPro and the bowl type. Finish clears the bits given
 * back from that parameter's useMask.
 */
using UnityEngine;

public class GoldFishBowl : DecopartsManager
{
	[SerializeField]
	private Vector3[] entryPoints;
	
	[SerializeField]
	private Vector3[] sitPoints;
	
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_GoldFishBowl;
	
	[SerializeField]
	private float sideSitTime = 0.8f;

	[SerializeField]
	private float sideSitStartTiming = 0.7f;

	[SerializeField]
	private float minSitTime = 5.0f;

	[SerializeField]
	private float maxSitTime = 10.0f;

	[SerializeField]
	private int sleepPro = 50;
	
	/// <summary>
	/// The chosen type is passed on to the character routine through bowlType.
	/// </summary>
	public enum BowlType
	{
		DEFAULT, // 水草なし
		GRASSFLOAT, // 水草付き
	}
	[SerializeField]
	private BowlType currentBowlType;

	// ビットマスク.
	private int sits;

	// 入場可能な位置を返す
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	// いずれかの入場地点が使用されているかを返す.
	override public bool IsBusy()
	{
		return sits != 0;
	}
	
	// 全ての入場地点が使用されているかを返す.
	override public bool IsAllBusy()
	{
		// With 2 sit points, flags is 3, so both bits must be set.
		int flags = (1 << sitPoints.Length) - 1;
		return (sits & flags) == flags;
	}

	// 指定された入場地点が使用されているかを返す.
	override public bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	// 現在アニメーション中か.
	override public bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}	

	protected override void Awake()
	{
		base.Awake();
		
		this.sits = 0;
	}
	
	// 使用終了.
	public void Finish(int useMask)
	{
		// Clearing the bits frees the seat for the next IsUsable call.
		sits &= ~(useMask);
	}

	// 指定された猫が入場可能かどうかを返す.
	protected override Param IsUsable( Character chara )
	{
		// 判定に使用するデータの作成
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		// エントリーポイント分判定
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			//初期位置の取得
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			
			// entryPoints and sitPoints share this index, so sitPoints needs at least as many
			// elements.
			int useBit = 1 << i;
			
			//他の猫が入場していないか
			if((sits & useBit) != 0)
			{
				continue;
			}
			
			//近くにいるか判定
			if ( (entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) 
			{
				continue;
			}
			
			//ここまで来たら使用可能.
			
			RoutineParam param = new RoutineParam();

			//データ入力
			param.entryPoint = entryPoint;
			param.sitPoint   = RevisionTurn(sitPoints[i]);

			param.useMask      = useBit;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.sleepPro = sleepPro;
			// The sleep percentage and the times are passed on unchanged for the character routine
			// to use.
			param.bowlType = currentBowlType;

			//猫が入場しているフラグを立てる.
			sits |= param.useMask;
			
			// パラメータオブジェクトを返す.
			return CreateParam(changeState, param);
		}
		
		// Reached when every seat is taken or no entry point is in range.
		return null;
	}

	#region variable
	/// <summary>個別のパラメータ設定用クラス</summary>
	public class RoutineParam
	{
		/// <summary>入場地点.</summary>
		public Vector3 entryPoint;
		
		/// <summary>座る地点.</summary>
		public Vector3 sitPoint;
		
		/// <summary>ビットマスク.</summary>
		public int useMask = 0;
		
		public float minActionTime;
		public float maxActionTime;
		public int sleepPro;
		
		public BowlType bowlType;
	}
	#endregion
}
