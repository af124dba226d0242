// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the frame loop and the scene's books (live
// objects, messages, coroutines, Invoke, end-of-frame destroys, scene loading). EngineHost is its public face.
//
// One frame (EngineHost.Step): while an HTTP request (WWW) is in flight, the frame first waits up to FrameTime of
// real time for it, so that frame time never runs ahead of the network. Then time advances by EngineHost.FrameTime
// (scaled by Time.timeScale); the next queued touch becomes the current input; finished async scene loads are built;
// Start runs for behaviours that are enabled and not started yet; FixedUpdate (per fixed step), Update; coroutines
// waiting on null / WaitForSeconds / AsyncOperation / WWW resume, then due Invokes; LateUpdate; coroutines waiting
// on WaitForEndOfFrame resume; then objects given to Destroy are destroyed (OnDisable, OnDestroy) and a scene asked
// for by Application.LoadLevel loads. An exception thrown by a message, coroutine or Invoke is reported through
// Debug.LogException and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal const int WaitFrame = 0;
		internal const int WaitSeconds = 1;
		internal const int WaitEndOfFrame = 2;
		internal const int WaitCoroutine = 3;
		internal const int WaitAsync = 4;

		private sealed class PendingDestroy
		{
			public Object target;
			public float due;
		}

		private sealed class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public int frame;
		}

		internal sealed class LevelLoad : AsyncOperation
		{
			public string name;
			public bool additive;
			public int frame;
		}

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		private static readonly List<LevelLoad> s_Loads = new List<LevelLoad>();
		internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static readonly List<string> s_SceneOrder = new List<string>();
		internal static string s_LoadedLevelName = string.Empty;
		internal static int s_LoadedLevel;
		internal static float s_FrameTime = 1f / 30f;
		internal static bool s_InFrame;
		private static int s_DeferDepth;
		private static string s_PendingLevel;
		private static bool s_Dirty;

		// ---- Books ----

		internal static void Register(GameObject go)
		{
			go.m_InScene = true;
			s_Objects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_Behaviours.Add(mb);
			}
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>(s_Objects.Count);
			foreach (GameObject go in s_Objects)
			{
				if (!go.m_Destroyed)
				{
					list.Add(go);
				}
			}
			return list;
		}

		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in s_Objects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				else
				{
					foreach (Component c in go.m_Components)
					{
						if (!c.m_Destroyed && type.IsInstanceOfType(c))
						{
							result.Add(c);
						}
					}
				}
				if (firstOnly && result.Count > 0)
				{
					break;
				}
			}
			return result.ToArray();
		}

		private static void Compact()
		{
			if (!s_Dirty)
			{
				return;
			}
			s_Dirty = false;
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		// ---- Messages ----

		internal static void Send(MonoBehaviour mb, MethodInfo method)
		{
			if (method == null)
			{
				return;
			}
			try
			{
				object r = method.Invoke(mb, null);
				// Any message method that returns an IEnumerator is run as a coroutine here,
				// including Update, LateUpdate and FixedUpdate. Unity runs only some messages this
				// way, Start among them, and reports an error for an Update written as a
				// coroutine.
				IEnumerator routine = r as IEnumerator;
				if (routine != null)
				{
					StartCoroutine(mb, routine, null);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Brings one component's Awake/OnEnable/OnDisable in line with its object's active state and its enabled flag.
		internal static void Refresh(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.m_InScene || s_DeferDepth > 0)
			{
				return;
			}
			GameObject go = mb.m_GameObject;
			bool active = go.activeInHierarchy;
			if (active && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, Messages.For(mb.GetType()).Awake);
				if (mb.m_Destroyed)
				{
					return;
				}
				active = go.activeInHierarchy;
			}
			bool want = active && mb.m_Enabled;
			if (want && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Send(mb, Messages.For(mb.GetType()).OnEnable);
			}
			else if (!want && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Send(mb, Messages.For(mb.GetType()).OnDisable);
			}
			if (!go.activeInHierarchy)
			{
				StopCoroutines(mb, null, null, null);
			}
		}

		internal static void RefreshTree(GameObject root)
		{
			if (s_DeferDepth > 0 || !root.m_InScene)
			{
				return;
			}
			foreach (GameObject go in Subtree(root))
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					Refresh(c);
				}
			}
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root.m_Transform, list);
			return list;
		}

		private static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.m_GameObject);
			foreach (Transform child in t.m_Children.ToArray())
			{
				AddSubtree(child, list);
			}
		}

		// ---- Destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (Object.IsDead(obj))
			{
				return;
			}
			PendingDestroy p = new PendingDestroy();
			p.target = obj;
			p.due = Time.time + Math.Max(0f, t);
			s_Destroys.Add(p);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsDead(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				DestroyComponent(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = Subtree(root);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_OnEnableCalled && !mb.m_Destroyed)
					{
						mb.m_OnEnableCalled = false;
						Send(mb, Messages.For(mb.GetType()).OnDisable);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_DestroyCalled && !mb.m_Destroyed)
					{
						mb.m_DestroyCalled = true;
						Send(mb, Messages.For(mb.GetType()).OnDestroy);
					}
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						StopCoroutines(mb, null, null, null);
						CancelInvokes(mb, null);
					}
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
			}
			Transform t = root.m_Transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
			}
			s_Dirty = true;
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					Send(mb, Messages.For(mb.GetType()).OnDisable);
				}
				if (mb.m_Awoken && !mb.m_DestroyCalled)
				{
					mb.m_DestroyCalled = true;
					Send(mb, Messages.For(mb.GetType()).OnDestroy);
				}
				StopCoroutines(mb, null, null, null);
				CancelInvokes(mb, null);
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null)
			{
				c.m_GameObject.m_Components.Remove(c);
			}
			s_Dirty = true;
		}

		private static void RunDestroys()
		{
			if (s_Destroys.Count == 0)
			{
				return;
			}
			List<PendingDestroy> due = new List<PendingDestroy>();
			foreach (PendingDestroy p in s_Destroys)
			{
				if (p.due <= Time.time)
				{
					due.Add(p);
				}
			}
			foreach (PendingDestroy p in due)
			{
				s_Destroys.Remove(p);
				DestroyNow(p.target);
			}
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine routine is null");
				return null;
			}
			GameObject go = owner.m_GameObject;
			if (owner.m_Destroyed || go == null || !go.m_InScene || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		private static void Advance(Coroutine c)
		{
			if (c.m_Running || c.m_Done)
			{
				return;
			}
			c.m_Running = true;
			try
			{
				while (true)
				{
					if (c.m_Stack.Count == 0)
					{
						Finish(c);
						return;
					}
					IEnumerator top = c.m_Stack.Peek();
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						Finish(c);
						return;
					}
					if (c.m_Done)
					{
						return;
					}
					if (!moved)
					{
						c.m_Stack.Pop();
						continue;
					}
					object y = top.Current;
					IEnumerator nested = y as IEnumerator;
					if (nested != null)
					{
						c.m_Stack.Push(nested);
						continue;
					}
					SetWait(c, y);
					return;
				}
			}
			finally
			{
				c.m_Running = false;
			}
		}

		private static void SetWait(Coroutine c, object y)
		{
			c.m_Wait = y;
			c.m_YieldFrame = Time.frameCount;
			c.m_WaitKind = WaitFrame;
			if (y is WaitForSeconds)
			{
				c.m_WaitKind = WaitSeconds;
				c.m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				c.m_WaitKind = WaitEndOfFrame;
			}
			else if (y is Coroutine)
			{
				Coroutine target = (Coroutine)y;
				if (!target.m_Done)
				{
					c.m_WaitKind = WaitCoroutine;
					if (target.m_Waiters == null)
					{
						target.m_Waiters = new List<Coroutine>();
					}
					target.m_Waiters.Add(c);
				}
			}
			else if (y is AsyncOperation)
			{
				c.m_WaitKind = WaitAsync;
			}
		}

		private static void Finish(Coroutine c)
		{
			if (c.m_Done)
			{
				return;
			}
			c.m_Done = true;
			c.m_Stack.Clear();
			if (c.m_Waiters != null)
			{
				List<Coroutine> waiters = c.m_Waiters;
				c.m_Waiters = null;
				foreach (Coroutine w in waiters)
				{
					if (!w.m_Done && w.m_WaitKind == WaitCoroutine && w.m_Wait == c)
					{
						Advance(w);
					}
				}
			}
		}

		private static void Stop(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine, Coroutine handle)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (c.m_Done || !ReferenceEquals(c.m_Owner, owner))
				{
					continue;
				}
				if (methodName != null && c.m_MethodName != methodName)
				{
					continue;
				}
				if (routine != null && !ReferenceEquals(c.m_Routine, routine))
				{
					continue;
				}
				if (handle != null && !ReferenceEquals(c, handle))
				{
					continue;
				}
				Stop(c);
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			Coroutine[] snapshot = s_Coroutines.ToArray();
			foreach (Coroutine c in snapshot)
			{
				if (c.m_Done)
				{
					continue;
				}
				MonoBehaviour owner = c.m_Owner;
				if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
				{
					Stop(c);
					continue;
				}
				bool ready;
				if (endOfFrame)
				{
					ready = c.m_WaitKind == WaitEndOfFrame;
				}
				else
				{
					switch (c.m_WaitKind)
					{
					case WaitFrame:
						ready = Time.frameCount > c.m_YieldFrame;
						break;
					case WaitSeconds:
						ready = Time.frameCount > c.m_YieldFrame && Time.time >= c.m_ResumeTime;
						break;
					case WaitAsync:
						ready = ((AsyncOperation)c.m_Wait).isDone;
						break;
					default:
						ready = false;
						break;
					}
				}
				if (ready)
				{
					Advance(c);
				}
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			PendingInvoke p = new PendingInvoke();
			p.owner = owner;
			p.method = method;
			p.due = Time.time + time;
			p.frame = Time.frameCount;
			s_Invokes.Add(p);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(p => ReferenceEquals(p.owner, owner) && (method == null || p.method == method));
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke p in s_Invokes.ToArray())
			{
				if (Time.time < p.due || Time.frameCount <= p.frame)
				{
					continue;
				}
				s_Invokes.Remove(p);
				if (p.owner.m_Destroyed)
				{
					continue;
				}
				MethodInfo m = Messages.FindByName(p.owner.GetType(), p.method, false);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
					continue;
				}
				Send(p.owner, m);
			}
		}

		// ---- Scenes ----

		internal static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name))
			{
				s_SceneOrder.Add(name);
			}
			s_Scenes[name] = build;
		}

		internal static void LoadLevel(string name)
		{
			if (s_InFrame)
			{
				s_PendingLevel = name;
			}
			else
			{
				LoadNow(name, false);
			}
		}

		internal static LevelLoad LoadLevelAsync(string name, bool additive)
		{
			LevelLoad op = new LevelLoad();
			op.name = name;
			op.additive = additive;
			op.frame = Time.frameCount;
			s_Loads.Add(op);
			return op;
		}

		private static void LoadNow(string name, bool additive)
		{
			Action build;
			if (name == null || !s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in SceneObjects())
				{
					if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					{
						DestroyNow(go);
					}
				}
				Compact();
			}
			s_LoadedLevelName = name;
			s_LoadedLevel = s_SceneOrder.IndexOf(name);
			s_DeferDepth++;
			try
			{
				if (build != null)
				{
					build();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_DeferDepth--;
			}
			if (s_DeferDepth == 0)
			{
				// As when a scene loads: the objects are all built first, then they wake.
				foreach (GameObject go in SceneObjects())
				{
					if (go.m_Transform.m_Parent == null)
					{
						RefreshTree(go);
					}
				}
			}
		}

		private static void RunLoads()
		{
			foreach (LevelLoad op in s_Loads.ToArray())
			{
				if (op.frame >= Time.frameCount)
				{
					continue;
				}
				if (!op.allowSceneActivation)
				{
					op.m_Progress = 0.9f;
					continue;
				}
				s_Loads.Remove(op);
				LoadNow(op.name, op.additive);
				op.m_Progress = 1f;
				op.m_IsDone = true;
			}
		}

		// ---- The frame ----

		internal static void Step()
		{
			s_InFrame = true;
			try
			{
				WWW.WaitForNetwork(s_FrameTime);
				Time.BeginFrame(s_FrameTime);
				Input.BeginFrame();
				RunLoads();
				foreach (MonoBehaviour b in s_Behaviours.ToArray())
				{
					if (!b.m_Destroyed && !b.m_Started && b.m_OnEnableCalled)
					{
						b.m_Started = true;
						Send(b, Messages.For(b.GetType()).Start);
					}
				}
				while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1E-06f)
				{
					Time.s_FixedTime += Time.s_FixedDeltaTime;
					Time.s_InFixed = true;
					try
					{
						RunMessage(2);
					}
					finally
					{
						Time.s_InFixed = false;
					}
				}
				RunMessage(0);
				Animation.FireEvents();
				RunCoroutines(false);
				RunInvokes();
				RunMessage(1);
				RunCoroutines(true);
				RunDestroys();
				if (s_PendingLevel != null)
				{
					string level = s_PendingLevel;
					s_PendingLevel = null;
					s_InFrame = false;
					LoadNow(level, false);
				}
				Compact();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// 0 Update, 1 LateUpdate, 2 FixedUpdate, for started, enabled behaviours of active objects.
		private static void RunMessage(int which)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Destroyed || !b.m_Started || !b.m_OnEnableCalled)
				{
					continue;
				}
				Messages.Set set = Messages.For(b.GetType());
				Send(b, which == 0 ? set.Update : (which == 1 ? set.LateUpdate : set.FixedUpdate));
			}
		}

		// OnApplicationQuit, as on quit, to started or not, enabled behaviours of active objects.
		internal static void SendQuit()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Destroyed && b.m_OnEnableCalled)
				{
					Send(b, Messages.Find(b.GetType(), "OnApplicationQuit", 0));
				}
			}
		}

		internal static void Reset()
		{
			s_InFrame = false;
			s_DeferDepth = 0;
			s_PendingLevel = null;
			foreach (GameObject go in SceneObjects())
			{
				if (go.m_Transform.m_Parent == null)
				{
					DestroyNow(go);
				}
			}
			foreach (GameObject go in SceneObjects())
			{
				DestroyNow(go);
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Loads.Clear();
			s_Dirty = false;
			s_LoadedLevelName = string.Empty;
			s_LoadedLevel = 0;
		}
	}

	// Message methods found by reflection on a behaviour's class and its bases (any access level).
	internal static class Messages
	{
		internal sealed class Set
		{
			public MethodInfo Awake;
			public MethodInfo OnEnable;
			public MethodInfo Start;
			public MethodInfo Update;
			public MethodInfo LateUpdate;
			public MethodInfo FixedUpdate;
			public MethodInfo OnDisable;
			public MethodInfo OnDestroy;
		}

		private static readonly Dictionary<Type, Set> s_Sets = new Dictionary<Type, Set>();
		private static readonly Dictionary<string, MethodInfo> s_ByName = new Dictionary<string, MethodInfo>();

		internal static Set For(Type type)
		{
			Set set;
			if (!s_Sets.TryGetValue(type, out set))
			{
				set = new Set();
				set.Awake = Find(type, "Awake", 0);
				set.OnEnable = Find(type, "OnEnable", 0);
				set.Start = Find(type, "Start", 0);
				set.Update = Find(type, "Update", 0);
				set.LateUpdate = Find(type, "LateUpdate", 0);
				set.FixedUpdate = Find(type, "FixedUpdate", 0);
				set.OnDisable = Find(type, "OnDisable", 0);
				set.OnDestroy = Find(type, "OnDestroy", 0);
				s_Sets[type] = set;
			}
			return set;
		}

		internal static MethodInfo Find(Type type, string name, int parameters)
		{
			for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
			{
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
					{
						return m;
					}
				}
			}
			return null;
		}

		// A method called by name (StartCoroutine(string), Invoke): one taking the argument if given, else none.
		internal static MethodInfo FindByName(Type type, string name, bool withArgument)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + withArgument;
			MethodInfo m;
			if (!s_ByName.TryGetValue(key, out m))
			{
				m = withArgument ? (Find(type, name, 1) ?? Find(type, name, 0)) : Find(type, name, 0);
				s_ByName[key] = m;
			}
			return m;
		}
	}
}
