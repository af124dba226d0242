/*
 * A pooled box that, once marked used, moves along its ToyWorkShop's belt over ten seconds and
 * shows the TrainParts child matching the state of the belt point it is on. Init rewinds it to the
 * start, hidden and unused. Update advances its time, repositions it and sets the finish flag at
 * the end so the workshop recycles it. CheckWork1 and CheckWork2 report whether the elapsed time
 * lies in inspector-set windows.
 */
using UnityEngine;

public class ToyWorkShop_Train : MonoBehaviour
{
	public enum BOX_STATE
	{
		TRAIN1WOOD = 0,
		TRAIN1,
		TRAIN2,
		TRAIN3,
		TRAIN4,
		TRAIN5,
		TRAIN5_1,
		TRAIN6,
		NUM,
	}
	public GameObject[] TrainParts;
	public float Work1Start;
	public float Work1End;
	public float Work2Start;
	public float Work2End;
	
	private bool m_Used;
	private ToyWorkShop m_ToyWorkShop;	// 親
	private float m_Time;
	private float m_TimeMax;
	private bool m_FinishFlag;

	public void Init( ToyWorkShop fac )
	{
		m_ToyWorkShop = fac;
		m_Time = 0.0f;
		// Total belt travel time in seconds; the progress fraction is m_Time / 10.
		m_TimeMax = 10.0f;	// ベルトのスピード
		m_FinishFlag = false;
		SetUsed(false);
		if(m_ToyWorkShop != null)
		{
			ToyWorkShop.BeltLineParam prm = null;
			this.transform.localPosition = m_ToyWorkShop.GetBeltLinePos(0.0f, ref prm);
			SetVisual(prm);
		}
		// Hidden after SetVisual, so a reset box shows nothing until Update runs with m_Used set.
		Hide();
	}
	public bool CheckFinish()
	{
		return m_FinishFlag;
	}
	private void SetVisual(ToyWorkShop.BeltLineParam prm)
	{
		Hide();
		if( prm != null)
		{
			// The state value indexes TrainParts, so TrainParts needs an entry for each state used
			// in BeltLineData.
			TrainParts[(int)prm.state].SetActive(true);
		}
	}
	public void SetUsed(bool use)
	{
		m_Used = use;
	}
	public bool IsUsed()
	{
		return m_Used;
	}
	public void Hide()
	{
		for( int i = 0; i < TrainParts.Length; i++ )
		{
			TrainParts[i].SetActive( false );
		}
	}

	public bool CheckStop()
	{
		if(m_Time >= m_TimeMax)
		{
			return true;
		}
		return false;
	}
	// Update is called once per frame
	void Update () 
	{
		if(m_Used == false)
		{
			return;
		}
		// ベルトコンベヤで進める
		m_Time += Time.deltaTime;
		// Clamping keeps the fraction at most 1, and the finish flag stays set until Init.
		if(m_Time >= m_TimeMax)
		{
			m_Time = m_TimeMax;
			m_FinishFlag = true;
		}
		if(m_ToyWorkShop != null)
		{
			ToyWorkShop.BeltLineParam prm = null;
			this.transform.localPosition = m_ToyWorkShop.GetBeltLinePos(m_Time / m_TimeMax, ref prm);
			SetVisual(prm);
		}

	}

	public bool CheckWork1()
	{
		if(IsUsed() == false)
		{
			return false;
		}
		// Bounds are inclusive seconds of m_Time. Example: Work1Start 2 and Work1End 3 give true
		// from 2 s through 3 s.
		if( Work1Start <= m_Time && Work1End >= m_Time )
		{
			return true;
		}
		return false;
	}
	public bool CheckWork2()
	{
		if(IsUsed() == false)
		{
			return false;
		}
		if( Work2Start <= m_Time && Work2End >= m_Time )
		{
			return true;
		}
		return false;
	}
}
