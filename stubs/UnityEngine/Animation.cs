// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the legacy Animation component as a state
// holder. Nothing moves: an Animation plays only the clips it holds (none, unless the code adds some), a playing
// state's time runs with the frame clock, and a clip that does not loop stops after its length. With no clips,
// Play does nothing and isPlaying is false, so the code goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Has only three of Unity's wrap modes, where Unity's WrapMode also has Clamp, PingPong and
	/// ClampForever. Here any mode but Loop makes a state stop after its length.
	/// </summary>
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public bool legacy = true;
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		// An event calls the method of that name on the animated object's behaviours when the clip's time reaches it.
		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
			m_Events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_Clip;
		internal string m_Name;
		internal bool m_Playing;
		private float m_BaseTime;
		private float m_Since;
		private float m_Speed = 1f;

		internal AnimationState(AnimationClip clip, string name)
		{
			m_Clip = clip;
			m_Name = name;
			wrapMode = clip.wrapMode;
		}

		public AnimationClip clip { get { return m_Clip; } }
		public string name { get { return m_Name; } set { m_Name = value; } }
		public float length { get { return m_Clip.length; } }
		public WrapMode wrapMode { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public bool enabled { get { return m_Playing; } set { Rebase(); m_Playing = value; } }

		private void Rebase()
		{
			m_BaseTime = time;
			m_Since = Time.time;
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				Rebase();
				m_Speed = value;
			}
		}

		public float time
		{
			get { return m_Playing ? m_BaseTime + (Time.time - m_Since) * m_Speed : m_BaseTime; }
			set
			{
				m_BaseTime = value;
				m_Since = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? m_Speed / length : m_Speed; }
			set { speed = value * length; }
		}

		internal bool Loops
		{
			get { return wrapMode == WrapMode.Loop; }
		}

		// Still running: a looping state until stopped; a once-state until its time passes its length.
		internal bool Running
		{
			get
			{
				if (!m_Playing)
				{
					return false;
				}
				if (Loops)
				{
					return true;
				}
				float t = time;
				if (m_Speed >= 0f ? t >= length : t <= 0f)
				{
					m_Playing = false;
					m_BaseTime = 0f;
					return false;
				}
				return true;
			}
		}

		internal void Start()
		{
			m_Playing = true;
			m_BaseTime = m_Speed >= 0f ? 0f : length;
			m_Since = Time.time;
			m_EventsSince = Time.time;
			m_EventsFired = 0;
		}

		internal void Stop()
		{
			m_Playing = false;
			m_BaseTime = 0f;
			m_EventsFired = m_Clip.m_Events.Count;
		}

		// The events of a play: those its time (from Play, until stopped) has reached and that have not fired yet.
		private float m_EventsSince;
		internal int m_EventsFired = int.MaxValue;

		internal List<AnimationEvent> DueEvents()
		{
			List<AnimationEvent> due = new List<AnimationEvent>();
			float t = (Time.time - m_EventsSince) * m_Speed;
			while (m_EventsFired < m_Clip.m_Events.Count && m_Clip.m_Events[m_EventsFired].time <= t + 1E-04f)
			{
				due.Add(m_Clip.m_Events[m_EventsFired++]);
			}
			return due;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		private WrapMode m_WrapMode;
		private List<AnimationState> m_States = new List<AnimationState>();

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState s in m_States)
				{
					s.wrapMode = value;
				}
			}
		}

		internal override void OnCloned(Component source)
		{
			m_States = new List<AnimationState>();
			foreach (AnimationState s in ((Animation)source).m_States)
			{
				AnimationState copy = new AnimationState(s.clip, s.name);
				copy.wrapMode = s.wrapMode;
				copy.speed = s.speed;
				m_States.Add(copy);
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.name == name)
					{
						return s;
					}
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.Running)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.Running;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				return;
			}
			m_States.RemoveAll(s => s.name == newName);
			AnimationState s = new AnimationState(clip, newName);
			if (m_WrapMode != WrapMode.Default)
			{
				s.wrapMode = m_WrapMode;
			}
			m_States.Add(s);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public bool Play()
		{
			// In Unity, Play() plays the default clip. Here it looks the state up by the clip's
			// name, so it returns false unless a clip of that name was added with AddClip, because
			// setting clip adds no state.
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				return false;
			}
			// Every other state stops here, whatever its layer; Unity's default play mode
			// (StopSameLayer) stops only the states on the same layer.
			foreach (AnimationState other in m_States)
			{
				if (other != s)
				{
					other.Stop();
				}
			}
			s.Start();
			if (s.clip.m_Events.Count > 0 && !s_WithEvents.Contains(this))
			{
				s_WithEvents.Add(this);
			}
			return true;
		}

		// The animations playing a clip with events; the frame loop fires them after Update (Engine.Step).
		private static readonly List<Animation> s_WithEvents = new List<Animation>();

		internal static void FireEvents()
		{
			foreach (Animation animation in s_WithEvents.ToArray())
			{
				bool pending = false;
				if (animation != null && animation.gameObject.activeInHierarchy)
				{
					foreach (AnimationState state in animation.m_States.ToArray())
					{
						foreach (AnimationEvent evt in state.DueEvents())
						{
							foreach (MonoBehaviour behaviour in animation.GetComponents<MonoBehaviour>())
							{
								System.Reflection.MethodInfo method = Messages.FindByName(behaviour.GetType(), evt.functionName, false);
								if (method != null)
								{
									Engine.Send(behaviour, method);
								}
							}
						}
						pending |= state.m_EventsFired < state.clip.m_Events.Count;
					}
				}
				if (!pending)
				{
					s_WithEvents.Remove(animation);
				}
			}
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f, 0.3f);
		}

		public void Blend(string animation, float targetWeight)
		{
			Blend(animation, targetWeight, 0.3f);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			// Blend here ignores targetWeight and fadeLength and only starts the state at once if
			// it is not running; in Unity it fades the state's weight toward targetWeight over
			// fadeLength seconds.
			AnimationState s = this[animation];
			if (s != null && !s.Running)
			{
				s.Start();
			}
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.Stop();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// A curve through its keys (Hermite between neighbours, with their tangents), held flat outside them.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public int length { get { return keys.Length; } }

		public Keyframe this[int index] { get { return keys[index]; } }

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i];
				Keyframe b = keys[i + 1];
				if (time > b.time)
				{
					continue;
				}
				float dt = b.time - a.time;
				if (dt <= 0f)
				{
					return b.value;
				}
				float t = (time - a.time) / dt;
				float t2 = t * t;
				float t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
