/*
 * Lets a character crawl into a dome, sit, and leave by a middle and an exit point. IsUsable
 * claims a free, nearby entry bit in used, bumps m_EnteringCount, and fills a RoutineParam from
 * that index's arrays with RevisionTurn'd positions. Finish clears the bit and lowers the count,
 * so the two must stay paired one to one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FunassyiDome : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 middlePoint;
		public Vector3 exitPoint;
		public float crawlTime;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming = 1.0f;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	[SerializeField] private bool simultaneousUse = false;	// エントリーポイントの同時使用を許可する場合はtrue
	[SerializeField] public Vector3[] entryPoints;		// Points1から見たエントリーポイントの位置(前カメラ)
	[SerializeField] public Vector3[] middlePoints;		// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField] public Vector3[] sitPoints;		// ドーム内で座るアクションを行う位置(前カメラ)
	[SerializeField] public Vector3[] exitPoints;		// ゲームオブジェクト別で処理したいので外部から設定
	[SerializeField] private float[] sitTimes;		// 座り中の動作実行時間
	[SerializeField] private float[] sitStartTimings;		// 座るアニメの再生開始タイミング
	[SerializeField] private float[] crawlTimes;		// クローラーに乗れば実行時間(登りながら出ていく処理)
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;
	
	private int used;
	/// <summary>
	/// Rises in IsUsable and falls in Finish. Neither path checks it.
	/// </summary>
	private int m_EnteringCount = 0;		// ドームに入っている数

	[SerializeField] protected List<SoundManager.SE>	tapSE;		// タップしたときのSE
	[SerializeField] protected List<SoundManager.SE>	actionSE;		// アクション中のSE
	[SerializeField] private Renderer objectRenderer;  // SE再生用のRenderer


	[SerializeField] private ParticleSystem dustParticle;		// 土埃キャンプエフェクト
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FunassyiDome;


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
		// In simultaneous mode, all (1 << entryPoints.Length) - 1 bits must be set. Otherwise one
		// use is enough.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if( simultaneousUse ) {
			return (1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		m_EnteringCount = 0;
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
		// The count falls even if useFlag was already clear, so calling Finish twice drives it
		// below the true number.
		--m_EnteringCount;
	}


	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// In exclusive mode, any current user refuses the request.
		if (!simultaneousUse && used != 0) return null;

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;		// Point1から見たキャラクターの位置
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entrance = RevisionTurn(entryPoints[i]);

			int useFlag = 1 << i;
			if ((useFlag & used) != 0) continue;			// 既に使われているエントリーポイント

			if ((entrance - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
		
			used |= useFlag;								// 使用マスクを設定
			RoutineParam p = new RoutineParam();
			// The count is raised only once a point is actually claimed.
			++m_EnteringCount;

			p.crawlTime			= crawlTimes[i];
			p.actionStartTiming = sitStartTimings[i];
			p.actionTime		= sitTimes[i];
			// Both timings take the same sitTimes[i].
			p.situpTime			= sitTimes[i];
			p.actionPoint		= RevisionTurn(sitPoints[i]);
			p.entryPoint		= entrance;
			// All positions get RevisionTurn and stay relative to the part.
			p.middlePoint		= RevisionTurn(middlePoints[i]);
			p.exitPoint			= RevisionTurn(exitPoints[i]);


			p.useFlag			= useFlag;
			p.minSitTime        = minSitTime;
			p.maxSitTime        = maxSitTime;
			return CreateParam(changeState, p );
		}
		return null;
	}
}
