// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the saved preferences. Kept in memory; Save()
// writes them as JSON to PlayerPrefs.json in EngineHost.PrefsFolder (if set), and the first use reads that file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		internal static string s_Folder;
		private static Dictionary<string, object> s_Values = new Dictionary<string, object>();
		private static bool s_Loaded;
		private static readonly object s_Lock = new object();

		private static string FilePath
		{
			get { return s_Folder == null ? null : Path.Combine(s_Folder, "PlayerPrefs.json"); }
		}

		internal static void ResetMemory()
		{
			lock (s_Lock)
			{
				s_Values = new Dictionary<string, object>();
				s_Loaded = false;
			}
		}

		private static void EnsureLoaded()
		{
			if (s_Loaded)
			{
				return;
			}
			s_Loaded = true;
			string path = FilePath;
			if (path == null || !File.Exists(path))
			{
				return;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						JsonElement e = p.Value;
						string type = e.GetProperty("type").GetString();
						JsonElement v = e.GetProperty("value");
						if (type == "int")
						{
							s_Values[p.Name] = v.GetInt32();
						}
						else if (type == "float")
						{
							s_Values[p.Name] = v.GetSingle();
						}
						else
						{
							s_Values[p.Name] = v.GetString();
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
			}
		}

		private static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				object v;
				if (key != null && s_Values.TryGetValue(key, out v) && v is T)
				{
					return (T)v;
				}
				return defaultValue;
			}
		}

		private static void Set(string key, object value)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				s_Values[key] = value;
			}
		}

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				return key != null && s_Values.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				if (key != null)
				{
					s_Values.Remove(key);
				}
			}
		}

		/// <summary>
		/// Nothing reaches disk unless Save is called while a folder is set, and only on that call;
		/// Unity also writes the preferences when the application quits.
		/// </summary>
		public static void Save()
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				string path = FilePath;
				if (path == null)
				{
					return;
				}
				Directory.CreateDirectory(s_Folder);
				using (MemoryStream ms = new MemoryStream())
				{
					using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (KeyValuePair<string, object> kv in s_Values)
						{
							w.WriteStartObject(kv.Key);
							if (kv.Value is int)
							{
								w.WriteString("type", "int");
								w.WriteNumber("value", (int)kv.Value);
							}
							else if (kv.Value is float)
							{
								w.WriteString("type", "float");
								w.WriteNumber("value", (float)kv.Value);
							}
							else
							{
								w.WriteString("type", "string");
								w.WriteString("value", (string)kv.Value);
							}
							w.WriteEndObject();
						}
						w.WriteEndObject();
					}
					string tmp = path + ".tmp";
					File.WriteAllBytes(tmp, ms.ToArray());
					File.Move(tmp, path, true);
				}
			}
		}
	}
}
