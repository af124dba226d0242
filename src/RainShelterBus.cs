using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 雨宿りバス 小屋部品.
/// </summary>
public class RainShelterBus : DecopartsManager
{
	// 別アニメーションの滞在可能制限人数.
	private static int MAX_SITTING_COUNT = 5;
	private static int MAX_ENTERING_COUNT = 1;
	private static int MAX_RIDING_COUNT = 0;

	// 最大アニメーション数.
	private static int MAX_ACTION_COUNT = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	/// <summary>
	/// 入室口 - Xから入室.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;

	/// <summary>
	/// 雨線.
	/// </summary>
	[SerializeField]
	private GameObject m_RainLine;

	/// <summary>
	/// 雨線発射口.
	/// </summary>
	[SerializeField]
	private List<Transform> m_RainLinePoints;

	/// <summary>
	/// 雨しずく.
	/// </summary>
	[SerializeField]
	private GameObject m_RainDrop;

	/// <summary>
	/// 雨しずく発生地点.
	/// </summary>
	[SerializeField]
	private List<Transform> m_RainDropPoints;

	/// <summary>
	/// 出室の待機時間.
	/// </summary>
	[SerializeField]
	private float m_ExitRoomInterval = 1f;

	[SerializeField]
	private List<Sitting> m_SittingParam;

	[SerializeField]
	private Entering m_EnteringParam;

	/// <summary>
	/// ドアが閉まっている時に表示されるオブジェクト.
	/// このオブジェクトに対してFBXでドア開く時のアニメーションを付与.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;

	/// <summary>
	/// ドアが開いている時に表示されるオブジェクト.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	/// <summary>
	/// 照明が付いている時に表示されるオブジェクト.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_LightOnObjects;

	/// <summary>
	/// 照明が消えている時に表示されるオブジェクト.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_LightOffObjects;

	/// <summary>
	/// 煙が出ている時に表示されるパーティクル.
	/// </summary>
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;

	/// <summary>
	/// 窓が閉まっているときに表示されるオブジェクト.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_CloseWindowObjects;

	/// <summary>
	/// 窓が開いている時に表示されるオブジェクト.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;

	/// <summary>
	/// 作成している雨しずくの最小待機時間.
	/// </summary>
	[SerializeField]
	private float m_MinRainDropInterval = 0.5f;

	/// <summary>
	/// 作成している雨しずくの最大待機時間.
	/// </summary>
	[SerializeField]
	private float m_MaxRainDropInterval = 1.5f;

	/// <summary>
	/// 待機時間.
	/// </summary>
	[SerializeField]
	private float m_RainDropInterval = 1.5f;

	/// <summary>
	/// ドアアニメーションのリクエストカウント.
	/// </summary>
	private int m_OpenDoorRequestCount;

	/// <summary>
	/// 入室人数.
	/// </summary>
	private int m_EnteringCount;

	/// <summary>
	/// アニメーション制御リクエストカウント.
	/// </summary>
	private int m_LockRequestCount;

	/// <summary>
	/// 最後に出室した時間.
	/// </summary>
	private float m_LastExitTime;

	private float m_NextRainDropTime;

	/// <summary>
	/// 利用中フラグ.
	/// </summary>
	private int m_UseMask;

	/// <summary>
	/// 雨しずくスプライトアニメーション.
	/// </summary>
	[SerializeField]
	private List<exSpriteAnimation> m_RainDropAnimation;

	public enum ActionType
	{
		RIDE,
		SIT,
		ENTERING
	}

	/// <summary>
	/// 座るための位置情報.
	/// </summary>
	[System.Serializable]
	public class Sitting : System.ICloneable
	{
		// 入室地点から座る地点まで移動する境界地点.
		public Vector3 thresholdPoint;

		// 座る地点.
		public Vector3 sitPoint;

		// 近くに窓がある場合の窓まで移動する地点（詳細.-詳細_窓用座りアニメーション_を参照）.
		public Vector3 windowFromPoint;

		// 近くに窓がある場合の窓まで移動する境界地点（詳細.-詳細_窓用座りアニメーション_を参照）.
		public Vector3 windowThresholdPoint;

		// 近くに窓がある場合の窓まで移動する経由点（詳細.-詳細_窓用座りアニメーション_を参照）.
		public Vector3 windowToPoint;

		// 座り終わったときの地点.
		public Vector3 standPoint;

		// アニメーションの途中で立ち上がる可能性から決まる乱数.
		public float standRate;

		// 座るアニメーションが開始する時間の乱数
		public float sitStartTiming;

