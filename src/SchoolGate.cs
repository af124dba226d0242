/*
 * Lets one character at a time walk a randomly chosen route through the school gate, and moves the
 * gate object between its open and closed positions. IsUsable picks a route, marks its slot in
 * isEntry and raises enteringCount. Any non-zero count makes the gate busy, so later characters
 * are refused until Finish resets every slot and closes the gate. Route points are mirrored
 * through RevisionTurn, and the gate's x position is negated when the object is turned.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 学校の正門
/// </summary>
public class SchoolGate : DecopartsManager
{
	public enum ActionType
	{
		WALK,
		END,
	}

	[System.Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}

	public class RoutineParam
	{
		public int 					entryIndex;
		public Vector3 				entryPoint;
		public List<Vector3>		actionPoint;
		public Vector3 				exitPoint;
	}

	[SerializeField] List<ActionRoute> actionRoute;

    public GameObject m_gate;

	[SerializeField] private Vector3 gateClosePosition;
	[SerializeField] private Vector3 gateOpenPosition;

	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SchoolGate;

	private int enteringCount = 0;
	private List<bool> isEntry = new List<bool> ();

	/// <summary>
	/// 挨拶行動のポイントを取得。
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		// Points are collected in route order, so index i here matches actionRoute[i] in IsUsable.
		List<Vector3> points = new List<Vector3>();
		foreach( ActionRoute route in actionRoute )
		{
			points.Add( route.entryPoint );
		}
		return RevisionTurn( points.ToArray() );
	}

	public override bool IsBusy()
	{
		return enteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return enteringCount >= actionRoute.Count;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return isEntry[ entryPointIndex ] ;
	}

	public void Finish()
	{
		enteringCount = 0;
		for( int i=0; i<actionRoute.Count; i++ )
		{
			isEntry [i] = false;
			GateClose ();
		}
	}

	/// <summary>
	/// Clears every slot and the count whatever index is passed, then closes the gate.
	/// </summary>
	public void Finish( int index )
	{
		enteringCount = 0;
		for( int i=0; i<actionRoute.Count; i++ )
		{
			isEntry [i] = false;
		}
		GateClose ();
	}

	protected override void Awake()
	{
		base.Awake ();
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++) {
			isEntry.Add (false);
		}
		GateClose ();
	}
			
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( IsBusy() ) {
			return null;
		}

		// キャラの距離計算をする
		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;

		// Only the randomly picked route is tested against ENTRY_DISTANCE_LIMIT_SQR. If the
		// character is too far from that entry, null is returned without trying the others.
		int i = UnityEngine.Random.Range( 0, actionRoute.Count );
		Vector3 point = GetEntryPoints()[ i ];
		List<Vector3> actPoints = actionRoute[ i ].actionPoint;
		Vector3 exitPoint = RevisionTurn(actionRoute [ i ].exitPoint);

		if ((point - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}
		isEntry[ i ] = true;
		enteringCount ++;

		RoutineParam param = new RoutineParam();
		param.entryIndex = i;
		param.entryPoint = point;
		// The route's action points are copied into a new list, each one mirrored, so the
		// serialized list keeps its unmirrored values.
		List<Vector3> actionPoints = new List<Vector3> ();
		for (int j = 0; j < actPoints.Count; j++) {
			actionPoints.Add( RevisionTurn(actPoints[j] ));
		}
		param.actionPoint = actionPoints;
		param.exitPoint = exitPoint;
				
		return CreateParam( changeState, param );
	}

	/// <summary>
	/// アニメーション中かどうかを取得する
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		return this.GetComponent<Animation> ().isPlaying;
	}

	// -----------------------------------------------------------------

	// 門の開閉用 

	public void GateOpen()
	{
		var pos = this.gateOpenPosition;

		if (IsTurned ()) {
			pos.x = pos.x * -1;
		}

		m_gate.SetlocalPosition (pos);

	}

	public void GateClose()
	{
		var pos = this.gateClosePosition;

		if (IsTurned ()) {
			pos.x = pos.x * -1;
		}

		m_gate.SetlocalPosition (pos);
	}

}
