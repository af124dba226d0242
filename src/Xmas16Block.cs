/*
 * Lets characters enter a block prop through numbered entry points, with one bit per entry in
 * m_Used that IsUsable sets and Finish clears, and each user kept in m_CharaList. Clear wipes all
 * of this on Awake, on a move or turn, and in every frame the prop is not fixed in place, so
 * routes already handed out lose their claims.
 */
using UnityEngine;
using System.Collections.Generic;

public class Xmas16Block : DecopartsManager {

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float timeMin;
		public float timeMax;
		public int index;
		public int useFlag;
		public RouteParam param;
	}


	[System.Serializable]
	public class RouteParam {
		public ActionType type;
		public Vector3[] path;
		public int index;
	}

	public enum ActionType{
		IN,
		NUM
	}

	public Vector3[] entryPoints;

	public RouteParam[] routeParam;

	int m_Used;
	int m_PrevUsed;
	float m_WaitTime = 0f;
	float m_WaitTimeMax = 0f;
	public float timeMin = 1.5f;
	public float timeMax = 2.0f;


	List<Character> m_CharaList = new List<Character>();

	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		m_CharaList.Clear ();
	}

	/// <summary>
	/// Returns the first route whose type matches, or null if none does, so later routes of the
	/// same type are never used.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type){
		for (int i = 0; i < routeParam.Length; i++) {
			if (routeParam [i].type == type) {
				return routeParam [i];
			}
		}
		return null;
	}
	
	public bool IsActive(int index)
	{
		if ((m_Used & (1 << index)) != 0) {
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();
		Clear ();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear ();
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
		// Removes the character from the list even if it still holds another entry bit.
		if (m_CharaList.Contains (chara)) {
			m_CharaList.Remove (chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 vec = chara.transform.localPosition - transform.localPosition;
		// Entries are tried in order; a free entry more than 2 units from the character, compared
		// on x and y only, is skipped, and later entries are still tried.
		for(int i = 0; i< entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int use = 1 << index;

			if((use & m_Used) != 0)
			{
				continue;
			}
			//チェックしているキャラとのDistance計算
			if(((Vector2)(entryPoint - vec)).sqrMagnitude > 4.0f)
			{
				continue;
			}
			m_Used |= use;
			RoutineParam param = new RoutineParam();
			param.actionType = ActionType.IN;
			param.index = index;
			param.useFlag = use;
			param.timeMin = this.timeMin;
			param.timeMax = this.timeMax;
			// The route gets the entry point through TransformPoint, not the RevisionTurn value
			// used in the distance test above.
			param.entryPoint = TransformPoint(entryPoints[index]);

			param.param = GetRouteParam(param.actionType);

			// The check keeps a character that claims a second entry from being listed twice.
			if(!m_CharaList.Contains(chara)){
				m_CharaList.Add(chara);
			}
			return CreateParam(CharacterState.Decoparts_Xmas16Block, param);
		}
		return null;
	}

	public override void TapAction(){
		base.TapAction ();
	}

	protected override void Update(){
		base.Update ();

		if(!objManager.IsFixed())
		{
			Clear();
			return;
		}
	}


}
