/*
 * Manages a school decoration that characters walk into. Nearby characters get a route built from
 * per-slot points mirrored through RevisionTurn, and the building tracks which slots are taken.
 * IsUsable claims a slot by setting isEntry and raising enteringCount, Finish(index) releases one
 * slot, and Finish() resets every slot and counter. OpenDoor/CloseDoor and OpenWindow/CloseWindow
 * are counted pairs, so the open object stays shown until every opener has closed again.
 * Separately, Update turns the clock hands from server time on every fifth frame and starts a
 * chime when the hour changes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 学校
/// </summary>
public class School : DecopartsManager
{
	[Serializable]
	private class Clock
	{
		public exSprite minuteHand;
		public exSprite hourHand;
	}

	public class RoutineParam
	{
		public int pointIndex;				// ポイントインデックス
		public Vector3 entryPoint;			// 初期配置点
		public Vector3[] inPoints;			// 訪問点(入口)
		public Vector3 actionWaitPoint;		// アクション前待機点
		public Vector3 actionPoint;			// 座る地点
		public Vector3[] outPoints;			// 訪問点(出口)
		public Vector3 exitPoint;			// 退場点
		public CharaAnime anime;			// 座った時のアニメ( CharaAnime になるよう設定した enum でも可 )
		public float minActionTime;			// 座る時間(最小)
		public float maxActionTime;			// 座る時間(最大)
	}

	[Serializable]
	private class CharacterRoutes
	{
		public Vector3[] route;
	}

	[SerializeField] CharacterState changeState = CharacterState.Decoparts_School;
	/// <summary>
	/// When true, several characters may enter at once, one per free slot. When false, the first
	/// entrant makes the building busy for everyone.
	/// </summary>
	[SerializeField] private bool simultaneousUse;
	/// <summary>
	/// entryPoint, actionWaitPoint, actionPoint and exitPoint are read per slot, so each needs at
	/// least attracts items. inPoints and outPoints are one path shared by every slot.
	/// </summary>
	[SerializeField] private Vector3[] entryPoint;
	[SerializeField] private Vector3[] inPoints;
	[SerializeField] private Vector3[] outPoints;
	[SerializeField] private Vector3[] actionWaitPoint;
	[SerializeField] private Vector3[] actionPoint;
	[SerializeField] private Vector3[] exitPoint;
	[SerializeField] private CharaAnime[] charaAnime;
	[SerializeField] private float minActionTime = 0.0f;
	[SerializeField] private float maxActionTime = 0.0f;
	[SerializeField] private GameObject door_close;
	[SerializeField] private GameObject door_open;
	[SerializeField] private GameObject window_close;
	[SerializeField] private GameObject window_open;
	[SerializeField] private Clock[] clocks;
	[SerializeField] private SoundManager.SE timeSignalSE;
	[SerializeField] private float timeSignalInterval;

	private int enteringCount = 0;
	private List<bool> isEntry = new List<bool> ();
	private int openingDoorCount = 0;
	private int actionCount = 0;
	/// <summary>
	/// Minute seen at the previous clock update; starting at -1 keeps the very first update from
	/// chiming.
	/// </summary>
	private int beforeMinute = -1;

	// 時計用の定数
	private Quaternion eyeRotateLeft;
	private Quaternion eyeRotateRight;

	/// <summary>
	/// 挨拶行動のポイントを取得。
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn (entryPoint);
	}

	/// <summary>
	/// With simultaneous use the building counts as busy only once every slot is taken; otherwise
	/// any single entrant makes it busy.
	/// </summary>
	public override bool IsBusy()
	{
		if (simultaneousUse) {
			return IsAllBusy ();
		}
		return enteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return enteringCount >= attracts;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		if (simultaneousUse) {
			return isEntry [entryPointIndex];
		}
		return IsBusy ();
	}

	/// <summary>
	/// 現在のデコパーツでアニメーションしているか?
	/// アニメーションが完了するまで次のルーチンに移行したい場合に使用する。
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy ();
	}

	/// <summary>
	/// Releases one slot claimed by IsUsable; the count is clamped at zero so an extra call cannot
	/// drive it negative.
	/// </summary>
	public void Finish( int index )
	{
		enteringCount --;
		if (enteringCount < 0)
			enteringCount = 0;
		isEntry [index] = false;
	}

	/// <summary>
	/// Counters are zeroed first, so CloseDoor and CloseWindow take them to -1, clamp back to 0 and
	/// show the closed objects.
	/// </summary>
	public void Finish()
	{
		enteringCount = 0;
		for (int i = 0; i < attracts; i++) {
			isEntry [i] = false;
		}
		openingDoorCount = 0;
		actionCount = 0;
		CloseDoor ();
		CloseWindow ();
	}

	protected override void Awake()
	{
		base.Awake ();
		enteringCount = 0;
		for (int i = 0; i < attracts; i++) {
			isEntry.Add (false);
		}
		CloseDoor ();
		CloseWindow ();
	}

	/// <summary>
	/// アニメーション中かどうかを取得する
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		return this.GetComponent<Animation> ().isPlaying;
	}

	/// <summary>
	/// Scans slots in order and claims the first free one whose entry point is within
	/// ENTRY_DISTANCE_LIMIT_SQR, a squared distance, of the character's position relative to this
	/// object. Returns null when none qualifies.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( !simultaneousUse && IsBusy() ) {
			return null;
		}

		// キャラの距離計算をする
		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;

				for (int i = 0; i < attracts; i++) {
					if (isEntry [i])
						continue;

					Vector3 point = GetEntryPoints()[i];
					Vector3 waitPoint = RevisionTurn( actionWaitPoint[i] );
					Vector3 actPoint = RevisionTurn( actionPoint[i] );
					Vector3 exitp = RevisionTurn(exitPoint [i]);

					if ((point - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
						continue;
					}
					enteringCount++;
					isEntry [i] = true;

					RoutineParam param = new RoutineParam ();
					param.pointIndex = i;
					param.entryPoint = point;
					param.inPoints = RevisionTurn (inPoints);
					param.actionWaitPoint = waitPoint;
					param.actionPoint = actPoint; 
					param.outPoints = RevisionTurn (outPoints);
					param.exitPoint = exitp;

					if (charaAnime != null) {
						param.anime = charaAnime [UnityEngine.Random.Range (0, charaAnime.Length)];
					} else {
						param.anime = CharaAnime.Wait;
					}

					param.minActionTime = minActionTime;
					param.maxActionTime = maxActionTime;

					return CreateParam (changeState, param);
				}

		return null;
	}
		
		

	/// <summary>
	/// Each OpenDoor must be matched by a CloseDoor. With two characters inside (count 2), the
	/// first close leaves the door open and only the second shows door_close.
	/// </summary>
	public void OpenDoor()
	{
		openingDoorCount ++;
		door_close.SetActive (false);
		door_open.SetActive (true);
	}

	public void CloseDoor()
	{
		openingDoorCount --;
		if (openingDoorCount <= 0) {
			door_close.SetActive (true);
			door_open.SetActive (false);
			openingDoorCount = 0;
		}
	}

	public void OpenWindow()
	{
		actionCount ++;
		window_close.SetActive (false);
		window_open.SetActive (true);
	}

	public void CloseWindow()
	{
		actionCount --;
		if (actionCount <= 0) {
			window_close.SetActive (true);
			window_open.SetActive (false);
			actionCount = 0;
		}
	}
		
	// 時計用のメソッド群 
	private void Start()
	{
		// 時計用の初期化 
		this.eyeRotateLeft = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler (0.0f, -45.0f, 0.0f);
		this.eyeRotateRight = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler (0.0f, 45.0f, 0.0f);
	}

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		Quaternion eye = left ? this.eyeRotateLeft : this.eyeRotateRight;
		return eye * Quaternion.AngleAxis( angle, new Vector3(0.0f, 0.0f, 1.0f));
	}

	private void _UpdateClock(float hAngle, float mAngle, Clock clock)
	{
		bool left = clock.hourHand.transform.parent.localPosition.x < 0.0f;

		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = this._CalculateHandRotate(-hAngle, left);

		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = this._CalculateHandRotate(-mAngle, left);
	}

	/// <summary>
	/// Plays count chimes spaced by timeSignalInterval; hour % 12 is 0 at twelve o'clock, and that
	/// becomes 12 chimes.
	/// </summary>
	private IEnumerator _PlaySE(int count)
	{
		if (count == 0) {
			count = 12;
		}

		for (int i = 0; i < count; i++)
		{
			SoundManager.GetInstance().Play(this.timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(this.timeSignalInterval);
		}
	}

	private void _UpdateClock()
	{
		DateTimeOffset now = ServerStatusController.GetCurrentServerTime();
		var hour	= now.Hour;
		var min		= now.Minute;
		var sec		= now.Second;

		// hAngle is half a degree per minute of the day in integer arithmetic, so it steps every
		// two minutes: at 15:30 it is (900 + 30) / 2 = 465, one turn past 105. mAngle adds 0.1
		// degree per second to 6 per minute: 15:30:30 gives 183.
		float hAngle = (float)((hour * 60 + min) / 2);
		float mAngle = (float)(min * 6 + sec / 10.0f);

		// The chime starts once, on the first update that sees the minute roll from 59 to 0;
		// polling every fifth frame still catches it because a minute lasts far longer.
		if (this.beforeMinute == 59 && min == 0) {
			StartCoroutine(_PlaySE(hour % 12));
		}
		this.beforeMinute = min;

		foreach (var clock in this.clocks)
		{
			this._UpdateClock (hAngle, mAngle, clock);
		}
  
	}

	protected override void Update()
	{
		base.Update ();
		if (Time.frameCount % 5 == 0) {
			_UpdateClock ();
		}
	}
	// 時計用のメソッド群おわり


}
