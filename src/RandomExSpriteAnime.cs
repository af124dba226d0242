/*
 * Does the same for an exSpriteAnimation. After an idle wait it plays one of its clips at random,
 * then sets the next wait to a random span plus the current animation's length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomExSpriteAnime : MonoBehaviour
{
	private exSpriteAnimation exAnimation;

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

	public RandomExSpriteAnime()
	{
	}

	private void Awake()
	{
		this.interval = UnityEngine.Random.Range(this.firstMinInterval, this.firstMaxInterval);
		this.exAnimation = base.GetComponent<exSpriteAnimation>();
	}

	private void _SetInterval()
	{
		float clipLength = 0f;
		// Called right after Play in Update, and adds GetCurrentAnimation's length to the wait.
		clipLength = this.exAnimation.GetCurrentAnimation().length;
		this.interval = UnityEngine.Random.Range(this.minInterval, this.maxInterval) + clipLength;
	}

	private exSpriteAnimClip _GetRandomClip()
	{
		List<exSpriteAnimClip> clips = this.exAnimation.animations;
		// Integer Random.Range excludes the upper bound, so every index is valid; an empty list
		// throws here.
		return clips[UnityEngine.Random.Range(0, clips.Count)];
	}

	private void Update()
	{
		if (this.exAnimation.IsPlaying())
		{
			return;
		}
		this.time += Time.deltaTime;
		if (this.time < this.interval)
		{
			return;
		}
		exSpriteAnimClip clip = this._GetRandomClip();
		this.exAnimation.Play(clip.name);
		this.time = 0f;
		this._SetInterval();
	}
}
