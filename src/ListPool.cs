/*
 * Keeps a static stack of spare lists per element type. Get reuses or creates a list; Release
 * clears it and pushes it back.
 */
using System.Collections.Generic;

public class ListPool<T>
{
	private static Stack<List<T>> s_Pool = new Stack<List<T>>();

	public static List<T> Get()
	{
		Stack<List<T>> stack = s_Pool;
		if (stack.Count > 0)
		{
			List<T> list = stack.Pop();
			list.Clear();
			return list;
		}
		return new List<T>();
	}

	public static void Release(List<T> list)
	{
		list.Clear();
		ListPool<T>.s_Pool.Push(list);
	}
}
