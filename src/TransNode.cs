/*
 * A path-search waypoint: its linked neighbours plus an offset added to its transform position.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransNode : MonoBehaviour
{
	[SerializeField]
	public List<TransNode> m_connectNode;

	private Vector3 m_offset = Vector3.zero;
	
	public Vector3 GetOffset(){ return m_offset; }
	public void SetOffset( Vector3 _offset ){ m_offset = _offset; }
}
