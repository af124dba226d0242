// Stand-in for the ex2D sprite plug-in's exSpriteAnimClip: an asset listing the frames of a sprite animation (each
// an atlas picture shown for a length of time), its speed and its wrap mode.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
	[Serializable]
	public class FrameInfo
	{
		public string textureName;
		public exAtlas atlas;
		public int index = -1;
		// Seconds the frame is shown at speed 1.
		public float length;
	}

	public WrapMode wrapMode = WrapMode.Once;
	public float speed = 1.0f;
	public List<FrameInfo> frameInfos = new List<FrameInfo>();

	// Seconds the whole clip takes at speed 1.
	public float length
	{
		get
		{
			float total = 0.0f;
			foreach (FrameInfo frame in frameInfos)
			{
				total += frame.length;
			}
			return total;
		}
	}
}
