/*
 * A bath with indexed seats. The bitmask sits records which seats are taken, and catCount records
 * how many cats have been admitted. IsUsable takes the first free entry point in range. It either
 * seats a lonely cat in the centre with every bit locked, or gives the cat its own seat, and it
 * packs the turn-adjusted points and timings into a RoutineParam. Finish clears the cat's bits,
 * and if CatRelease has already brought catCount to zero, it closes the lid and stops the smog. So
 * the lid closes only when CatRelease is called before the last Finish.
 */
using UnityEngine;
using System;

public class GoemonBath : DecopartsManager
{
	/// <summary>
	/// Entry, exit, jump and sit points are all read with the same seat index, so each array needs
	/// at least as many elements as this one.
	/// </summary>
	[SerializeField]
	private Vector3[] m_EntryPoints;
	
	[SerializeField]
	private Vector3[] m_JumpPoints;

	[SerializeField]
	private Vector3[] m_SitPoints;

	[SerializeField]
	private Vector3   m_PlayPoint;
	
	[SerializeField]
	private Vector3[] m_ExitPoints;

	[SerializeField]
	private Vector3 m_ParticlePoint;
	
	[SerializeField]
	private float m_ActionMinTime = 30.0f;

	[SerializeField]
	private float m_ActionMaxTime = 60.0f;

	[SerializeField]
	private float m_SitTime = 0.8f;
	
	[SerializeField]
	private float m_SitStartTiming = 0.7f;

	[SerializeField]
	private float m_SideSitTime = 0.8f;
	
	[SerializeField]
	private float m_SideSitStartTiming = 0.7f;

	[SerializeField]
	private float m_PlayingMinTime = 30.0f;
	
	[SerializeField]
	private float m_PlayingMaxTime = 60.0f;
	
	[SerializeField]
	private int m_CloseMinTime = 10;
	
	[SerializeField]
	private int m_CloseMaxTime = 20;

	[SerializeField]
	private int m_JumpRate = 50;
	
	[SerializeField]
	private int m_TermCountMin = 1;

	[SerializeField]
	private int m_TermCountMax = 4;

	[SerializeField]
	private int m_JumpCountMin = 3;

	[SerializeField]
	private int m_JumpCountMax = 3;
	
	[SerializeField]
	private GameObject m_GoemonLid;
	
	[SerializeField]
	private GameObject m_GoemonBath;
	
	[SerializeField]
	private GameObject m_Fire;
	
	[SerializeField]
	private ParticleEmitter m_Smog;
	
	[SerializeField]
	public GameObject m_RippleParticle;
	
	[SerializeField]
	private bool m_IsBath = true;

	/// <summary>
	/// Bit i is set while seat i is in use. It is -1 while a lonely cat holds every seat.
	/// </summary>
	private int sits;
	/// <summary>
	/// Raised in IsUsable, lowered by CatRelease and zeroed by ResetParam. It is kept apart from
	/// sits.
	/// </summary>
	private int catCount;
	private Vector3 m_LidDefaultPosition;

	private Animation m_LidAnimation;

	private CharacterState changeState = CharacterState.Decoparts_GoemonBath;

	private string LID_OPEN_ANIM = "GoemonBath_Open";
	private string LID_CLOSE_ANIM = "GoemonBath_Close";

