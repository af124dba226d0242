// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): a scene object holding a Transform and
// components, with active state and the component searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// false for assets (Resources placeholders) and for clones under construction: no messages, not searchable.
		internal bool m_InScene;
		internal bool m_DontDestroyOnLoad;
		private int m_Layer;
		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool inScene)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (inScene)
			{
				Engine.Register(this);
			}
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error
			// for others; Physics.RaycastAll shifts 1 by this value when testing the layer mask.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored here, while Unity throws a UnityException for a tag not defined
			// in the project's tag list.
			set { m_Tag = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return !m_Destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			Engine.RefreshTree(this);
		}

		// ---- Components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentInternal(componentType);
			if (m_InScene)
			{
				Engine.RegisterComponent(c);
				Engine.Refresh(c);
			}
			return c;
		}

		internal Component AddComponentInternal(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return m_Transform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			CollectOwn(list);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		internal void CollectOwn<T>(List<T> list)
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					list.Add((T)(object)c);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(m_Transform, list, includeInactive, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			foreach (Component c in GetComponentsInChildren<Component>(false))
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(m_Transform, list, includeInactive, false);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			CollectInChildren(m_Transform, result, includeInactive, false);
		}

		public void GetComponentsInChildren<T>(List<T> result)
		{
			GetComponentsInChildren<T>(false, result);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
			{
				if (type.IsInstanceOfType(c))
				{
					list.Add(c);
				}
			}
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		private static bool CollectInChildren<T>(Transform t, List<T> list, bool includeInactive, bool firstOnly)
		{
			GameObject go = t.m_GameObject;
			if (!includeInactive && !go.activeInHierarchy)
			{
				return false;
			}
			go.CollectOwn(list);
			if (firstOnly && list.Count > 0)
			{
				return true;
			}
			foreach (Transform child in t.m_Children.ToArray())
			{
				if (CollectInChildren(child, list, includeInactive, firstOnly))
				{
					return true;
				}
			}
			return false;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (includeInactive || t.m_GameObject.activeInHierarchy)
				{
					t.m_GameObject.CollectOwn(list);
				}
			}
			return list.ToArray();
		}

		// ---- Searches ----

		// An active object by name; "a/b" walks the hierarchy from an object named "a" ("/a/b": "a" must be a root).
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			if (rootOnly)
			{
				name = name.Substring(1);
			}
			int slash = name.IndexOf('/');
			string first = slash < 0 ? name : name.Substring(0, slash);
			string rest = slash < 0 ? null : name.Substring(slash + 1);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.m_Name != first || !go.activeInHierarchy)
				{
					continue;
				}
				if (rootOnly && go.m_Transform.m_Parent != null)
				{
					continue;
				}
				if (rest == null)
				{
					return go;
				}
				Transform t = go.m_Transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
