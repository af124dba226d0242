/*
 * Extends DecoHouse with two chimney seats. Each accepted entrant also claims the first free seat
 * in order, and gets that seat's points and time range in the extended RoutineParam; Finish(int)
 * frees the seat. The windows light only when more pets are inside than are seated, and the stay
 * animation is turned off.
 */
using System.Collections.Generic;
using UnityEngine;

// 煙突使用する家
public class DecoHouseWithChimney : DecoHouse {

	[System.Serializable]
	 public class SitParams {
		/// <summary> 到着位置 </summary>
		public Vector3		landPoint;
		/// <summary> 座るための回転値 </summary>
		public Vector3		rotatePoint;
		/// <summary> 座っている座標 </summary>
		public Vector3		point;
		/// <summary> 座る状態の最小値 </summary>
		public float		minTime;
		/// <summary> 座る状態の最大値 </summary>
		public float		maxTime;
	}
	/// <summary>座る位置設定情報</summary>
	[SerializeField] SitParams[]		m_SitParams;
	
	/// <summary>座っているかどうかの設定配列</summary>
	List<bool>	m_IsSitting = new List<bool>() {false, false};

	/// <summary>
	/// Adds the seat data. When both seats were taken at entry, sitIndex stays -1 and isStayMode
	/// stays false.
	/// </summary>
	public class RoutineParam : DecoHouse.RoutineParam {
		public bool isStayMode ;
		public int sitIndex ;
		/// <summary> 煙突に座る座標 </summary>
		public Vector3 sitPoint ;
		/// <summary> 煙突に座るための回転値 </summary> 
		public Vector3 sitRotatePoint ;
		/// <summary> 煙突に登った時の着地座標 </summary>
		public Vector3 sitLandPoint ;
		/// <summary> 座る状態の最小値 </summary>
		public float minSitTime ;
		/// <summary> 座る状態の最大値 </summary>
		public float maxSitTime ;
	}

	/// <summary>
	/// JoyPetが退出したときに呼ぶメソッド
	/// </summary>
	/// <param name="sitIndex">使ったパラメータを返して貰う</param>
	public void Finish(int sitIndex) {
		Finish();
		// -1 means the pet got no seat, so there is nothing to free.
		if (sitIndex != -1) {
			m_IsSitting[sitIndex] = false;
		}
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
		
		Vector3	cPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPos = RevisionTurn(m_EntryPoint);

		// 最大入室可能キャラクター人数に満たしているかどうか
		if (0 < m_MaxEnteringCount) {
			if ((entryPos - cPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			m_EnteringCount++;

			var param = new RoutineParam();
			param.entryPoint = entryPos;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			// Default for the case where neither seat is free; the pet still enters with only the
			// base points.
			param.sitIndex = -1;

			int sitIndex;
			
			// 配列の順番に席が空いているかを確認して、
			// 空いていればパラメータに設定して座る番号を保持
			if (!(m_IsSitting[0])){
				sitIndex = 0;
				param.isStayMode = true;
				param.sitIndex = sitIndex;
				// m_SitParams is read by seat number, so the inspector array needs at least two
				// entries once the second seat is used.
				param.sitPoint = RevisionTurn(m_SitParams[sitIndex].point);
				param.sitRotatePoint = RevisionTurn(m_SitParams[sitIndex].rotatePoint);
				param.sitLandPoint = RevisionTurn(m_SitParams[sitIndex].landPoint);
				param.minSitTime = m_SitParams[sitIndex].minTime;
				param.maxSitTime = m_SitParams[sitIndex].maxTime;
				m_IsSitting[0] = true;
			} else 
			if (!(m_IsSitting[1])){
				sitIndex = 1;
				param.isStayMode = true;
				param.sitIndex = sitIndex;
				param.sitPoint = RevisionTurn(m_SitParams[sitIndex].point);
				param.sitRotatePoint = RevisionTurn(m_SitParams[sitIndex].rotatePoint);
				param.sitLandPoint = RevisionTurn(m_SitParams[sitIndex].landPoint);
				param.minSitTime = m_SitParams[sitIndex].minTime;
				param.maxSitTime = m_SitParams[sitIndex].maxTime;
				m_IsSitting[1] = true;
			}
			

			// Uses the fixed DecoHouse character state rather than a configurable one.
			return CreateParam(CharacterState.Decoparts_DecoHouse, param);
		}
		return null;
	}

	/// <summary>
	/// The empty override keeps this house from playing the random DecoHouse clips.
	/// </summary>
	public override void PlayAnimation(){
	}
	
	public override void ToggleLightUp(){
		if (m_LightUpWindow == null || m_LightDownWindow == null) {
			return;
		}

		int sittingCount = 0;
		if (m_IsSitting[0]) ++sittingCount;
		if (m_IsSitting[1]) ++sittingCount;

		// Counts the pets inside who are not on the chimney. Two entrants with one seated gives 1,
		// so the windows light up; one entrant who is seated gives 0, so they go dark.
		if (0 < m_EnteringCount - sittingCount) {
			m_LightUpWindow.SetActive(true);
			m_LightDownWindow.SetActive(false);
		} else {
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
	}
}
