/*
 * Runs a skating rink decoration that gives a nearby character one free entry point. IsUsable
 * scans the entry points in order and skips bits already set in m_Used. It also skips points
 * farther than ENTRY_DISTANCE_LIMIT_SQR from the character, then reserves the first match and
 * builds a RoutineParam. In that RoutineParam, the entry index doubles as the ActionType. Finish
 * clears the reserved bit. This class only stores the threshold lists, skate routes and speed
 * settings for the inspector and never reads them.
 */
using System.Collections.Generic;
using UnityEngine;


// マップ上に配置されている配置物をコードで直接操作する例
public class Xmas2015SkatingRink : DecopartsManager {

	// 2つあるスキートコース分用意
	// skate1, skate2

	// コースは2つで地面のマーカーが３つ用意されているのでそれで座標管理
	// center1, center2, center3

	// コースに面しているベンチが4つあるのでそれで座標管理
	// audience1, audience2, audience3, audience4


	[SerializeField]
	public bool m_DebugShowSkate1 = false;
	[SerializeField]
	public bool m_DebugShowSkate2 = false;
	[SerializeField]
	public bool m_DebugShowCenter1 = false;
	[SerializeField]
	public bool m_DebugShowCenter2 = false;
	[SerializeField]
	public bool m_DebugShowCenter3 = false;
	[SerializeField]
	public bool m_DebugShowAudience1 = false;
	[SerializeField]
	public bool m_DebugShowAudience2 = false;
	[SerializeField]
	public bool m_DebugShowAudience3 = false;
	[SerializeField]
	public bool m_DebugShowAudience4 = false;



	[SerializeField]
	public List<Vector3> m_EntryPoint = null;

	[SerializeField]
	public ThreashouldPoint m_ThreashouldStart = null;	// イベント発生コールポイント

	[SerializeField]
	public ThreashouldPoint m_ThreashouldEnd = null;		// ここまで行ければ目的完了になる仮位置

	[SerializeField]
	public List<Vector3> m_ExitPoint = null;



	[System.Serializable]
	public class ThreashouldPoint {

		public List<Vector3> m_Skate1 = null;
		public List<Vector3> m_Skate2 = null;

		public List<Vector3> m_Center1 = null;
		public List<Vector3> m_Center2 = null;
		public List<Vector3> m_Center3 = null;

		public List<Vector3> m_Audience1 = null;
		public List<Vector3> m_Audience2 = null;
		public List<Vector3> m_Audience3 = null;
		public List<Vector3> m_Audience4 = null;
	}



	[System.Serializable]
	public class SkateSpeedParam {
		public float minSpeed = 0.1f;
		public float initSpeed = 0.5f;
		public float speedWeight = 0.03f;
	}


	[SerializeField]
	public List<SkateRoute> m_Skate1Routes = null;

	[SerializeField]
	public List<SkateRoute> m_Skate1RoutesFinale = null;

	[SerializeField]
	public SkateSpeedParam m_Skate1Param = null;



	[SerializeField]
	public List<SkateRoute> m_Skate2Routes = null;

	[SerializeField]
	public List<SkateRoute> m_Skate2RoutesFinale = null;

	[SerializeField]
	public SkateSpeedParam m_Skate2Param = null;



	[System.Serializable]
	public class SkateRoute : System.ICloneable {
		public Vector3 p;

		#region ICloneable implementation
		/// <summary>
		/// A plain MemberwiseClone is a full copy here, because the only field, p, is a Vector3
		/// value.
		/// </summary>
		public object Clone () {
			var param = (SkateRoute)this.MemberwiseClone();
			return param;
		}
		#endregion

	}



	[SerializeField]
	public Vector3 m_AudienceLookPoint = Vector3.zero;



	public enum ActionType{
		SKATE1,
		SKATE2,
		CENTER1,
		CENTER2,
		CENTER3,
		AUDIENCE1,
		AUDIENCE2,
		AUDIENCE3,
		AUDIENCE4
	}


	public class RoutineParam {
		public int index;
		/// <summary>
		/// The single bit reserved in m_Used; it is passed back to Finish to release that entry.
		/// </summary>
		public int useFlag;
		public ActionType actionType;	// 使用するアイテム
		public Vector3 entryPoint;	// 入場位置
		public Vector3 exitPoint;	// 退場先位置
	}



	/// <summary>
	/// Applies RevisionTurn so the points follow the decoration's turned state, keeping the same
	/// order as m_EntryPoint.
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoint).ToArray();
	}



	public override bool IsBusy() {
		return m_Used != 0;
	}



	public override bool IsAllBusy() {
		// Exact equality: with 4 entry points it is true only when m_Used is 15.
		return m_Used == ((1 << m_EntryPoint.Count) - 1);
	}


	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return 0 != ( (1 << entryPointIndex) & m_Used);
	}


	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}


	public void Finish(int useFlag) {
		m_Used = m_Used & ~useFlag;
	}


	int m_Used;


	protected override void Awake() {
		base.Awake();
		m_Used = 0;
	}


	public bool IsAnimating() {
		return this.GetComponent<Animation>().isPlaying;
	}

	protected override Param IsUsable(Character chara) {

		if (IsAllBusy()) {
			return null;
		}


		// チャラから配置物への相対座標
		Vector3 v = chara.transform.localPosition - this.transform.localPosition;

		// The first free, close-enough entry wins, so lower indices take priority.
		for (int i = 0; i < m_EntryPoint.Count; ++i) {
			
			int bit = 1 << i;
			
			if ((bit & m_Used) != 0) {
				continue;
			}

			Vector3 ep = GetEntryPoints()[i];
			// Compares squared lengths, which avoids a square root.
			if ((ep - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			m_Used |= bit;

			RoutineParam routine = new RoutineParam();
			routine.index = i;
			routine.useFlag = bit;
			// Entry index i becomes the action type, so entry 0 is SKATE1 and entry 5 is
			// AUDIENCE1. m_EntryPoint and m_ExitPoint must therefore share the same order.
			routine.actionType = (ActionType)i;
			routine.entryPoint = ep;
			routine.exitPoint = RevisionTurn(m_ExitPoint[i]);
			return CreateParam(CharacterState.Decoparts_Xmas2015SkatingRink, routine);
		}
		// Reached when every free entry point is out of range.
		return null;
	}
}
