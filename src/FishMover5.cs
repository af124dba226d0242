using UnityEngine;

/// <summary>
/// A fish going for the float: ApproachFloat(true) takes it off its path (FishMover2) and swims it to
/// the float at its MinSpeed; on reaching it the fish bites (FishingPoint.HookFish). ApproachFloat(false)
/// sends it back to its path.
/// </summary>
public class FishMover5 : MonoBehaviour
{
	[SerializeField]
	private float m_BiteDistance = 0.3f;

	private FishListParam.InnerClass m_Info;
	private Float m_Float;
	private FishingPoint m_Point;

	public void SetParam(FishListParam.InnerClass info)
	{
		m_Info = info;
	}

	public void ApproachFloat(bool enter, Float fishingFloat, FishingPoint fishingPoint)
	{
		m_Float = fishingFloat;
		m_Point = fishingPoint;
		GetComponent<FishMover2>().enabled = !enter;
		enabled = enter;
	}

	void Update()
	{
		if (m_Float == null)
		{
			return;
		}
		Vector3 target = m_Float.transform.position;
		target.z = transform.position.z;
		transform.position = Vector3.MoveTowards(transform.position, target, m_Info.MinSpeed * Time.deltaTime);
		if ((target - transform.position).sqrMagnitude <= m_BiteDistance * m_BiteDistance)
		{
			enabled = false;
			m_Point.HookFish(GetComponent<Fish>());
		}
	}
}
