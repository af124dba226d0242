// Part of the plain stand-in for the Unity engine (stubs/UnityEngine): the log. Each message goes to standard
// output and to Application.logMessageReceived (condition, stack trace, type), as the engine reports it.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public class Debug
	{
		[ThreadStatic]
		private static bool s_InHandler;

		private static readonly object s_Lock = new object();

		public static void Log(object message)
		{
			Write(LogType.Log, ToText(message), null);
		}

		/// <summary>
		/// Here and in the other overloads that take one, the context object is ignored; Unity
		/// stores it with the log entry so that selecting the message in the Console highlights
		/// that object.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write(LogType.Log, ToText(message), null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, ToText(message), null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, ToText(message), null);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, ToText(message), null);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, ToText(message), null);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		private static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		private static void Write(LogType type, string condition, Exception exception)
		{
			string stackTrace;
			if (exception != null)
			{
				stackTrace = exception.StackTrace ?? string.Empty;
				if (exception.InnerException != null)
				{
					stackTrace = exception.ToString();
				}
			}
			else
			{
				stackTrace = Application.HasLogHandler ? new StackTrace(2, true).ToString() : string.Empty;
			}
			lock (s_Lock)
			{
				string prefix = type == LogType.Log ? string.Empty : type.ToString() + ": ";
				Console.WriteLine(prefix + condition);
				if (exception != null)
				{
					Console.WriteLine(stackTrace);
				}
			}
			if (s_InHandler)
			{
				return;
			}
			s_InHandler = true;
			try
			{
				Application.RaiseLog(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception in a logMessageReceived handler: " + e);
			}
			finally
			{
				s_InHandler = false;
			}
		}
	}
}
