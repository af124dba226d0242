/*
 * Lets characters jump onto a cushion and land in a seat. IsUsable claims the first free entry
 * point within ENTRY_DISTANCE_LIMIT_SQR and always fills the dive timings and points for that
 * index into a RoutineParam. Finish releases the entry with useFlag. IsAllBusy counts seats by
 * sitPoints.Length rather than by entry points. IsUsable has no exclusive-mode early return, so
 * several characters can use free entries at once whatever simultaneousUse holds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FunassyiCushion : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 actionPoint;
		public float actionTime;
		public float situpTime;

		public float actionStartTiming = 1.0f;
		public float action2StartTiming = 1.0f;
		public float diveJumpHeight = 1.0f;
		public Vector3 diveLandingOffset = Vector3.zero;
		public Vector3 diveLookPoint = Vector3.zero;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}
	
	[SerializeField] public Vector3[] entryPoints;		// Points1から見たエントリーポイントの位置(前カメラ)
	[SerializeField] public Vector3[] sitPoints;		// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField] public Vector3[] divePoints;		// 飛び込みアクションを行う位置(前カメラ)
	[SerializeField] private float[] sitTimes;		// 座っている時間
	[SerializeField] private float[] sitStartTimings;		// 座るアニメの再生開始タイミング
	[SerializeField] private float diveParsent;		// 柔らかい椅子の中から出てきて飛び込む確率
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	[SerializeField] private float[] diveTimes;		// 飛び込みアクション時間
	[SerializeField] private float[] diveStartTimings;		// 飛び込みのアニメの再生開始タイミング
	[SerializeField] private float[] diveJumpHeight;		// ジャンプの高さ
	[SerializeField] private float[] diveAnimeSwitchTimings;		// 視線の方向に座りポーズアニメに切り替わるタイミング
	[SerializeField] private float[] diveSitupTimes;		// 座りポーズからキャラクター制御に戻るタイミング(アニメーションを終了させるタイミング)
	[SerializeField] private Vector3[] diveLandingOffset;		// キャラクター制御の終了ポイント
	[SerializeField] private Vector3[] diveLookPoints;		// キャラクターの視線が向く方向
	/// <summary>
	/// In IsBusyByEntryPoint, false makes any use count as busy for every entry point.
	/// </summary>
	[SerializeField] private bool      simultaneousUse = true;	// シートの同時使用を許可する場合はtrue
	private int used;

	[SerializeField] protected List<SoundManager.SE>	tapSE;		// タップしたときのSE
	[SerializeField] protected List<SoundManager.SE>	actionSE;		// アクション中のSE
	[SerializeField] private Renderer objectRenderer;  // SE再生用のRenderer


	[SerializeField] private ParticleSystem dustParticle;		// 土埃キャンプエフェクト
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FunassyiCushion;

	public void EmmitDustParticle()
	{
		if (dustParticle != null) dustParticle.Play();
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Builds a mask with one bit per seat. For example, 3 sitPoints give 7, so all three low
		// bits must be set.
		int chairs = (1 << sitPoints.Length) - 1;
		return (used & chairs) == chairs;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if( simultaneousUse ) {
			// This tests only bit entryPointIndex. (used & 1 << i) parses as used & (1 << i).
			return (used & 1 << entryPointIndex) != 0;
		}
		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public override void TapAction()
	{
		int index = UnityEngine.Random.Range(0, tapSE.Count);
		EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index], -1);
	}
	
	// SE再生用メソッド
	public void PlaySE()
	{
		int index = UnityEngine.Random.Range(0, actionSE.Count);
		if (objectRenderer.isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE[index], -1);
		}
	}

	public void	Finish( int useFlag )
	{
		used &= ~useFlag;
	}
	
	/// <summary>
	/// Unlike the other parts, there is no early return for exclusive mode here.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		Vector3 charaPosition	= chara.transform.localPosition - transform.localPosition;		// Point1から見たキャラクターの位置
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			Vector3 entrance = RevisionTurn(entryPoints[i]);

			int useFlag	= 1 << i;
			if( (useFlag & used) != 0 ) continue;			// 既に使われているエントリーポイント

			if( (entrance - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

			used |= useFlag;								// 使用マスクを設定
			RoutineParam p	   = new RoutineParam();

			{
				p.actionStartTiming  = diveStartTimings[i];
				p.actionTime        = diveTimes[i];
				p.actionPoint		= RevisionTurn(divePoints[i]);
				p.situpTime         = diveSitupTimes[i];
				p.action2StartTiming = diveAnimeSwitchTimings[i];
				p.diveJumpHeight     = diveJumpHeight[i];
				p.diveLandingOffset  = diveLandingOffset[i];
				p.entryPoint		= entrance;
				// diveLookPoints is copied without RevisionTurn, unlike actionPoint.
				p.diveLookPoint     = diveLookPoints[i];
			}
			p.useFlag			= useFlag;
			p.minSitTime        = minSitTime;
			p.maxSitTime        = maxSitTime;
			return CreateParam(changeState, p );
		}
		return null;
	}
}
