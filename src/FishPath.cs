/*
 * Returns a world-space path made by adding the object's position to each local point in Points.
 * The path is recomputed only when the position has changed since the last call.
 */
using UnityEngine;

public class FishPath : MonoBehaviour{
	private Vector3[] path;
	[SerializeField]
	public Vector3[] Points = new Vector3[0];
	private Vector3 beforePosition = Vector3.zero;
	
	public Vector3[] GetPath(){
		_ResetPosition();
		return path;
	}
	
	private void _ResetPosition(){
		var nowPosition = transform.position;
		if(path == null){
			path = new Vector3[Points.Length];
		}else if(beforePosition == nowPosition){
			return;
		}
		beforePosition = nowPosition;
		for(var idx = 0; idx < Points.Length; idx++){
			var point = Points[idx];
			path[idx] = nowPosition + point;
		}
	}
}
