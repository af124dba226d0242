using System.Collections.Generic;
using UnityEngine;

/// <summary>The sound effects a decoration plays on an action: one of them at random.</summary>
public class TapSound : MonoBehaviour
{
	[SerializeField]
	private List<SoundManager.SE> m_SEList = new List<SoundManager.SE>();

	/// <summary>Plays one of the effects at random, even while it already plays.</summary>
	public void PlayForceRandomSE()
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if (soundManager == null || m_SEList.Count == 0)
		{
			return;
		}
		soundManager.Play(m_SEList[Random.Range(0, m_SEList.Count)], -1);
	}
}
