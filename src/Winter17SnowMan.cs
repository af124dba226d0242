/*
 * Lets characters walk up to a snowman decoration through free entry points. Each claim sets a bit
 * in m_Used, records the character in m_CharaList and returns a RoutineParam carrying the editor
 * route for ActionType.IN. Finish releases the bit and the character. All of this state is cleared
 * on Awake, on a position or turn change, and on every frame while the object is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Winter17SnowMan : DecopartsManager {
	public enum ActionType {
		IN,
		NUM
	}
	
	[System.Serializable]		
	public class RouteParam {
		public ActionType type;
		public Vector3[] path;
		public int index;
	}
	
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public RouteParam param;
		public int index;
		public  int useFlag;
	}

    public Vector3[] entryPoints;
	public RouteParam[] routeParam;

    private int m_Used = 0;
    private int m_PrevUsed = 0; // 前回使用記録
	private float m_WaitTime = 0;
	private	float m_WaitTimeMax = 0;
	private List<Character> m_CharaList = new List<Character>();
	
	private void Clear() {
        m_Used = 0;
        m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_CharaList.Clear();
	}
	
	// エディターで記入したパラメータ付与
	public RouteParam GetRouteParam(ActionType type) {
		for(int i = 0; i < routeParam.Length; i++) {
			if(routeParam[i].type == type) {
				return routeParam[i];
			}
		}
		return null;
	}
	
	// オブジェクトが使用されているかチェック
	public bool IsActive(int index) {
		if((m_Used & (1 << index)) != 0) {
			return true;
		}
		return false;
	}
	
    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(this.entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();
		this.Clear();
	}
	
	protected override void OnChangePosition() {
		Clear();
	}
	
	protected override void OnChangeTurn() {
		Clear();
	}
	
	/// <summary>
	/// index is not read; only the bits in useFlag and the character's list entry are cleared.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index) {
        m_Used &= ~useFlag;
		if(m_CharaList.Contains(chara)) {
			m_CharaList.Remove(chara);
		}
    }
    
    protected override Param IsUsable(Character chara)
    {
        Vector3 diff = chara.transform.localPosition - this.transform.localPosition;
        // 動かす直前に判定しているので常にエントリー解析しても問題なし
        for (int index = 0; index < this.entryPoints.Length; ++index) {
            int _index = index;
            Vector3 entryPoints = this.RevisionTurn(this.entryPoints[_index]);
            int entryMask = 1 << _index;
			float sqrMagnitude;
            // 使用中の位置は使わない
            if((entryMask & m_Used) != 0) {
                continue;
			}
			// Only x and y are compared, and the squared limit of 4 means the character must be
			// within 2 units of the entry point.
			sqrMagnitude = (new Vector2((entryPoints - diff).x, (entryPoints - diff).y)).sqrMagnitude;
			if(sqrMagnitude > 4f) {
				// An entry out of reach is skipped and later entries are still tried.
				continue;
			}
            m_Used |= entryMask;
			RoutineParam routineParam = new RoutineParam();
			routineParam.actionType = ActionType.IN;
			routineParam.index = _index;
			routineParam.useFlag = entryMask;
			// The route uses TransformPoint of the unturned entry point, while the distance check
			// uses the RevisionTurn value.
			routineParam.entryPoint = this.TransformPoint(this.entryPoints[_index]);
			routineParam.param = GetRouteParam(routineParam.actionType);
			if(m_CharaList.Contains(chara) == false) {
				m_CharaList.Add(chara);
			}
            return CreateParam(CharacterState.Decoparts_Winter17SnowMan, routineParam);
        }
        return null;
    }
    
    protected override void Update() {
		base.Update();
		// While the object is not fixed in place, every claim is dropped each frame.
		if (objManager.IsFixed() == false) {
			Clear();
			return;
		}
	}
}
