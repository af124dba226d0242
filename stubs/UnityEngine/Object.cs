// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the base of every engine object, with the
// engine's null semantics (a destroyed object == null), Instantiate, Destroy and the object searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextInstanceID;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		internal string m_Name;

		public Object()
		{
			// Ids count up from 1 here, so every object gets a positive id, while Unity gives
			// objects created at run time negative instance ids.
			m_InstanceID = ++s_NextInstanceID;
			m_Name = string.Empty;
		}

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName()
		{
			return m_Name;
		}

		internal virtual void SetObjectName(string value)
		{
			m_Name = value;
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		internal static bool IsDead(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xDead = IsDead(x);
			bool yDead = IsDead(y);
			if (xDead || yDead)
			{
				return xDead && yDead;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsDead(exists);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object))
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, null, null);
		}

		// ---- Destroy ----

		// Takes effect at the end of the current frame (or after t seconds).
		public static void Destroy(Object obj, float t)
		{
			Engine.ScheduleDestroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Engine.ScheduleDestroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Engine.ScheduleDestroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// The flag is ignored here, while Unity refuses to destroy an asset unless
		/// allowDestroyingAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			}
		}

		// ---- Searches (active objects of the loaded scenes) ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = Engine.FindObjects(type, true);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = Engine.FindObjects(typeof(T), false);
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				result[i] = (T)all[i];
			}
			return result;
		}
	}
}
