/*
 * Keeps a static stack of validation runs: Start pushes this context so currentValidation returns
 * it, and Finish or Abort pops it, so calls must pair in nested order. Finish validates every
 * queued entry, and Abort returns a copy of the entries without validating. Validate logs any
 * exception together with the serialized object and context, except WeakException, and then
 * recurses into children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Drarivan
{
	public class ValidationContext
	{
		public class Entry
		{
			public IValidatable validatable;
			public object		context;
		}
		
		public static ValidationContext currentValidation
		{
			get
			{
				return s_contexts.Count == 0 ? null : s_contexts.Peek();
			}
		}
		
		public static bool enabled { get { return false; } }
		
		public void Start()
		{
			s_contexts.Push(this);
		}
		
		/// <summary>
		/// Copies the entries before popping, so the caller gets them even though no validation
		/// ran.
		/// </summary>
		public List<Entry> Abort()
		{
			lock (lockRoot)
			{
				var ret = m_validatables.ToList();
			
				s_contexts.Pop();
				
				return ret;
			}
		}
		
		public void Finish()
		{
			foreach (var entry in m_validatables.ToList())
			{
				Validate(entry);
			}
			
			s_contexts.Pop();
		}
		
		/// <summary>
		/// For nested children the top-level Entry, not the child, is serialized into the log
		/// message.
		/// </summary>
		void Validate(Entry entry, object root = null)
		{
			var validatable = entry.validatable;
			Type type = null;
			
			try
			{
				type = validatable.GetType();
				validatable.Validate();
			}
			catch (Exception e)
			{
				var isWeakException = false;
				
				// The wrapped exception supplies the message, but a WeakException is never logged.
				if (e is WeakException)
				{
					isWeakException = true;
					e = (e as WeakException).exception;
				}

				ExceptionDebugger.DetectUnsupportedException(e);

				var objForLog = root != null ? root : validatable;
				// The message reads type: message -> serialized object, then the context, then the
				// stack trace.
				var msg = string.Format("{3}: {0} -> {1}\n{4}\n\n{2}\n\n", e.Message, JsonFormatter.ReplaceEntityReference(JSONSerializer.Serialize(objForLog)), e.StackTrace, type, entry.context);

				if (!isWeakException)
				{
					logger.Error(msg);
				}
			}
			
			// Runs after the try/catch, so children are validated even when the parent threw.
			if (validatable is IHasValidatables)
			{
				foreach (var child in (validatable as IHasValidatables).validatables)
				{
					Validate(new Entry { validatable = child, context = entry.context }, root != null ? root : entry);
				}
			}
		}
		
		/// <summary>
		/// Marked Conditional, so calls compile only where UNITY_EDITOR is defined.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void Add(IValidatable validatable, object context = null)
		{
			if (currentValidation != null && !Application.isPlaying)
			{
			}
		}

		void AddImpl(Entry validatable)
		{
			m_validatables.AddLast(validatable);
		}
		
		LinkedList<Entry> m_validatables = new LinkedList<Entry>();
		static object lockRoot = new object();
		static Logger logger = new Logger("model.validation");
		static Stack<ValidationContext> s_contexts = new Stack<ValidationContext>();
	}
}
