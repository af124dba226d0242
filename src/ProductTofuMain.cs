/*
 * Seats characters at numbered entry points, each owned through one bit of the m_Used mask.
 * IsUsable admits a character standing near a free point, claims its bit, records the character
 * and hands on the matching routeParam entry. Finish later releases the bits and the character.
 * Clear wipes every claim when the part is moved or turned, or when Update finds it not fixed, so
 * occupancy never outlives a placement.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductTofuMain : DecopartsManager {
	public Vector3[] entryPoints;

	[System.Serializable]
	public class RouteParam {
		public ActionType type;
		public Vector3[] path;
		public int index;
	}

	/// <summary>
	/// Read by position in IsUsable, so it needs at least as many entries as entryPoints.
	/// </summary>
	public RouteParam[] routeParam;

	public enum ActionType {
		SLEEP,
		SIT,

		NUM,
	}

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float timeMin, timeMax;
		public int index;
		public int useFlag;

		public RouteParam param;
	}

	/// <summary>
	/// Bit i of m_Used marks entry point i as taken. C# masks int shift counts to five bits, so
	/// indices must stay below 32 to get distinct bits.
	/// </summary>
	int m_Used, m_PrevUsed;

	float m_WaitTime;
	float m_WaitTimeMax;

	List<Character> m_CharaList = new List<Character>();

	// 待機時間最小
	[SerializeField]
	public float timeMin = 1.5f;
	// 待機時間最大
	[SerializeField]
	public float timeMax = 2.0f;

	void Clear() {
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0;
		m_WaitTimeMax = 0;

		m_CharaList.Clear();
	}

	/// <summary>
	/// Returns the first entry whose type matches. Returns null when none matches.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type ) {
		for (int i = 0; i < routeParam.Length; i++ ){
			if(routeParam[i].type == type ) {
				return routeParam[i];
			}
		}

		return null;
	}
	public bool IsActive( int index ) {
		if( (m_Used & (1<< index)) != 0 ) {
			return true;
		}

		return false;
	}

	// エントリーポイント情報
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoints);
	}
	/******************************************************/
	// 初期化
	/******************************************************/
	protected override void Awake() {
		base.Awake();

		Clear();
	}
	protected override void OnChangePosition() {
		Clear();
	}
	protected override void OnChangeTurn() {
		Clear();
	}

	public void Finish( int useFlag, Character chara, int index )
	{
		// useFlag may carry several bits, and all of them are released at once. Bits that are not
		// set stay as they are.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains(chara) == true ) {
			m_CharaList.Remove(chara);
		}
	}

	 /******************************************************/
	// 使用可能かどうか
	/******************************************************/
	protected override Param IsUsable(Character chara) {
		// The character's offset from this part in the parent's space, compared below with the
		// turn-corrected entry points.
		Vector3 characterLocalPosition = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);

			int useFlag = 1 << index;
			if((useFlag & m_Used) != 0) {
				continue;
			}

			// The Vector2 cast drops z, so only the x/y distance counts. The 4.0 limit on the
			// squared distance means within 2 units: an offset of (1.5, 1.2) gives 3.69 and
			// passes.
			float sqrMagnitude = ((Vector2)(entryPoint - characterLocalPosition)).sqrMagnitude;
			if (sqrMagnitude > 4.0f)
			{
				// Skip this entry point and keep checking later free points.
				continue;
			}

			// The bit is claimed before returning, so a second character near the same point gets
			// a later free point or null.
			m_Used |= useFlag;

			var parameter = new RoutineParam();
			parameter.actionType = routeParam[index].type;
			parameter.index = index;
			parameter.useFlag = useFlag;
			parameter.timeMin = timeMin;
			parameter.timeMax = timeMax;
			parameter.entryPoint = TransformPoint(entryPoints[index]);
			parameter.param = routeParam[index];

			if( m_CharaList.Contains(chara) == false ) {
				m_CharaList.Add(chara);
			}
	
			return CreateParam(CharacterState.Decoparts_ProductTofuMain, parameter );
		}

		return null;
	}

	public override void TapAction() {
		base.TapAction();
	}

	/******************************************************/
	// 更新
	/******************************************************/
	protected override void Update() {
		base.Update();

		// Wipes all claims on every frame in which the object manager reports the part as not
		// fixed.
		if(objManager.IsFixed() == false) {
			Clear();
			return;
		}
	}
}
