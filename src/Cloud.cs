/*
 * Plays the serialized animation clip from a random start point, at a random speed between 0.8 and
 * 1.
 */
using System;
using UnityEngine;

public class Cloud : MonoBehaviour
{
	private void Start()
	{
		base.GetComponent<Animation>()[this.animeName].normalizedTime = UnityEngine.Random.value;
		base.GetComponent<Animation>()[this.animeName].speed = UnityEngine.Random.Range(0.8f, 1f);
		base.GetComponent<Animation>().Play(this.animeName);
	}

	[SerializeField]
	private string animeName;
}
