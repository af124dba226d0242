/*
 * WeakException wraps an exception that ValidationContext unwraps but does not log;
 * WeakReference<T> adds a typed Target.
 */
using System;

public class WeakException : Exception
{
	public Exception exception { get; private set; }
	
	public WeakException(Exception e)
	{
		exception = e;
	}
}

namespace Drarivan
{
	public class WeakReference<T> : WeakReference
	{
		public WeakReference(T obj) : base(obj) {}
		
		public new T Target { get { return (T)base.Target; } set { base.Target = value; } }
	}
}
