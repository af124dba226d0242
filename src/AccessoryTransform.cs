using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where one accessory part sits on the cat for each picture of the cat's body, shipped as
/// Resources/Transform/&lt;part name&gt; (AccessoryManager.m_AccessoryTransform). A frame is found by the body
/// sprite's name and facing (FrameKey); a mirrored facing without a frame of its own uses the other
/// facing's frame with x mirrored, as the body sprite is mirrored.
/// </summary>
public class AccessoryTransform : ScriptableObject
{
	/// <summary>The picture the cat's body (or the hand part that carries the accessory) shows now.</summary>
	public class FrameKey
	{
		public exAtlas atlas;
		public string spriteName;
		public bool turn;
	}

	[Serializable]
	public class Frame
	{
		public string spriteName = string.Empty;
		public bool turn;
		public Vector3 position;
		/// <summary>The part is not shown on this picture (e.g. a tail behind a sleeping cat).</summary>
		public bool hide;
	}

	[SerializeField]
	private List<Frame> m_Frames = new List<Frame>();

	/// <summary>
	/// The part's place and visibility on the picture of key; false when the part has no frame for it.
	/// </summary>
	public bool TryGetFrame(FrameKey key, out Vector3 position, out bool hide)
	{
		position = Vector3.zero;
		hide = false;
		Frame mirrored = null;
		foreach (Frame frame in m_Frames)
		{
			if (frame.spriteName != key.spriteName)
			{
				continue;
			}
			if (frame.turn == key.turn)
			{
				position = frame.position;
				hide = frame.hide;
				return true;
			}
			mirrored = frame;
		}
		if (mirrored == null)
		{
			return false;
		}
		position = Vector3.Scale(mirrored.position, new Vector3(-1f, 1f, 1f));
		hide = mirrored.hide;
		return true;
	}
}
