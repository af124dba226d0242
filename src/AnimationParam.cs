/*
 * Each frame, while Deco is set, places this object at Position locally, with x negated when Deco
 * reports it is turned.
 */
using UnityEngine;

public class AnimationParam : MonoBehaviour
{
	public DecopartsManager Deco;
	public Vector3 Position = Vector3.zero;
	
	void Update()
	{
		if( Deco != null )
		{
			Vector3 vPos = Position;
			if (Deco.IsTurned() )
			{
				vPos.x = -vPos.x;
				transform.localPosition = vPos;
			}
			else
			{
				transform.localPosition = Position;
			}
		}
	}
}
