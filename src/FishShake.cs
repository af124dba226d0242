/*
 * Repeats a short z-axis shake: each 0.2-second shake starts after a random 2–5 second delay, and
 * its completion callback schedules the next one.
 */
using UnityEngine;

public class FishShake : MonoBehaviour{

	void Start () {
		this._SetShacke();
	}
	private void _SetShacke(){
		iTween.ShakeRotation(
			base.gameObject,
			iTween.Hash(
				"x", 0f,
				"y", 0f,
				"z", 15f,
				"time", 0.2f,
				"delay", Random.Range(2f, 5f),
				"oncomplete", "_OnComplete",
				"oncompletetarget", base.gameObject
			)
		);
	}

	private void _OnComplete(){
		this._SetShacke();
	}

}
