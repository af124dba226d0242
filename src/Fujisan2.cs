/*
 * Lets a character climb this part through one of several entry points. IsUsable checks the
 * character's offset from the part against each entry point in m_EntryPoints and claims the first
 * one that is free and close enough by setting its bit in m_UseMask. It then builds a RoutineParam
 * from a clone of the serialized param template, with positions converted through TransformPoint.
 * Finish clears that bit again, so every claim granted by IsUsable must be paired with a Finish
 * call that passes the returned useFlag.
 */
using System;
using UnityEngine;

public class Fujisan2 : DecopartsManager
{
	public enum MoveType{
		Slide,
		AUTO,
	}
	[Serializable]
	public class Route : ICloneable{
		public Vector3		p;
		public bool			front;
		public MoveType		moveType;
		public float		slideSpeed = 0;
		public bool			end = false;
		public bool			reversePoint = false;
		public bool			reverseSuccess = false;
		public bool			reverseLR = false;
		public float		charaRotate = 0f;
		public float		runningSpeed = 1f;
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
	
	[Serializable]
	public class RoutineParam {
		public int useFlag;
		public Vector3 entryPoint;
		public Vector3[] toActionPoints;
		public Vector3 actionPoint;
		public Vector3 startSlidePoint;
		public Vector3 exitPoint;
		public Route[] slide;
		public MoveType moveType;
		public int climbTiredCount;
		
		private static Route[] RoutesClone(Route[] routes)
		{   
			Route[] c = new Route[routes.Length];
			for (int i = 0; i < c.Length; i++) {
				c[i] = (Route)routes[i].Clone();
			}
			return c;
		}
		/// <summary>
		/// Clones the RoutineParam and also copies each Route, because IsUsable rewrites slide[i].p
		/// in place. Without the per-route copy, every use would transform the serialized
		/// template's points again.
		/// </summary>
		public object Clone()
		{   
			RoutineParam c = (RoutineParam)MemberwiseClone();
			c.slide = Fujisan2.RoutineParam.RoutesClone(slide);
			return c;
		}
	};
	
	public float reverseParsent = 100.0f;
	public float endParsent     =  30.0f;
	
	[SerializeField]
	private bool simultaneousUse = false;	// エントリーポイントの同時使用を許可する場合はtrue
	[SerializeField]
	public  Vector3[] m_EntryPoints;		// Points1から見たエントリーポイントの位置(前カメラ)
	[SerializeField]
	public  Vector3[] m_ToActionPoints;		// エントリーからスタートポイントまゆで
	[SerializeField]
	public  Vector3 m_ActionPoint;			// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField]
	public  Vector3 m_StartSlidePoint;		/* 部品の原点からのスタートポイント */
	[SerializeField]
	public  Vector3 m_ExitPoint;			// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField]
	public	int			m_ClimbTiredCount;	// 何回ロッククライミングしたら疲れるか
	
	[SerializeField]
	public RoutineParam param;
	
	

	
	/// <summary>
	/// Bit i is set while entry point i is in use. With simultaneousUse false, any set bit blocks
	/// the whole part.
	/// </summary>
	private int m_UseMask = 0;				// 使っているエントリーポイントのマスク

	public Vector3 sitdownOffset = Vector3.zero;	// 座る時のオフセット(ローカル)
	public float sitdownTime     = 0.0f;			// 座る時間
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With simultaneousUse, every entry bit must be set. For example, with 3 entry points the
		// mask must equal (1 << 3) - 1 = 7 (binary 111).
		return (!simultaneousUse && m_UseMask != 0) || (simultaneousUse && m_UseMask == ((1 << m_EntryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if( simultaneousUse ) {
			// Shift binds tighter than &, so this is (1 << entryPointIndex) & m_UseMask. Index 2
			// tests the value 4.
			return (1 << entryPointIndex & m_UseMask) != 0;
		}
		return m_UseMask != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
	}

	#region 各々の処理が終了した時

	
	public void OnDecopartsMoving()
	{
	}


	public void	Finish( int useFlag )
	{
		// The caller passes back RoutineParam.useFlag from IsUsable. Bits that are already clear
		// stay clear.
		m_UseMask &= ~useFlag;
	}


	#endregion


	// このオブジェクトが使用可能であれば、開始位置を返す
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// In exclusive mode, one user is enough to refuse everyone else.
		if( !simultaneousUse && m_UseMask != 0) return null;

		Vector3 charaPosition	= chara.transform.localPosition - transform.localPosition;		// Point1から見たキャラクターの位置
		for( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			// The distance test compares RevisionTurn'd entry points with the part-relative
			// character offset. The stored route points instead go through TransformPoint.
			Vector3 entrance = RevisionTurn(m_EntryPoints[i]);

			int useFlag	= 1 << i;
			if( (useFlag & m_UseMask) != 0 ) continue;		// 既に使われているエントリーポイント

			// エントリーポイントの距離制限
			if( (entrance - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			

			// The bit is claimed before returning, so a second character cannot pick the same
			// entry point until Finish is called.
			m_UseMask |= useFlag;							// 使用マスクを設定
			RoutineParam p  = (RoutineParam)param.Clone();
			p.useFlag		= useFlag;
			p.entryPoint	= TransformPoint(m_EntryPoints[i]);
			p.toActionPoints = TransformPoint(m_ToActionPoints);
			p.actionPoint    = TransformPoint(m_ActionPoint);
			p.startSlidePoint= TransformPoint(m_StartSlidePoint);
			p.exitPoint		 = TransformPoint(m_ExitPoint);
			p.climbTiredCount= m_ClimbTiredCount;
			p.moveType       = MoveType.Slide;
			
			_NormalizeRoutes( p.slide );					// ゲームオブジェクト部品のTransformを適用
			
			return CreateParam(CharacterState.Decoparts_ClimbMt, p);
		}
		// 使用できるエントリーポイントが無い
		return null;
	}
	
	private void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i++ ) {
			routes[i].p = TransformPoint( routes[i].p );
		}
	}
}
