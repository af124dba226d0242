/*
 * On tap, restarts the object's Animation with the turned or the normal tap clip, chosen by
 * objManager.HasTurned.
 */
using UnityEngine;

public class Koboshi : DecopartsManager {

	public override void TapAction()
	{
		if(GetComponent<Animation>().isPlaying)
		{
			GetComponent<Animation>().Stop();
		}
		
		if (objManager.HasTurned) {
			GetComponent<Animation>().Play("KoboshiTap___turn");
		} else {
			GetComponent<Animation>().Play("KoboshiTap");
		}
	}
}
