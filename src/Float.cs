using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The float (bobber) on the fishing line: Throw flies it from the rod's tip in an arc onto the water,
/// where its buoy (if it has one) drops in and bobs, and then calls back; Reset takes it out of the water.
/// </summary>
public class Float : MonoBehaviour
{
	[SerializeField]
	private float m_ThrowTime = 0.6f;

	[SerializeField]
	private float m_ThrowHeight = 3f;

	[SerializeField]
	private Buoy m_Buoy;

	public void Reset()
	{
		StopAllCoroutines();
		if (m_Buoy != null)
		{
			m_Buoy.Hide();
		}
		gameObject.SetActive(false);
	}

	public void Throw(Vector3 from, Vector3 to, Action onLanding)
	{
		gameObject.SetActive(true);
		transform.position = from;
		StartCoroutine(_Throw(from, to, onLanding));
	}

	private IEnumerator _Throw(Vector3 from, Vector3 to, Action onLanding)
	{
		for (float time = 0f; time < m_ThrowTime; time += Time.deltaTime)
		{
			float t = time / m_ThrowTime;
			transform.position = Vector3.Lerp(from, to, t) + Vector3.up * (4f * m_ThrowHeight * t * (1f - t));
			yield return null;
		}
		transform.position = to;
		if (m_Buoy != null)
		{
			m_Buoy.Show();
		}
		if (onLanding != null)
		{
			onLanding();
		}
	}
}
