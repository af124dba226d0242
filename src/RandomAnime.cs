/*
 * Plays a random clip from this object's legacy Animation after it has been idle long enough,
 * leaving out the names in ignoreAnimes. The first wait is drawn from firstMinInterval to
 * firstMaxInterval. After each play, the next wait is a random value from minInterval to
 * maxInterval plus a clip length, and the timer advances only while nothing is playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomAnime : MonoBehaviour
{
	[SerializeField]
	private string[] ignoreAnimes;

	private float time;

	private float interval;

	[SerializeField]
	private float firstMinInterval = 5f;

	[SerializeField]
	private float firstMaxInterval = 5f;

	[SerializeField]
	private float minInterval = 1f;

	[SerializeField]
	private float maxInterval = 3f;

	public RandomAnime()
	{
	}

	private void Awake()
	{
		this.interval = UnityEngine.Random.Range(this.firstMinInterval, this.firstMaxInterval);
	}

	private bool _IsIgnoreAnime(string s)
	{
		return Array.IndexOf<string>(this.ignoreAnimes, s) != -1;
	}

	private void _SetInterval()
	{
		float clipLength = 0f;
		// Reads Animation.clip, the component's default clip, not necessarily the one just played.
		clipLength = base.GetComponent<Animation>().clip.length;
		this.interval = UnityEngine.Random.Range(this.minInterval, this.maxInterval) + clipLength;
	}

	private string _GetRandomClip()
	{
		List<string> clipNames = new List<string>();
		IEnumerator enumerator = base.GetComponent<Animation>().GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				AnimationState state = (AnimationState)enumerator.Current;
				if (this._IsIgnoreAnime(state.name))
				{
					continue;
				}
				clipNames.Add(state.name);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		// Returns an empty string when there are no states or every state is ignored.
		return (clipNames.Count != 0 ? clipNames[UnityEngine.Random.Range(0, clipNames.Count)] : string.Empty);
	}

	private void Update()
	{
		// Returning while a clip plays means the wait counts from the end of playback.
		if (base.GetComponent<Animation>() == null || base.GetComponent<Animation>().isPlaying)
		{
			return;
		}
		this.time += Time.deltaTime;
		if (this.time < this.interval)
		{
			return;
		}
		string clipName = this._GetRandomClip();
		base.GetComponent<Animation>().Play(clipName);
		this.time = 0f;
		this._SetInterval();
	}
}
