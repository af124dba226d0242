using UnityEngine;

public static class TransformUtility
{
	/// <summary>
	/// Only x and y are taken from the argument. The current local z is kept so sorting depth is
	/// unchanged.
	/// </summary>
	public static void SetLocalXY(this Transform transform, Vector3 xy)
	{
		// z はそのままで x y だけセットする
		xy.z = transform.localPosition.z;
		transform.localPosition = xy;
	}
}
