/*
 * Runs a church decoration that holds up to m_MaxEnteringCount characters by counter. IsUsable
 * builds a RoutineParam with turned points, reach times and stay counts. A static list filled in
 * Awake and pruned in OnDestroy lets GetRandomDecoHouse pick a placed, fixed, non-full church.
 * Door opening and animation locking are reference counted, so several characters can open the
 * door and the last to close it shuts it. Finish lowers the count, switches the light off once
 * empty, and stops the bell when nobody remains.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Ellipsis;
using Ellipsis.AI;

/// <summary>
/// 教会
/// </summary>
public class ChurchHouse : DecopartsManager
{
	// 入場開始ポイント
	[SerializeField]
	private Vector3 m_EntryPoint;
	// しきい位置
	[SerializeField]
	private Vector3 m_ThresholdPoint;
	// しきい位置からどの位置に歩いて行ってとどまるか
	[SerializeField]
	private Vector3 m_StayPoint;

	// しきい位置にたどり着くまでにかかる時間
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.8f;
	// 目標位置にたどり着くまでにかかる時間
	[SerializeField]
	private float m_StayPointReachTime = 0.8f;
	// あそび中のアニメーションをストップするタイミング（あそび開始から何秒）
	[SerializeField]
	private float m_StayAnimTime = 0.8f;

	// ドアを閉めているオブジェクト（開くと隠れる部分）
	[SerializeField]
	private GameObject m_CloseDoorObject;
	// ドアを開けているオブジェクト（閉めると隠れる部分）
	[SerializeField]
	private GameObject m_OpenDoorObject;
	// ライトがついた状態のオブジェクト
	[SerializeField]
	private GameObject m_LightOnObject;
	// ライトが消えてる状態のオブジェクト
	[SerializeField]
	private GameObject m_LightOffObject;

	// ドアを開けた数
	private int m_OpenDoorRequestCount;
	// 入場最大数
	[SerializeField]
	private int m_MaxEnteringCount = 2;
	// みんなと「あそぶ」の「みんな」の人数
	[SerializeField]
	private int m_MinStayCount = 3;
	/// <summary>
	/// Upper bound paired with m_MinStayCount and passed to the routine.
	/// </summary>
	[SerializeField]
	private int m_MaxStayCount = 5;
	// このペットが入場中か
	private int m_EnteringCount;
	// ペットをファンファーレロック要求中か
	private int m_LockRequestCount;
	// 退場した時刻
	private float m_LastExitTime;
	// 退場の間隔（連続で消えたり出たりを防ぐ）
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;
	// 教会横の鐘
	[SerializeField]
	public ChurchBell m_BellObject;
	// 配置されている教会の一覧
	private static List<ChurchHouse> decoHouses = new List<ChurchHouse>();

	// 教会の中に入ってる時どうするかのステート
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_ChurchHouse;


	/// <summary>
	/// 使用可能ポイントを取得する
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	// 使われているかどうか
	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	// アニメーション中かどうか
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 使い終わったことを知らせる
	/// </summary>
	public void Finish()
	{
		// みんなが使ってるかどうかの判定に追加
		m_EnteringCount--;
		// 誰もいなくなったら光を消す
		SetLight(false);

		// Once no one remains, the bell's swing and sound are stopped.
		if (m_EnteringCount < 1)
		{
			if (m_BellObject != null)
			{
				m_BellObject.StopSE();
			}
		}
	}

	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;

		// Registered here so GetRandomDecoHouse can find every church in the scene.
		decoHouses.Add(this);
	}

	/// <summary>
	/// 教会の前で叩かれたら音を鳴らす
	/// </summary>
	public void DingDong()
	{
		// Without a bell, tapping does nothing.
		if (m_BellObject != null)
		{
			m_BellObject.StartSwinging();
		}
	}


	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Only churches that are non-null, have an objManager, report IsFixed and are not full are
	/// eligible. Returns null when none qualify.
	/// </summary>
	public static ChurchHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }
        ChurchHouse[] choices = decoHouses
            .Where(house => house != null &&
                   house.objManager != null &&
                   house.objManager.IsFixed() &&
                   !house.IsAllBusy())
            .ToArray();
        if (choices.Length <= 0)
        {
            return null;
        }
        // The integer Random.Range excludes its maximum, so every eligible index from 0 to Length
        // - 1 is possible.
        return choices[Random.Range(0, choices.Length)];
    }


	/// <summary>
	/// オブジェクトが使われるか
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// キャラクターのローカル位置
		// 親(家のオブジェクト)のローカル位置を引くことでワールド座標に親のコスト分の誤差が出ないようにする
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		if (0 < m_MaxEnteringCount)
		{
			// Y座標も含めた距離
			if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				return null;
			}

			// The place is reserved before the parameters are built.
			m_EnteringCount += 1;

			RoutineParam routineParam = new RoutineParam();

			routineParam.entryPoint = entryPoint;
			routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			routineParam.stayPoint = RevisionTurn(m_StayPoint);

			routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
			routineParam.stayPointReachTime = m_StayPointReachTime;
			routineParam.stayAnimTime = m_StayAnimTime;
			routineParam.minStayCount = m_MinStayCount;
			routineParam.maxStayCount = m_MaxStayCount;

			// changeState is serialized, so the state entered can differ per prefab.
			return CreateParam(changeState, routineParam);
		}

		return null;
	}
	/// <summary>
	/// アニメーションロック状態を切り替える
	/// </summary>
	/// <param name="isLock">切り替える状態</param>
	public void RequestLockAnimation(bool isLock)
	{
		// Calls must pair true with false. Animation stays locked while the count is above zero.
		if (isLock)
		{
			++m_LockRequestCount;
		}
		else
		{
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// ドアを開ける
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);

		// Counts open requests so the door stays open while any remain.
		++m_OpenDoorRequestCount;
	}

	/// <summary>
	/// ドアを閉める
	/// </summary>
	public void CloseDoor()
	{
		--m_OpenDoorRequestCount;
		// Two opens followed by one close leave the count at 1, so the door stays open until the
		// second close.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	/// <summary>
	/// ドアをリセットする（使われてる状態にあっていなくても強制的に閉める）
	/// </summary>
	public void ResetDoor()
	{
		// ドアを開いた回数をリセット
		m_OpenDoorRequestCount = 0;

		// ドアの状態をもとの状態にする
		m_CloseDoorObject.SetActive(true);
		// Forces the closed look and zeroes the count regardless of outstanding requests.
		m_OpenDoorObject.SetActive(false);
	}

	/// <summary>
	/// 家の光を変更
	/// </summary>
	public void SetLight(bool lightOn)
	{
		// 部屋からでる時にfalseが入ったら電気を消す
		if (lightOn)
		{
			// True always lights the church. False only turns the light off when the entering
			// count is 0, which is why Finish calls it after decrementing.
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		else if(!lightOn && m_EnteringCount == 0)
		{
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}
	}

	/// <summary>
	/// 退場出来るか
	/// </summary>
	public bool CanExitRoom()
	{
		// 連続で出たり消えたりを防ぐ
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			// The time is recorded only on success. With a 1.0 interval and a last exit at 10.0, a
			// call at 10.5 fails and a call at 11.2 succeeds and records 11.2.
			m_LastExitTime = Time.time;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 家をタップした時のアニメーション
	/// </summary>
	public void PlayTapAnimation()
	{
		// アニメーション中、アニメーションロック中は前の処理を優先する
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}

		// When both tap clips exist, the second Play takes over from the first.
		if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
		
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// あそび中のアニメーションをランダムに再生する
	/// </summary>
	public void PlayAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		// The integer Random.Range excludes its maximum, so with 4 clips this picks 0 to 2 and
		// plays "DecoHouse0" to "DecoHouse2".
		int ran = Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
		GetComponent<Animation>().Play("DecoHouse"+ran);
	}

	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	/// <returns>アニメーション中かどうか</returns>
	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーションでロックされているかどうか
	/// </summary>
	/// <returns>ロックされているか</returns>
	private bool IsLockingAnimation()
	{
		// Locked while more lock requests than releases have been made.
		return m_LockRequestCount > 0;
	}

	/// <summary>
	/// ルーチンに渡すパラメーター
	/// </summary>
	public class RoutineParam
	{
		// 入場点
		public Vector3 entryPoint;
		// しきい点
		public Vector3 thresholdPoint;
		// あそぶ点
		public Vector3 stayPoint;

		// しきい点に到着するまでかかる時間
		public float thresholdPointReachTime;
		// 遊ぶ点へ到着するまでかかる時間
		public float stayPointReachTime;
		// 遊んでる時間のアニメーション開始からストップするまでにかかる時間
		public float stayAnimTime;

		// あそぶ時の最小人数
		public int minStayCount;
		// あそぶ時の最大人数
		public int maxStayCount;
	}
}
