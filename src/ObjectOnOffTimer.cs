/*
 * Every m_Time seconds, flips each non-null target's own active state, so targets that start out
 * of step stay out of step.
 */
using UnityEngine;

public class ObjectOnOffTimer : MonoBehaviour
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
			TargetObjectActiveSelf();
			m_DeltTime = 0f;
		}
	}

	private void TargetObjectActiveSelf()
	{
		for (int i = 0; i < m_TargetObject.Length; i++)
		{
			if (m_TargetObject[i] != null)
			{
				m_TargetObject[i].SetActive(!m_TargetObject[i].activeSelf);
			}
		}
	}
}
