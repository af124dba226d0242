using UnityEngine;

public class LookToFront : MonoBehaviour
{
	[SerializeField]
	private Vector2 baseDirection;

	[SerializeField]
	private FishShadow shadow;

	private Vector3 beforePosition;

	public float AngleGap;

	[SerializeField]
	private float param;

	[SerializeField]
	public bool limitRotate = true;

	[SerializeField]
	public float maxRotateDegree = 30f;

	public void SetLookDirection(Vector2 direction)
	{
		base.transform.localRotation = _GetRotate(direction);
		beforePosition = base.transform.position;
	}

	public void SetLookDirectionWithLimit(Vector2 direction, float limit)
	{
		base.transform.localRotation = Quaternion.RotateTowards(base.transform.localRotation, _GetRotate(direction), limit);
	}

	private Quaternion _GetRotate(Vector2 direction)
	{
		direction.Normalize();
		// A direction within about 8 degrees of baseDirection (dot above 0.99) gives no rotation
		// at all.
		if (Vector2.Dot(direction, baseDirection) > 0.99f)
		{
			return Quaternion.identity;
		}
		return Quaternion.FromToRotation(baseDirection, direction);
	}

	private void Update()
	{
		Vector3 position = base.transform.position;
		Vector2 direction = position - beforePosition;
		Quaternion quaternion = _GetRotate(direction);
		if (beforePosition != position && base.transform.localRotation != quaternion)
		{
			Quaternion localRotation = base.transform.localRotation;
			Quaternion quaternion2 = _GetRotate(direction);
			float z = localRotation.eulerAngles.z;
			float num = quaternion2.eulerAngles.z;
			// Unwraps the angle so the turn goes the short way. For example, going from 350 to 10
			// sets the target to 370, a 20 degree turn.
			if (Mathf.Abs(num - z) > 180f)
			{
				num = Mathf.Sign(num - z) * -360f + num;
			}
			float z2;
			if (limitRotate)
			{
				// Turning is capped at maxRotateDegree per second.
				float num2 = maxRotateDegree * Time.deltaTime;
				z2 = Mathf.Clamp(num, z - num2, z + num2);
			}
			else
			{
				z2 = num;
			}
			// Holds the part of the turn not yet reached this frame.
			AngleGap = num - z2;
			base.transform.localRotation = Quaternion.Euler(0f, 0f, z2);
			// beforePosition updates only while turning, so the next movement is measured from the
			// last turn point.
			beforePosition = position;
		}
		else
		{
			AngleGap = 0f;
		}
	}
}
