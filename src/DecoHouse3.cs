/*
 * Runs a decoration house that pets can enter. IsUsable reserves one of a limited number of slots
 * when a character stands near the rotated entry point, and hands back a RoutineParam of points
 * and timings; Finish releases the slot. The entering count drives the window lights, the light
 * objects and the particles. OpenDoor and CloseDoor keep a separate request count, so the door
 * closes only after the last opener, and each CloseDoor starts the random animation and smoke
 * coroutines. Each instance registers itself in a static list in Awake, which lets
 * GetRandomDecoHouse pick a fixed house with a free slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 煙突とランタンを持っているデコパーツ
/// </summary>
public class DecoHouse3 : DecopartsManager
{
	/// <summary>JoyPetが正面入口から入ったときの座標</summary>
	[SerializeField]protected Vector3 m_EntryPoint;
	/// <summary>ドアを通過している状態の座標</summary>
	[SerializeField]protected Vector3 m_ThresholdPoint;
	/// <summary>入った時に一時的に滞在する状態の座標</summary>
	[SerializeField]protected Vector3 m_StayPoint;
	/// <summary>ドアを閉じているオブジェクト</summary>
	[SerializeField]protected GameObject m_CloseDoorObject;
	/// <summary>ドアを開いているオブジェクト</summary>
	[SerializeField]protected GameObject m_OpenDoorObject;
	/// <summary>灯りの窓オブジェクト</summary>
	[SerializeField]protected GameObject m_LightUpWindow;
	/// <summary>灯りの消えた窓オブジェクト</summary>
	[SerializeField]protected GameObject m_LightDownWindow;
	/// <summary>定期的に再生されるアニメーションの配列</summary>
	[SerializeField]protected Animation[] m_AnimationList;

	// 入る状態の秒数
	[SerializeField] protected float m_ThresholdPointReachTime = 0.8f;
	// 入ってすぐに居る状態の秒数
	[SerializeField] protected float m_StayPointReachTime = 0.8f;
	// 入ってすぐに居る状態のアニメーション再生秒数
	[SerializeField] protected float m_StayAnimTime = 0.8f;
	// 他の人が入ってきてくれるかもしれない回数
	[SerializeField]protected int m_MaxEnteringCount = 2;
	// 内部で居る最小回数（アニメーション行動間隔回数）
	[SerializeField]protected int m_MinStayCount = 3;
	// 内部で居る最大回数（アニメーション行動間隔回数）
	[SerializeField]protected int m_MaxStayCount = 5;
	/// <summary>内部からJoyPetが出ていったあとにそのドアからJoyPetが出ることが出来る時間</summary>
	[SerializeField]protected float m_ExitRoomInterval = 1f;
	/// <summary>インタ状態</summary>
	[SerializeField]protected CharacterState changeState = CharacterState.Decoparts_DecoHouse3;
	
	/// <summary>最短間隔秒数</summary>
	[SerializeField]private float m_AnimeMinTime = 4f;
	/// <summary>最長間隔秒数</summary>
	[SerializeField]private float m_AnimeMaxTime = 20f;

	/// <summary>
	/// Pets currently holding a slot. IsUsable raises it and Finish lowers it, and IsAllBusy
	/// compares it with m_MaxEnteringCount. IsBusy, the lights and the particles all depend on it
	/// being above zero.
	/// </summary>
	protected int m_EnteringCount;
	/// <summary>
	/// Nesting count of OpenDoor calls not yet matched by CloseDoor. The closed-door object returns
	/// only when it drops back to zero, and ResetDoor forces it to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>アニメーション停止リクエスト数</summary>
	private int m_LockRequestCount;
	/// <summary>最後に外に出た時間</summary>
	private float m_LastExitTime;

	/// <summary>待機アニメを再生するか</summary>
	[SerializeField]private bool m_isStayAnimation = true;

	/// <summary>ライトコンポーネントオブジェクト</summary>
	[SerializeField]
	private List<GameObject> m_lightObjects= new List<GameObject>();
	/// <summary>パーティクルエフェクト</summary>
	[SerializeField]
	private List<GameObject> m_particles = new List<GameObject>();
	
	/// <summary>煙を追加で再生する確率</summary>
	[SerializeField]private int m_subAnimeProb = 20;
	
	/// <summary>煙を再生するアニメーションの配列</summary>
	[SerializeField]private List<Animation> m_subAnimation = new List<Animation>();

	/// <summary>
	/// Copied unchanged into RoutineParam.isAutoDirection for the entering pet.
	/// </summary>
	[SerializeField]private bool m_isAutoDirection;

	/// <summary>デコハウスのリスト</summary>
	private static List<DecoHouse3> decoHouses = new List<DecoHouse3>();

	/// <summary>
	/// JoyPetに通知するパラメータを書き換えるためのクラス
	/// </summary>
	public class RoutineParam {
		/// <summary>JoyPetが正面入口から入ったときの座標</summary>
		public Vector3 entryPoint ;
		/// <summary>入っている状態の座標</summary>
		public Vector3 thresholdPoint ;
		/// <summary>入った時に居る状態の座標</summary>
		public Vector3 stayPoint ;
		/// <summary>入る状態の秒数</summary>
		public float thresholdPointReachTime ;
		/// <summary>入ってすぐに居る状態の秒数</summary>
		public float stayPointReachTime ;
		/// <summary>内部に居る状態のアニメーション再生秒数</summary>
		public float stayAnimTime ;
		public bool isAutoDirection;
		/// <summary>内部で居る最小回数（アニメーション行動間隔回数）</summary>
		public int minStayCount;
		/// <summary>内部で居る最大回数（アニメーション行動間隔回数）</summary>
		public int maxStayCount;
	}

	/// <summary>
	/// JoyPetが入ったときのパラメータを取得
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		// There is only one entry point, and it goes through RevisionTurn just as in IsUsable, so
		// callers and the distance test see the same point.
		return RevisionTurn(new Vector3[]{ m_EntryPoint });
	}

	/// <summary>
	/// 使用可能かどうか
	/// </summary>
	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}

	/// <summary>
	/// 使用可能かどうか
	/// </summary>
	public override bool IsAllBusy() {
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// The index is ignored because there is a single door; the entry point is free whenever any
	/// slot is free.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	/// <summary>
	/// アニメーションを再生中か
	/// </summary>
	public override bool IsPlayingAnimation() {
		// Reports the house as animating only while every slot is taken, not from any Animation
		// component.
		return IsAllBusy();
	}

	/// <summary>
	/// JoyPetが退出したときに呼ぶメソッド
	/// </summary>
	public void Finish() {
		// Decremented before ToggleLightUp and the particle check, so the last pet leaving turns
		// the lights and particles off.
		m_EnteringCount--;
		ToggleLightUp();

		if (!IsBusy()){
			foreach(var m_obj in m_particles){
				m_obj.SetActive(false);
			}
		}
	}

	protected override void Awake() {
		base.Awake();
		m_EnteringCount = 0;
		// Registers in the static list read by GetRandomDecoHouse; OnDestroy removes the entry
		// again.
		decoHouses.Add(this);
	}

	private void OnDestroy() {
		decoHouses.Remove(this);
	}

	/// <summary>
	/// 空いているデコハウスをランダムに返す
	/// </summary>
	public static DecoHouse3 GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}

		// Entries whose objects were destroyed compare equal to null in Unity and are skipped.
		// Houses without an ObjectManager, not yet fixed, or full are skipped too.
		var decoHousesArray = decoHouses.Where(house => house != null && house.objManager != null && 
			house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();

		if (decoHousesArray.Length > 0){
			// Integer Random.Range excludes its upper bound, so with 3 candidates the index is 0,
			// 1 or 2 with equal chance.
			return decoHousesArray[UnityEngine.Random.Range(0, decoHousesArray.Length)];
		}
		return null;
	}

	/// <summary>
	/// 使用条件を満たしているか
	/// </summary>
	/// <param name="chara">使用しようとしているキャラクター</param>
	/// <returns>
	/// 使用する場合：パラメータ使用できない場合：null
	/// </returns>
	protected override Param IsUsable(Character chara) {
		if(IsAllBusy())
			return null;
		
		// Offset of the character from the house in local space, which is then compared against
		// the rotated entry point.
		var distance = chara.transform.localPosition - transform.localPosition;
		var entryPoint = RevisionTurn(m_EntryPoint);  
		if (0 < m_MaxEnteringCount) {
			// Squared distances avoid a square root. A character farther than the limit from the
			// door is refused without taking a slot.
			if ((entryPoint - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}

			// Checked before the increment, so the particles switch on only for the first pet to
			// enter.
			if (!IsBusy()){
				foreach(var m_obj in m_particles){
					m_obj.SetActive(true);
				}
			}

			// The slot is reserved here, when the parameters are handed out, and stays taken until
			// Finish is called.
			m_EnteringCount++;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.isAutoDirection = m_isAutoDirection;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;

			// The returned Param carries changeState, so the inspector can choose which character
			// state runs the visit.
			return CreateParam(changeState, param);
		}

		return null;
	}

	/// <summary>
	/// このデコパーツのAnimationを再生するか
	/// </summary>
	/// <param name="isLock">ロック状態にするか解除するか</param>
	public void RequestLockAnimation(bool isLock) {
		if (isLock) {
			// A counter rather than a flag, so overlapping locks stack: two locks need two unlocks
			// before IsLockingAnimation turns false.
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	#region アニメーション制御
	
	/// <summary>
	/// ドアを開く
	/// </summary>
	public void OpenDoor() {
		// The door objects are optional and null-checked. The light objects switch on whenever the
		// door opens.
		if(m_CloseDoorObject!=null)m_CloseDoorObject.SetActive(false);
		if(m_OpenDoorObject!=null)m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount ++;
		
		foreach(var m_obj in m_lightObjects){
			m_obj.SetActive(true);
		}
	}

	/// <summary>
	/// ドアを閉じる
	/// </summary>
	public void CloseDoor() {
		m_OpenDoorRequestCount--;
		// Example: two pets open the door, giving a count of 2. The first close leaves 1 and the
		// door stays open; the second reaches 0 and shows the closed object.
		if (m_OpenDoorRequestCount == 0) {
			if(m_CloseDoorObject!=null)m_CloseDoorObject.SetActive(true);
			if(m_OpenDoorObject!=null)m_OpenDoorObject.SetActive(false);
		}
		ToggleLightUp();
		// Each CloseDoor starts both coroutines anew; RandomSubAnimation keeps running only while
		// the house is busy.
		StartCoroutine(RandomAnimationPlay());
		StartCoroutine(RandomSubAnimation());
	}

	/// <summary>
	/// 扉を初期状態にする
	/// </summary>
	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		if(m_CloseDoorObject!=null)m_CloseDoorObject.SetActive(true);
		if(m_OpenDoorObject!=null)m_OpenDoorObject.SetActive(false);
		if (m_LightDownWindow != null && m_LightUpWindow != null) {
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
		foreach(var m_obj in m_lightObjects){
			m_obj.SetActive(false);
		}
		StopAnimate();
	}

	#endregion

	/// <summary>
	/// 内部からJoyPetが退出出来るか
	/// </summary>
	public bool CanExitRoom() {
		// Throttles exits through this door. With an interval of 1 and a last exit at 10.0, a call
		// at 10.5 is refused, and one at 11.2 is accepted and stamps 11.2 as the new exit time.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// このデコパーツのTapAnimationを再生
	/// </summary>
	public void PlayTapAnimation() {
		if (!IsAnimating() && !IsLockingAnimation()) {
			// When both tap clips exist, the second Play call replaces the first under Animation's
			// default play mode.
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>
	/// このデコパーツのAnimationを再生
	/// </summary>
	public virtual void PlayAnimation(){
		if (!IsAnimating() && !IsLockingAnimation() && m_isStayAnimation) {
			int nCount = GetComponent<Animation>().GetClipCount() - 1;
			// Integer Range excludes its upper bound, so the clip name ends in a number from 0 to
			// two below the clip count. A component with four clips picks from DecoHouse0 to
			// DecoHouse2.
			int nRand = UnityEngine.Random.Range(0, nCount);
			GetComponent<Animation>().Play("DecoHouse" + nRand);
		}
	}

	/// <summary>
	/// 灯りのON/OFF切り替え
	/// </summary>
	public virtual void ToggleLightUp() {
		if (m_LightDownWindow != null && m_LightUpWindow != null) {
			// Both window objects must be assigned for this to run. The lit window shows while any
			// pet is inside.
			m_LightUpWindow.SetActive(IsBusy());
			m_LightDownWindow.SetActive(!IsBusy());
		}
		foreach(var m_obj in m_lightObjects){
			m_obj.SetActive(IsBusy());
		}
	}

	/// <summary>
	/// 一定間隔でアニメーションを再生する
	/// </summary>
	public virtual IEnumerator RandomAnimationPlay() {
		if (m_AnimationList.Length != 0) {
			float time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
			float t = 0.0f;
			// Each pass adds only one frame's delta to t, not the waited clip length. So whenever
			// clips play, the loop runs longer in real time than the drawn duration.
			while (t < time) {
				t += Time.deltaTime;
				// A random entry is tried on each pass; if it is already playing, that pass costs
				// only a single frame.
				int count = UnityEngine.Random.Range(0, m_AnimationList.Length);
				if (!m_AnimationList[count].isPlaying) {
					m_AnimationList[count].Play();
					yield return new WaitForSeconds(m_AnimationList[count].clip.length);
				} else {
					yield return null;
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// 一定間隔でアニメーションを再生する
	/// </summary>
	public virtual IEnumerator RandomSubAnimation() {
		if (m_subAnimation.Count != 0) {
			// Ends by itself once the last pet leaves, because IsBusy is rechecked every half
			// second.
			while (IsBusy()) {
				foreach(var anim in m_subAnimation){
					if (!anim.isPlaying) {
						var p = UnityEngine.Random.Range(0,100);
						// Range(0,100) yields 0 to 99, so with m_subAnimeProb at 20 the values 0
						// to 20 fire. That is a 21 in 100 chance per idle animation per tick.
						if (p <= m_subAnimeProb) {
							anim.Play();
						}
					}
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
	}

	/// <summary>
	/// アニメーション停止
	/// </summary>
	private void StopAnimate() {
		if(m_AnimationList.Length != 0 && m_AnimationList!=null) {
			for (int i = 0; i < m_AnimationList.Length; ++i) {
				m_AnimationList[i].Stop();
			}
		}
	}

	/// <summary>
	/// アニメーションが再生中か
	/// </summary>
	public bool IsAnimating() {
		// Checks the Animation component on this object itself, not the animations in
		// m_AnimationList.
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーションロック中か
	/// </summary>
	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
}
