/*
 * Runs an enterable decoration house whose lighting is a set of lit windows. IsUsable reserves a
 * slot for a character close enough to the rotated entry point and returns a RoutineParam of
 * points and timings. Finish releases the slot, and the number of holders switches the windows and
 * the particles. OpenDoor and CloseDoor keep their own nesting count, and each CloseDoor starts
 * the random animation and smoke coroutines.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 外の光がまぶしいデコパーツ
/// </summary>
public class DecoHouseWithDoorLight : DecopartsManager
{
	/// <summary>JoyPetが正面入口から入ったときの座標</summary>
	[SerializeField]protected Vector3 m_EntryPoint;
	/// <summary>ドアを通過している状態の座標</summary>
	[SerializeField]protected Vector3 m_ThresholdPoint;
	/// <summary>入った時に居る状態の座標</summary>
	[SerializeField]protected Vector3 m_StayPoint;
	/// <summary>ドアを閉じているオブジェクト</summary>
	[SerializeField]protected GameObject m_CloseDoorObject;
	/// <summary>ドアを開いているオブジェクト</summary>
	[SerializeField]protected GameObject m_OpenDoorObject;
	/// <summary>灯りの窓オブジェクト</summary>
	[SerializeField]protected GameObject[] m_LightUpWindow;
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
	[SerializeField]protected CharacterState changeState = CharacterState.Decoparts_DecoHouseWithDoorLight;
	
	/// <summary>最短間隔秒数</summary>
	[SerializeField]private float m_AnimeMinTime = 4f;
	/// <summary>最長間隔秒数</summary>
	[SerializeField]private float m_AnimeMaxTime = 20f;

	/// <summary>
	/// Pets holding a slot. IsUsable raises it and Finish lowers it; IsBusy, IsAllBusy, the windows
	/// and the particles all read it.
	/// </summary>
	protected int m_EnteringCount;
	/// <summary>
	/// Number of unmatched OpenDoor calls; the door shows closed again only when it returns to
	/// zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>アニメーション停止リクエスト数</summary>
	private int m_LockRequestCount;
	/// <summary>最後に外に出た時間</summary>
	private float m_LastExitTime;

	/// <summary>待機アニメを再生するか</summary>
	[SerializeField]private bool m_isStayAnimation = true;

	/// <summary>パーティクルエフェクト</summary>
	[SerializeField]
	private System.Collections.Generic.List<GameObject> m_particles = new System.Collections.Generic.List<GameObject>();
	
	/// <summary>煙を追加で再生する確率</summary>
	[SerializeField]private int m_subAnimeProb = 20;
	
	/// <summary>煙を再生するアニメーションの配列</summary>
	[SerializeField]private System.Collections.Generic.List<Animation> m_subAnimation = new System.Collections.Generic.List<Animation>();

	/// <summary>
	/// Passed through unchanged to RoutineParam.isAutoDirection.
	/// </summary>
	[SerializeField]private bool m_isAutoDirection;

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
		// The single entry point is adjusted by RevisionTurn, the same way IsUsable adjusts it
		// before its distance test.
		return RevisionTurn(new[]{ m_EntryPoint });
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
	/// The index is ignored: with one door, it is blocked exactly when every slot is taken.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	/// <summary>
	/// アニメーションを再生中か
	/// </summary>
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// JoyPetが退出したときに呼ぶメソッド
	/// </summary>
	public void Finish() {
		// Lowered first, so ToggleLightUp and the IsBusy check see the count after this pet has
		// left.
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

		// Offset of the character from the house in local space, measured against the rotated
		// entry point.
		var distance = chara.transform.localPosition - transform.localPosition;
		var entryPoint = RevisionTurn(m_EntryPoint);  
		if (0 < m_MaxEnteringCount) {
			// Compared as squared lengths, so no square root is needed. A distant character gets
			// null and no slot.
			if ((entryPoint - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}

			// Tested before the increment, so only the first entrant switches the particles on.
			if (!IsBusy()){
				foreach(var m_obj in m_particles){
					m_obj.SetActive(true);
				}
			}

			// The slot is reserved as soon as the parameters are issued, and Finish must be called
			// to give it back.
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

			// changeState is serialized, so the character state started by the visit can be set
			// per object.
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
			// A counter, so nested lock requests need the same number of unlocks.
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
		// These door objects are used without null checks, so both must be assigned before any
		// door call.
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount ++;
	}

	/// <summary>
	/// ドアを閉じる
	/// </summary>
	public void CloseDoor() {
		m_OpenDoorRequestCount--;
		// Example: with two openers the count goes to 2, then 1 with the door still open, then 0
		// with the closed object shown.
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
		ToggleLightUp();
		// Each call starts fresh coroutines; the smoke coroutine ends by itself once IsBusy is
		// false.
		StartCoroutine(RandomAnimationPlay());
		StartCoroutine(RandomSubAnimation());
	}

	/// <summary>
	/// 扉を初期状態にする
	/// </summary>
	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		// Switches every lit window off without consulting the occupancy count; ToggleLightUp
		// later sets them again from IsBusy.
		if (m_LightUpWindow != null) {
			for (int i = 0; i < m_LightUpWindow.Length;++i){
				m_LightUpWindow[i].SetActive(false);
			}
		}
		StopAnimate();
	}

	#endregion

	/// <summary>
	/// 内部からJoyPetが退出出来るか
	/// </summary>
	public bool CanExitRoom() {
		// Allows one exit per interval. With 1 second and a last exit at 5.0, a call at 5.4 is
		// refused and one at 6.1 is accepted, becoming the new last exit.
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
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				GetComponent<Animation>().Play("DecopartsTap");
			}
			// If both tap clips exist, the second Play call replaces the first under the default
			// play mode.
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
			// The upper bound is exclusive. With three clips, nCount is 2 and the name is
			// DecoHouse0 or DecoHouse1.
			int nRand = UnityEngine.Random.Range(0, nCount);
			GetComponent<Animation>().Play("DecoHouse" + nRand);
		}
	}

	/// <summary>
	/// 灯りのON/OFF切り替え
	/// </summary>
	public virtual void ToggleLightUp() {
		if (m_LightUpWindow != null) {
			for (int i=0;i<m_LightUpWindow.Length;++i){
				// Each lit window follows IsBusy, so any occupant lights them all.
				m_LightUpWindow[i].SetActive(IsBusy());
			}
		}
	}

	/// <summary>
	/// 一定間隔でアニメーションを再生する
	/// </summary>
	public virtual IEnumerator RandomAnimationPlay() {
		if (m_AnimationList.Length != 0) {
			
			float time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
			float t = 0.0f;
			while (t < time) {
				// Each pass adds only a frame's delta, not the waited clip length, so the real
				// running time exceeds the drawn one whenever clips play.
				t += Time.deltaTime;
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
			while (IsBusy()) {
				foreach(var anim in m_subAnimation){
					if (!anim.isPlaying) {
						var p = UnityEngine.Random.Range(0,100);
						// Range(0,100) gives 0 to 99 and the test is inclusive, so a probability
						// of 20 fires 21 times in 100.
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
		// Reads this object's own Animation component, which PlayTapAnimation and PlayAnimation
		// also drive.
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// アニメーションロック中か
	/// </summary>
	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}

}
