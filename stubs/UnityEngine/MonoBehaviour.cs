// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the base of the game's scripts. Its messages
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy) are found by reflection and called
// by the frame loop (Engine.cs); coroutines and Invoke run there too.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableCalled;
		internal bool m_DestroyCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.FindByName(GetType(), methodName, value != null);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			if (routine == null)
			{
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName, null, null);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
			{
				Engine.StopCoroutines(this, null, routine, null);
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				Engine.StopCoroutines(this, null, null, routine);
			}
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null, null, null);
		}

		// Calls the method by name after time seconds.
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
