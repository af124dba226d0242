/*
 * Manages a house with a deck that several characters can use at once, one character per authored
 * route, where each route is an entry point, a list of action points and an exit point. IsUsable
 * scans the free routes for one whose turned entry point lies within the entry distance of the
 * character. It marks that route taken and packs its points into a RoutineParam, which it hands to
 * CreateParam with the configured state. The isEntry flags and enteringCount change together:
 * Awake sizes the flags to the route list, Finish(int) releases one route, and Finish() releases
 * all of them and switches both doors to closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckHouse : DecopartsManager
{
	public enum DecoType
	{
		NORMAL_DECK,
		FESLOGHOUSE
	}

	[Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;

		public List<Vector3> actionPoint;

		public Vector3 exitPoint;
	}

	public enum ActionType
	{
		IN_HOUSE,
		IN_HOUSE_TO_DECK,
		DECK,
		END
	}

	public class RoutineParam
	{
		public int entryIndex;

		public Vector3 entryPoint;

		public List<Vector3> actionPoint;

		public Vector3 exitPoint;
	}

	[SerializeField]
	private List<ActionRoute> actionRoute;

	/// <summary>
	/// Holds one flag per entry in actionRoute and is filled in Awake, so it must be built before
	/// any busy or usability query indexes it.
	/// </summary>
	private List<bool> isEntry = new List<bool>();

	[SerializeField]
	public DecoType currentDecoType;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_DeckHouse;

	public GameObject m_closeDoor;

	public GameObject m_openDoor;

	public GameObject m_closeDeckDoor;

	public GameObject m_openDeckDoor;

	public float m_ActionTimeJumpStone = 1f;

	/// <summary>
	/// Counts the routes currently taken; IsAllBusy treats the house as full once this reaches the
	/// route count, for example 2 of 2 routes.
	/// </summary>
	private int enteringCount;

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> points = new List<Vector3>();
		foreach (ActionRoute item in actionRoute)
		{
			points.Add(item.entryPoint);
		}
		return RevisionTurn(points.ToArray());
	}

	public override bool IsBusy()
	{
		return enteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return enteringCount >= actionRoute.Count;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return isEntry[entryPointIndex];
	}

	public void Finish()
	{
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++)
		{
			isEntry[i] = false;
		}
		CloseDoor();
		CloseDeckDoor();
	}

	public void Finish(int index)
	{
		// Releases a single route by the entryIndex carried in its RoutineParam; each call must
		// match one successful IsUsable, or the count and the flags stop agreeing.
		enteringCount--;
		isEntry[index] = false;
	}

	protected override void Awake()
	{
		base.Awake();
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++)
		{
			isEntry.Add(false);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < actionRoute.Count; i++)
		{
			if (!isEntry[i])
			{
				Vector3 entryPos = GetEntryPoints()[i];
				List<Vector3> actionPoint = actionRoute[i].actionPoint;
				Vector3 exitPoint = actionRoute[i].exitPoint;
				// A route is taken only when the squared distance to its entry point is at most
				// ENTRY_DISTANCE_LIMIT_SQR, and the first free route in list order that passes
				// wins.
				if (!((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
				{
					isEntry[i] = true;
					enteringCount++;
					RoutineParam routineParam = new RoutineParam();
					routineParam.entryIndex = i;
					routineParam.entryPoint = entryPos;
					List<Vector3> turnedActionPoints = new List<Vector3>();
					for (int j = 0; j < actionPoint.Count; j++)
					{
						turnedActionPoints.Add(RevisionTurn(actionPoint[j]));
					}
					routineParam.actionPoint = turnedActionPoints;
					routineParam.exitPoint = exitPoint;
					return CreateParam(changeState, routineParam);
				}
			}
		}
		return null;
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	public void OpenDoor()
	{
		m_closeDoor.SetActive(false);
		m_openDoor.SetActive(true);
	}

	public void CloseDoor()
	{
		m_closeDoor.SetActive(true);
		m_openDoor.SetActive(false);
	}

	public void OpenDeckDoor()
	{
		m_closeDeckDoor.SetActive(false);
		m_openDeckDoor.SetActive(true);
	}

	public void CloseDeckDoor()
	{
		m_closeDeckDoor.SetActive(true);
		m_openDeckDoor.SetActive(false);
	}
}
