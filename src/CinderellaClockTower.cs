/*
 * Runs a clock-tower decopart that admits characters at its entry points and keeps its clock faces
 * in step with server time. Occupancy is a bit mask in used, with one bit per entry point.
 * IsUsable sets the bit for the entry it hands out, and Finish must later clear it with the same
 * useFlag. When simultaneousUse is off, any set bit blocks the whole part. Update samples the
 * server clock every fifth frame, turns each pair of hands and starts a chime coroutine on the
 * hour.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CinderellaClockTower : DecopartsManager
{
	/// <summary>
	/// 時計の針描画クラス
	/// </summary>
	[System.Serializable]
	private class Clock
	{
		public exSprite minuteHand;
		public exSprite hourHand;
	}
	/// <summary>
	/// キャラクターのステート
	/// </summary>
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_CinderellaClockTower;
	/// <summary>
	/// 時報に使用するSE
	/// </summary>
	[SerializeField]
	private SoundManager.SE timeSignalSE;
	/// <summary>
	/// 一回ごとの時報のインターバル（単位：秒）
	/// </summary>
	[SerializeField]
	private float timeSignalInterval;
	/// <summary>
	/// 時計塔の針の配列
	/// </summary>
	[SerializeField]
	private Clock[] clocks;
	/// <summary>
	/// 扉閉じ
	/// </summary>
	[SerializeField]
	private GameObject door_close;
	/// <summary>
	/// 扉開き
	/// </summary>
	[SerializeField]
	private GameObject door_open;
	/// <summary>
	/// 同時使用可能か？
	/// </summary>
	[SerializeField]
	private bool simultaneousUse;

	/// <summary>
	/// キャラクターの侵入座標（ローカル座標）
	/// </summary>
	[SerializeField]
	private Vector3[] entryPoint;
	/// <summary>
	/// Wraps one route so that one route per entry point can be stored as an array and edited in
	/// the inspector.
	/// </summary>
	[System.Serializable]
	private class CharacterRoutes
	{
		public Vector3[] route;
	}

	/// <summary>
	/// Intermediate points for each entry point, indexed like entryPoint; IsUsable copies route i
	/// through RevisionTurn into the routine.
	/// </summary>
	[SerializeField]
	private CharacterRoutes[] routePoints;

	/// <summary>
	/// 動作位置の座標（ローカル座標）
	/// </summary>
	[SerializeField]
	private Vector3[] actionPoint;

	/// <summary>
	/// 着地および移動完了位置の座標（ローカル座標）
	/// </summary>
	[SerializeField]
	private Vector3[] landingPoint;
	/// <summary>
	/// 移動完了位置の座標（ローカル座標）
	/// </summary>
	[SerializeField]
	private Vector3[] exitPoint;
	/// <summary>
	/// キャラクターがデコパーツで実行するアクションの最小時間（単位：秒）
	/// </summary>
	[SerializeField]
	private float minActionTime;
	/// <summary>
	/// キャラクターがデコパーツで実行するアクションの最大時間（単位：秒）
	/// </summary>
	[SerializeField]
	private float maxActionTime;

	#region 時報関連
	private List<bool> entry = new List<bool>();
	/// <summary>
	/// Minute seen at the previous sample. Starting at -1 means the first update never chimes; only
	/// a later change from 59 to 0 does.
	/// </summary>
	private int beforeMinute = -1;
	#endregion

	/// <summary>
	/// 使用中かどうか？
	/// </summary>
	private int used;

	#region 時計関連
	private Quaternion eyeRotateLeft;
	private Quaternion eyeRotateRight;
	#endregion
	/// <summary>
	/// ランタイム用パラメータ
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] routes;
		public Vector3 actionPoint;
		public Vector3 landingPoint = new Vector3();
		public Vector3 exitPoint;
		public float minActionTime;
		public float maxActionTime;
		/// <summary>
		/// Single bit 1 &lt;&lt; index of the claimed entry point; pass it back to Finish to
		/// release that entry.
		/// </summary>
		public int useFlag;
		public bool isTop;
		public GameObject doorClose;
		public GameObject doorOpen;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>
	/// With simultaneousUse, every entry point must be taken before the part counts as full: for
	/// three entry points that is used == (1 &lt;&lt; 3) - 1 == 7.
	/// </summary>
	public override bool IsAllBusy()
	{
		// 複数の場所で利用するか
		if (!simultaneousUse && used != 0)
			return true;
		// 排他か、最大使用数に到達したか
		return simultaneousUse && used == (1 << this.entryPoint.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Without simultaneousUse, any claim marks every entry point busy; otherwise only bit
		// entryPointIndex is tested.
		if (!simultaneousUse)
			return used != 0;
		else
			return (1 << entryPointIndex & used) != 0;
	}

	/// <summary>
	/// 全部使用中か？
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 処理完了報告
	/// </summary>
	public void Finish(int useFlag)
	{
		// Clears only the bits in useFlag, so with used == 3, Finish(1) leaves 2 and the other
		// entry stays claimed.
		used &= ~useFlag;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		// 外部で既に利用中なら返る
		if (!simultaneousUse && used != 0) {
			return null;
		}

		// 距離が遠くならはじく
		Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < this.entryPoint.Length; i++) {
			Vector3 entryPoint = GetEntryPoints () [i];
			Vector3 actionPoint = this.RevisionTurn (this.actionPoint [i]);
			Vector3 landingPoint = this.RevisionTurn (this.landingPoint [i]);
			Vector3 exitPoint = this.RevisionTurn (this.exitPoint [i]);

			// 外部で既に利用中なら返る
			int useFlag = 1 << i;
			// Claimed entries are skipped, and so are entries whose squared distance from the
			// character's offset exceeds ENTRY_DISTANCE_LIMIT_SQR, so the first free entry in
			// range wins.
			if ((useFlag & used) != 0) {
				continue;
			}

			if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// The bit is set before the param is built, so the entry stays reserved until Finish
			// receives this useFlag.
			used |= useFlag;
			RoutineParam routineParam = new RoutineParam ();
			routineParam.entryPoint = entryPoint;

			routineParam.routes = new Vector3[routePoints [i].route.Length];
			for (int j = 0; j < routePoints[i].route.Length; j++) {
				routineParam.routes[j] = RevisionTurn (routePoints[i].route[j]);
			}

			routineParam.actionPoint = actionPoint;
			routineParam.landingPoint = landingPoint;
			routineParam.exitPoint = exitPoint;
			routineParam.minActionTime = this.minActionTime;
			routineParam.maxActionTime = this.maxActionTime;
			routineParam.useFlag = useFlag;
			routineParam.isTop = (i == 0);
			routineParam.doorClose = this.door_close;
			routineParam.doorOpen = this.door_open;
			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	/// <summary>
	/// 演出再生中か？
	/// </summary>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	#region 時計
	void Start()
	{
		// Each face is yawed 45 degrees about Y and then tilted 30 degrees about X, one way for
		// left faces and the other for right ones.
		eyeRotateLeft = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -45, 0);
		eyeRotateRight = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, 45, 0);
	}

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
	}

	private void _UpdateClock(float hAngle, float mAngle, Clock clock)
	{
		// A face counts as left when its hands' parent sits at negative local x; both hands are
		// re-centred and turned about Z by the negated angle.
		bool left = clock.hourHand.transform.parent.localPosition.x < 0.0f;

		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, left);

		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, left);
	}
	#endregion

	#region 時報

	IEnumerator _PlaySE(int count)
	{
		// Hour 0 arrives as count 0 and is struck twelve times; each strike waits
		// timeSignalInterval seconds before the next.
		if (count == 0)
			count = 12;
		for (int i = 0; i < count; ++i)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(timeSignalInterval);
		}
	}
	private void _UpdateClock()
	{
		var baseTime = ServerStatusController.GetCurrentServerTime ();
		System.DateTimeOffset aTimeOffset = (System.DateTimeOffset)baseTime;

		int hour = aTimeOffset.Hour;
		int minute = aTimeOffset.Minute;
		int second = aTimeOffset.Second;

		// The hour hand moves half a degree per minute, and the sum is divided as an integer, so
		// 3:15 gives 195 / 2 = 97 degrees. The minute hand moves 6 degrees per minute plus 0.1 per
		// second, so 15 min 30 s gives 93.
		float hAngle = (hour * 60 + minute) / 2;
		float mAngle = minute * 6 + second / 10.0f;

		// Chimes only on the sample where the minute rolls from 59 to 0; at 13:00 it strikes 13 %
		// 12 = 1 time.
		if (beforeMinute == 59 && minute == 0)
		{
			StartCoroutine(_PlaySE(hour % 12));
		}
		beforeMinute = minute;

		foreach (var clock in clocks)
		{
			_UpdateClock(hAngle, mAngle, clock);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (Time.frameCount % 5 == 0)
		{
			_UpdateClock();
		}
	}
	#endregion
}
