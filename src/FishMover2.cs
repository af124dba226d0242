using UnityEngine;

/// <summary>
/// A fish swimming before it bites: from point to point of its path (FishPath, round and round) at a
/// speed between its MinSpeed and MaxSpeed, resting at each point as its FishMoveParam row says.
/// </summary>
public class FishMover2 : MonoBehaviour
{
	private Vector3[] m_Path;
	private int m_Index;
	private float m_Speed;
	private float m_Wait;
	private FishMoveParam.Param m_MoveParam;

	public void Setup(FishPath path, FishListParam.InnerClass info)
	{
		m_Path = (path != null) ? path.GetPath() : new Vector3[] { transform.position };
		m_MoveParam = FishingController.GetFishMoveParam(info.Name.ToString());
		m_Speed = Random.Range(info.MinSpeed, info.MaxSpeed);
		m_Index = 0;
		m_Wait = 0f;
		transform.position = m_Path[0];
	}

	void Update()
	{
		if (m_Path == null)
		{
			return;
		}
		if (m_Wait > 0f)
		{
			m_Wait -= Time.deltaTime;
			return;
		}
		Vector3 target = m_Path[m_Index];
		transform.position = Vector3.MoveTowards(transform.position, target, m_Speed * Time.deltaTime);
		if (transform.position == target)
		{
			m_Index = (m_Index + 1) % m_Path.Length;
			m_Wait = Random.Range(m_MoveParam.MinWaitTime, m_MoveParam.MaxWaitTime);
		}
	}
}
