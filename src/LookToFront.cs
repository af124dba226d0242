/*
 * Turns the transform about z so that baseDirection faces either a given direction or, each frame,
 * the direction moved since the last recorded position. Update limits the turning speed and
 * exposes the unfinished angle in AngleGap.
 */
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
		// Resets the reference point so Update does not react to earlier motion.
		beforePosition = base.transform.position;
	}

	public void SetLookDirectionWithLimit(Vector2 direction, float limit)
	{
		base.transform.localRotation = Quaternion.RotateTowards(base.transform.localRotation, _GetRotate(direction), limit);
	}

	private Quaternion _GetRotate(Vector2 direction)
	{
		direction.Normalize();
		// Nearly aligned directions (dot above 0.99) give no rotation.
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
		Quaternion lookRotation = _GetRotate(direction);
		if (beforePosition != position && base.transform.localRotation != lookRotation)
		{
			Quaternion localRotation = base.transform.localRotation;
			Quaternion targetRotation = _GetRotate(direction);
			float z = localRotation.eulerAngles.z;
			float targetZ = targetRotation.eulerAngles.z;
			if (Mathf.Abs(targetZ - z) > 180f)
			{
				// Takes the short way round: current 350 with target 10 becomes 370, a 20° turn.
				targetZ = Mathf.Sign(targetZ - z) * -360f + targetZ;
			}
			float newZ;
			if (limitRotate)
			{
				float maxStep = maxRotateDegree * Time.deltaTime;
				// Example: 30°/s at 0.1 s per frame allows a 3° step.
				newZ = Mathf.Clamp(targetZ, z - maxStep, z + maxStep);
			}
			else
			{
				newZ = targetZ;
			}
			AngleGap = targetZ - newZ;
			base.transform.localRotation = Quaternion.Euler(0f, 0f, newZ);
			// Moved only when a turn is applied, so without one the next direction spans several
			// frames.
			beforePosition = position;
		}
		else
		{
			AngleGap = 0f;
		}
	}
}
