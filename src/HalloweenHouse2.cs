/*
 * House decoration that up to two characters can enter at once by default, with door, light and
 * animation state shared between them. A static list of every live instance, filled in Awake and
 * emptied in OnDestroy, lets GetRandomDecoHouse pick a placed house that is not full. The door and
 * the animation lock use request counters, so overlapping users cancel only their own requests.
 * Finish lowers the user count before switching the light off, so the last one out darkens the
 * house.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HalloweenHouse2 : DecopartsManager
{
	/// <summary>
	/// 入るタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_EntryPoint;
	/// <summary>
	/// ドアを開けるタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_ThresholdPoint;
	/// <summary>
	/// 止まるタイミング
	/// </summary>
	[SerializeField]
	private Vector3 m_StayPoint;

	/// <summary>
	/// 閉まっているドアのオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_CloseDoorObject;
	/// <summary>
	/// 開いているドアのオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_OpenDoorObject;

	/// <summary>
	/// 家の明かりをつけた状態のオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_LightOnObject;

	/// <summary>
	/// 家の明かりを消した状態のオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_LightOffObject;

	/// <summary>
	/// ドアを開けているオブジェクトの数
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>
	/// デコレーションを使用中のキャラの数。
	/// </summary>
	private int m_EnteringCount;

	private int m_LockRequestCount;

	[SerializeField]
	private float m_ThresholdPointReachTime = 0.8f;

	[SerializeField]
	private float m_StayPointReachTime = 0.8f;

	[SerializeField]
	private float m_StayAnimTime = 0.8f;

	[SerializeField]
	private int m_MaxEnteringCount = 2;

	[SerializeField]
	private int m_MinStayCount = 3;

	[SerializeField]
	private int m_MaxStayCount = 5;

	private float m_LastExitTime = 0;

	[SerializeField]
	private float m_ExitRoomInterval = 1;

	/// <summary>
	/// Shared by all instances; an entry stays only while its object lives.
	/// </summary>
	private static List<HalloweenHouse2> decoHouses = new List<HalloweenHouse2>();

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 thresholdPoint;

		public Vector3 stayPoint;

		public float thresholdPointReachTime;

		public float stayPointReachTime;

		public float stayAnimTime;

		public int minStayCount;

		public int maxStayCount;
	}

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_HalloweenHouse2;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	public override bool IsAllBusy()
	{
		return (m_EnteringCount >= m_MaxEnteringCount);
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_EnteringCount--;
		SetLight(false);
	}

	protected override void Awake()
	{
		base.Awake();

		//	初期化。
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static HalloweenHouse2 GetRandomDecoHouse()
	{
		if(decoHouses.Count == 0)
		{
			return null;
		}
		// A house qualifies when it is non-null, has an objManager that reports IsFixed, and still
		// has capacity. For example, with three houses and one of them full, the pick is uniform
		// over the other two.
		HalloweenHouse2[] enableHouses = decoHouses.Where((house)=>
		{
			return (house != null) && (house.objManager != null) && house.objManager.IsFixed() && !(house.IsAllBusy());
		}).ToArray();

		if(enableHouses.Length > 0)
		{
			return enableHouses[UnityEngine.Random.Range(0, enableHouses.Length)];
		}
		else
		{
			return null;
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			//	誰かが使用中。
			return null;
		}

		//	キャラとギミックの距離。
		Vector3 localVect = chara.transform.localPosition - transform.localPosition;


		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		if (m_MaxEnteringCount > 0)
		{
			if ((entryPoint - localVect).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				//	入口がキャラから遠すぎる。
				return null;
			}
			m_EnteringCount++;

			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			routineParam.stayPoint = RevisionTurn(m_StayPoint);
			routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
			routineParam.stayPointReachTime = m_StayPointReachTime;
			routineParam.stayAnimTime = m_StayAnimTime;
			routineParam.minStayCount = m_MinStayCount;
			routineParam.maxStayCount = m_MaxStayCount;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	/// <summary>
	/// アニメーションをロックする。
	/// アニメーションを変化させたくないのであればtrue、変化させていいのならfalse
	/// </summary>
	/// <param name="isLock"></param>
	public void RequestLockAnimation(bool isLock)
	{
		// Calls nest: each true must be matched by a false, and animations stay locked while any
		// request is open.
		if(isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}
	#region ドア開閉
	/// <summary>
	/// ドアを開ける
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// ドアを閉じる
	/// </summary>
	public void CloseDoor()
	{
		// The door closes only when the last open request is withdrawn. For example, two OpenDoor
		// calls need two CloseDoor calls before the closed door object shows again.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	/// <summary>
	/// ドアの状態をリセットする
	/// </summary>
	public void ResetDoor()
	{
		// Drops all outstanding requests at once and shows the closed door, whoever opened it.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}
	#endregion

	public void SetLight(bool flag)
	{
		if(flag)
		{
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		else if(flag == false && m_EnteringCount == 0)
		{
			// Switching off is ignored while anyone is still inside, which is why Finish
			// decrements before calling SetLight(false).
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}
	}

	public bool CanExitRoom()
	{
		// Rate limit shared by all users: a grant stamps the time. With an interval of 1, calls at
		// 5.0 and 5.5 seconds return true and then false.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	public void PlayTapAnimation()
	{
		if(!IsAnimating() && !IsLockingAnimation())
		{
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				// Animation.Play's default mode stops other clips on the same layer, so when both
				// tap clips exist the second call replaces the first.
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>
	/// ランダムでアニメをする。
	/// </summary>
	public void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// The int overload excludes its upper bound, so with four clips rnd is 0, 1 or 2. A
			// clip named DecoHouse plus that number must exist.
			int rnd = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + rnd);
		}
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