		// 表示時間の最小値.
		public int minViewSec = 10;

		// 表示時間の最大値.
		public int maxViewSec = 30;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 入室のための位置情報.
	/// </summary>
	[System.Serializable]
	public class Entering : System.ICloneable
	{
		// 入室時の地点.
		public Vector3 thresholdPoint;

		// 入室して窓を開ける地点.
		public Vector3 stayPoint;

		// 入室して座る地点.
		public Vector3 sitPoint;

		// 入室して座るまでの時間の最小値.
		public int minStaySec = 3;

		// 入室して座るまでの時間の最大値.
		public int maxStaySec = 5;

		// 入室して座るまでの時間から出室までの時間.
		public float sitTime = 0.1f;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 小屋部品の雨宿りバスを使うためのパラメータ.
	/// </summary>
	public class RoutineParam
	{
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public Sitting sittingParams;
		public Entering enteringParams;
		public float minRainDropInterval;
		public float maxRainDropInterval;
	}

	/// <summary>
	/// This registry of all live shelters is shared across instances. It is filled in Awake and
	/// emptied in OnDestroy.
	/// </summary>
	private static List<RainShelterBus> decoHouses = new List<RainShelterBus>();

	/// <summary>
	/// 雨宿りバスの入り口.
	/// </summary>
	/// <returns>入り口の配列.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(this.m_EntryPoints.ToArray());
	}

	/// <summary>
	/// 雨宿りバスを利用しているか.
	/// </summary>
	/// <returns>利用中ならtrue.</returns>
	public override bool IsBusy()
	{
		return this.m_UseMask != 0;
	}

	/// <summary>
	/// このギミックが全て利用中か調査
	/// </summary>
	/// <returns>全て利用中ならTrue</returns>
	public override bool IsAllBusy()
	{
		// Each entrance owns one bit of m_UseMask, so with 3 entrances fullMask is 0b111 = 7. The
		// shelter is all busy only when every entrance bit is set. Bits beyond the entrance count
		// are ignored.
		int fullMask = (1 << this.m_EntryPoints.Count) - 1;
		return (this.m_UseMask & fullMask) == fullMask;
	}

	/// <summary>
	/// 雨宿りバスの入口を利用しているかチェック.
	/// </summary>
	/// <param name="entryPointIndex">入り口.</param>
	/// <returns>利用中ならtrue.</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (this.m_UseMask & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// 雨宿りバス内でアニメーション中か.
	/// </summary>
	/// <returns>アニメーション中ならtrue.</returns>
	public override bool IsPlayingAnimation()
	{
		// Counts as animating only when every entrance is occupied.
		return this.IsAllBusy();
	}

