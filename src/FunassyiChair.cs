/*
 * Seats characters on a chair, where each one either sits or dives. IsUsable picks a free, nearby
 * entry point, marks it in the used bitmask, and chooses Sit or Dive from which points are set for
 * that index and from diveParsent. It copies that index's timings and positions into a
 * RoutineParam for changeState. Finish(useFlag) frees the entry. With simultaneousUse false, any
 * use blocks the whole chair.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using System.Collections.Generic;

public class FunassyiChair : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;

		public float actionStartTiming = 1.0f;
		public float action2StartTiming = 1.0f;
		public float diveJumpHeight = 1.0f;
		public Vector3 diveLandingOffset = Vector3.zero;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	/// <summary>
	/// Chooses which branch of IsUsable fills the RoutineParam.
	/// </summary>
	public enum ActionType
	{
		Sit,
		Dive
	}

	[SerializeField] private bool simultaneousUse = false;	// エントリーポイントの同時使用を許可する場合はtrue
	[SerializeField] public Vector3[] entryPoints;		// Points1から見たエントリーポイントの位置(前カメラ)
	[SerializeField] public Vector3[] sitPoints;		// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField] public Vector3[] divePoints;		// 飛び込みアクションを行う位置(前カメラ)
	[SerializeField] private float[] sitTimes;		// 座っている時間
	[SerializeField] private float[] sitStartTimings;		// 座るアニメの再生開始タイミング
	/// <summary>
	/// This is compared with Random.value in [0,1], so it works as a fraction. For example, 0.3
	/// gives about a 30% chance of diving when both points exist.
	/// </summary>
	[SerializeField] private float diveParsent;		// チェアの中から出てきて飛び込む確率
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	[SerializeField] private float[] diveTimes;		// 飛び込みアクション時間
	[SerializeField] private float[] diveStartTimings;		// 飛び込みのアニメの再生開始タイミング
	[SerializeField] private float[] diveJumpHeight;		// ジャンプの高さ
	[SerializeField] private float[] diveAnimeSwitchTimings;		// 座りポーズアニメに切り替わるタイミング
	[SerializeField] private float[] diveSitupTimes;		// 座りポーズからキャラクター制御に戻るタイミング(アニメーションを終了させるタイミング)
	[SerializeField] private Vector3[] diveLandingOffset;		// キャラクター制御の終了ポイント
	private int used;

	[SerializeField] protected List<SoundManager.SE>	tapSE;		// タップしたときのSE
	[SerializeField] protected List<SoundManager.SE>	actionSE;		// アクション中のSE
	[SerializeField] private Renderer objectRenderer;  // SE再生用のRenderer


	[SerializeField] private ParticleSystem dustParticle;		// 土埃キャンプエフェクト
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FunassyiChair;

	public void EmmitDustParticle()
	{
		if (dustParticle != null) dustParticle.Play();
	}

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
		// In simultaneous mode, every entry bit must be set. For example, 2 entries need used ==
		// 3.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Only in simultaneous mode is the bit for this entry tested; otherwise any use counts.
		if( simultaneousUse )
		{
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
		// In exclusive mode, a single user refuses everyone else.
		if( !simultaneousUse && used != 0 ) return null;

		Vector3 charaPosition	= chara.transform.localPosition - transform.localPosition;		// Point1から見たキャラクターの位置
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			Vector3 entrance = RevisionTurn(entryPoints[i]);

			int useFlag	= 1 << i;
			if( (useFlag & used) != 0 ) continue;			// 既に使われているエントリーポイント

			if( (entrance - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			used |= useFlag;								// 使用マスクを設定
			RoutineParam p	   = new RoutineParam();

			bool doSit;
			// A zero vector, or an index past the end of the array, counts as no point for this
			// entry.
			bool sitPointExists = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
			bool divePointExists = (i < divePoints.Length && divePoints[i] != Vector3.zero);
			// When both points exist, the choice is random: Random.value >= diveParsent means sit.
			// Otherwise the code sits exactly when a sit point exists.
			if(sitPointExists && divePointExists != false)
			{
				doSit = (UnityEngine.Random.value >= diveParsent);
			}
			else
			{
				doSit = sitPointExists;
			}
			if (doSit)
			{
				// For sitting, both actionTime and situpTime come from sitTimes[i].
				p.actionStartTiming = sitStartTimings[i];
				p.actionTime        = sitTimes[i];
				p.situpTime	        = sitTimes[i];
				// The points stay relative to the part and only get RevisionTurn, not
				// TransformPoint.
				p.actionPoint		= RevisionTurn(sitPoints[i]);
				p.entryPoint		= entrance;
				p.actionType        = ActionType.Sit;
			}
			else
			{
				p.actionStartTiming  = diveStartTimings[i];
				p.actionTime        = diveTimes[i];
				p.actionPoint		= RevisionTurn(divePoints[i]);
				p.situpTime         = diveSitupTimes[i];
				p.action2StartTiming = diveAnimeSwitchTimings[i];
				p.diveJumpHeight     = diveJumpHeight[i];
				p.diveLandingOffset  = diveLandingOffset[i];
				p.entryPoint		= entrance;
				p.actionType        = ActionType.Dive;
			}
			// The caller returns this flag to Finish to free the entry.
			p.useFlag			= useFlag;
			p.minSitTime        = minSitTime;
			p.maxSitTime        = maxSitTime;
			return CreateParam(changeState, p );
		}
		return null;
	}
}
