/*
 * Collects methods marked with UnitTestAttribute by reflection. It walks every class and value
 * type in each loaded assembly and checks methods of any visibility that are declared on that
 * type. It throws InvalidOperationException on the first tagged method that is an instance or
 * generic method. The result follows the enumeration order of assemblies, types and methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class UnitTest
{
	static Logger logger = new Logger("test");
	
	/// <summary>
	/// DeclaredOnly stops inherited methods from being seen again under subclasses; Instance is
	/// included so tagged instance methods are found and rejected rather than silently skipped.
	/// </summary>
	static readonly BindingFlags methodBindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
	
	public static void Dummy() {}

	static MethodInfo[] FindMethodsFromAssemblies()
	{
		var methods = new List<MethodInfo>();

		foreach (Type type in GetAllClassesAndValueTypes())
		{
			foreach (MethodInfo method in type.GetMethods(methodBindingFlags))
			{
				UnitTestAttribute debugCommandAttribute = GetUnitTestAttribute(method);

				if (debugCommandAttribute == null)
				{
					continue;
				}

				if (!method.IsStatic)
				{
					throw new InvalidOperationException("Debug command method must be static: " + GetMethodName(method));
				}

				if (method.IsGenericMethod)
				{
					throw new InvalidOperationException("Debug command method must be non-generic: " + GetMethodName(method));
				}

				methods.Add(method);
			}
		}

		return methods.ToArray();
	}

	static string GetMethodName(MethodInfo method)
	{
		return string.Format("{0}.{1}", method.DeclaringType, method.Name);
	}

	static IEnumerable<Type> GetAllClassesAndValueTypes()
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			foreach (Type type in assembly.GetTypes())
			{
				// Skips interfaces; enums count as value types and are kept.
				if (!type.IsClass && !type.IsValueType)
				{
					continue;
				}

				yield return type;
			}
		}
	}

	static UnitTestAttribute GetUnitTestAttribute(MethodInfo method)
	{
		// Ignores inherited attributes and returns the first one found, or null.
		var attributes = (UnitTestAttribute[])method.GetCustomAttributes(typeof(UnitTestAttribute), false);

		if (attributes.Length > 0)
		{
			return attributes[0];
		}
		
		return null;
	}
}

public class UnitTestAttribute : Attribute {}
