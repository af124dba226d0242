/*
 * Runs a castle decoration that characters either enter, through slots 0 and 1, or ride, through
 * slots 2 and 3. Each slot is one bit in m_UseMask: IsUsable claims a slot, and Finish releases it
 * and also lowers m_EnteringCount for entering slots. Lights and smoke are turned off only once
 * that count reaches zero, and ResetDoor forces them off. Every live instance is kept in a static
 * list, filled in Awake and emptied in OnDestroy, which GetRandomDecoHouse filters. The door
 * coroutines share m_OpenDoorRequestCount, so the door closes only when every open has been
 * matched by a close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 和風のお城デコパーツマネージャ
/// </summary>
public class JapaneseCastle : DecopartsManager
{
	/// <summary>入室出来る最大人数</summary>
	static readonly int MAX_ENTERING_COUNT = 2;

	/// <summary>多重ヶ幅の最大人数</summary>
	static readonly int MAX_RIDE_COUNT = 2;

	/// <summary>行動フラグを立てられる最大数</summary>
	static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;

	/// <summary>生成されているデコハウスのリスト</summary>
	private static List<JapaneseCastle> decoHouses = new List<JapaneseCastle>();

	/// <summary>ドアアニメーション名</summary>
	private readonly string DOOR_ANIME_NAME = "_door";
	/// <summary>ドアを開けるアニメーション名</summary>
	private readonly string DOOR_OPEN = "_open";
	/// <summary>ドアを閉めるアニメーション名</summary>
	private readonly string DOOR_CLOSE = "_close";
	/// <summary>反転時のアニメーション名</summary>
	private readonly string DOOR_TURN = "___turn";

	/// <summary>入室出来る情報</summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;

	/// <summary>入室が入ってくるポイント等の情報</summary>
	[SerializeField]
	private EnteringParams m_EnteringParams;

	/// <summary>乗車のポイント等の情報</summary>
	[SerializeField]
	private RideParams m_RideParams;

	/// <summary>ドアを閉めている状態オブジェクト</summary>
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;

	/// <summary>ドアを開けている状態オブジェクト</summary>
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	/// <summary>ライトのオンオブジェクト</summary>
	[SerializeField]
	private List<GameObject> m_LightOnObjects;

	/// <summary>ライトのオフオブジェクト</summary>
	[SerializeField]
	private List<GameObject> m_LightOffObjects;

	/// <summary>煙オブジェクトのリスト</summary>
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;

	/// <summary>ドアを開ける・ドアを閉めるアニメクラス</summary>
	[SerializeField]
	private Animation m_OpenDoorAnimation;

	/// <summary>ドアを開ける、ドアを閉める実行回数管理</summary>
	private int m_OpenDoorRequestCount;
	/// <summary>入室してる回数管理</summary>
	private int m_EnteringCount;

	/// <summary>外に出る間隔</summary>
	[SerializeField]
	private float m_ExitRoomInterval = 1f;
	/// <summary>最後に外に出たタイミング</summary>
	private float m_LastExitTime;

	/// <summary>アニメーション中管理</summary>
	private int m_LockRequestCount = 0;

	/// <summary>内部から使用している設備管理用ビットマスク</summary>
	private int m_UseMask;

	/// <summary>動作の種類</summary>
	public enum ActionType
	{
		/// <summary>乗車動作</summary>
		RIDE,
		/// <summary>入室動作</summary>
		ENTERING,
	}

	/// <summary>入室動作のパラメータクラス</summary>
	[Serializable]
	public class EnteringParams
	{
		/// <summary>キャラクターが足るいて入ってくる足ついたかわからない位置情報</summary>
		public Vector3 m_ThresholdPoint;
		/// <summary>キャラクターが滞在する位置</summary>
		public Vector3 m_StayPoint;
		/// <summary>滞在する数</summary>
		public int m_MinStayCount = 3;
		/// <summary>滞在する数</summary>
		public int m_MaxStayCount = 5;
		/// <summary>ドアを開けるとき、歩くとき、ドアを閉めるとき、の歩くとき過ぎるまでの待機時間</summary>
		public float stayAnimTime = 0.8f;
	}

	/// <summary>
	/// 乗車のパラメータクラス
	/// </summary>
	[Serializable]
	public class RideParams
	{
		/// <summary>着陸ポイントリスト</summary>
		public List<Vector3> m_LandingPoints;

		/// <summary>寝るポイントリスト</summary>
		public List<Vector3> m_SleepPoints;

		/// <summary>最小滞在時間</summary>
		public int m_MinSleepSec = 10;

		/// <summary>最大滞在時間</summary>
		public int m_MaxSleepSec = 30;
	}

	/// <summary>行動パフォーマンス管理クラス</summary>
	public class RoutineParam
	{
		/// <summary>動作の種類</summary>
		public ActionType actionType;

		/// <summary>使用フラグ</summary>
		public int useMask;

		/// <summary>動作地点</summary>
		public Vector3 entryPoint;

		/// <summary>乗車している描写体になるかの判定をする足がついたどうか判定する位置</summary>
		public Vector3 thresholdPoint;

		/// <summary>滞在ポイント</summary>
		public Vector3 stayPoint;

		/// <summary>滞在する数</summary>
		public int minStayCount;

		/// <summary>滞在する数</summary>
		public int maxStayCount;

		/// <summary>ドアを開ける、歩く、ドアを閉じる、の歩く待機アニメーションの保持時間</summary>
		public float stayAnimTime;

		/// <summary>着陸地点</summary>
		public Vector3 landingPoint;

		/// <summary>寝るポイント</summary>
		public Vector3 sleepPoint;

		/// <summary>乗車最小秒数</summary>
		public int minSleepSec = 10;

		/// <summary>乗車最大秒数</summary>
		public int maxSleepSec = 30;
	}

///--------------------------------------------------------------------------------///
///--------------------- メンバ変数、メソッドのあるクラスはここまで ---------------------///
///--------------------------------------------------------------------------------///

	/// <summary>登場する地点を返す</summary>
	/// <returns>絶対位置の、登場地点</returns>
	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints.ToArray()); }

	/// <summary>使用中かどうか</summary>
	/// <returns>true=使用中</returns>
	public override bool IsBusy() { return m_UseMask != 0; }

	/// <summary>複数体用意出来る余地が、全て埋まっているかどうか</summary>
	/// <returns>true=全て埋まっている</returns>
	public override bool IsAllBusy()
	{
		// One bit per entry point: four entry points give 15 (binary 1111), and the castle is full
		// only when all four are set.
		int allIndex = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & allIndex) == allIndex;
	}

	/// <summary>特定の開始位置が使用中かどうか</summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Tests one slot bit, e.g. index 3 tests mask 8.
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	/// <summary>
	/// アニメーションが動作しているかどうか
	///		物置終わるのは動作が終了してからのため動作間では使用中になっちゃいけないので、
	///		ここを一致する
	/// </summary>
	/// <returns>true=動作中</returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 物を置く動作が終了したので、ブロックの取得を解除する
	/// </summary>
	/// <param name="useMask">1=解除</param>
	public void Finish(int useMask)
	{
		// Clears only the bits passed in, which should be the useMask that IsUsable handed out.
		m_UseMask &= ~useMask;
		// Decrements only for an entering slot, since IsUsable counts entering slots alone.
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
		{
			m_EnteringCount--;
		}

		// SetLight(false) and SetSmog(false) act only when m_EnteringCount is zero, so while
		// someone is still inside the lights and smoke stay on.
		SetLight(false);
		SetSmog(false);
	}

	/// <summary>初期化処理</summary>
	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;
		// Registers the instance so that GetRandomDecoHouse can find it.
		decoHouses.Add(this);
	}

	/// <summary>廃棄されるときの処理</summary>
	private void OnDestroy()
	{
		// Removing the instance here keeps destroyed castles out of the static list.
		decoHouses.Remove(this);
	}

	/// <summary>デコハウスインスタンスを１個取得</summary>
	/// <returns></returns>
	public static JapaneseCastle GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		JapaneseCastle[] a = decoHouses.Where(house =>
			{
				// Unity's overloaded == also treats destroyed objects as null, so instances that
				// are already gone are filtered out.
				if (house == null || house.objManager == null)
				{
					return false;
				}

				// 固定状態かつ、使用中でないもののみ使用可能
				return ((house.objManager.IsFixed()) && (!house.IsAllBusy()));
			}
		).ToArray();

		// Null when no castle is fixed and has a free slot.
		if (a.Length <= 0)
		{
			return null;
		}

		// 複数ある場合はランダムで返す処理
		return a[UnityEngine.Random.Range(0, a.Length)];
	}

	/// <summary>入室・乗車出来るかどうか調べます</summary>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		// Returns early when every slot bit is set.
		if (IsAllBusy())
		{
			return null;
		}

		// キャラクターと椅子の距離を確認します。
		Vector3 diff = chara.transform.localPosition - transform.localPosition;

		// 今回のケースでは「MAX_ACTION_COUNT」が多重ヶ幅の最大数と入室の最大数
		for (int i = 0; i < MAX_ACTION_COUNT; i++)
		{
			// 使用中なら処理しない
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			// The loop reads m_EntryPoints[i] for i up to 3, so the list needs at least four
			// entries.
			Vector3 enterPoint = RevisionTurn(m_EntryPoints[i]);

			if ((enterPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			// 使用前の処理を終えたので、使用中とします。
			var param = new RoutineParam();
			// The stored entry point goes through TransformPoint, unlike the RevisionTurn value
			// used for the distance test above.
			param.entryPoint = TransformPoint(m_EntryPoints[i]);

			switch (i)
			{
			case 0:
			case 1:
				// Counting occupants lets SetLight and SetSmog leave the effects on while anyone
				// is inside.
				m_EnteringCount++;
				param.actionType = ActionType.ENTERING;
				param.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
				param.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
				param.stayAnimTime = m_EnteringParams.stayAnimTime;
				param.minStayCount = m_EnteringParams.m_MinStayCount;
				param.maxStayCount = m_EnteringParams.m_MaxStayCount;
				break;

			case 2:
			case 3:
				param.actionType = ActionType.RIDE;
				// Subtracting MAX_ENTERING_COUNT maps slots 2 and 3 to ride entries 0 and 1.
				param.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
				param.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
				param.minSleepSec = m_RideParams.m_MinSleepSec;
				param.maxSleepSec = m_RideParams.m_MaxSleepSec;
				break;
			}

			// The slot's bit, e.g. slot 3 gives 8; it is stored in the param so that Finish can
			// release it.
			param.useMask = 1 << i;
			m_UseMask |= param.useMask; // フラグを立てます。
			return CreateParam(CharacterState.Decoparts_JapaneseCastle, param);
		}
		return null;
	}

	/// <summary>アニメーションの手動ロック管理</summary>
	/// <param name="isLock">true=ロック / false=解除</param>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			// Locks nest: each true must be matched by a false before IsLockingAnimation turns
			// false again.
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>デコハウスのドア初期化（長時間アニメ再生後からスタートすると、またドアを開けるアニメ再生しちゃうのでそれを防ぐため）</summary>
	public void ResetDoor()
	{
		// Clearing the count means the next open request plays the clip again instead of waiting
		// for closes left over from earlier requests.
		m_OpenDoorRequestCount = 0;
		m_OpenDoorAnimation.Stop();
		// Puts the door back at its rest position after the stopped clip.
		m_OpenDoorAnimation.transform.localPosition = Vector3.zero;

		SetLightForce(false);
		SetSmogForce(false);
	}

	/// <summary>ライトを設定する</summary>
	/// <param name="isEnable"></param>
	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			// Turning on always happens, whatever the occupant count.
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if (!isEnable && m_EnteringCount == 0)
		{
			// Turning off waits until the last occupant has left.
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	/// <summary>ライトを強制的に設定する</summary>
	/// <param name="isEnable"></param>
	private void SetLightForce(bool isEnable)
	{
		// Ignores m_EnteringCount, so ResetDoor can force the lights off.
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	/// <summary>煙を表示・非表示する</summary>
	/// <param name="isEnable"></param>
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			if (isEnable)
			{
				// Emission starts at once on request.
				smoke.emit = true;
			}
			else if (!isEnable && m_EnteringCount == 0)
			{
				// Emission stops only when nobody is inside.
				smoke.emit = false;
			}
		});
	}

	/// <summary>煙を強制的に設定する</summary>
	/// <param name="isEnable"></param>
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
	}

	/// <summary>外に出られるかどうか調べます</summary>
	/// <returns></returns>
	public bool CanExitRoom()
	{
		// Rate-limits exits, e.g. interval 1 and last exit at 5.0: a call at 5.6 returns false,
		// and one at 6.1 returns true and moves the mark to 6.1.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>タップモーションを再生する</summary>
	public void PlayTapAnimation()
	{
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			// Each tap clip is played only if the Animation component has it.
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>クリップをランダムで再生します</summary>
	public void PlayAnimation()
	{
		if (this.IsAnimating() == false && IsLockingAnimation() == false)
		{
			// 再生するアニメーションを決めます。
			int index = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
			// Range with ints excludes its upper bound: with four clips, Range(0, 3) gives 0, 1 or
			// 2, so DecoHouse0 to DecoHouse2.
			this.GetComponent<Animation>().Play("DecoHouse" + index);
		}
	}

	/// <summary>ドアを開けるアニメ</summary>
	/// <returns></returns>
	public IEnumerator PlayOpenDoorAnimation()
	{
		// アニメーション名作成
		string doorAnimationName = transform.name + DOOR_OPEN + DOOR_ANIME_NAME;
		// E.g. a transform named "Castle" that is turned plays "Castle_open_door___turn".
		if (objManager.HasTurned)
		{
			doorAnimationName += DOOR_TURN;
		}

		// Every caller adds to the count, so each later close is matched; a caller arriving
		// while the clip is already playing just waits.
		++m_OpenDoorRequestCount;

		// ドア開けアニメ再生
		if (m_OpenDoorAnimation.isPlaying == false)
		{
			// アニメーションリクエスト回数プラス
			m_OpenDoorAnimation.Play(doorAnimationName);
			// Waits one frame after Play before the IsPlaying loop below checks the clip.
			yield return null;
		}

		// ドアあけアニメが終わるまでWait
		while (m_OpenDoorAnimation.IsPlaying(doorAnimationName))
		{
			// Yields each frame until the open clip has finished.
			yield return null;
		}

		yield return null;
	}

	/// <summary>ドアを閉じるアニメ</summary>
	/// <returns></returns>
	public IEnumerator PlayCloseDoorAnimation()
	{
		// アニメーションリクエスト回数マイナス
		--m_OpenDoorRequestCount;

		// アニメーションリクエストが0になってるときにドアを閉める処理を行う
		if (m_OpenDoorRequestCount == 0)
		{
			// アニメーション名作成
			string doorAnimationName = transform.name + DOOR_CLOSE + DOOR_ANIME_NAME;

			// A turned castle uses the mirrored close clip.
			if (objManager.HasTurned)
			{
				doorAnimationName += DOOR_TURN;
			}

			// ドア閉めアニメ再生
			if (m_OpenDoorAnimation.isPlaying == false)
			{
				// If any clip is still playing, this close is skipped even though the count has
				// reached zero.
				m_OpenDoorAnimation.Play(doorAnimationName);
				yield return null;
			}
		}
		// Every path yields at least once, so callers always wait one frame.
		yield return null;
	}

	/// <summary>アニメーションが再生中かどうかチェック</summary>
	public bool IsAnimating()
	{
		// Checks the castle's own Animation component, not the door's.
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>アニメーションロック中かどうか</summary>
	/// <returns></returns>
	private bool IsLockingAnimation()
	{
		// True while any RequestLockAnimation(true) has not been matched by a false.
		return m_LockRequestCount > 0;
	}
}
