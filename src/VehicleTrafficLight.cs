/*
 * Runs a traffic light deco part whose coroutine, started in Awake, cycles red, green and yellow.
 * It hands a character that stands close enough a route from one entry point to its paired end
 * point. A single counter tracks use: any claim makes the whole part busy until Finish resets it.
 * Other code can read IsGreen to gate movement.
 */
using UnityEngine;
using System.Collections;

public class VehicleTrafficLight : DecopartsManager
{
	[SerializeField]
	private Vector3[] m_entryPoints;

	[SerializeField]
	private Vector3[] m_endPoints;

	[SerializeField]
	private GameObject m_signalRed;

	[SerializeField]
	private GameObject m_signalYellow;

	[SerializeField]
	private GameObject m_signalGreen;

	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 endPoint;
	}

	private int m_useCnt;

	private int m_stateNo;

	public bool IsGreen()
	{
		return m_stateNo == 1;
	}

	protected override void Awake()
	{
		base.Awake();
		m_useCnt = 0;
		StartCoroutine("UpdateTraffic");
	}

	public override bool IsBusy()
	{
		return m_useCnt != 0;
	}

	public override bool IsAllBusy()
	{
		return m_useCnt != 0;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return m_useCnt >= entryPointIndex;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}

	public void Finish()
	{
		m_useCnt = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 offset = chara.transform.localPosition - base.transform.localPosition;
		if (IsAllBusy())
		{
			return null;
		}
		for (int i = 0; i < m_entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_entryPoints[i]);
			Vector2 delta = new Vector2(entryPoint.x, entryPoint.y) - new Vector2(offset.x, offset.y);
			// A character qualifies when its squared x/y distance to an entry point is within
			// ENTRY_DISTANCE_LIMIT_SQR, and the first match in array order wins. m_endPoints needs
			// at least as many entries as m_entryPoints.
			if (!(delta.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				m_useCnt++;
				RoutineParam routineParam = new RoutineParam();
				routineParam.entryPoint = entryPoint;
				routineParam.endPoint = RevisionTurn(m_endPoints[i]);
				return CreateParam(CharacterState.Decoparts_VehicleTrafficLight, routineParam);
			}
		}
		return null;
	}

	private IEnumerator UpdateTraffic()
	{
		// Times are indexed by state: red and green last 15 seconds each and yellow 3. The cycle
		// runs red, green, yellow and back to red, 33 seconds in all, with only the active state's
		// object enabled.
		float[] times = new float[3] { 15f, 15f, 3f };
		GameObject[] signals = new GameObject[3] { m_signalRed, m_signalGreen, m_signalYellow };
		float time = times[0];
		signals[m_stateNo].SetActive(true);
		while (true)
		{
			if (time <= 0f)
			{
				signals[m_stateNo].SetActive(false);
				m_stateNo = (m_stateNo + 1) % 3;
				time = times[m_stateNo];
				signals[m_stateNo].SetActive(true);
			}
			yield return null;
			// Time is reduced after each frame's yield, so a state switches on the first frame its
			// time reaches zero or below.
			time -= Time.deltaTime;
		}
	}
}
