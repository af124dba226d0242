using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A point that flies to an icon: Init sends a copy of this object from a position to the target,
/// the index-th one a little later than the one before, and calls back when it arrives.
/// </summary>
public class PointAnimation : MonoBehaviour
{
	[SerializeField] private float m_FlyTime = 0.5f;
	[SerializeField] private float m_Interval = 0.1f;

	public void Init(Transform target, Vector3 from, int index, Action callback)
	{
		PointAnimation point = (PointAnimation)Instantiate(this);
		point.transform.parent = target.parent;
		point.transform.position = from;
		point.gameObject.SetActive(true);
		point.StartCoroutine(point._Fly(target, index * m_Interval, callback));
	}

	IEnumerator _Fly(Transform target, float delay, Action callback)
	{
		yield return new WaitForSeconds(delay);
		Vector3 from = transform.position;
		for (float t = 0f; t < m_FlyTime; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(from, target.position, t / m_FlyTime);
			yield return null;
		}
		if (callback != null)
		{
			callback();
		}
		Destroy(gameObject);
	}
}
