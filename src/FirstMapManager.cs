/*
 * Gives other code access to first-map pieces set in the inspector: the broken bridge, staircase
 * and sandy beach field managers, and the finished bridge and staircase objects. OpenTrack slides
 * two transforms to fixed local positions.
 */
using UnityEngine;

//Map1を制御します
public class FirstMapManager : MonoBehaviour
{
	#region Serializable

	//カンバン
	[SerializeField]private ExtendFieldManager[] m_KanbanList;

	//橋
	[SerializeField]private GameObject m_CompleteBridge;
	[SerializeField]private ExtendFieldManager m_BrokenBridge;

	//階段
	[SerializeField]private GameObject m_CompleteStaircase;
	[SerializeField]private ExtendFieldManager m_BrokenStaircase;

	//砂
	[SerializeField]private ExtendFieldManager m_BrokenSandyBeach;

	//屋台
	[SerializeField]private Transform m_trackLeft;
	[SerializeField]private Transform m_trackRight;
	#endregion

	public ExtendFieldManager GetBrokenBridge()
	{
		return m_BrokenBridge;
	}

	public ExtendFieldManager GetBrokenStaircase()
	{
		return m_BrokenStaircase;
	}

	public ExtendFieldManager GetBrokenSandyBeach()
	{
		return m_BrokenSandyBeach;
	}

	public GameObject GetBridgeObj()
	{
		return m_CompleteBridge;
	}

	public GameObject GetStaircaseObj()
	{
		return m_CompleteStaircase;
	}

	/// <summary>
	/// Only x and y are set to fixed values and each transform keeps its own z, so calling this
	/// again gives the same result.
	/// </summary>
	public void OpenTrack(){
		m_trackLeft.localPosition = new Vector3 (60.5f,26.4f,m_trackLeft.localPosition.z);
		m_trackRight.localPosition = new Vector3 (72.3f,32.7f,m_trackRight.localPosition.z);
	}
}
