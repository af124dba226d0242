/*
 * A house that up to m_MaxEnteringCount characters enter through one entry point, each given its
 * own stay slot. A static list of live houses lets GetRandomDecoHouse pick a placed house with
 * room. IsUsable claims the lowest free slot bit, increments m_EnteringCount and hands out turned
 * threshold and stay positions with timing and stay-count settings; Finish undoes both. Door and
 * animation locks are reference counts: the door closes only when every OpenDoor has a matching
 * CloseDoor, and tap and random animations are blocked while any lock request is outstanding.
 * CanExitRoom spaces exits by m_ExitRoomInterval.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TreeHouse : DecopartsManager
{	
	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			thresholdPoint;
		public Vector3			stayPoint;
		public float			thresholdPointReachTime;
		public float			stayPointReachTime;
		public float			stayAnimTime;
		public int				useFlag;
		public int 				minStayCount;
		public int 				maxStayCount;
	}


	#region メンバ

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_ThresholdPoint;
	[SerializeField] private Vector3 m_LandingPoint;
	[SerializeField] private Vector3 m_MiddlePoint;
	/// <summary>
	/// Indexed by slot, so it needs at least m_MaxEnteringCount entries.
	/// </summary>
	[SerializeField] private Vector3[] m_StayPoints;
    [SerializeField] private Vector3[] m_Stairs;

    [SerializeField] private GameObject m_CloseDoorObject;
	[SerializeField] private GameObject m_OpenDoorObject;

	/// <summary>
	/// ドアを開くリクエスト回数
	/// </summary>
	int m_OpenDoorRequestCount;

	/// <summary>
	/// Drives the busy queries and is kept in step with the bits in used by IsUsable and Finish.
	/// </summary>
	int m_EnteringCount;

	/// <summary>
	/// アニメーションをロックするリクエスト回数
	/// </summary>
	int m_LockRequestCount;

	/// <summary>
	/// 最後に退出した時間
	/// </summary>
	float m_LastExitTime;

	#endregion

	#region インスペクタ設定可能なパラメータ

	/// <summary>
	/// 入口から敷居に到達するまでの時間
	/// </summary>
	[SerializeField] private float m_ThresholdPointReachTime = 0.8f;

	/// <summary>
	/// 滞在地点に到達するまでの時間
	/// </summary>
	[SerializeField] private float m_StayPointReachTime = 0.8f;

	/// <summary>
	/// 滞在アニメーションの時間
	/// </summary>
	[SerializeField] private float m_StayAnimTime = 0.8f;

	/// <summary>
	/// 同時使用の最大数
	/// </summary>
	[SerializeField] private int m_MaxEnteringCount = 2;

	/// <summary>
	/// 滞在回数の最小値
	/// </summary>
	[SerializeField] private int m_MinStayCount = 3;

	/// <summary>
	/// 滞在回数の最大値
	/// </summary>
	[SerializeField] private int m_MaxStayCount = 4;

	/// <summary>
	/// 退出間隔
	/// </summary>
	[SerializeField] private float m_ExitRoomInterval = 1f;

	/// <summary>
	/// 変化後のキャラクター状態
	/// </summary>
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_TreeHouse;

	#endregion

	/// <summary>
	/// 使用中の入口フラグ
	/// </summary>
	private int used = 0;

	/// <summary>
	/// 有効なデコハウスリスト
	/// </summary>
	private static List<TreeHouse> decoHouses = new List<TreeHouse>();

	public override Vector3[] GetEntryPoints()
	{
		// The house has a single entry point, turned with the part.
		return RevisionTurn( new Vector3[] { m_EntryPoint } );
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Reports the house as animating only when it is full.
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish( int useFlag )
	{
		// Decrements with no check, so Finish must be called exactly once for each successful
		// IsUsable.
		m_EnteringCount--;
		used &= ~useFlag;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		m_EnteringCount = 0;
		// Registers the house for GetRandomDecoHouse; OnDestroy removes it.
		decoHouses.Add(this);
	}

    public Vector3[] getStairsPos()
    {
        var result=new Vector3[m_Stairs.Length];
        for (int i = 0;i < result.Length;++i) {
            // Stair points are converted one by one with TransformPoint.
            result[i] = TransformPoint(m_Stairs[i]);
        }
        return result;
    }
    public Vector3 getLandingPosition()
    {
		return TransformPoint(m_LandingPoint);
    }
    public Vector3 getMiddlePosition()
    {
		return TransformPoint(m_MiddlePoint);
    }


	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static TreeHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		// 未設置のデコハウスを弾く
		var houses = decoHouses.Where(house =>
			house != null
			&& house.objManager != null
			&& house.objManager.IsFixed()
			&& !house.IsAllBusy()
			).ToArray();

		// 設置済みのデコハウスが無かった場合
		if (houses.Length <= 0)
		{
			return null;	// nullを返す
		}

		// 設置済みのデコハウスが見つかれば
		return houses[Random.Range(0, houses.Length)];	// 見つけた分の中からランダムに返す
	}

    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        Vector3 checkPoint = RevisionTurn(m_EntryPoint);

		// Tries slot bits in order. The distance check sits inside the loop, so a character that
		// is too far gets null at the first free slot. Example: with a maximum of 2 and used = 1,
		// slot 0 is skipped and slot 1 is tested.
		for (int i = 0; i < m_MaxEnteringCount; ++i)
		{
			int useFlag = (1 << i);
			if (0 != (useFlag & used))
			{//今使われているので
				continue;
			}

			if ((checkPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				return null;	//入り口までそもそも遠かった

			used |= useFlag;
			m_EnteringCount++;

			RoutineParam param = new RoutineParam();
			{
				param.entryPoint = checkPoint;
				param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
				param.stayPoint = RevisionTurn( m_StayPoints[i] );
				param.thresholdPointReachTime = m_ThresholdPointReachTime;
				param.stayPointReachTime = m_StayPointReachTime;
				param.stayAnimTime = m_StayAnimTime;
				param.useFlag = useFlag;
                param.minStayCount = m_MinStayCount;
                param.maxStayCount = m_MaxStayCount;
            }

			return CreateParam(changeState, param);	// ねこちゃんのデコパーツ状態変更
		}

		return null;
    }

	/// <summary>
	/// アニメーションロックのリクエスト
	/// アニメーションをロックしたい時trueを
	/// アニメーションをアンロックしたい時falseを設定する
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// ドアを開く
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
		m_OpenDoorRequestCount--;

		// Example: two characters open the door, making the count 2; the first close leaves 1 and
		// the door stays open, and the second reaches 0 and closes it.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	/// <summary>
	/// ドアをリセットする
	/// </summary>
	public void ResetDoor()
	{
		// Forces the count to zero, so later CloseDoor calls start counting from there.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}

	public bool CanExitRoom()
	{		
		// A strict comparison: with an interval of 1 and the last exit at 5.0, a request at 6.0 is
		// refused and one at 6.01 is allowed and recorded.
		if (UnityEngine.Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = UnityEngine.Time.time;
			return true;
		}
		return false;		
	}

	public void PlayTapAnimation()
	{
		if (IsAnimating() || IsLockingAnimation())
		{
			return;
		}
			// Each tap clip plays only if it exists, and the second is started after the first.
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
				GetComponent<Animation>().Play("DecopartsTap");

			if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
				GetComponent<Animation>().Play("DecopartsTap2");
	}

	public void PlayAnimation()
	{
		if (IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		// The integer maximum is excluded, so with four clips random is 0, 1 or 2, and the clip
		// name is DecoTreeHouse followed by that number.
		int random = Random.Range(0,GetComponent<Animation>().GetClipCount() - 1);
		base.GetComponent<Animation>().Play(string.Format("DecoTreeHouse{0}", random));
	}

	/// <summary>
	/// アニメーション中か
	/// </summary>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーションがロックされているか
	/// </summary>
	bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
