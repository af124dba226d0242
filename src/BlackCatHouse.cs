/*
 * Controls a house decoration with parallel per-entry arrays of entry, middle, sit and exit points
 * and timings. In the default mode, one character occupies the house at a time. With
 * simultaneousUse, each entry point is a separate slot held as a bit in used. IsUsable gives the
 * first free entry near the character a RoutineParam built from that index. Finish clears its bit
 * and decrements m_EnteringCount, which decides when SetLight may switch the lights off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackCatHouse : DecopartsManager {
	/// <summary>
	/// 座れる場所に同時に入っていいか
	/// </summary>
	[SerializeField]
	private bool simultaneousUse = false;

	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] middlePoints;
	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	public Vector3[] exitPoints;

	/// <summary>
	/// 最短、最長で毎回の再生時間をランダムにする
	/// </summary>
	[SerializeField]
	private float minSitTime = 5.0f;

	[SerializeField]
	private float maxSitTime = 10.0f;

	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	[SerializeField]
	private float[] crawlTimes;

	// おうちの明かりの指定をおったてる
	[SerializeField]
	private List<GameObject> lightOnObjects;

	/// <summary>
	/// 今どうなのか調べるために使う　入り口の数だけビット立てる
	/// すべて使用済みにしたい場合は IsAllBusy()を使うこと
	/// </summary>
	private int used = 0;
	/// <summary>
	/// Number of characters handed a param and not yet finished; SetLight(false) only turns the
	/// lights off when it is zero.
	/// </summary>
	private int m_EnteringCount;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_BlackCatHouse;

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn(this.entryPoints);
	}

	public override bool IsBusy () {
		return (used != 0);
	}

	/// <summary>
	/// Without simultaneousUse, any set bit means full; with it, every entry bit must be set, e.g.
	/// 2 entries need used == 3.
	/// </summary>
	public override bool IsAllBusy ()
	{
		if( !this.simultaneousUse && this.used != 0 ){ return true; }
		if( this.simultaneousUse && this.used == ((1 << this.entryPoints.Length) - 1) ){ return true; }
		
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		if( !this.simultaneousUse )
		{
			return this.IsBusy();
		}else{
			return this.IsAllBusy();
		}
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if( this.simultaneousUse )
		{
			return ( (1<<entryPointIndex & used) != 0 );
		}else{
			return ( used != 0 );
		}
	}

	public bool EnableAdjustPoint { get {return enableAdjustPoint; } }
	[Serializable]
	public class AdjustExitPoint
	{
		public float time;
		public float zValue;
	}

	[SerializeField]
	private bool enableAdjustPoint = false;

	[SerializeField]
	private AdjustExitPoint m_adjustExitPoint;

	public AdjustExitPoint adjustExitPoint{ get{ return (m_adjustExitPoint); } }
	protected override void Awake()
	{
		base.Awake ();
		used = 0;
		m_EnteringCount = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		m_EnteringCount--;

		this.SetLight(false);
	}
	
	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		// 占領中は入れない
		if( !this.simultaneousUse && this.used != 0 ) { return null; }
		
		// 距離が近いかどうか調べる
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		// Entries are tried in index order, and the first free one within ENTRY_DISTANCE_LIMIT_SQR
		// wins. crawlTimes, sitStartTimings, sitTimes, sitPoints, middlePoints and exitPoints must
		// each have an element for every entry index.
		for( int i=0; i<this.entryPoints.Length; i++ )
		{
			Vector3 ep = RevisionTurn( this.entryPoints[i] );
			int curBit = 1 << i;
			
			// 使用中のビットは飛ばす
			if( (curBit & this.used) != 0 ){ continue; }
			
			Vector3 sub = ( ep - pos );
			// The Vector3 converts to Vector2 here, dropping z, so only x-y distance counts.
			if( Vector2.SqrMagnitude(sub) > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			
			// ヒットしたら使っているよというビットを立てる
			this.used |= curBit;
			// 近いよ！
			RoutineParam param = new RoutineParam();
			this.m_EnteringCount++;
			param.crawlTime = this.crawlTimes[i];
			param.actionStartTiming = this.sitStartTimings[i];
			param.actionTime	= this.sitTimes[i];
			// situpTime is filled from the same sitTimes element as actionTime.
			param.situpTime		= this.sitTimes[i];
			param.actionPoint	= RevisionTurn( this.sitPoints[i] );
			param.entryPoint	= ep;
			param.middlePoint	= RevisionTurn( this.middlePoints[i] );
			param.exitPoint		= RevisionTurn( this.exitPoints[i] );
			param.useFlag		= curBit;
			param.minSitTime	= this.minSitTime;
			param.maxSitTime	= this.maxSitTime;
			return CreateParam (this.changeState, param);
		}
		return null;
	}

	public class RoutineParam
	{
		public Vector3	entryPoint;	/// 入り口ポイント
		public Vector3	actionPoint;/// 座る位置
		public Vector3	middlePoint;
		public Vector3	exitPoint;	/// 出口

		public float crawlTime;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public int useFlag;			/// 使用中のグループ

		public float minSitTime;
		public float maxSitTime;
	}

	/// <summary>
	/// Turning on always applies; turning off is ignored while any character is still counted in
	/// m_EnteringCount.
	/// </summary>
	public void SetLight (bool isEnable)
	{
		if( isEnable )
		{
			this.lightOnObjects.ForEach (obj => obj.SetActive (true));
		} else if( !isEnable && this.m_EnteringCount == 0 )
		{
			this.lightOnObjects.ForEach (obj => obj.SetActive (false));
		}
	}

	/// <summary>
	/// Ignores m_EnteringCount and sets every light object directly.
	/// </summary>
	public void SetLightForce (bool isEnable)
	{
		this.lightOnObjects.ForEach (obj => obj.SetActive (isEnable));
	}
}
