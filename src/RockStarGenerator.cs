/*
 * Turns repeated taps on a statue into one attempt to place a star rock on the map. OnTap counts
 * the taps, enlarging a gas-cloud particle and showing a colored countdown. Update clears the
 * count after m_ResetLimitTime seconds without a tap. When the count reaches m_TapLimitCount,
 * Update starts GenerateRockStar once. It plays the opening animation while the server request
 * runs, then checks local placement rules. It either shows a field caution or plays the finale
 * that places the rock, and ResetTapMode then restores the idle values of the shared fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Network;
using ManagerSocket;
using System;

public class RockStarGenerator : MonoBehaviour
{
	/// <summary>
	/// NONE is idle and TAP is counting. CountUp sets START_GENERATE, and Update swaps it for
	/// GENERATING in the same frame. OnTap reacts only to NONE and TAP, so taps during generation
	/// are ignored.
	/// </summary>
	private enum State
	{
		NONE,
		TAP,
		START_GENERATE,
		GENERATING,
		SHOW_FAILED_DAILOG
	}

	/// <summary>
	/// Number of taps that triggers generation. It is also the starting value of the countdown and
	/// the divisor for the gas-cloud size in CountUp.
	/// </summary>
	[SerializeField]
	// タップ回数の最大値
	private int m_TapLimitCount = 10;

	[SerializeField]
	// カウントのリセット時間
	private float m_ResetLimitTime = 3.0f;

	/// <summary>
	/// CountUp tests the rank thresholds from rank 3 down, so the highest threshold reached decides
	/// the counter color and size.
	/// </summary>
	[SerializeField]
	// ランク1の基準　どこから色が変わるか
	private int m_Rank1Count = 3;
	[SerializeField]
	private UnityEngine.Color m_Rank1Color;

	[SerializeField]
	// ランク2の基準　どこから色が変わるか
	private int m_Rank2Count = 5;
	[SerializeField]
	private UnityEngine.Color m_Rank2Color;

	[SerializeField]
	// ランク3の基準　どこから色が変わるか
	private int m_Rank3Count = 10;
	[SerializeField]
	private UnityEngine.Color m_Rank3Color;

	[SerializeField]
	// ガス雲の最低サイズ
	private float m_GusMinSize = 0.5f;

	[SerializeField]
	// ガス雲の最大サイズ
	private float m_GusMaxSize = 5.0f;

	[SerializeField]
	// オープニングアニメの時間
	private float m_OpeningAnimeTime = 2.0f;

	[SerializeField]
	// コンピレーション前の待機時間
	private float m_JingleWaitTime = 1.0f;

	[SerializeField]
	// 失敗時待機時間
	private float m_WaitFailedTime = 2.0f;

	[SerializeField]
	// ガス雲が上昇する高さ
	private float m_PeakPos = 20.0f;

	[SerializeField]
	// カメラがたどり着く高さ
	private float m_PeakCameraPos = 10.0f;

	[SerializeField]
	// 頂点まで上昇する時間
	private float m_ToPeakTime = 3.0f;

	[SerializeField]
	// 上昇からの待機時間
	private float m_WaitPeakTime = 0.75f;

	[SerializeField]
	// マップに戻ってからの待機時間
	private float m_WaitMeteoriteTime = 0.25f;

	[SerializeField]
	// 隕石が落ちるまでの時間
	private float m_ToStarTime = 2.0f;

	[SerializeField]
	private float m_WaitGenerateRockStar = 1.0f;

	[SerializeField]
	// 着弾後待機時間
	private float m_ReverberationTime = 1.0f;


	[SerializeField]
	private GameObject m_AnimateTarget;

	[SerializeField]
	private TextMeshHelper m_CounterHelper;

	[SerializeField]
	private TextMesh m_CounterMesh;

	[SerializeField]
	private ParticleEmitter m_TapParticle;

	[SerializeField]
	private ParticleEmitter m_SmokeParticle;

	[SerializeField]
	private ParticleEmitter m_OuterParticle;

	[SerializeField]
	private ParticleEmitter m_GusParticle;

	[SerializeField]
	private GameObject m_Camera;

	/// <summary>
	/// Taken from the same GameObject in Awake. Update reads IsFixed and IsReady from it every
	/// frame.
	/// </summary>
	private ObjectManager m_ObjectManager;

	private State m_State;
	/// <summary>
	/// Seconds since the last tap while in TAP. CountUp zeroes it on each tap, and ResetTapMode
	/// zeroes it on reset.
	/// </summary>
	private float m_DeltaTime;
	private int m_TouchCount;

	private exSprite m_Sprite;

	/// <summary>
	/// The two gas-cloud start points mirror each other in x. ResetTapMode and CountUp choose
	/// between them by ObjectManager.HasTurned.
	/// </summary>
	private Vector3 DEFAULT_GUS_PARTICLE_POS = new Vector3(-0.65f, 5.0f, -1);
	private Vector3 DEFAULT_GUS_PARTICLE_POS_R = new Vector3(0.65f, 5.0f, -1);

	[SerializeField]
	private GameObject m_FieldCautionText;

	private void Awake()
	{
		this.m_ObjectManager = this.transform.GetComponent<ObjectManager>();
	}

	private void Start()
	{
		this.m_State = State.NONE;
		this.m_DeltaTime = 0.0f;
		this.m_TouchCount = 0;
		this.m_Sprite = base.GetComponent<exSprite>();

		// When the inspector leaves the counter unset, it is looked up on a child named "Counter".
		if (m_CounterHelper == null) {
			this.m_CounterHelper = gameObject.transform.FindChild("Counter").
				GetComponent<TextMeshHelper>();
		}

		this.m_CounterHelper.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Whenever the object manager reports not fixed, tap progress is cleared again on that
		// frame, whatever the current state.
		if (!m_ObjectManager.IsFixed()) {
			ResetTapMode();
		}
		if (m_ObjectManager.IsReady() && m_Sprite != null) {
			m_Sprite.enabled = false;
		}

		switch (this.m_State) {
		case State.TAP:
			this.m_DeltaTime += Time.deltaTime;
			// With the default 3.0 s limit, three seconds without a tap returns the statue to NONE
			// and hides the counter.
			if (this.m_ResetLimitTime <= this.m_DeltaTime) {
				ResetTapMode();
			}
			break;
		case State.START_GENERATE:
			// The state moves to GENERATING before the coroutine starts, so the next frame cannot
			// start a second generation.
			this.m_State = State.GENERATING;
			StartCoroutine(GenerateRockStar());
			break;
		}
	}

	public void OnTap()
	{
		// コッカチュートリアル
		Tutorial_HowToGoddess.OnTapGoddessStatues();

		switch (this.m_State) {
		case State.NONE:
			this.m_State = State.TAP;
			CountUp();
			break;
		case State.TAP:
			CountUp();
			break;
		}
	}

	/// <summary>
	/// Shows the message as field text 2 units above the generator, then waits one second before
	/// the caller continues.
	/// </summary>
	private IEnumerator ShowFailedDialog(string message)
	{
		CreateFieldCaution(transform, message, Color.black, -1, transform.localPosition + Vector3.up * 2);
		yield return new WaitForSeconds(1.0f);
	}

	private IEnumerator ShowSuccessDialog()
	{
		// OpenOkDialogStartCoroutine returns at once, so the loop polls each frame until the
		// dialog's close callback clears the flag.
		bool isShowing = true;
		string successString = GameString.GetString("SUCCEED_GENERATE_ROCKSTAR");
		UIController.OpenOkDialogStartCoroutine(string.Empty, successString
			, () => { isShowing = false; });

		while (isShowing) {
			yield return null;
		}
	}

	/// <summary>
	/// Restores the idle values after a timeout, a layout change or a finished generation. The
	/// camera anchor and smoke go back to (0, 2, -1). Camera tracking started by StartOpeningAnime
	/// is stopped.
	/// </summary>
	private void ResetTapMode()
	{
		this.m_State = State.NONE;
		this.m_DeltaTime = 0.0f;
		this.m_TouchCount = 0;
		this.m_CounterHelper.gameObject.SetActive(false);
		this.m_OuterParticle.emit = false;
		this.m_GusParticle.emit = false;
		if (m_ObjectManager.HasTurned) {
			this.m_GusParticle.transform.localPosition = this.DEFAULT_GUS_PARTICLE_POS;
		} else {
			this.m_GusParticle.transform.localPosition = this.DEFAULT_GUS_PARTICLE_POS_R;
		}
		this.m_SmokeParticle.transform.localPosition = new Vector3(0, 2.0f, -1);
		m_Camera.transform.localPosition = new Vector3(0, 2.0f, -1);
		GameCamera.StopTracking();
	}

	private void CountUp()
	{
		SoundManager.GetInstance().Play(SoundManager.SE.GoddessTap);

		this.m_DeltaTime = 0.0f;
		this.m_TouchCount++;
		// With the defaults (0.5 to 5.0, limit 10), the fourth tap gives t = 0.4 and a size of 0.5
		// + 4.5 × 0.4 = 2.3.
		float size = Mathf.Lerp(this.m_GusMinSize, this.m_GusMaxSize, (float)this.m_TouchCount / (float)this.m_TapLimitCount);
		this.m_GusParticle.minSize = size;
		this.m_GusParticle.maxSize = size;
		// Only the first tap places the gas cloud and starts emission. Later taps only resize it.
		if (this.m_TouchCount == 1) {
			if (m_ObjectManager.HasTurned) {
				this.m_GusParticle.transform.localPosition = this.DEFAULT_GUS_PARTICLE_POS;

			} else {
				this.m_GusParticle.transform.localPosition = this.DEFAULT_GUS_PARTICLE_POS_R;
			}
			this.m_OuterParticle.emit = true;
			this.m_GusParticle.emit = true;
		}

		// With defaults 3/5/10, taps 1–2 are white, 3–4 use rank 1, 5–9 use rank 2, and 10 uses
		// rank 3. The larger character size starts at rank 2.
		if (this.m_Rank3Count <= this.m_TouchCount) {
			this.m_CounterMesh.characterSize = 0.375f;
			this.m_CounterHelper.Color = this.m_Rank3Color;
		} else if (this.m_Rank2Count <= this.m_TouchCount) {
			this.m_CounterMesh.characterSize = 0.375f;
			this.m_CounterHelper.Color = this.m_Rank2Color;
		} else if (this.m_Rank1Count <= this.m_TouchCount) {
			this.m_CounterMesh.characterSize = 0.2f;
			this.m_CounterHelper.Color = this.m_Rank1Color;
		} else {
			this.m_CounterMesh.characterSize = 0.2f;
			this.m_CounterHelper.Color = Color.white;
		}
		// Shows the taps remaining: limit 10 after 4 taps shows "6", and the final tap shows "0".
		this.m_CounterHelper.SetText((this.m_TapLimitCount - this.m_TouchCount).ToString());
		this.m_CounterHelper.GetComponent<Animation>().Play("Counter");
		this.m_CounterHelper.gameObject.SetActive(true);
		StartCoroutine(this.TapParticle());

		// The limit is met exactly once, because the state then leaves TAP and OnTap stops
		// counting.
		if (this.m_TouchCount == this.m_TapLimitCount) {
			this.m_State = State.START_GENERATE;
		}
	}

	private void CreateFieldCaution(Transform hitObj, string text, Color color, int iconCount, Vector3 textPos)
	{
		// Existing texts in the shared text box are destroyed first, so only one field caution is
		// shown at a time.
		foreach (Transform n in GameController.sInstance.m_GameTextBox.transform) {
			Destroy(n.gameObject);
		}

		{ // フィールド上テキストの生成.
			GameObject GO = Instantiate(m_FieldCautionText);
			GO.transform.parent = GameController.sInstance.m_GameTextBox.transform;
			// The text sits one unit further along z than the hit object.
			GO.transform.position = new Vector3(textPos.x, textPos.y, hitObj.position.z + 1);
			GO.GetComponent<FieldText>().SetParam(text, color, iconCount, GO.transform.position);
		} // 終了.
	}

	private IEnumerator TapParticle()
	{
		this.m_TapParticle.emit = true;

		yield return new WaitForSeconds(0.3f);

		this.m_TapParticle.emit = false;
	}

	private IEnumerator SmokeParticle()
	{
		this.m_SmokeParticle.emit = true;

		yield return new WaitForSeconds(0.3f);

		this.m_SmokeParticle.emit = false;
	}

	/// <summary>
	/// Refreshes the puttable coordinates and picks one at random. The integer Random.Range
	/// excludes its upper bound, so the index stays inside the list. GenerateRockStar rejects an
	/// empty list before the finale calls this.
	/// </summary>
	private List<Vector2Int> ExtraEmptyCoord()
	{
		MapController.sInstance.SetTransientPuttableCoords();
		var emptyCoordList = MapController.sInstance.GetTransientPuttableCoords(true);
		var rockStarCoord = new List<Vector2Int>();
		rockStarCoord.Add(emptyCoordList[UnityEngine.Random.Range(0, emptyCoordList.Count)]);
		return rockStarCoord;
	}

	private IEnumerator GenerateRockStar()
	{
		// Touch input stays off until either outcome has finished waiting.
		TouchController.m_TouchableFlag = false;

		RockstarMasterModel rockstarMasterModel = null;
		string failedMessage = string.Empty;
		bool isOpeningAnimating = true;
		bool isWebRequesting = true;

		// The opening animation and the server request run concurrently. Each clears its own flag,
		// and the loop below waits for both.
		StartCoroutine(StartOpeningAnime(() => { isOpeningAnimating = false; m_CounterHelper.gameObject.SetActive(false); }));
		// On success, the server's star limit and respawn interval are copied into GameController
		// before the local checks read them.
		WebRequest.sInstance.GetRockstarParam((result) =>
		{
			rockstarMasterModel = result;
			// サーバとブラウザのマスタを同期
			GameController.sInstance.ROCKSTAR_MAX_COUNT = result.maxStarNum;
			GameController.sInstance.ROCKSTAR_RESPAWN_TIME = result.interval;

			isWebRequesting = false;
		}, () =>
		{
			// On a network failure the model stays null, so the failure branch below runs with
			// this message unless a local check replaces it.
			failedMessage = GameString.GetString("FAILED_NETWORK_ROCKSTAR");
			isWebRequesting = false;
		});
		while (isOpeningAnimating || isWebRequesting) {
			yield return null;
		}
		MapController.sInstance.SetTransientPuttableCoords();
		// Local rules are checked after the response, and the first match wins. Each one discards
		// a successful server model so that no rock is placed.
		if (!PlayerController.sInstance.IsFirstMap()) {
			failedMessage = GameString.GetString("IGNORE_ISLAND_ROCKSTAR");
			rockstarMasterModel = null;
		} else if (GameController.IsStarRockMax()) {
			failedMessage = GameString.GetString("FULL_ROCKSTAR");
			rockstarMasterModel = null;
		} else if (GameController.IsFirstStarRockExisting()) {
			failedMessage = GameString.GetString("BREAK_FIRST_ROCKSTAR");
			rockstarMasterModel = null;
		} else if (MapController.sInstance.GetTransientPuttableCoords(true).Count == 0) {
			failedMessage = GameString.GetString("FIELD_FULL_ROCKSTAR");
			rockstarMasterModel = null;
		}

		if (rockstarMasterModel == null) {
			yield return new WaitForSeconds(m_WaitFailedTime);
			TouchController.m_TouchableFlag = true;
			// Touch is re-enabled before the caution appears. Particles stop only after its
			// one-second wait.
			yield return StartCoroutine(ShowFailedDialog(failedMessage));
			this.m_OuterParticle.emit = false;
			this.m_GusParticle.emit = false;
		} else {
			bool isFinaleAnimating = true;
			// The finale signals completion through the callback, polled each frame like the
			// opening.
			StartCoroutine(StartFinaleAnime(rockstarMasterModel, () => { isFinaleAnimating = false; }));
			while (isFinaleAnimating) {
				yield return null;
			}
			TouchController.m_TouchableFlag = true;
		}

		// Both outcomes end here, so the statue is tappable again from NONE.
		ResetTapMode();
	}

	/// <summary>
	/// Camera tracking follows m_Camera from here on, so moving m_Camera in the finale moves the
	/// view. ResetTapMode stops the tracking.
	/// </summary>
	private IEnumerator StartOpeningAnime(System.Action onFinish)
	{
		GameCamera.StartTrackingHighSpeed(m_Camera.transform, Vector2.zero);
		SoundManager.GetInstance().Play(SoundManager.SE.Goddess10Tap);
		m_AnimateTarget.GetComponent<Animation>().Play("GodDessStatues");
		yield return new WaitForSeconds(m_OpeningAnimeTime);
		onFinish();
	}

	private IEnumerator StartFinaleAnime(RockstarMasterModel rockstarMasterModel, System.Action onFinish)
	{
		// Picks the target cell first, so the camera jump, the falling cloud, the smoke and the
		// placed rock all use the same coordinate.
		List<Vector2Int> rockStarCoords = ExtraEmptyCoord();

		{
			float deltaTime = 0;
			float limitTime = m_ToPeakTime;
			Vector3 fromGusPos = m_GusParticle.transform.localPosition;
			Vector3 fromCameraPos = m_Camera.transform.localPosition;
			// The cloud rises m_PeakPos units and also moves 10 units toward negative z. The
			// camera target is based on the cloud's start point, not the camera's.
			Vector3 toGusPos = m_GusParticle.transform.localPosition + Vector3.up * m_PeakPos + Vector3.back * 10;
			Vector3 toCameraPos = m_GusParticle.transform.localPosition + Vector3.up * m_PeakCameraPos;
			Tween.EasingFunctionVector3 lerpEaseInCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeInCubic);
			while (deltaTime < limitTime) {
				deltaTime += Time.deltaTime;

				m_GusParticle.transform.localPosition =
					lerpEaseInCubic(fromGusPos, toGusPos, deltaTime / limitTime);
				m_Camera.transform.localPosition =
					lerpEaseInCubic(fromCameraPos, toCameraPos, deltaTime / limitTime);
				yield return null;
			}
		}
		m_GusParticle.emit = false;
		yield return new WaitForSeconds(m_WaitPeakTime);
		// The camera jumps to the chosen cell. The world position minus this object's local
		// position gives the offset in its local space.
		m_Camera.transform.localPosition = MapController.sInstance.GetPositionByCoord(rockStarCoords[0]) - transform.localPosition;
		yield return new WaitForSeconds(m_WaitMeteoriteTime);
		// The cloud restarts from the world point at the top-right corner of the camera viewport
		// and falls from there.
		m_GusParticle.transform.localPosition = GameCamera.Get().ViewportToWorldPoint(new Vector3(1, 1));
		m_GusParticle.emit = true;

		{
			float deltaTime = 0;
			float limitTime = m_ToStarTime;
			Vector3 fromGusPos = m_GusParticle.transform.localPosition;
			Vector3 starPos = MapController.sInstance.GetPositionByCoord(rockStarCoords[0]);
			Vector3 cachePos = transform.localPosition;
			// The target z is taken from the star's y minus 1, so depth follows the map row.
			Vector3 toGusPos = new Vector3(starPos.x - cachePos.x,
			starPos.y - cachePos.y,
			starPos.y - 1 - cachePos.z);

			while (deltaTime < limitTime) {
				deltaTime += Time.deltaTime;

				// Vector3.Lerp clamps t to 1, so an overshooting last frame still lands exactly on
				// the target.
				m_GusParticle.transform.localPosition =
					Vector3.Lerp(fromGusPos, toGusPos, deltaTime / limitTime);
				yield return null;
			}
		}
		SoundManager.GetInstance().Play(SoundManager.SE.StarDrop);
		m_SmokeParticle.transform.localPosition = MapController.sInstance.GetPositionByCoord(rockStarCoords[0]) - transform.localPosition; ;
		StartCoroutine(SmokeParticle());

		yield return new WaitForSeconds(m_WaitGenerateRockStar);
		// The rock is created only after the smoke delay. onFinish fires after the reverberation
		// wait, and the caller then re-enables touch.
		GameController.sInstance.SetUpStarRock(rockStarCoords, 1, rockstarMasterModel);

		yield return new WaitForSeconds(m_ReverberationTime);
		onFinish();
	}
}
