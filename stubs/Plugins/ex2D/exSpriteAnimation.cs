// Stand-in for the ex2D sprite plug-in's exSpriteAnimation: plays the clips it holds on the exSprite of its object,
// advancing frames by time. A looping clip goes round; any other clip ends on its last frame and stops playing.
// A name it holds no clip for plays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation;
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public bool playAutomatically;

	[NonSerialized] private Dictionary<string, exSpriteAnimState> m_states;
	[NonSerialized] private exSpriteAnimState m_curState;
	[NonSerialized] private bool m_playing;
	[NonSerialized] private int m_shownIndex = -1;

	protected virtual void Start()
	{
		if (playAutomatically)
		{
			PlayDefault();
		}
	}

	protected virtual void Update()
	{
		if (!m_playing || m_curState == null)
		{
			return;
		}
		m_curState.time += Time.deltaTime * m_curState.speed;
		if (m_curState.time >= m_curState.length)
		{
			if (m_curState.wrapMode == WrapMode.Loop && m_curState.length > 0.0f)
			{
				m_curState.time %= m_curState.length;
			}
			else
			{
				m_curState.time = m_curState.length;
				m_playing = false;
			}
		}
		ShowFrame(GetCurFrameIndex());
	}

	// The state of the clip with this name, or null when the animation holds no such clip.
	public exSpriteAnimState GetAnimation(string name)
	{
		if (m_states == null)
		{
			m_states = new Dictionary<string, exSpriteAnimState>();
		}
		exSpriteAnimState state;
		if (name != null && m_states.TryGetValue(name, out state))
		{
			return state;
		}
		exSpriteAnimClip clip = FindClip(name);
		if (clip == null)
		{
			return null;
		}
		state = new exSpriteAnimState(clip);
		m_states[name] = state;
		return state;
	}

	public exSpriteAnimState GetCurrentAnimation()
	{
		return m_curState;
	}

	public void Play(string name)
	{
		exSpriteAnimState state = GetAnimation(name);
		if (state == null)
		{
			Debug.LogWarning("exSpriteAnimation: no clip named " + name + " on " + gameObject.name);
			return;
		}
		m_curState = state;
		state.time = 0.0f;
		m_playing = true;
		m_shownIndex = -1;
		ShowFrame(GetCurFrameIndex());
	}

	public void PlayDefault()
	{
		if (defaultAnimation != null)
		{
			Play(defaultAnimation.name);
		}
	}

	public void Stop()
	{
		if (m_curState != null)
		{
			m_curState.time = 0.0f;
		}
		m_curState = null;
		m_playing = false;
		m_shownIndex = -1;
	}

	// Whether a clip (or the named one) is playing.
	public bool IsPlaying(string name = null)
	{
		return m_playing && m_curState != null && (string.IsNullOrEmpty(name) || m_curState.name == name);
	}

	// Shows frame `index` of the named clip and holds it there (not playing). The index is kept within the clip.
	public void SetFrame(string name, int index)
	{
		exSpriteAnimState state = GetAnimation(name);
		if (state == null)
		{
			return;
		}
		index = Mathf.Clamp(index, 0, state.frameTimes.Count - 1);
		m_curState = state;
		m_playing = false;
		state.time = (index > 0) ? state.frameTimes[index - 1] : 0.0f;
		m_shownIndex = -1;
		ShowFrame(GetCurFrameIndex());
	}

	// The frame shown now, or -1 when no clip is current.
	public int GetCurFrameIndex()
	{
		return (m_curState == null) ? -1 : m_curState.GetFrameIndex(m_curState.time);
	}

	private exSpriteAnimClip FindClip(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		if (animations != null)
		{
			foreach (exSpriteAnimClip clip in animations)
			{
				if (clip != null && clip.name == name)
				{
					return clip;
				}
			}
		}
		if (defaultAnimation != null && defaultAnimation.name == name)
		{
			return defaultAnimation;
		}
		return null;
	}

	private void ShowFrame(int index)
	{
		if (index < 0 || index == m_shownIndex)
		{
			return;
		}
		m_shownIndex = index;
		exSpriteAnimClip.FrameInfo frame = m_curState.clip.frameInfos[index];
		exSprite sprite = GetComponent<exSprite>();
		if (sprite == null || frame.atlas == null)
		{
			return;
		}
		int atlasIndex = (frame.index >= 0) ? frame.index : frame.atlas.GetIndexByName(frame.textureName);
		sprite.SetSprite(frame.atlas, atlasIndex, false);
	}
}
