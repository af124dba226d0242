// Stand-in for the ex2D sprite plug-in's exSpriteAnimState: the playing state of one clip in an exSpriteAnimation
// (its time, and when each frame ends).
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimState
{
	public string name;
	public exSpriteAnimClip clip;
	public WrapMode wrapMode;
	public float speed;
	public float length;
	public float time;
	// End time of each frame, at speed 1.
	public List<float> frameTimes = new List<float>();

	public exSpriteAnimState(exSpriteAnimClip clip)
	{
		this.clip = clip;
		name = clip.name;
		wrapMode = clip.wrapMode;
		speed = clip.speed;
		float end = 0.0f;
		foreach (exSpriteAnimClip.FrameInfo frame in clip.frameInfos)
		{
			end += frame.length;
			frameTimes.Add(end);
		}
		length = end;
	}

	// The frame shown at `t` seconds into the clip, or -1 for a clip with no frames.
	public int GetFrameIndex(float t)
	{
		for (int i = 0; i < frameTimes.Count; i++)
		{
			if (t < frameTimes[i])
			{
				return i;
			}
		}
		return frameTimes.Count - 1;
	}
}
