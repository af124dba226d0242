/*
 * Runs a sofa decoration that characters sit on, with a paint effect. Seats are tracked as bits in
 * the `used` int, where bit i belongs to entry point i. IsUsable claims the first free entry
 * within reach and returns a RoutineParam carrying that bit. Finish clears that bit and puts the
 * cap, the paint and the particle offset back to the state cached in Awake. PlayOpenCapAnimation
 * and PlayPaintsParticle choose mirrored variants when objManager.HasTurned is set. Finish must
 * run after them, because it undoes the particle mirroring.
 */
using UnityEngine;
using System.Collections;
using XUI;


/// <summary>
/// Decopartsの塗るくん.
/// </summary>
public class PaintsSofa : DecopartsManager
{
	/// <summary>
	/// The only value is Sit, and IsUsable always writes it into RoutineParam.actionType.
	/// </summary>
	public enum ActionType
		: int
	{
		Sit,//!< 座る.
	}

	/// <summary>
	/// CreateParam hands this to the character state named by changeState. Its useFlag is the
	/// single bit that must later be passed to Finish to free the seat.
	/// </summary>
	public class RoutineParam
	{
		// 入口ポイント.
		public Vector3 entryPoint;
		// 行為ポイント.
		public Vector3 actionPoint;
		// 行為タイプ.
		public ActionType actionType;
		// 行為時間.
		public float actionTime;
		// 起き上がる時間.
		public float situpTime;
		// アクション開始タイミング.
		public float actionStartTiming;
		// 使用フラグ.
		public int useFlag;
		
		// 座ってる時間最低値.
		public float minSitTime;
		// 座ってる時間最高値.
		public float maxSitTime;
	}

	/// <summary>
	/// When false, any set bit in `used` makes the whole sofa busy. When true, each entry point is
	/// occupied on its own.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse;	// 同時利用するかどうか.
	/// <summary>
	/// Each index maps to bit (1 &lt;&lt; index) of an int, which is why the limit is 32 points.
	/// </summary>
	[SerializeField]
	public Vector3[] entryPoints; // ３２個まで.
	[SerializeField]
	public Vector3[] sitPoints;   // ３２個まで.

	/// <summary>
	/// IsUsable reads index i of this array, sitStartTimings and sitPoints for whichever entry it
	/// claims, so each needs at least as many elements as entryPoints.
	/// </summary>
	[SerializeField]
	private float[] sitTimes;		// 座る時間.
	[SerializeField]
	private float[] sitStartTimings;		// 座る開始時期.


	/// <summary>
	/// Copied unchanged into every RoutineParam.
	/// </summary>
	[SerializeField]
	float minSitTime = 5f;		// 座ってる時間最低値.
	[SerializeField]
	float maxSitTime = 10f;		// 座ってる時間最高値.

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_PaintsSofa; // 切り替えるステート.

	// 黄色いカバーを持ち上げる GameObject.
	[SerializeField]
	private GameObject closeCapParent;
	[SerializeField]
	private GameObject openCapParent;
	[SerializeField]
	private GameObject paintsSofaCap;	// 黄色いカバー.
	[SerializeField]
	private GameObject paintsSofaPaint;
	[SerializeField]
	private GameObject paintsParticle;
	[SerializeField]
	private Vector3 particlePosition;

	/// <summary>
	/// The turned variant of this clip is this name with "___turn" appended.
	/// </summary>
	private string PAINTS_CAP_ANIMATION = "PaintsSofa_Cap";	
	private string PAINTS_PAINT_ANIMATION = "PaintsSofa_Paints";

	/// <summary>
	/// Holds the paint Animation's clip names in enumeration order. _PlayPaintAnimation uses
	/// element 0 normally and element 1 when turned, so that component needs at least two clips.
	/// </summary>
	private ArrayList m_PaintAnimationNameList = new ArrayList();
	private Vector3 m_PaintsSofaCapDefaultPosition;
	private Vector3 m_PaintsSofaPaintDefaultPosition;
	/// <summary>
	/// Keeps the inspector value of particlePosition. PlayPaintsParticle negates particlePosition.x
	/// in place, and Finish copies this value back.
	/// </summary>
	private Vector3 m_ParticleOffsetPosition;		//!< offsetの位置.
	
	private Animation m_PaintsSofaCapAnimation;
	private Animation m_PaintsSofaPaintAnimation;

	private int used;
	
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
	public override bool IsAllBusy() {
		// Example: with 3 entry points the full mask is (1 << 3) - 1 = 7, so shared mode counts as
		// all busy only when used == 0b111.
		return ( ( simultaneousUse == false ) && ( used != 0 ) ) ||
			   ( ( simultaneousUse == true ) && ( used == ((1 << entryPoints.Length) - 1) ) );
	}
	
