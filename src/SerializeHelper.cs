/*
 * Saves any serializable object into PlayerPrefs as Base64 text of its BinaryFormatter bytes and
 * reads it back; Deserialize returns default(T), such as null or 0, when the key is absent.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public static class SerializeHelper
{
	public static void Serialize<T>(string prefKey, T serializableObject)
	{
		var stream = new MemoryStream();
		var formatter = new BinaryFormatter();
		formatter.Serialize(stream, serializableObject);
		string serializedObject = Convert.ToBase64String(stream.ToArray());
		PlayerPrefs.SetString(prefKey, serializedObject);
	}

	public static T Deserialize<T>(string prefKey)
	{
		if(!PlayerPrefs.HasKey(prefKey)){
			return default(T);
		}
		var formatter = new BinaryFormatter();
		string serializedData = PlayerPrefs.GetString(prefKey);
		var stream = new MemoryStream(Convert.FromBase64String(serializedData));
		// Throws InvalidCastException if the stored object is not a T.
		T deserializedObject = (T)formatter.Deserialize(stream);
		return deserializedObject;
	}
}
