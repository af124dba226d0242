using UnityEngine;

/// <summary>
/// An effect that plays once: SetOneShot(time) removes its object when the time has passed.
/// </summary>
public class OneShot : MonoBehaviour
{
	public void SetOneShot(float time)
	{
		Destroy(gameObject, time);
	}
}
