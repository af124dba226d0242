/*
 * Runs a multi-lane house where lane i has its own entry, threshold, reverse threshold, two
 * middle, stay and exit points, plus its own closed and open door objects. IsUsable takes the
 * first free lane whose entry is near the character, builds a RoutineParam from
 * RevisionTurn-adjusted points, and marks the lane by setting bit 1<<i in used while raising
 * m_EnteringCount. Finish clears that bit and lowers the count. Doors are reference-counted per
 * lane, a lock counter blocks the tap and random animations, and a static list of live houses
 * feeds GetRandomDecoHouse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// 小屋
public class FruitsDecoHouse15 : DecopartsManager 
{

	// 変更ステート
	[SerializeField]
	public CharacterState changeState = CharacterState.Decoparts_FruitsDecoHouse15;

	// 入り口の座標・ルーチンで移動する順番に並べてください
	[SerializeField]
	protected Vector3[] m_EntryPoint;
	// 入口から内部に入る座標・上記のルーチンで移動する順番に並べてください
	[SerializeField]
	protected Vector3[] m_ThresholdPoint;

	[SerializeField]
	protected Vector3[] m_ThresholdReversePoint;

	[SerializeField]
	protected Vector3[] m_MiddlePointOne;

	[SerializeField]
	protected Vector3[] m_MiddlePointTwo;

	// 滞在位置の座標・上記のルーチンで移動する順番に並べてください
	[SerializeField]
	protected Vector3[] m_StayPoint;
	// 出口の座標・上記のルーチンで移動する順番に並べてください
	[SerializeField]
	protected Vector3[] m_ExitPoint;

	// ドアが閉じている状態のオブジェクトを指定してください
	[SerializeField]
	protected GameObject[] m_CloseDoorObject;
	// ドアが空いている状態のオブジェクトを指定してください
	[SerializeField]
	protected GameObject[] m_OpenDoorObject;

	/// <summary>
	/// Fixed at two entries, so OpenDoor and CloseDoor only accept indices 0 and 1, whatever the
	/// lengths of the door arrays.
	/// </summary>
	int[] m_OpenDoorRequestCount = new int[2];
	/// <summary>
	/// When true, lanes are judged one by one. When false, any lane in use makes the whole house
	/// count as busy in IsPlayingAnimation and IsBusyByEntryPoint.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse;

	/// <summary>
	/// 入る際の座標に移動するのに必要な秒数
	/// </summary>
	[SerializeField]
	public float m_ThresholdPointReachTime = 0.8f;
	/// <summary>
	/// 滞在する座標に行くまでの秒数
	/// </summary>
	[SerializeField]
	public float m_StayPointReachTime = 0.8f;
	/// <summary>
	/// 滞在中のアニメーションの再生時間（全て再生する時間を指定してください）
	/// </summary>
	[SerializeField]
	public float m_StayAnimTime = 0.8f;

	/// <summary>
	/// 同時に何キャラを入場させるか指定してください
	/// </summary>
	[SerializeField]
	protected int m_MaxEnteringCount = 2;

	/// <summary>
	/// 最小滞在数
	/// </summary>
	[SerializeField]
	public int m_MinStayCount = 3;
	/// <summary>
	/// 最大滞在数
	/// </summary>
	[SerializeField]
	public int m_MaxStayCount = 5;

	/// <summary>
	/// 滞在時間を超え退場する際に必要なインターバル
	/// </summary>
	[SerializeField]
	public float m_ExitRoomInterval = 1f;

	/// <summary>
	/// 入場しているキャラクター数
	/// </summary>
	int m_EnteringCount = 0;
	/// <summary>
	/// 退場できるかインターバルで判断して停止させる
	/// </summary>
	float m_LastExitTime = 0f;

	/// <summary>
	/// 登場ルーチン用の引数
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 thresholdReversePoint;
		public Vector3 stayPoint;
		public Vector3 middlePointOne;
		public Vector3 middlePointTwo;
		public Vector3 exitPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
		/// <summary>
		/// index is the lane number, while useFlag is that lane's single bit (1&lt;&lt;index), the
		/// value Finish expects.
		/// </summary>
		public int index;
		public int useFlag;
	}

	/// <summary>
	/// ルーチン使用中の扉の開閉回数
	/// </summary>
	int m_LockRequestCount = 0;

	/// <summary>
	/// 入り口の座標を返却します
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	public override bool IsBusy()
	{
        // True while any lane bit is set in used.
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    public override bool IsPlayingAnimation()
    {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

	/// <summary>
	/// Bit i is set while lane i is in use. IsUsable sets the bit and Finish clears it.
	/// </summary>
	private int used;
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
        // Example: with used = 0b10 and simultaneousUse on, lane 0 is free and lane 1 is busy;
        // with it off, both report busy.
        return simultaneousUse ? ((1 << entryPointIndex) & used) != 0 : used != 0;
    }

	public void Finish(int pIndex)
	{
        // pIndex is a bit mask, not a lane number: Finish(2) frees lane 1. The count is kept at
        // zero or above.
        used &= ~pIndex;
		m_EnteringCount -= 1;
		if (m_EnteringCount < 0)
		{
			m_EnteringCount = 0;
		}
	}

	// Use this for initialization
	protected override void Awake () 
    {

		base.Awake();

        // Registers in the static list shared by all instances, and OnDestroy removes the house
        // again.
        decoHouses.Add(this);
	}

    void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    static List<FruitsDecoHouse15> decoHouses = new List<FruitsDecoHouse15>();

    public static FruitsDecoHouse15 GetRandomDecoHouse()
    {
        if(decoHouses.Count == 0)
            return null;

        // Drops destroyed houses, houses without an objManager, houses not fixed and houses that
        // are full, then picks one uniformly, since the integer Random.Range excludes its upper
        // bound.
        var r = decoHouses.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
        if(r.Length <= 0)
            return null;
        return r[Random.Range(0, r.Length)];
    }
    /// <summary>
    /// ルーチンを使用できるかチェックして利用可能であれば登場ルーチンを解決する
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
	{

		if(IsAllBusy())
		{
			return null;
		}

		// キャラの位置
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		// Example: with used = 0b01 and the character near lane 1's entry, lane 0 is skipped, lane
		// 1 gets useFlag 2, and used becomes 0b11.
		for (int i=0;i<m_MaxEnteringCount;i++)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoint[i]);
			int useFlag = 1 << i;
			if ((useFlag & used) != 0)
				continue;

			if (( entryPoint - charaPos ).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			// The distance test and every point here use the same entry i, so all the point
			// arrays need at least m_MaxEnteringCount elements.
			RoutineParam routineParam = new RoutineParam()
			{
				entryPoint = RevisionTurn(m_EntryPoint[i]),
				thresholdPoint = RevisionTurn(m_ThresholdPoint[i]),
				stayPoint = RevisionTurn(m_StayPoint[i]),
				middlePointOne = RevisionTurn(m_MiddlePointOne[i]),
				middlePointTwo = RevisionTurn(m_MiddlePointTwo[i]),
				exitPoint = RevisionTurn(m_ExitPoint[i]),
				stayAnimTime = m_StayAnimTime,
				minStayCount = m_MinStayCount,
				maxStayCount = m_MaxStayCount,
				index = i,
				useFlag = useFlag,
				thresholdReversePoint = RevisionTurn(m_ThresholdReversePoint[i]),
				thresholdPointReachTime = m_ThresholdPointReachTime,
				stayPointReachTime = m_StayPointReachTime
			};
			// The lane is claimed before returning, so a second call in the same frame skips it.
			used |= useFlag;
			m_EnteringCount += 1;
			// 変更ステートに設定して返却する
			return CreateParam(changeState, routineParam);
		}
		// Reached when every free lane's entry is too far from the character.
		return null;
	}

	/// <summary>
	/// アニメーションをロックする
	/// </summary>
	/// <param name="isLock"></param>
	public void RequestLockAnimation(bool isLock)
	{
		// Counter rather than a flag: two locks need two unlocks before animations can play again.
		if (isLock)
		{
			m_LockRequestCount += 1;
		}
		else
		{
			m_LockRequestCount -= 1;
		}
	}

	/// <summary>
	/// ドアを開ける
	/// </summary>
	public void OpenDoor(int pIndex)
	{
		m_CloseDoorObject[pIndex].SetActive(false);
		m_OpenDoorObject[pIndex].SetActive(true);
		// Counting keeps a shared door open. Open, open, then close leaves the count at 1 and the
		// door open; the second close brings it to 0 and shows the closed object.
		m_OpenDoorRequestCount[pIndex] += 1;
	}

	/// <summary>
	/// ドアを閉じる
	/// </summary>
	public	void CloseDoor(int pIndex)
	{
		m_OpenDoorRequestCount[pIndex] -= 1;
		if (m_OpenDoorRequestCount[pIndex] == 0)
		{
			m_CloseDoorObject[pIndex].SetActive(true);
			m_OpenDoorObject[pIndex].SetActive(false);
		}
	}

	/// <summary>
	/// ドアをリセット
	/// </summary>
	public void ResetDoor()
	{
		// Zeroes m_EnteringCount and the door counters and shows every door closed. The used
		// bitmask is left as it is.
		m_EnteringCount = 0;
		for( int i=0; i < this.m_OpenDoorRequestCount.Length; i++)
		{
			m_OpenDoorRequestCount[i] = 0;		
		}
		for( int i = 0; i < this.m_CloseDoorObject.Length; i++)
		{
			m_CloseDoorObject[i].SetActive( true );
		}

		for( int i = 0; i < this.m_OpenDoorObject.Length; i++)
		{
			m_OpenDoorObject[i].SetActive( false );
		}
    }

	/// <summary>
	/// 退場できるかを判定する
	/// </summary>
	public bool CanExitRoom()
	{
		// One exit gate shared by all characters in this house. With an interval of 1, a true
		// result at time 1.2 stamps the time, so the next true comes only after time 2.2.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 家をタップした際のアニメーション再生処理定義
	/// 大事なのは各オブジェクトにあるIsAnimating関数で判断し現在アニメーション中なのかを判断する
	/// </summary>
	public void PlayTapAnimation()
	{
		// Nothing is started while a clip is playing or a lock is held.
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// タップ以外の動作なんらかのアニメーションしたきに設定するアニメーション
	/// </summary>
	public virtual void PlayAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		// The integer Random.Range excludes its upper bound, so with 4 clips this picks DecoHouse0
		// to DecoHouse2. With one clip it always picks DecoHouse0.
		int playAnim = UnityEngine.Random.Range(0,GetComponent<Animation>().GetClipCount() - 1);
		GetComponent<Animation>().Play("DecoHouse" + playAnim);
	}

	/// <summary>
	/// 照明のオンオフ・必要なければ空のままでかまいません
	/// </summary>
	public virtual void ToggleLightUp()
	{
	}

	/// <summary>
	/// 自身のアニメーションが再生中かどうか
	/// </summary>
	/// <returns></returns>
	public	bool IsAnimating()
	{
		// True while any clip on the Animation component is playing.
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// 再生ロック中かどうかを返却します
	/// </summary>
	/// <returns></returns>
	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
