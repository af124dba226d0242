/*
 * Manages a bathing spot with one seat per entry point, and tracks which seats are taken in the
 * integer bit mask sits. IsUsable gives a nearby character the first free seat, sets that seat's
 * bit and returns a CreateParam result. That result carries a RoutineParam with the seat's points,
 * sitting times, nap rate and splash animations. The seat's useMask is later passed to Finish to
 * free it. All the Busy queries read the same mask, and the public helpers drive the splash
 * sprites, ripple particle and sound.
 */
using UnityEngine;
using ex2D;
public class WaterFallBath : DecopartsManager {
	//----------------------------------------------------
	// 定数宣言

	//----------------------------------------------------
	// 公開変数宣言

	// ビュー用パラメータ
	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] middlePoints;
	[SerializeField] private Vector3[] actionPoints;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_WaterFallBath;
	/// <summary>
	/// Bit i is set while seat i is taken; for example 0b101 means seats 0 and 2 are in use and
	/// seat 1 is free.
	/// </summary>
	private int sits;						//使用中かどうか(0で空き、それ以外は使用中)
	[SerializeField] private exSpriteAnimation[] headSplashAnimations;
	[SerializeField] private exSpriteAnimation[] legSplashAnimations;
	[SerializeField] private Renderer decoRenderer;
	[SerializeField] private GameObject particle;
	[SerializeField] private WaterFallBathType currentBathType;

	//	開渡部分用パラメータ
	[SerializeField] private float sideSitTime = 0.8f;
	[SerializeField] private float sideSitStartTiming = 0.7f;

	//	水浴び利用客用パラメータ
	[SerializeField] private float minSitTime = 5.0f;						//水浴びをする時間最小値(秒)
	[SerializeField] private float maxSitTime = 10.0f;						//水浴びをする時間最大値(秒)
	[SerializeField] private int sleepPro = 50;							//昼寝率(%)
	[SerializeField] private string ANIM_PREFIX = string.Empty;
	//---------------------------------------------------
	// 非公開メンバー
	//---------------------------------------------------
	// 構造体と列挙体

	/// <summary>
	/// ロケーション情報格納
	/// </summary>
	public class RoutineParam {
		public Vector3 entryPoint;			//接近地点
	   
		public Vector3 middlePoint;		// 着席開始地点
	   
		public Vector3 actionPoint;			//状態専用目的地（着席地点）

		public int useMask;					//使用済みかどうか

		public float minActionTime;
		public float maxActionTime;

		public int sleepPro;

		public WaterFallBathType bathType;

		public exSpriteAnimation headAnimation;		// 頭部オブジェクトアニメを格納
		public exSpriteAnimation legAnimation;			// 足部オブジェクトアニメを格納
	}


	/// <summary>
	/// 水浴びモジュールタイプを識別するためのenum
	/// </summary>
	public enum WaterFallBathType {
		DEFAULT,
	}

	//-------------------------------------------------------
	//	メソッド
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (sits!=0);
	}

	public override bool IsAllBusy()
	{
		// Builds a mask with one bit per action point: with 3 points, (1<<3)-1 = 7, so all three
		// seat bits must be set for true.
		var mask = (1<<actionPoints.Length)-1;
		return ((sits & mask)==mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((sits & (1 << entryPointIndex)) != 0);
	}
	public override bool IsPlayingAnimation(){
		// Reports an animation as playing only once every seat is taken, not while just one seat
		// is in use.
		return IsAllBusy();
	}

	/// <summary>
	/// 外部から呼ぶ用メソッド
	/// </summary>
	/// <param name="anim">発生アニメ</param>
	public void PlayHeadAnimation(exSpriteAnimation anim) {
		// 頭部オブジェクトを表示するかどうかの条件
		// 引数チェック
		if (anim == null || ANIM_PREFIX==string.Empty) {
			return;
		}
		// Stopping first makes the clip restart from its first frame even if it is already
		// playing.
		anim.Stop();
		anim.Play(ANIM_PREFIX + "_Head");
	}
	public void PlayLegAnimation(exSpriteAnimation anim) {
		// 足部オブジェクトを表示するかどうかの条件
		// 引数チェック
		if (anim == null|| ANIM_PREFIX==string.Empty) {
			return;
		}
		anim.Stop();
		anim.Play(ANIM_PREFIX + "_Leg");
	}

	/// <summary>
	/// 外部から呼ぶ用メソッド
	/// アニメーション発生用オブジェクトを非表示にする
	/// </summary>
	/// <param name="enable">表示するかどうか</param>
	public void SetSplashEnable(exSpriteAnimation anim,bool enable = false) {
		if (anim == null) {
			return;
		}
		anim.gameObject.SetActive(enable);
	}
	public void CreateParticle(Vector3 pos)
	{
		// Nothing happens, sound included, while the decoration is not being drawn by any camera.
		if (!decoRenderer.isVisible) { return;}
		var par = Instantiate( particle );
		par.SetParent(transform);
		par.transform.position =pos;
		Vector3 v = par.transform.localPosition;
		par.transform.localPosition =new Vector3(v.x,v.y,v.z);
		par.SetActive(true);
		SoundManager.GetInstance().Play( SoundManager.SE.Ripple,-1);

	}

	//-----------------------------------------------------
	//	unityイベント

	protected override void Awake() {

		base.Awake();

		// 水浴びの使用状況を初期化する（0で空き、それ以外で使用中）
		sits = 0;

		// 足部オブジェクトを初期化する
		for (int i = 0; i < legSplashAnimations.Length; ++i) {
			// Starts the leg splash clip on each leg sprite once at load; an entry is skipped when
			// it is null or when ANIM_PREFIX is empty.
			PlayLegAnimation(legSplashAnimations[i]);
		}
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void Finish(int useMask) {
		// Clears only the bits in useMask, so other seats stay taken; passing 0 changes nothing.
		sits &= ~(useMask);
	}

	protected override Param IsUsable(Character chara) {
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		// Seats are tried in index order and the first free one near enough wins, so a character
		// in range of two free entry points takes the lower index.
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			// Entry points are compared after RevisionTurn, against the character's position
			// relative to this object.
			var ep = RevisionTurn(entryPoints[i]);
			var mask = 1 << i;
			if ((sits & mask) != 0) {	// 使用中なら終了
				continue;
			}
			// Squared distances are compared so no square root is needed; ENTRY_DISTANCE_LIMIT_SQR
			// comes from the base class.
			if ((ep - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			var param = new RoutineParam();
			param.entryPoint = ep;
			// middlePoints, actionPoints and both splash arrays are read at the same index, so
			// each must be at least as long as entryPoints.
			param.middlePoint = RevisionTurn(middlePoints[i]);
			param.actionPoint = RevisionTurn(actionPoints[i]);
			param.useMask = mask;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.sleepPro = sleepPro;
			param.bathType = currentBathType;
			param.headAnimation = headSplashAnimations[i];
			param.legAnimation = legSplashAnimations[i];
			
			// The seat is claimed before CreateParam, so a second character checked in the same
			// frame cannot take it.
			sits |= param.useMask;
			
			return CreateParam( changeState, param );
		}
		// No free seat in range yields null.
		return null;

	}
}