	/// <summary>
	/// Finishes the decoparts.
	/// </summary>
	/// <param name="useMask">使用したマスク.</param>
	public void Finish(int useMask)
	{
		// Only the bits passed in are cleared, so other residents keep their entrances. Pass the
		// same useMask that IsUsable handed out.
		this.m_UseMask &= ~useMask;
		// Light and smoke below only switch off once this count reaches zero, so it must be
		// decremented before SetLight and SetSmog are called.
		--this.m_EnteringCount;

		// ライトとスモークを制御する
		this.SetLight(false);
		this.SetSmog(false);

		// Rain drops stop only when the last entrance is released.
		if (this.m_UseMask == 0) {
			this.StopRainDropAnimation();	// 雨雫を止める
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		this.m_UseMask = 0;
		this.m_EnteringCount = 0;

		// base.Awake runs first, then the counters are reset, and only then does the shelter
		// become visible to GetRandomDecoHouse.
		decoHouses.Add(this);
	}

	/// <summary>
	/// 更新関数.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (this.m_UseMask > 0 && Time.time >= this.m_NextRainDropTime)
		{
			// While any entrance is in use, a new CreateRainDrop coroutine starts at most once per
			// m_RainDropInterval, and each one waits m_RainDropInterval before spawning.
			this.m_NextRainDropTime = Time.time + this.m_RainDropInterval;
			this.StartCoroutine(this.CreateRainDrop());
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// 雨宿りバスをランダムで取得.
	/// </summary>
	/// <returns>雨宿りバス </returns>
	public static RainShelterBus GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		RainShelterBus[] list = decoHouses.Where(
			house =>
			{
				if (house == null)
				{
					return false;
				}

				if (house.objManager == null)
				{
					return false;
				}

				// Only shelters whose placement is fixed are offered to residents.
				if (!house.objManager.IsFixed())
				{
					return false;
				}

				return !house.IsAllBusy();
			}).ToArray();

		if (list.Length <= 0)
		{
			return null;
		}

		// The result is chosen uniformly among placed shelters that still have a free entrance.
		return list[Random.Range(0, list.Length)];
	}

	/// <summary>
	/// デコパーツ利用判定
	/// </summary>
	/// <param name="chara">一般市民</param>
	/// <returns>デコパーツで利用するためのパラメータ.</returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (this.IsAllBusy())
		{
			return null;
		}

		// Both positions are local to the shared parent, so this gives the resident's offset from
		// the shelter before the distance check.
		Vector3 localEntry = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < this.m_EntryPoints.Count; ++i)
		{
			if (this.IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 entryPoint = this.RevisionTurn(this.m_EntryPoints[i]);

			// Squared distances are compared to avoid a square root. Entrances farther than the
			// limit are skipped, and the next free one is tried.
			if ((entryPoint - localEntry).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			// The bit is claimed here, before the resident actually walks in. This keeps a second
			// resident from taking the same entrance; Finish must later clear it.
			param.useMask = 1 << i;		// 何番目かを指定するためのマスクを生成（１，２，４，８，１６…）
			param.entryPoint = this.TransformPoint(this.m_EntryPoints[i]);
			param.minRainDropInterval = this.m_MinRainDropInterval;
			param.maxRainDropInterval = this.m_MaxRainDropInterval;
			param.actionType = ActionType.SIT;
			// A clone is made so that the world-space conversion below does not overwrite the
			// serialized local points. m_SittingParam needs one entry per entry point.
			param.sittingParams = (Sitting)this.m_SittingParam[i].Clone();
			// Only the threshold, sit and stand points are converted. The window points are left
			// in local space.
			param.sittingParams.thresholdPoint = this.TransformPoint(param.sittingParams.thresholdPoint);
			param.sittingParams.sitPoint = this.TransformPoint(param.sittingParams.sitPoint);
			param.sittingParams.standPoint = this.TransformPoint(param.sittingParams.standPoint);
			this.m_UseMask |= param.useMask;
			++this.m_EnteringCount;
			return this.CreateParam(CharacterState.Decoparts_RainShelterBus, param);
		}
		return null;
	}

	/// <summary>
	/// アニメーションが可能か
	/// </summary>
	/// <returns>可能ならTrue</returns>
	public override bool IsAnimationEnable()
	{
		// Idle animations are allowed only while no entrance is in use.
		return !this.IsBusy();
	}

	/// <summary>
	/// アニメーション制御をリクエストする.
	/// </summary>
	/// <param name="isLock">アニメーション制御するかどうか. </param>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			// Lock requests are counted, so each lock needs a matching unlock. Animations resume
			// only when the count returns to zero.
			++this.m_LockRequestCount;
		}
		else
		{
			--this.m_LockRequestCount;
		}
	}

	/// <summary>
	/// ドアを開ける.
	/// </summary>
	public void OpenDoor()
	{
		this.m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		this.m_OpenDoorObjects.ForEach(o => o.SetActive(true));	
		++this.m_OpenDoorRequestCount;
	}

