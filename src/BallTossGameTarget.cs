/*
 * Moves a marker to one of its child positions, chosen by the station's success ball count and
 * clamped to the last one; for example, with 5 positions and 7 balls, position 4 is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallTossGameTarget : MonoBehaviour
{
	[SerializeField]
	private BallTossGame m_Decoparts;
	[SerializeField]
	private List<Vector3> m_Poses;
	private Transform m_CachedTranf;

	private void Awake()
	{
		this.m_Poses = new List<Vector3>();
		for(int i=0;i<this.transform.childCount;i++){
			// Children must be named Target0 upward, one name per child, because they are looked
			// up by that name; this list replaces any serialized value.
			this.m_Poses.Add( this.transform.FindChild("Target"+i).localPosition );
		}
	}

	private void Update()
	{
		if ( this.m_CachedTranf == null )
		{
			this.m_CachedTranf = this.transform;
		}
		
		if ( this.m_Decoparts.m_SuccessBallPool == null )
			this.m_CachedTranf.localPosition = this.m_Poses[0];
		else if ( this.m_Decoparts.m_SuccessBallPool.transform.childCount < this.m_Poses.Count)
			this.m_CachedTranf.localPosition = this.m_Poses[ this.m_Decoparts.m_SuccessBallPool.transform.childCount ];
		else
			this.m_CachedTranf.localPosition = this.m_Poses[ this.m_Poses.Count - 1 ];

	}
}