	// 入場可能な位置を返す.
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}
	
	// いずれかの入場地点が使用されているかを返す.
	override public bool IsBusy()
	{
		return sits != 0;
	}

	// 全ての入場地点が使用されているかを返す.
	override public bool IsAllBusy()
	{
		// With 3 seats, flags is 0b111, or 7. A mask of -1 also counts as all busy.
		int flags = (1 << m_SitPoints.Length) - 1;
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
	
	// 使用終了.
	public void Finish(int useMask)
	{
		// A lonely cat's mask of -1 clears every bit at once.
		sits &= ~(useMask);
		
		// The lid is stopped first because PlayLidCloseAnimation does nothing while another lid
		// clip is playing.
		if (this.catCount == 0)
		{
			StopLidAnimation();
			PlayLidCloseAnimation();
			if (m_Smog != null) { m_Smog.emit = false; }
		}
	}
	
	// 初期化
	protected override void Awake()
	{
		base.Awake();

		this.sits = 0;
		this.catCount = 0;
		// The lid's starting position is saved so that LidSetDefault can put it back after its
		// animations.
		m_LidDefaultPosition = m_GoemonLid.transform.localPosition;
		this.m_LidAnimation = m_GoemonLid.GetComponent< Animation >();
	}
	
	// 指定された猫が入場可能かどうかを返す.
	protected override Param IsUsable(Character chara)
	{
		// 全ての入場地点が埋まっている場合は入場できない.
		if (IsAllBusy())
		{
			return null;
		}
		
		// 判定に使用するデータの作成
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		// エントリーポイント分判定
		for (int i = 0; i < m_EntryPoints.Length; ++i)
		{
			//初期位置の取得
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			Vector3 exitPoint = RevisionTurn(m_ExitPoints[i]);

			// Example: seat 2 uses bit 0b100, or 4.
			int useBit = 1 << i;
			
			//他の猫が入場していないか
			if((this.sits & useBit) != 0)
			{
				continue;
			}
			
			
			//近くにいるか判定
			if ( (entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			
			//ここまで来たら使用可能.
			catCount++;
			
			RoutineParam param = new RoutineParam();
			
			//データ入力
			param.entryPoint = entryPoint;
			param.exitPoint = exitPoint;
			
			//ひとりぼっちの場合
			if ( sits == 0 && UnityEngine.Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench && this.m_IsBath)
			{
				// The lonely path applies only when no seat is taken and m_IsBath is true. The
				// percent roll from 0 to 99 must be below CenterSleepOnWhiteBench, so a value of
				// 30 gives a 30% chance. The cat always sits at the middle seat, for example index
				// 1 of 3. It gets the main timings only if it entered at that middle index, and
				// the side timings otherwise.
				bool isFirst = (m_SitPoints.Length / 2) == i;
				
				param.sitStartTiming = isFirst ? m_SitStartTiming : m_SideSitStartTiming;
				param.sitTime = isFirst ? m_SitTime : m_SideSitTime;

				// Integer division picks the middle seat, or the upper middle one for an even
				// count. For example, 4 seats give index 2.
				param.sitPoint = RevisionTurn(m_SitPoints[m_SitPoints.Length / 2]);
				
				//この先全部使えない判定を行うため、全部のビットを1にして使用不可にする
				param.useMask = -1;				
				param.lonely = true;
				param.bath = m_IsBath;
				
				param.playPoint = RevisionTurn(m_PlayPoint);
				param.playingMinTime = m_PlayingMinTime;
				param.playingMaxTime = m_PlayingMaxTime;
				param.jumpRate = m_JumpRate;
				param.jumpCountMin = m_JumpCountMin;
				param.jumpCountMax = m_JumpCountMax;
				param.termCountMin = m_TermCountMin;
				param.termCountMax = m_TermCountMax;
				param.closeMinTime = m_CloseMinTime;
				param.closeMaxTime = m_CloseMaxTime;
			}
			else
			{
				param.sitStartTiming = m_SitStartTiming;
				param.sitTime = m_SitTime;

				param.jumpPoint = RevisionTurn(m_JumpPoints[i]);
				param.sitPoint = RevisionTurn(m_SitPoints[i]);
				
				// The ripple point is passed without RevisionTurn, unlike the other points.
				param.particlePoint = m_ParticlePoint;
				
				param.useMask = useBit;
				param.lonely = false;
				param.bath = m_IsBath;
				
				param.actionMinTime = m_ActionMinTime;
				param.actionMaxTime = m_ActionMaxTime;
				
				param.closeMinTime = m_CloseMinTime;
				param.closeMaxTime = m_CloseMaxTime;
			}
			
			// When m_IsBath is false, ripple, fire and smog stay null in the parameter.
			if (m_IsBath)
			{
				param.ripple = m_RippleParticle;
				param.fire = m_Fire;
				param.smog = m_Smog;
			}
			
			// The cat receives the count that includes itself, for example 2 for the second cat
			// admitted while one is still counted.
			param.catCount = this.catCount;
			param.index = i;
			//猫が入場しているフラグを立てる.
			this.sits |= param.useMask;
			
			// パラメータオブジェクトを返す.
			return CreateParam(changeState, param);
		}

		return null;
	}
		
	#region DecopartsMethod
	public bool IsAnimating()
	{
		return GetComponent< Animation >().isPlaying;
	}
	
	public bool IsLidAnimation()
	{
		return m_LidAnimation.isPlaying;
	}
	
	public void LidSetDefault ()
	{
		m_GoemonLid.transform.localPosition = m_LidDefaultPosition;
		m_GoemonLid.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
	
	public void PlayLidOpenAnimation()
	{
		// Opening is skipped while any lid clip is playing, so the calls never cut each other off.
		if (!m_LidAnimation.isPlaying)
		{
			m_LidAnimation.Play(LID_OPEN_ANIM);
		}
	}
	
	public void PlayLidCloseAnimation(){
		if (!m_LidAnimation.isPlaying)
		{
			m_LidAnimation.Play(LID_CLOSE_ANIM);
		}
	}
	
	public void StopLidAnimation(){
		if (m_LidAnimation.isPlaying)
		{
			m_LidAnimation.Stop();
		}
	}
	
	
	public void CatRelease()
	{
		catCount--;
	}
	
	public void CreateParticle(GameObject particle, Vector3 pos)
	{
		// When the bath renderer is not visible to any camera, nothing is created and no sound
		// plays.
		if (!m_GoemonBath.GetComponent<Renderer>().isVisible)
		{
			return;
		}
		GameObject obj = Instantiate(particle);
		obj.SetParent( transform );
		obj.transform.position = pos;
		Vector3 temp = obj.transform.localPosition;
		// The x and y come from the world position, and the local z is fixed at -0.01.
		obj.transform.localPosition = new Vector3(temp.x, temp.y, -0.01f);
		obj.SetActive( true );
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
	
	public void ResetParam()
	{
		// Only catCount is cleared. The seat bits in sits are left as they are.
		catCount = 0;
	}
	#endregion DecopartsMethod
	
	#region public
	/// <summary>個別のパラメータ設定用クラス</summary>
	public class RoutineParam
	{
		/// <summary>入場地点.</summary>
		public Vector3 entryPoint;

		/// <summary>お風呂にジャンプする地点.</summary>
		public Vector3 jumpPoint;

		/// <summary>風呂に入っている時お猫様が座る地点.</summary>
		public Vector3 sitPoint;
		
		/// <summary>ジャンプして遊んでいる時にお猫様がいる地点.</summary>
		public Vector3 playPoint;
		
		/// <summary>退場地点.</summary>
		public Vector3 exitPoint;
		
		/// <summary>波紋が出る座標.</summary>
		public Vector3 particlePoint = Vector3.zero;
		
		public bool lonely = false;
		
		public bool bath = false;
		
		public float sitStartTiming;
		
		public float sitTime;
		
		public float actionMinTime;
		
		public float actionMaxTime;
		
		public float playingMinTime;
		public float playingMaxTime;
		
		public float closeMinTime;
		public float closeMaxTime;
		
		//次のアクションの間にjumpActionを行う最小・最大回数
		public int termCountMin;
		public int termCountMax;
		
		//jumpActionでジャンプする回数の最小・最大値
		public int jumpCountMin;
		public int jumpCountMax;
		

		//jumpする確率（パーセント）
		public int jumpRate;
		
		public int catCount;
		
		/// <summary>入室した順番.</summary>
		public int index;
		
		/// <summary>ビットマスク.</summary>
		public int useMask = 0;
		
		public GameObject ripple;
		public GameObject fire;
		public ParticleEmitter smog;
	}
	#endregion public
}
