// Stand-in for the ex2D sprite plug-in's exCollisionHelper: keeps the object's BoxCollider the size of its ex2D
// plane while autoResizeCollision is on (depth: `length`, or with autoLength the plane's shorter side).
using UnityEngine;

public class exCollisionHelper : MonoBehaviour
{
	public bool autoResizeCollision;
	public bool autoLength;
	public float length = 1.0f;

	protected virtual void LateUpdate()
	{
		if (!autoResizeCollision)
		{
			return;
		}
		exSpriteBase plane = GetComponent<exSpriteBase>();
		BoxCollider box = GetComponent<BoxCollider>();
		if (plane == null || box == null)
		{
			return;
		}
		Rect rect = plane.boundingRect;
		float depth = autoLength ? Mathf.Min(rect.width, rect.height) : length;
		box.center = new Vector3(rect.center.x, rect.center.y, 0.0f);
		box.size = new Vector3(rect.width, rect.height, depth);
	}
}
