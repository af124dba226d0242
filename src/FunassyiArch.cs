/*
 * Plays a random tap sound when tapped. PlaySE plays a random action sound, but only while
 * objectRenderer is visible on screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FunassyiArch : Woodgate
{
	[SerializeField] protected List<SoundManager.SE> tapSE;
	[SerializeField] protected List<SoundManager.SE> actionSE;
	[SerializeField] private Renderer objectRenderer;  // SE再生用のRenderer


	public override void TapAction()
	{
		// The integer Random.Range excludes its maximum, so the index falls in 0..Count-1.
		int index = UnityEngine.Random.Range(0, tapSE.Count);
		EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index], -1);
	}
	
	// SE再生用メソッド
	public void PlaySE()
	{
		int index = UnityEngine.Random.Range(0, actionSE.Count);
		if (objectRenderer.isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE[index], -1);
		}
	}
}
