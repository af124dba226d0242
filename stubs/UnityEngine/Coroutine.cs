// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): coroutine handles and the things a
// coroutine may yield (run by the frame loop in Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal bool m_Running;
		// What it waits for: see Engine.WaitKind.
		internal int m_WaitKind;
		internal object m_Wait;
		internal int m_YieldFrame;
		internal float m_ResumeTime;
		internal List<Coroutine> m_Waiters;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// A yield instruction that keeps the coroutine waiting while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		internal bool m_AllowSceneActivation = true;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}
	}
}