	/// <summary>
	/// アニメーション中かどうか.
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return (simultaneousUse == true ) ? IsAllBusy() : IsBusy(); 
	}

	/// <summary>
	/// インデックスを使った使用状況の確認.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse) {
			// Example: index 2 tests bit 4.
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
		used = 0;
		
		// These positions are captured before any animation moves the objects, so Finish can
		// restore them.
		m_PaintsSofaCapDefaultPosition = paintsSofaCap.transform.localPosition;
		m_PaintsSofaPaintDefaultPosition = paintsSofaPaint.transform.localPosition;
		m_ParticleOffsetPosition = particlePosition;
		
		m_PaintsSofaCapAnimation = paintsSofaCap.GetComponent<Animation>() as Animation;
		m_PaintsSofaPaintAnimation = paintsSofaPaint.GetComponent<Animation>() as Animation;
		
		// Enumerating an Animation yields one AnimationState per clip, which fills the list that
		// _PlayPaintAnimation indexes.
		foreach (AnimationState state in m_PaintsSofaPaintAnimation) {
			m_PaintAnimationNameList.Add(state.name);
		}
	}

	/// <summary>
	/// デコパーツを終了する.
	/// </summary>
	/// <param name="useFlag">使用フラグ.</param>
	public void Finish(int useFlag)
	{
		// Only the caller's bit is cleared, e.g. used 0b101 with useFlag 0b001 becomes 0b100. The
		// cap, paint and particle resets below still happen even if other seats stay occupied.
		used &= (~useFlag);

		if(m_PaintsSofaCapAnimation.isPlaying)
		{
			m_PaintsSofaCapAnimation.Stop();
		}
		paintsSofaCap.transform.localPosition = m_PaintsSofaCapDefaultPosition;

		if(m_PaintsSofaPaintAnimation.isPlaying)
		{
			m_PaintsSofaPaintAnimation.Stop();
		}
		paintsSofaPaint.transform.localPosition = m_PaintsSofaPaintDefaultPosition;

		openCapParent.SetActive(false);
		closeCapParent.SetActive(true);

		particlePosition = m_ParticleOffsetPosition;
	}
	
	/// <summary>
	/// このオブジェスクトを使用できるかどうか.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if ( (simultaneousUse == false) && (used != 0) ) {
			return null;
		}

		// The character's offset from this part is compared with each entry point after the same
		// RevisionTurn conversion that GetEntryPoints uses.
		var charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			var entry = RevisionTurn(entryPoints[i]);
			int maskPOS = 1 << i;

			if ((maskPOS & used) != 0) {
				continue;
			}
			// Comparing squared lengths against ENTRY_DISTANCE_LIMIT_SQR avoids a square root.
			if ((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// The bit is set before returning, so a second request cannot claim the same entry.
			used |= maskPOS;
			
			RoutineParam param = new RoutineParam();
			
			// sitCheck starts true and the block below can only set it to true, so the sit fields
			// are filled for every claimed entry.
			var sitCheck = true;
			{
				var next = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
				if (next) {
					sitCheck = next;
				}
			}

			if (sitCheck) {
				param.actionStartTiming = sitStartTimings[i];
				// The sit time is used for both the action time and the sit-up time.
				param.actionTime = sitTimes[i];
				param.situpTime = sitTimes[i];
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.entryPoint = entry;
				param.actionType = ActionType.Sit;
			}
			param.useFlag = maskPOS;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			return CreateParam(changeState, param);
		}
		
		return null;
	}
	
	public void _PlayCapAnimation(){
		// A running animation is not restarted. When turned, the clip named with the "___turn"
		// suffix plays instead.
		if(m_PaintsSofaCapAnimation.isPlaying==false){
			if (objManager.HasTurned) {
				m_PaintsSofaCapAnimation.Play(PAINTS_CAP_ANIMATION + "___turn");
			}else{
				m_PaintsSofaCapAnimation.Play(PAINTS_CAP_ANIMATION);
			}
		}
	}
	
	public void _PlayPaintAnimation(){
		if(m_PaintsSofaPaintAnimation.isPlaying==false){
			if (objManager.HasTurned) {
				m_PaintsSofaPaintAnimation.Play(m_PaintAnimationNameList[1] as string);
			}else{
				m_PaintsSofaPaintAnimation.Play(m_PaintAnimationNameList[0] as string);
			}
		}
	}
	
	/// <summary>
	/// 黄色いカバーをスライドさせ、蹴れる状態にする.
	/// </summary>
	public void	PlayOpenCapAnimation( )
	{
		// The cap is switched to its open parent before the cap and paint animations start.
		closeCapParent.SetActive(false);
		openCapParent.SetActive(true);

		_PlayCapAnimation();
		_PlayPaintAnimation();
	}
	
	/// <summary>
	/// ペンキのパーティクルを生成.
	/// </summary>
	public void	PlayPaintsParticle(){
		// 再生するパーティクルの生成 
		var particle = Instantiate(paintsParticle);
		// The negation is written to the particlePosition field itself, so each call while turned
		// flips the sign again until Finish restores the cached value.
		if( objManager.HasTurned ){
			// 反転している場合の処理
			particle.GetComponent<ParticleEmitter>().localVelocity = new Vector3(-1f, 0.5f, 0f);
			particle.GetComponent<ParticleEmitter>().rndVelocity = new Vector3(-1f, 0.5f, 0f);
			particlePosition.x=-particlePosition.x;
		}
				
		particle.SetParent(this.transform);
		particle.transform.localPosition = particlePosition;
		
		// When a OneShot component is present it is set up with 0.5.
		OneShot oneShot = particle.GetComponent<OneShot>() as OneShot;
		
		if(oneShot != null) {
			oneShot.SetOneShot(0.5f);
		}
	}
};
