/*
 * Carries the type name and JSON path of a serialization step and renders them for display.
 * CapturedSerializationContext fixes a snapshot at construction, and its ToString serializes each
 * entry, shortens it and wraps it in red color markup. SerializableFieldAttribute names a field,
 * with the description defaulting to that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drarivan
{
	public class SerializableFieldAttribute : Attribute, IHasDescriptionAttribute
	{
		/// <summary>
		/// For subclasses that fill fieldName themselves or override GetFieldName.
		/// </summary>
		protected SerializableFieldAttribute() { }
		
		public SerializableFieldAttribute(string fieldName)
		{
			this.fieldName = fieldName;
			this.description = fieldName;
		}

		public SerializableFieldAttribute(string fieldName, string description) : this(fieldName)
		{
			this.description = description;
		}

		protected string fieldName { get; set; }

		public string description { get; protected set; }

		/// <summary>
		/// The base version ignores t; subclasses can derive the name from the type.
		/// </summary>
		public virtual string GetFieldName(Type t)
		{
			return fieldName;
		}
	}
	
	public class CapturedSerializationContext
	{
		public CapturedSerializationContext(SerializationContext ctx)
		{
			m_capture = ctx.Capture();
		}
		
		public override string ToString()
		{
			return string.Join("\n", m_capture.Select(x =>
				{
					string str = JSONSerializer.Serialize(x);
					
					// Caps each serialized entry at 32 characters; a 40-character string keeps its
					// first 32.
					str = str.Length <= 32 ? str : str.Substring(0, 32); 
					
					// The color tag is Unity rich-text markup, so the value shows in red wherever
					// rich text is rendered.
					return string.Format("{0}: <color=red>{1}</color>", x.ToString(), str);
				}).ToArray());
		}
		
		List<object> m_capture = null;
	}
	
	/// <summary>
	/// Where a (de)serialization was when it failed: the JSON path and the type being read.
	/// Capture copies the entries for CapturedSerializationContext.
	/// </summary>
	public class SerializationContext
	{
		public SerializationContext(Type type, string path)
		{
			m_entries.Add(type.FullName);
			if (!string.IsNullOrEmpty(path))
			{
				m_entries.Add(path);
			}
		}
		
		public List<object> Capture()
		{
			return new List<object>(m_entries);
		}
		
		List<object> m_entries = new List<object>();
	}
}
