// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): sound as a plain state holder. Nothing is
// heard; a source "plays" its clip for the clip's length by the frame clock (a blank clip has none).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;
		public int samples;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		private bool m_Playing;
		private float m_StartedAt;

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null)
				{
					return false;
				}
				if (!loop && Time.time - m_StartedAt >= clip.length)
				{
					m_Playing = false;
				}
				return m_Playing;
			}
		}

		public float time
		{
			get { return m_Playing && clip != null && clip.length > 0f ? (Time.time - m_StartedAt) % clip.length : 0f; }
			set { m_StartedAt = Time.time - value; }
		}

		public void Play()
		{
			m_Playing = clip != null && clip.length > 0f;
			m_StartedAt = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
