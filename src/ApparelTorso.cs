using UnityEngine;

public class ApparelTorso : MonoBehaviour {
	/// <summary>The book's chests (Chest/1..3), each with its drawers (Drawer1..4).</summary>
	public enum ChestObj { SIZE = 3 }
	public enum StrageObj { SIZE = 4 }
	[SerializeField]
	private GameObject m_SccessA;
	[SerializeField]
	private GameObject m_SccessB;
	[SerializeField]
	private GameObject m_SccessC;
	[SerializeField]
	private GameObject m_FailedD;
	[SerializeField]
	private GameObject m_Measure;
	[SerializeField]
	private GameObject m_HalfWay;

	/// <summary>
	/// Every state below calls this first, so at most one of the six result objects is shown at a
	/// time.
	/// </summary>
	public void Clear()
	{
		if(m_SccessA != null)
			m_SccessA.SetActive(false);
		if(m_SccessB != null)
			m_SccessB.SetActive(false);
		if(m_SccessC != null)
			m_SccessC.SetActive(false);
		if(m_FailedD != null)
			m_FailedD.SetActive(false);
		if(m_Measure != null)
			m_Measure.SetActive(false);
		if(m_HalfWay != null)
			m_HalfWay.SetActive(false);

	}
	
	public void Measure()
	{
		Clear();
		if(m_Measure != null)
			m_Measure.SetActive(true);
	}
	
	public void HalfWay()
	{
		Clear();
		if(m_HalfWay != null)
			m_HalfWay.SetActive(true);
	}

	public bool Result()
	{
		Clear();
		// Range with ints excludes the upper bound, so roll is 0 to 3: three success panels and one
		// failure, each with a one in four chance.
		int roll = Random.Range(0, 4);
		if(roll == 0)
		{
			if(m_SccessA != null)
				m_SccessA.SetActive(true);
		}
		else if(roll == 1)
		{
			if(m_SccessB != null)
				m_SccessB.SetActive(true);
		}
		else if(roll == 2)
		{
			if(m_SccessC != null)
				m_SccessC.SetActive(true);
		}
		else if(m_FailedD != null)
		{
			m_FailedD.SetActive(true);
			return false;
		}
		return true;
	}
}
