/*
 * Manages several fixed routes that characters claim, one character per route. Each route is an
 * entry point, a list of action points and an exit point. IsUsable picks the first free route
 * whose turned entry point lies near the character. It marks that route in isEntry, counts it in
 * enteringCount and returns the turned points in a RoutineParam. Finish(index) releases one route,
 * and Finish() releases all of them and closes both doors. Each door method swaps a closed and an
 * open object, so only one of each pair shows when both are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnailHouse : DecopartsManager {

	[System.Serializable]
	public class ActionRoute {
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}

	/// <summary>
	/// Per-claim copy of a route with every point already passed through RevisionTurn; entryIndex
	/// is the value to hand back to Finish(int).
	/// </summary>
	public class RoutineParam {
		public int entryIndex;
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}

	public enum ActionType {
		IN_HOUSE,
		IN_HOUSE_TO_DECK,
		DECK,
		END,
	}

	[SerializeField]
	private List<ActionRoute> actionRoute;				// パターンごとのルーチン情報

	public GameObject m_closeDoor;						// 閉まった扉
	public GameObject m_openDoor;						// 開いた扉
	public GameObject m_closeDeckDoor;						// 閉まった扉
	public GameObject m_openDeckDoor;						// 開いた扉

	private int enteringCount;							// エントリーしている数
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SnailHouse;	// ステート
	public float m_ActionTimeJumpStone = 1.0f;
	/// <summary>
	/// One flag per actionRoute entry, filled in Awake, so index i here always matches
	/// actionRoute[i].
	/// </summary>
	private List<bool> isEntry = new List<bool>();	// 使用中フラグ

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> entryList = new List<Vector3>();
		foreach(ActionRoute route in actionRoute)
		{
			entryList.Add(route.entryPoint);
		}
		// A new array is built on every call, in the same order as actionRoute.
		return RevisionTurn(entryList.ToArray());
	}

	public override bool IsBusy() {
		return enteringCount > 0;
	}

	public override bool IsAllBusy() {
		// True once every route is claimed, for example when enteringCount is 2 with 2 routes.
		return enteringCount >= actionRoute.Count;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return isEntry[entryPointIndex];
	}

	/// <summary>
	/// Releases every route at once and closes both doors, while Finish(int) leaves the doors as
	/// they are.
	/// </summary>
	public void Finish()
	{
		enteringCount = 0;
		for(int i = 0; i < actionRoute.Count; i++)
		{
			isEntry[i] = false;
		}
		this.CloseDoor();
		this.CloseDeckDoor();
	}

	/// <summary>
	/// Undoes one claim from IsUsable; index is the entryIndex from its RoutineParam.
	/// </summary>
	public void Finish( int index )
	{
		enteringCount--;
		isEntry[index] = false;
	}

	protected override void Awake() {
		base.Awake();
		enteringCount = 0;
		// The flag list is only sized here, so isEntry must not be read before Awake has run.
		for(int i = 0; i < actionRoute.Count; i++)
		{
			isEntry.Add(false);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if(IsAllBusy()){
			return null;
		}

		// The character's offset from the house in the parent's local space, the space the turned
		// entry points are compared in.
		var charaPos = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < actionRoute.Count; i++)
		{
			if(isEntry[i])
			{
				continue;
			}

			var entryPoint		= GetEntryPoints()[i];
			var actionPoints	= actionRoute[i].actionPoint;
			var exitPoint		= actionRoute[i].exitPoint;

			// Squared distances are compared, so no square root is taken; a route out of range is
			// skipped and the next one is tried.
			if((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}

			// The route is claimed before returning, so later calls skip it until a Finish
			// releases it.
			isEntry[i] = true;
			enteringCount++;
			var p = new RoutineParam();
			p.entryIndex = i;
			p.entryPoint = entryPoint;
			var actionList = new List<Vector3>();
			for(int j = 0; j < actionPoints.Count; j++)
			{
				actionList.Add(RevisionTurn(actionPoints[j]));
			}
			p.actionPoint = actionList;
			// The exit point is turned, like the entry and action points.
			p.exitPoint		= RevisionTurn(exitPoint);
			return CreateParam(changeState, p);
		}
		return null;
	}

	public bool IsAnimating()
	{
		return (this.GetComponent<Animation>().isPlaying);
	}

	public void OpenDoor()
	{
		if ((m_closeDoor == null) || (m_openDoor == null)) return;

		m_closeDoor.SetActive(false);
		m_openDoor.SetActive(true);
	}

	public void CloseDoor()
	{
		if ((m_closeDoor == null) || (m_openDoor == null)) return;

		m_closeDoor.SetActive(true);
		m_openDoor.SetActive(false);
	}

	public void OpenDeckDoor()
	{
		if ((m_closeDeckDoor == null) || (m_openDeckDoor == null)) return;

		m_closeDeckDoor.SetActive(false);
		m_openDeckDoor.SetActive(true);
	}

	public void CloseDeckDoor()
	{
		if ((m_closeDeckDoor == null) || (m_openDeckDoor == null)) return;

		m_closeDeckDoor.SetActive(true);
		m_openDeckDoor.SetActive(false);
	}
}
