/*
 * Each frame, every assigned lamp that is not already playing the clip starts it with a chance of
 * RandomPercent in 100.
 */
using UnityEngine;

public class BambooGrass : MonoBehaviour {

	[SerializeField]
	private Animation[] lamp;

	[SerializeField]
	private string AnimationName;

	[SerializeField]
	private int RandomPercent;

	void Update () {
		RandomLamp ();
	}

	public void RandomLamp()
	{
		for( var i = 0; i < lamp.Length; i++ )
		{
			var ran = Random.Range (0,100);
			if( lamp[i] != null && !lamp[i].IsPlaying (AnimationName) && ran < RandomPercent )
			{
				lamp[i].Play (AnimationName);
			}
		}
	}
}
