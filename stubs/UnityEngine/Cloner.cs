// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): Object.Instantiate. A GameObject is cloned
// with its children and components; the game's fields are copied as the engine serializes them (public or
// [SerializeField], not [NonSerialized]; serializable classes, arrays and lists deep-copied), the engine's own
// components copy their whole state; references to objects inside the cloned tree point at the clones. The clone
// wakes (Awake, OnEnable) before Instantiate returns, if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Assembly s_Engine = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsDead(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component)
			{
				sourceRoot = ((Component)original).gameObject;
			}
			if (sourceRoot == null)
			{
				Object copy = (Object)CreateInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<object, object>());
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CopyTree(sourceRoot, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
				Behaviour behaviour = p.Key as Behaviour;
				if (behaviour != null)
				{
					((Behaviour)p.Value).m_Enabled = behaviour.m_Enabled;
				}
				p.Value.OnCloned(p.Key);
			}
			clone.m_Name = sourceRoot.m_Name + "(Clone)";
			Transform t = clone.m_Transform;
			Transform src = sourceRoot.m_Transform;
			if (parent != null)
			{
				// Under a parent the clone keeps the original's local placement.
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			else if (!position.HasValue)
			{
				// A root clone keeps the original's world placement.
				t.m_LocalPosition = src.position;
				t.m_LocalRotation = src.rotation;
				t.m_LocalScale = src.m_LocalScale;
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			foreach (GameObject go in Engine.Subtree(clone))
			{
				Engine.Register(go);
				foreach (Component c in go.m_Components)
				{
					Engine.RegisterComponent(c);
				}
			}
			Engine.RefreshTree(clone);
			if (original is Component)
			{
				return (Component)map[original];
			}
			return clone;
		}

		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.m_Name, false);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			Transform t = go.m_Transform;
			Transform st = source.m_Transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component copy = go.AddComponentInternal(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.m_Children)
			{
				if (!child.m_GameObject.m_Destroyed)
				{
					CopyTree(child.m_GameObject, t, map, pairs);
				}
			}
			return go;
		}

		private static object CreateInstance(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		private static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] result;
			lock (s_FieldCache)
			{
				if (s_FieldCache.TryGetValue(type, out result))
				{
					return result;
				}
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type k = type; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component) && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				bool engine = k.Assembly == s_Engine;
				foreach (FieldInfo f in k.GetFields(Fields))
				{
					if (engine ? !f.IsInitOnly : IsSerialized(f))
					{
						list.Add(f);
					}
				}
			}
			result = list.ToArray();
			lock (s_FieldCache)
			{
				s_FieldCache[type] = result;
			}
			return result;
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(f.FieldType);
		}

		private static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableElement(t.GetGenericArguments()[0]);
			}
			if (t.Assembly == s_Engine && t.IsValueType)
			{
				return true;
			}
			return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		private static bool IsSerializableElement(Type t)
		{
			return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in CopiedFields(source.GetType()))
			{
				bool engine = f.DeclaringType.Assembly == s_Engine;
				f.SetValue(target, CloneValue(f.GetValue(source), map, engine, 0));
			}
		}

		// Copies one serialized value: engine objects are re-pointed into the clone; arrays, lists and the game's
		// serializable classes are copied deeply (to the engine's depth limit).
		private static object CloneValue(object value, Dictionary<object, object> map, bool engineField, int depth)
		{
			// A null stays null here. In Unity's Instantiate, which copies through its serializer,
			// a null string, array, list or serializable class in a game field comes out as an
			// empty one instead.
			if (value == null)
			{
				return null;
			}
			Object uo = value as Object;
			if (uo != null)
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == s_Engine))
			{
				return value;
			}
			if (depth > 7)
			{
				return engineField ? value : null;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					return value;
				}
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CloneValue(array.GetValue(i), map, engineField, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t, list.Count);
				foreach (object item in list)
				{
					copy.Add(CloneValue(item, map, engineField, depth + 1));
				}
				return copy;
			}
			if (engineField)
			{
				return value;
			}
			if (!IsSerializableType(t) || t.Assembly == s_Engine || typeof(Delegate).IsAssignableFrom(t))
			{
				return null;
			}
			object target = t.IsValueType ? value : CreateInstance(t);
			for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
			{
				foreach (FieldInfo f in k.GetFields(Fields))
				{
					if (IsSerialized(f))
					{
						f.SetValue(target, CloneValue(f.GetValue(value), map, false, depth + 1));
					}
				}
			}
			return target;
		}
	}
}
