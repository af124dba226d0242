/*
 * Switches on one of four loading indicators, picked by a side-diamond count of 1, 4, 9 or 16.
 */
using UnityEngine;

public class LoadingObjectController : MonoBehaviour
{
	[SerializeField]
	private Transform m_SideDiamond1;

	[SerializeField]
	private Transform m_SideDiamond4;

	[SerializeField]
	private Transform m_SideDiamond9;

	[SerializeField]
	private Transform m_SideDiamond16;

	/// <summary>
	/// Any other value does nothing, and enabling one never hides the others; DisableLoadingObject
	/// turns all four off.
	/// </summary>
	public void EnableLoadingObject(int sideDiamond)
	{
		switch (sideDiamond)
		{
		case 1:
			this.m_SideDiamond1.gameObject.SetActive(true);
			break;
		case 4:
			this.m_SideDiamond4.gameObject.SetActive(true);
			break;
		case 9:
			this.m_SideDiamond9.gameObject.SetActive(true);
			break;
		case 16:
			this.m_SideDiamond16.gameObject.SetActive(true);
			break;
		}
	}

	public void DisableLoadingObject()
	{
		this.m_SideDiamond1.gameObject.SetActive(false);
		this.m_SideDiamond4.gameObject.SetActive(false);
		this.m_SideDiamond9.gameObject.SetActive(false);
		this.m_SideDiamond16.gameObject.SetActive(false);
	}
}