	/// <summary>
	/// ドアを閉じる.
	/// </summary>
	public void CloseDoor()
	{
		// Each OpenDoor call is matched by one CloseDoor. The door shows closed again only when
		// the last open request is released.
		--this.m_OpenDoorRequestCount;

		if (this.m_OpenDoorRequestCount == 0)
		{
			this.m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			this.m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// ドアをリセット.
	/// </summary>
	/// <remarks>
	/// ギミックレストのタイミングでドアを閉める処理が呼ばれない場合がある.
	/// </remarks>
	public void ResetDoor()
	{
		// The counter is cleared and the closed state is forced when CloseDoor calls were skipped.
		// The forced light and smoke variants ignore m_EnteringCount.
		this.m_OpenDoorRequestCount = 0;
		this.m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		this.m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		this.SetLightForce(false);
		this.SetSmogForce(false);
	}

	/// <summary>
	/// 窓を開ける.
	/// </summary>
	public void OpenWindow()
	{
		this.m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		this.m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	/// <summary>
	/// 窓を閉める.
	/// </summary>
	public void CloseWindow()
	{
		this.m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		this.m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	/// <summary>
	/// Sets the light.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			this.m_LightOnObjects.ForEach(o => o.SetActive(true));
			this.m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if (!isEnable && (this.m_EnteringCount == 0))
		{
			this.m_LightOnObjects.ForEach(o => o.SetActive(false));
			this.m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	/// <summary>
	/// Sets the light force.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	private void SetLightForce(bool isEnable)
	{
		this.m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		this.m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	/// <summary>
	/// Sets the smog.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	public void SetSmog(bool isEnable)
	{
		this.m_SmokeParticles.ForEach(smoke =>
		{
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if (!isEnable && (this.m_EnteringCount == 0))
			{
				smoke.emit = false;
			}
		});
	}

	/// <summary>
	/// Sets the smog force.
	/// </summary>
	/// <param name="isEnable">If set to <c>true</c> is enable.</param>
	private void SetSmogForce(bool isEnable)
	{
		this.m_SmokeParticles.ForEach(smoke =>
		{
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// 入室してから出室するまでの間隔（XFZFなどによって、座りアニメーション中に出室関数が呼ばれてしまうため）.
	/// </summary>
	/// <returns><c>true</c>, if exit room was caned, <c>false</c> otherwise.</returns>
	public bool CanExitRoom()
	{
		// This is a throttle shared across all residents. A true result also restarts the
		// interval, so two exit calls within m_ExitRoomInterval seconds let only the first one
		// through.
		if (Time.time - this.m_LastExitTime > this.m_ExitRoomInterval)
		{
			this.m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// タップアニメーションの実行.
	/// </summary>
	public void PlayTapAnimation()
	{
		// 再生中で無ければアニメーションする
		if (this.IsAnimating() == false && this.IsLockingAnimation() == false)
		{
			// When both tap clips exist, the second Play call replaces the first, so only
			// DecopartsTap2 is heard.
			if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap");
			}
			if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>
	/// アニメーションの実行.
	/// </summary>
	public void PlayAnimation()
	{
		// 再生中で無ければアニメーションする
		if (this.IsAnimating() == false && this.IsLockingAnimation() == false)
		{
			// The int overload of Random.Range excludes its upper bound. With 4 clips, animType is
			// 0 to 2, so clips are expected to be named DecoHouse0 onward, with one clip left out
			// of the pick.
			int animType = Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
			this.GetComponent<Animation>().Play("DecoHouse" + animType);
		}
	}

	/// <summary>
	/// 雨雫の雨しずくアニメーションの実行.
	/// </summary>
	public void PlayRainDropAnimation()
	{
		if (this.m_RainDropAnimation != null)
		{
			foreach (exSpriteAnimation animation in this.m_RainDropAnimation)
			{
				animation.gameObject.SetActive(true);
				animation.Play(animation.defaultAnimation.name);
			}
		}
	}

	/// <summary>
	/// 雨雫の雨しずくアニメーションの停止.
	/// </summary>
	public void StopRainDropAnimation()
	{
		if (this.m_RainDropAnimation != null)
		{
			foreach (exSpriteAnimation animation in this.m_RainDropAnimation)
			{
				animation.Stop();
				animation.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 雨しずくの生成.
	/// </summary>
	/// <returns>The rain drop.</returns>
	public IEnumerator CreateRainDrop()
	{
		yield return new WaitForSeconds(this.m_RainDropInterval);

		// The same index picks both the rain line point and the drop point. m_RainLinePoints must
		// therefore hold at least as many entries as m_RainDropPoints, or the line lookup goes out
		// of range.
		int randomId = Random.Range(0, this.m_RainDropPoints.Count);

		GameObject rainline = Instantiate(this.m_RainLine);
		rainline.transform.parent = this.transform;
		rainline.transform.localPosition = this.m_RainLinePoints[randomId].transform.localPosition;

		GameObject raindrop = Instantiate(this.m_RainDrop);
		raindrop.transform.parent = this.transform;
		raindrop.transform.localPosition = this.m_RainDropPoints[randomId].transform.localPosition;

		// The coroutine stays alive until the spawned rain line object is destroyed elsewhere.
		// Stopping this loop early does not remove the line or the drop.
		while (rainline != null)
		{
			yield return null;
		}
	}

	/// <summary>
	/// アニメーションが再生中かどうかのチェック
	/// </summary>
	/// <returns><c>true</c>, if animating was ised, <c>false</c> otherwise.</returns>
	public bool IsAnimating()
	{
		return this.GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーション制御中かどうか.
	/// </summary>
	/// <returns><c>true</c>, if locking animation was ised, <c>false</c> otherwise.</returns>
	private bool IsLockingAnimation()
	{
		return this.m_LockRequestCount > 0;
	}
}
