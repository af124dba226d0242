using System.Collections.Generic;

/// <summary>
/// Random picks from arrays and lists.
/// </summary>
public static class ArrayUtility_
{
	/// <summary>
	/// One element chosen at random; the list must not be empty.
	/// </summary>
	public static T RandomElement<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Puts the elements in a random order, in place.
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
