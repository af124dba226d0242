/*
 * Reflection helpers for finding attributes on types, fields and methods, and for finding a type
 * by name. The GetAttribute and GetAttributes lookups cache each member's full inherited attribute
 * array in a static dictionary keyed by the reflection object, so repeated queries skip
 * reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Drarivan
{
	public static class TypeExtensions
	{
		/// <summary>
		/// Looks only at attributes declared on t itself, while GetCustomAttribute below also
		/// includes inherited ones; neither is cached.
		/// </summary>
		public static T GetCustomAttributeOnSelf<T>(this Type t)
		{
			return t.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
		}
		
		public static T GetCustomAttribute<T>(this Type t)
		{
			return t.GetCustomAttributes(typeof(T), true).OfType<T>().FirstOrDefault();
		}
		
		/// <summary>
		/// Returns the first cached attribute of type T, or default(T) when there is none.
		/// </summary>
		public static T GetAttribute<T>(this Type t)
		{
			return (T)GetAttributes(t).FirstOrDefault(x => x is T);
		}
		
		public static IEnumerable<T> GetAttributes<T>(this Type t)
		{
			return GetAttributes(t).Where(x => x is T).Cast<T>();
		}
		
		public static T GetAttribute<T>(this FieldInfo f)
		{
			return (T)GetAttributes(f).FirstOrDefault(x => x is T);
		}
		
		public static T GetAttribute<T>(this MethodInfo m)
		{
			return (T)GetAttributes(m).FirstOrDefault(x => x is T);
		}
		
		static object[] GetAttributes(object o)
		{
			object[] ret = null;
			
			if (s_attrTable.TryGetValue(o, out ret))
			{
				return ret;
			}
			
			if (o is FieldInfo)
			{
				ret = (o as FieldInfo).GetCustomAttributes(true);
			}
			else if (o is MemberInfo)
			{
				ret = (o as MemberInfo).GetCustomAttributes(true);
			}
			else if (o is Type)
			{
				ret = (o as Type).GetCustomAttributes(true);
			}
			
			s_attrTable[o] = ret;
			
			return ret;
		}
		
		static Dictionary<object, object[]> s_attrTable = new Dictionary<object, object[]>();
		
		/// <summary>
		/// Type.GetType finds only assembly-qualified names or types in the calling assembly and
		/// mscorlib, so on failure this scans every loaded assembly for a matching FullName and
		/// returns the first match, or null.
		/// </summary>
		public static Type GetType(string typeName)
		{
			var type = Type.GetType(typeName);
			
			if (type == null)
			{
				var types =
					from assembly in AppDomain.CurrentDomain.GetAssemblies()
					from t in assembly.GetTypes()
					where t.FullName == typeName
					select t;
				
				type = types.FirstOrDefault();
			}
			
			return type;
		}
	}
}
