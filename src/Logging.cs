/*
 * Routes log messages by category to the Unity console. Logger holds a category and formats
 * arguments. PrefixedLogger adds a suffix to that category for the length of one call. The static
 * Logging class applies the target and level filters, adds globalContext, trims long text and
 * attaches the top LoggingContext object if there is one. The Logger and PrefixedLogger methods
 * carry Conditional attributes, so their calls disappear unless the matching symbol is defined;
 * only the error path writes output.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Logging
{
    /// <summary>
    /// This is a prefix filter on the category; the empty default lets every category through.
    /// </summary>
    public static string target = String.Empty;
    /// <summary>
    /// Errors print while level is ERROR or lower; NOTHING silences them.
    /// </summary>
    public static Level level = Level.DEBUG;
    public static readonly string defaultCategory = "default";
    public static string globalContext = string.Empty;

    public enum Level
    {
        TRACE,
        DEBUG,
        WARNING,
        ERROR,
        NOTHING,
    }

	public static void Trace(object obj)
	{
	}
	public static void Trace(string category, object obj)
	{
	}

    public static void Debug(object obj)
	{
	}
	public static void Debug(string category, object obj)
	{
	}

    public static void Warning(object obj)
	{
	}
	public static void Warning(string category, object obj)
	{
	}

    public static void Error(object obj)
    {
        Error(defaultCategory, obj);
    }

    public static void Error(string category, object obj)
    {
        // With target "net", the category "net.http" passes and "ui" does not. A null category
        // throws.
        if (category.StartsWith(target) && level <= Level.ERROR)
        {
            UnityEngine.Debug.LogError(Format(category, obj), LoggingContext.currentObject);
        }
    }

    public static bool dontTrim;

    private static string Format(string category, object obj)
    {
        var formatted = string.Format("[{0}{1}] {2}", category, globalContext, obj);
        // Unless dontTrim is set, output longer than 10000 characters is cut to its first 10000
        // characters.
        return dontTrim || formatted.Length <= 10000 ? formatted : formatted.Substring(0, 10000);
    }
}
public class PrefixedLogger
{
    Logger m_logger;
    string m_prefix;

    public PrefixedLogger(Logger logger, string prefix)
    {
        m_logger = logger;
        m_prefix = prefix;
    }

    [System.Diagnostics.Conditional("TRACE_LOG_ENABLED")]
    public void Trace(string obj, params object[] args)
    {
        var str = m_logger.category;
        try
        {
            m_logger.category = str + "." + m_prefix;
        }
        finally
        {
            m_logger.category = str;
        }

    }
    [System.Diagnostics.Conditional("DEBUG_LOG_ENABLED")]
    public void Debug(string obj, params object[] args)
    {
        var str = m_logger.category;
        try
        {
            m_logger.category = str + "." + m_prefix;
        }
        finally
        {
            m_logger.category = str;
        }
    }
    [System.Diagnostics.Conditional("WARNING_LOG_ENABLED")]
    public void Warning(string obj, params object[] args)
    {
        var str = m_logger.category;
        try
        {
            m_logger.category = str + "." + m_prefix;
        }
        finally
        {
            m_logger.category = str;
        }
    }

    [System.Diagnostics.Conditional("ERROR_LOG_ENABLED")]
    public void Error(string obj, params object[] args)
    {
        // The category is changed to category.prefix around the call and restored in finally, so
        // the shared Logger gets its category back even if logging throws.
        var str = m_logger.category;
        try
        {
            m_logger.category = str + "." + m_prefix;

            // With category "locker" and prefix "7", the message is logged under "locker.7".
            m_logger.Error(obj, args);
        }
        finally
        {
            m_logger.category = str;
        }
    }
}
public class Logger
{
    public string category;

    public Logger(string category)
    {
        this.category = category;
    }

    /// <summary>
    /// The prefix is the object's string form, fixed at the time of this call.
    /// </summary>
    public PrefixedLogger Prefix(object obj)
    {
        return new PrefixedLogger(this, string.Format("{0}", obj));
    }

    [System.Diagnostics.Conditional("TRACE_LOG_ENABLED")]
    public void Trace(string obj, params object[] args)
    {
    }
    [System.Diagnostics.Conditional("DEBUG_LOG_ENABLED")]
    public void Debug(string obj, params object[] args)
    {
    }
    [System.Diagnostics.Conditional("WARNING_LOG_ENABLED")]
    public void Warning(string obj, params object[] args)
    {
    }

    [System.Diagnostics.Conditional("ERROR_LOG_ENABLED")]
    public void Error(string obj, params object[] args)
    {
        // The level is checked here and again in Logging.Error. Arguments are formatted only when
        // some are given, so a bare message that contains braces is never passed to string.Format.
        if (Logging.level <= Logging.Level.ERROR)
        {
            Logging.Error(category, args.Length == 0 ? obj : string.Format(obj, args));
        }
    }
}
public struct LoggingContext : IDisposable
{
    static Stack<LoggingContext> s_contexts = new Stack<LoggingContext>();

    public UnityEngine.Object obj;

    public LoggingContext(UnityEngine.Object obj)
    {
        this.obj = obj;
    }

    void IDisposable.Dispose()
    {
    }

    public static UnityEngine.Object currentObject
    {
        get
        {
            // Returns null when no context is on the stack, and LogError treats null as having no
            // context object.
            return s_contexts.Count > 0 ? s_contexts.Peek().obj : null;
        }
    }
}
