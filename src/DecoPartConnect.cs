using UnityEngine;

/// <summary>
/// A decoration that joins the same decoration next to it (fences, ribbons): the parts that bridge
/// to the neighbour at coord - (0, 1) (m_ConnectRight) and at coord + (1, 0) (m_ConnectLeft) show
/// only while that neighbour is there. DecoPartConnectManager rechecks every piece when a held
/// piece crosses a cell; the held piece counts at the cell it is held over.
/// </summary>
public class DecoPartConnect : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ConnectRight;
	[SerializeField]
	private GameObject m_ConnectLeft;

	public ObjectManager objManager;

	private bool m_Visible = true;
	private bool m_RightConnected;
	private bool m_LeftConnected;

	protected virtual void Awake()
	{
		objManager = GetComponent<ObjectManager>();
	}

	void Update()
	{
		// Shown again once the placed object has loaded.
		if (!m_Visible && objManager != null && objManager.IsReady())
		{
			SetVisible(true);
		}
	}

	/// <summary>Joins the neighbours; grabbing is the piece held in the hand, or null.</summary>
	public void CheckConnect(DecoPartConnect grabbing)
	{
		if (objManager == null)
		{
			return;
		}
		Vector2Int coord = objManager.m_Coord;
		m_RightConnected = _IsSame(coord - new Vector2Int(0, 1), grabbing);
		m_LeftConnected = _IsSame(coord + new Vector2Int(1, 0), grabbing);
		_Apply();
		ConnectAction();
	}

	/// <summary>What a piece does besides showing its joins.</summary>
	public virtual void ConnectAction()
	{
	}

	public void SetVisible(bool visible)
	{
		m_Visible = visible;
		_Apply();
	}

	bool _IsSame(Vector2Int coord, DecoPartConnect grabbing)
	{
		if (grabbing != null && grabbing != this && grabbing.objManager != null && grabbing.objManager.m_Coord == coord)
		{
			return grabbing.objManager.m_ObjectType == objManager.m_ObjectType;
		}
		MapGridController grid = MapController.sInstance.GetMapGrid(coord);
		return grid != null && grid.m_ObjectType == objManager.m_ObjectType;
	}

	void _Apply()
	{
		if (m_ConnectRight != null)
		{
			m_ConnectRight.SetActive(m_Visible && m_RightConnected);
		}
		if (m_ConnectLeft != null)
		{
			m_ConnectLeft.SetActive(m_Visible && m_LeftConnected);
		}
	}
}
