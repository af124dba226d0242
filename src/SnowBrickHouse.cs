/*
 * Manages a house decoration that cats either enter or slide off. It counts occupants against a
 * fixed capacity and converts its local points to world space for the cat routines. Awake
 * registers each instance in a static list, so GetRandomDecoHouse can pick a placed house that
 * still has room. IsUsable hands out the next free slot and raises the count; Finish lowers it and
 * lets the light go off once the house is empty. Door state and animation locks are reference
 * counted, so every OpenDoor or lock request must be paired with a CloseDoor or unlock, and the
 * slide uses a one-holder flag plus an exit timer to keep cats from landing or leaving together.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//	積み木ハウス
public class SnowBrickHouse : DecopartsManager {

	/// <summary>
	/// EnteringHouse is given to the slots below m_MaxEnteringCount, and Sliding to the extra slots
	/// added by m_AdditionalPlayableDrarivan.
	/// </summary>
	public enum AnimeState {
		EnteringHouse,
		Sliding
	}

	/// <summary>
	/// Each cat gets its own copy of its slot's points, already turned by RevisionTurn, and of the
	/// timing settings; IsUsable builds it and passes it through CreateParam.
	/// </summary>
	public class RoutineParam {
		public Vector3 entryPoint;				//	エントリーポイント(家の周りか滑り台)

		public Vector3 thresholdPoint;
		public Vector3 stayPoint;

		public float thresholdPointReachTime;		//（侵入時に）トレヒル点に到達する時間
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;            // 滞在回数
		public int maxStayCount;            // 滞在回数

		public AnimeState state;
	}

	//---------------------------------------------
	[SerializeField]
	private Vector3[] m_EntryPoints;
	[SerializeField]
	private Vector3[] m_ThresholdPoints;
	[SerializeField]
	private Vector3[] m_StayPoints;
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	private float m_StayPointReachTime = 0.8f;
	[SerializeField]
	private float m_StayAnimTime = 0.8f;
	[SerializeField]
	private int m_MaxEnteringCount = 2;

	//	ねこが家にいくつ入るか
	[SerializeField]
	private int m_MinStayCount = 3;        // 滞在回数 の抽選
	[SerializeField]
	private int m_MaxStayCount = 5;

	[SerializeField]
	private GameObject m_CloseDoorObject;
	[SerializeField]
	private GameObject m_OpenDoorObject;

	[SerializeField]
	private GameObject m_LightOnObject;
	[SerializeField]
	private GameObject m_LightOffObject;

	/// <summary>
	/// Open requests still outstanding; the open model stays shown until this drops back to zero.
	/// </summary>
	int m_OpenDoorRequestCount;
	/// <summary>
	/// Number of occupied slots, which is also the index of the next slot IsUsable will offer.
	/// </summary>
	int m_EnteringCount;
	/// <summary>
	/// Lock requests still outstanding; while this is above zero, PlayTapAnimation and
	/// PlayAnimation do nothing.
	/// </summary>
	int m_LockRequestCount;

	[SerializeField]
	public Vector3 m_RoofPoint; // 屋根にいるときの座標

	[SerializeField]
	Vector3[] m_RouteToGoBehindTheHouse;  // 家の裏に行く経路（家のみからスタート、地面まで）

	[SerializeField]
	public Vector3 m_WaitPoint; // 家の裏で待っている間にいる場所

	[SerializeField]
	Vector3[] m_SliderRoute;  // 滑りながら降りる経路（家の前からでスタート）
	[SerializeField]
	float[] m_SlideTime;

	[SerializeField]
	Vector3 m_ExitPoint;	//	滑り台を滑った後、退場するポイント

	/// <summary>
	/// Time.time of the last exit that CanExitRoom granted.
	/// </summary>
	float m_LastExitTime;
	[SerializeField]
	float m_ExitRoomInterval = 1f;

	/// <summary>
	/// Held by the cat currently landing from the slide; see SemaphoreForSlide.
	/// </summary>
	bool WaitForOtherSlideEnd;

	[SerializeField]
	int m_AdditionalPlayableDrarivan = 1;		//	メインカメラから見えないねこを使えるようにする

	//---------------------------------------------
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_SnowBrickHouse;

	//	積み木ハウスリスト
    static List<SnowBrickHouse> decoHouses = new List<SnowBrickHouse>();

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy() {
        return m_EnteringCount > 0;
    }

	public override bool IsAllBusy()
	{
		// Capacity is the regular slots plus the extra ones; with the defaults, 2 + 1 = 3 cats
		// fill the house.
		return (m_EnteringCount >= m_MaxEnteringCount + m_AdditionalPlayableDrarivan);
	}


	//	スペースが空いているかチェックする
	public override bool IsBusyByEntryPoint(int i)
	{
		// The index is ignored because slots are handed out in order, so only the total occupancy
		// matters.
		return IsAllBusy();
	}


    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }


	//	掃除機が来たら終了
	public void Finish()
	{
		// The count is lowered before SetLight(false), so when the last cat leaves the count reads
		// zero and the light turns off.
		m_EnteringCount--;

		SetLight(false, false);
	}


    //---------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;
		WaitForOtherSlideEnd = false;
        // Adding the instance here and removing it in OnDestroy keeps the static list in step with
        // the live houses for GetRandomDecoHouse.
        decoHouses.Add(this);
	}

	void OnDestroy()
	{
        decoHouses.Remove(this);
	}

	/// <summary>
	/// ランダムに空いている積み木ハウスを選択して返す。
	/// </summary>
	/// <returns>The random deco house.</returns>
	public static SnowBrickHouse GetRandomDecoHouse()
	{
		if ((decoHouses == null) || (decoHouses.Count == 0))
		{
			return null;
		}

		// Keeps only houses that still exist, have a manager whose IsFixed returns true, and have
		// a free slot.
		var houses = decoHouses.Where(
			house =>
			{
				if ((house == null) || (house.objManager == null))
				{
					return false;
				}
				else
				{
					if (!house.objManager.IsFixed())
					{
						return false;
					}

					return (!house.IsAllBusy());
				}
			}).ToArray();

		if (houses.Length <= 0)
		{
			return null;
		}

		// Random.Range with integer bounds excludes the maximum, so any index from 0 to Length - 1
		// can be picked.
		return houses[Random.Range(0, houses.Length)];
    }

	/// <summary>
	/// セットされたねこの要求ができるかどうかを判定する。
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// The character's position relative to the house, in the same local frame as the turned
		// entry points.
		Vector3 entriedCharaPos = chara.transform.localPosition - transform.localPosition;

		for (int i=0; i<m_MaxEnteringCount + m_AdditionalPlayableDrarivan; i++)
		{
			// Slots fill in order, so the first slot tried is the one at m_EnteringCount; with one
			// cat inside, slot 1 is checked first.
			if (i < m_EnteringCount)
			{
				continue;
			}

			// m_EntryPoints, m_ThresholdPoints and m_StayPoints need at least m_MaxEnteringCount +
			// m_AdditionalPlayableDrarivan entries, or indexing throws.
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

			float dif = (entryPoint - entriedCharaPos).sqrMagnitude;
			if (dif > ENTRY_DISTANCE_LIMIT_SQR)
			{
				// This is a break, not a continue: only that next slot is offered, so a cat
				// standing near a later entry point is turned away.
				break;
			}

			// Occupancy rises before the param is built; Finish is the matching decrement.
			m_EnteringCount++;

			RoutineParam param = new RoutineParam();
			param.entryPoint   = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoints[i]);
			param.stayPoint = RevisionTurn(m_StayPoints[i]);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;

			// With 2 regular slots and 1 extra slot, slots 0 and 1 enter the house and slot 2
			// slides.
			if (i < m_MaxEnteringCount)
			{
				param.state = AnimeState.EnteringHouse;
			}
			else
			{
				param.state = AnimeState.Sliding;
			}

			return CreateParam(changeState, param);
		}

		return null;
    }


	//	ドアのアニメーションをロックするフラグを設定
	public void RequestLockAnimation(bool isLock)
	{
		// Requests are counted so that lock and unlock pairs can overlap; animations resume only
		// after every lock has been released.
		if(isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	//	ドアを開くようリクエスト
	public void OpenDoor()
	{
		// Opening always shows the open model, even if the door is already open, and adds one
		// request.
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	//	ドアを閉じるリクエスト
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		// If two cats open the door and one closes it, the count is 1 and the door stays open;
		// only the last close swaps the models back.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	//	リセット処理
	public void ResetDoor()
	{
		// Clears every outstanding request, so later CloseDoor calls count from zero.
		m_OpenDoorRequestCount = 0;

		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}

	//	ライト点消灯処理
	public void SetLight(bool isOn, bool ForceToTurnOff=false)
	{
		//	ライトONで呼ばれたらライトをつける
		if(isOn)
		{
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		//	ライトOFFでよばれて、ネコが滞在中じゃなかったら消す
		if(isOn == false && m_EnteringCount == 0)
		{
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}

		// Forcing the light off also zeroes the occupancy count, so the house reads as empty and
		// IsUsable starts again from slot 0.
		if(ForceToTurnOff)
		{
			m_EnteringCount = 0;
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}

	}





	//	退室してもいいかどうか
	public bool CanExitRoom()
	{
		// This is a rate limit. With an interval of 1 and a last exit at 10.0, a call at 10.5
		// returns false, while a call at 11.2 returns true and stores 11.2.
		if(Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}


	//	家をつつくと家が動く
	public void PlayTapAnimation()
	{
		if(IsAnimating() == false && IsLockingAnimation() == false)
		{
			// Animation.Play in its default mode stops other clips on the same layer, so when both
			// clips exist, DecopartsTap2 is the one left playing.
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if(IsAnimating() == false && IsLockingAnimation() == false)
		{
			// The integer upper bound is exclusive and is set one below the clip count, so with
			// four clips rand is 0, 1 or 2, and clips named DecoHouse0 to DecoHouse2 are expected.
			int rand = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse"+rand);
		}
	}


	//	アニメーションしているかどうか
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}




	//	裏に行く時の道を返す
	public Vector3[] GetRouteForBehindTheHouse()
	{
		// A new array is built on each call, so the serialized local route is left untouched.
		Vector3[] ret = new Vector3[m_RouteToGoBehindTheHouse.Length];

		for(int i=0; i<ret.Length; i++)
		{
			ret[i] = TransformPoint(m_RouteToGoBehindTheHouse[i]);
		}
		return ret;
	}

	public Vector3 GetRoofPoint()
	{
		return TransformPoint(m_RoofPoint);
	}

	public Vector3 GetWaitPoint()
	{
		return TransformPoint(m_WaitPoint);
	}

	//	滑り台を降りるときのみ使うフラグ管理、2人同時に地面に設置するのを回避する為。
	//	坂の途中で衝突、坂の途中でスタックしたり、ねこが沈む現象を見たので修正対応
	public bool SemaphoreForSlide(bool acquire)
	{
		// Releasing always clears the flag and reports success.
		if (!acquire)
		{
			WaitForOtherSlideEnd = false;
			return true;
		}
		// A second cat that asks while the slide is held gets false and must ask again later.
		if (WaitForOtherSlideEnd)
		{
			return false;
		}

		WaitForOtherSlideEnd = true;
		return true;
	}


	//	滑り台を滑っていくときの道順
	public Vector3[] GetSLideRoute()
	{
		Vector3[] ret = new Vector3[m_SliderRoute.Length];

		for (int i = 0; i < ret.Length; i++)
		{
			ret[i] = TransformPoint(m_SliderRoute[i]);
		}

		return ret;
	}

	//	滑り台を滑る際の時間
	public float[] GetSlideTime()
	{
		// Each time covers one segment between route points, so a route of 4 points needs 3 times;
		// any other count logs an error and returns null.
		if(m_SlideTime.Length != m_SliderRoute.Length-1)
		{
			Debug.LogError(" Array Length is not matched");
			return null;
		}
		return m_SlideTime;
	}

	//	滑った後の退場地点
	public Vector3 GetExitPoint()
	{
		return TransformPoint(m_ExitPoint);
	}



}
