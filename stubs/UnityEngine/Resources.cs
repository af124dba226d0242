// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): Resources, the game's shipped assets.
//
// THE DATA-FILE RULE (for everyone who ships a table, string list or setting):
//   Files the game ships live under src/Resources/ and are copied beside the built assembly as Resources/...
//   Resources.Load(path) / Load<T>(path) / LoadAsync<T>(path) look there (path without extension, "/" between
//   folders, matched without regard to case):
//   1. Resources/<path>.json holding an object with "m_Script": "<TypeName>" (the class name, or its full name):
//      the engine creates that ScriptableObject type and fills its serialized fields from the JSON, the way it
//      deserializes an asset: public fields and [SerializeField] private ones (of the class and its bases), by
//      field name; nested [Serializable] classes and structs, arrays, List<T>, enums by name or number, strings,
//      numbers, bools; Vector2/Vector3/Vector4/Quaternion as {"x":..,"y":..}, Color as {"r":..,"g":..,"b":..,"a":..},
//      Color32 with 0-255 values, Rect as {"x","y","width","height"}; an engine object (Texture, GameObject, another
//      asset) as a string naming its Resources path. Missing keys keep the field's initial value. Then its Awake and
//      OnEnable run. The same path gives the same object each time (until EngineHost.Reset).
//   2. If the asked type is TextAsset (or the untyped Load finds no such JSON), Resources/<path> with any
//      extension (.txt, .csv, .json, .bytes, .xml, ...) gives a TextAsset: text (UTF-8) and bytes (raw).
//   3. Otherwise (art: prefabs, textures, materials, sounds, fonts) a blank placeholder of the asked type: an empty
//      GameObject (an asset: not in the scene, Instantiate it) for prefabs and for untyped Load, that object with
//      the component for a component type, a 1x1 Texture2D for textures, a blank instance for other types. A data
//      type (ScriptableObject) without its file also gets a blank instance, with a warning in the log.
//      A TextAsset without its file is null.
//   A prefab the host registered (EngineHost.RegisterPrefab) comes before all of these, asked untyped, as a
//   GameObject or as one of its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset { get { return m_Asset; } }
	}

	public sealed class Resources
	{
		private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		private static readonly Dictionary<string, Object> s_Scripted = new Dictionary<string, Object>();
		private static readonly string[] s_TextExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static void ResetCache()
		{
			s_Cache.Clear();
			s_Scripted.Clear();
			s_Prefabs.Clear();
		}

		// EngineHost.RegisterPrefab: the prefab at this path is the host's template (until it is destroyed).
		internal static void RegisterPrefab(string path, GameObject template)
		{
			s_Prefabs[path.ToLowerInvariant()] = template;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			GameObject template;
			if (s_Prefabs.TryGetValue(path.ToLowerInvariant(), out template) && !Object.IsDead(template))
			{
				if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
				{
					return template;
				}
				if (typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					return template.GetComponent(systemTypeInstance);
				}
			}
			string key = systemTypeInstance.FullName + "|" + path.ToLowerInvariant();
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && !Object.IsDead(cached))
			{
				return cached;
			}
			Object asset = LoadUncached(path, systemTypeInstance);
			if (asset != null)
			{
				s_Cache[key] = asset;
			}
			return asset;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.m_Asset = Load(path, type);
			r.m_Progress = 1f;
			r.m_IsDone = true;
			return r;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Progress = 1f;
			op.m_IsDone = true;
			return op;
		}

		// Assets stay cached here; unloading one changes nothing the caller can see.
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		private static Object LoadUncached(string path, Type type)
		{
			string json = FindFile(path, new string[] { ".json" });
			if (json != null && type != typeof(TextAsset))
			{
				// One object per data file, whatever type it is asked as.
				Object so;
				if (!s_Scripted.TryGetValue(json, out so) || Object.IsDead(so))
				{
					so = AssetJson.LoadScriptableObject(json);
					if (so != null)
					{
						s_Scripted[json] = so;
					}
				}
				if (so != null && type.IsInstanceOfType(so))
				{
					return so;
				}
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(path, s_TextExtensions);
				if (file != null)
				{
					byte[] bytes = File.ReadAllBytes(file);
					TextAsset t = new TextAsset(bytes);
					t.m_Name = Path.GetFileNameWithoutExtension(file);
					return t;
				}
				if (type == typeof(TextAsset))
				{
					return null;
				}
			}
			return Placeholder(path, type);
		}

		private static Object Placeholder(string path, Type type)
		{
			string name = path;
			int slash = name.LastIndexOf('/');
			if (slash >= 0)
			{
				name = name.Substring(slash + 1);
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, false);
				if (typeof(Component).IsAssignableFrom(type) && type != typeof(Component) && type != typeof(Transform))
				{
					if (type.IsAbstract)
					{
						return null;
					}
					return go.AddComponentInternal(type);
				}
				return type == typeof(Component) || type == typeof(Transform) ? (Object)go.transform : go;
			}
			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				Texture2D tex = new Texture2D(1, 1);
				tex.m_Name = name;
				return tex;
			}
			if (type.IsAbstract)
			{
				return null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogWarning("Resources.Load: no data file Resources/" + path + ".json for " + type.Name + "; a blank one is used.");
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.m_Name = name;
				return so;
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.m_Name = name;
			return o;
		}

		// Resources/<path> with one of the extensions, each folder and the file name matched without case.
		internal static string FindFile(string path, string[] extensions)
		{
			string dir = Root;
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (parts[i].Length == 0)
				{
					continue;
				}
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
				{
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						next = d;
						if (Path.GetFileName(d) == parts[i])
						{
							break;
						}
					}
				}
				if (next == null)
				{
					return null;
				}
				dir = next;
			}
			string file = parts[parts.Length - 1];
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string n = Path.GetFileName(f);
				foreach (string ext in extensions)
				{
					if (string.Equals(n, file + ext, StringComparison.OrdinalIgnoreCase))
					{
						if (n == file + ext)
						{
							return f;
						}
						found = found ?? f;
					}
				}
			}
			return found;
		}
	}

	public class TextAsset : Object
	{
		private byte[] m_Bytes;
		private string m_Text;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? string.Empty;
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return m_Bytes; } }

		public string text
		{
			get
			{
				if (m_Text == null)
				{
					m_Text = new UTF8Encoding(false).GetString(m_Bytes);
					if (m_Text.Length > 0 && m_Text[0] == '\uFEFF')
					{
						m_Text = m_Text.Substring(1);
					}
				}
				return m_Text;
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Wake();
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type t = AssetJson.FindType(className);
			return t == null ? null : CreateInstance(t);
		}

		internal void Wake()
		{
			CallMessage("Awake");
			CallMessage("OnEnable");
		}

		private void CallMessage(string name)
		{
			MethodInfo m = Messages.Find(GetType(), name, 0);
			if (m == null)
			{
				return;
			}
			try
			{
				m.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
	}

	// Reads an asset's JSON into its serialized fields (see the rule at the top of this file).
	internal static class AssetJson
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			Type found;
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out found))
				{
					return found;
				}
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && typeof(ScriptableObject).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
					{
						found = t;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			lock (s_Types)
			{
				s_Types[name] = found;
			}
			return found;
		}

		internal static Object LoadScriptableObject(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				JsonElement root = doc.RootElement;
				JsonElement script;
				if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("m_Script", out script) || script.ValueKind != JsonValueKind.String)
				{
					return null;
				}
				Type type = FindType(script.GetString());
				if (type == null)
				{
					Debug.LogError("Resources: " + file + " names the class " + script.GetString() + ", which is not a ScriptableObject here.");
					return null;
				}
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.m_Name = Path.GetFileNameWithoutExtension(file);
				Fill(so, root, 0);
				so.Wake();
				return so;
			}
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		private static void Fill(object target, JsonElement obj, int depth)
		{
			for (Type k = target.GetType(); k != null && k != typeof(object) && k != typeof(Object) && k != typeof(ValueType); k = k.BaseType)
			{
				foreach (FieldInfo f in k.GetFields(Fields))
				{
					JsonElement value;
					if (!IsSerialized(f) || !obj.TryGetProperty(f.Name, out value))
					{
						continue;
					}
					try
					{
						f.SetValue(target, Read(value, f.FieldType, f.GetValue(target), depth + 1));
					}
					catch (Exception e)
					{
						throw new FormatException("field " + k.Name + "." + f.Name + ": " + e.Message, e);
					}
				}
			}
		}

		private static object Read(JsonElement e, Type t, object current, int depth)
		{
			if (e.ValueKind == JsonValueKind.Null)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
			if (t.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String)
				{
					string s = e.GetString();
					long n;
					if (long.TryParse(s, out n))
					{
						return Enum.ToObject(t, n);
					}
					return Enum.Parse(t, s, true);
				}
				return Enum.ToObject(t, e.GetInt64());
			}
			if (t == typeof(bool))
			{
				if (e.ValueKind == JsonValueKind.Number)
				{
					return e.GetDouble() != 0.0;
				}
				if (e.ValueKind == JsonValueKind.String)
				{
					return bool.Parse(e.GetString());
				}
				return e.GetBoolean();
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (e.ValueKind == JsonValueKind.String)
				{
					return Convert.ChangeType(e.GetString(), t, System.Globalization.CultureInfo.InvariantCulture);
				}
				return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : null;
			}
			if (t == typeof(Rect))
			{
				return new Rect(Num(e, "x"), Num(e, "y"), Num(e, "width"), Num(e, "height"));
			}
			if (t == typeof(Color32))
			{
				return new Color32((byte)Num(e, "r"), (byte)Num(e, "g"), (byte)Num(e, "b"), e.TryGetProperty("a", out _) ? (byte)Num(e, "a") : (byte)255);
			}
			if (t == typeof(Color) && !e.TryGetProperty("a", out _))
			{
				return new Color(Num(e, "r"), Num(e, "g"), Num(e, "b"), 1f);
			}
			if (depth > 10)
			{
				return current;
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				if (e.ValueKind != JsonValueKind.Array)
				{
					return Array.CreateInstance(et, 0);
				}
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					a.SetValue(Read(item, et, null, depth + 1), i++);
				}
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				if (e.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(Read(item, et, null, depth + 1));
					}
				}
				return list;
			}
			if (e.ValueKind != JsonValueKind.Object)
			{
				return current;
			}
			object target = current ?? Activator.CreateInstance(t, true);
			Fill(target, e, depth);
			return target;
		}

		private static float Num(JsonElement e, string name)
		{
			JsonElement v;
			if (!e.TryGetProperty(name, out v))
			{
				return 0f;
			}
			return v.ValueKind == JsonValueKind.String ? float.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetSingle();
		}
	}
}
