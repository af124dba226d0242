using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A landed fish's jump out of the water to the cat: an arc of m_JumpHeight over jumpTime seconds;
/// JumpProgress runs from 0 to 1 on the way.
/// </summary>
public class FishJump : MonoBehaviour
{
	public float jumpTime = 0.8f;

	[SerializeField]
	private float m_JumpHeight = 3f;

	private float m_Progress;

	public float JumpProgress { get { return m_Progress; } }

	public void Setup(Vector3 targetPosition, Action onFinishJump)
	{
		m_Progress = 0f;
		StartCoroutine(_Jump(transform.position, targetPosition, onFinishJump));
	}

	private IEnumerator _Jump(Vector3 from, Vector3 to, Action onFinishJump)
	{
		for (float time = 0f; time < jumpTime; time += Time.deltaTime)
		{
			m_Progress = time / jumpTime;
			transform.position = Vector3.Lerp(from, to, m_Progress) + Vector3.up * (4f * m_JumpHeight * m_Progress * (1f - m_Progress));
			yield return null;
		}
		m_Progress = 1f;
		transform.position = to;
		if (onFinishJump != null)
		{
			onFinishJump();
		}
	}
}
