/*
 * Sends characters into a fountain through per-entry points, each with its own ActionType from the
 * inspector. IsUsable claims a free, nearby entry in the used bitmask and builds a RoutineParam
 * with TransformPoint'd positions. It also passes this part's ripple object, time ranges, pose
 * chance and jump offset through unchanged. Finish(useFlag) releases the entry. In exclusive mode,
 * one user blocks every entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FunassyiFountain : DecopartsManager
{
	public enum ActionType
	{
		SitAround,		// 噴水に座る
		PlayInPool,     // プールに入る
		JumpAndPose,	// 噴水から飛び出す
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float actionStartTiming = 1.0f;
		public GameObject ripple;		// 波紋
		public int useFlag;

		public float minActionTime;
		public float maxActionTime;

		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;
		public Vector3 jumpOffset;
	}

	[SerializeField] private bool simultaneousUse = false;	// エントリーポイントの同時使用を許可する場合はtrue
	[SerializeField] public Vector3[] entryPoints;		// Points1から見たエントリーポイントの位置(前カメラ)
	[SerializeField] public Vector3[] middlePoints;		// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField] public Vector3[] actionPoints;		// アクション位置。ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField] private float minActionTime = 5.0f;
	[SerializeField] private float maxActionTime = 10.0f;

	/// <summary>
	/// Indexed by entry point, so it needs at least entryPoints.Length elements.
	/// </summary>
	[SerializeField] private FunassyiFountain.ActionType[] ActionTypes;	// 各エントリーポイントのアクション種別
	[SerializeField] private float[] sitTimes;		// 生成して反映する時間
	[SerializeField] private float[] sitStartTimings;		// すわるアニメの再生開始タイミング
	[SerializeField] private float minPlayTime = 3.0f;			// プールに入るアニメの最小再生時間
	[SerializeField] private float maxPlayTime = 10.0f;			// プールに入るアニメの最大再生時間
	[SerializeField] private float poseProbability = 0.1f;	// ポーズを採る確率

	[SerializeField] private GameObject m_Ripple;		// 波紋
	[SerializeField] private Vector3 jumpOffset;	// ポーズを取る高さ

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FunassyiFountain;
	private int used;


	[SerializeField] protected List<SoundManager.SE>	tapSE;		// タップしたときのSE
	[SerializeField] protected List<SoundManager.SE>	actionSE;		// アクション中のSE
	[SerializeField] private Renderer objectRenderer;  // SE再生用のRenderer


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Simultaneous mode needs every entry bit set; for example, 4 entries need used == 15.
		// Exclusive mode needs any bit.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}


	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Only simultaneous mode looks at a single entry's bit.
		if( simultaneousUse ) {
			return (1 << entryPointIndex & used) != 0;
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


	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Refuses at once when exclusive and already occupied.
		if( !simultaneousUse && used != 0 ) return null;

		Vector3 charaPosition	= chara.transform.localPosition - transform.localPosition;		// Point1から見たキャラクターの位置
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			// The distance test uses RevisionTurn, while the stored positions below use
			// TransformPoint.
			Vector3 entrance = RevisionTurn(entryPoints[i]);

			int useFlag	= 1 << i;
			if( (useFlag & used) != 0 ) continue;			// 既に使われているエントリーポイント

			if( (entrance - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			used |= useFlag;								// 使用マスクを設定
			RoutineParam p	  = new RoutineParam();
			// These points go through TransformPoint before they are stored in the parameter.
			p.entryPoint	  = TransformPoint(entryPoints[i]);
			p.middlePoint	  = TransformPoint(middlePoints[i]);
			p.actionPoint	  = TransformPoint(actionPoints[i]);
			p.actionType	  = ActionTypes[i];
			p.actionTime	  = sitTimes[i];
			p.actionStartTiming = sitStartTimings[i];
			// The same ripple object is shared by every user, not copied per use.
			p.ripple		  = m_Ripple;
			p.useFlag		  = useFlag;
			// These ranges and probabilities are only copied here. No code in this class reads
			// them.
			p.minActionTime   = minActionTime;
			p.maxActionTime   = maxActionTime;
			p.minPlayTime     = minPlayTime;
			p.maxPlayTime     = maxPlayTime;
			p.poseProbability = poseProbability;
			p.jumpOffset      = jumpOffset;

			return CreateParam(changeState, p );
		}
		return null;
	}
}
