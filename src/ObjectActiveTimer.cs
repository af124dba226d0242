/*
 * Every m_Time seconds, sets all non-null targets to the opposite of the first target's active
 * state, so they switch together; element 0 is read directly.
 */
using UnityEngine;

public class ObjectActiveTimer : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_TargetObject;

	[SerializeField]
	private float m_Time;

	private float m_DeltTime;

	private void Update()
	{
		m_DeltTime += Time.deltaTime;
		if (m_DeltTime > m_Time)
		{
			TargetObjectActiveSelf(!m_TargetObject[0].activeSelf);
			m_DeltTime = 0f;
		}
	}

	private void TargetObjectActiveSelf(bool active)
	{
		for (int i = 0; i < m_TargetObject.Length; i++)
		{
			if (m_TargetObject[i] != null)
			{
				m_TargetObject[i].SetActive(active);
			}
		}
	}
}
