using System.Collections;
using UnityEngine;

/// <summary>
/// The sailor cat on the ship: it waits facing us, stands with its back to us, or cheers with its
/// back to us once (then stands) or over and over. Each look is a clip of its Animation.
/// </summary>
public class SailorCatLoopAnimation : MonoBehaviour
{
	[SerializeField] private string m_WaitFront = "WaitFront";
	[SerializeField] private string m_StayBack = "StayBack";
	[SerializeField] private string m_GladBack = "GladBack";

	public void StartWaitFront()
	{
		_Play(m_WaitFront, false);
	}

	public void StartStayBack()
	{
		_Play(m_StayBack, false);
	}

	public void StartGladBack()
	{
		_Play(m_GladBack, false);
		StartCoroutine(_ThenStayBack());
	}

	public void StartGladBackLoop()
	{
		_Play(m_GladBack, true);
	}

	void _Play(string clip, bool loop)
	{
		StopAllCoroutines();
		Animation anime = GetComponent<Animation>();
		if (anime == null)
		{
			return;
		}
		if (anime[clip] != null)
		{
			anime[clip].wrapMode = loop ? WrapMode.Loop : WrapMode.Default;
		}
		anime.Play(clip);
	}

	IEnumerator _ThenStayBack()
	{
		Animation anime = GetComponent<Animation>();
		while (anime != null && anime.isPlaying)
		{
			yield return null;
		}
		_Play(m_StayBack, false);
	}
}
