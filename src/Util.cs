using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small shared helpers: number formatting, random picks and easing.
/// </summary>
public static class Util
{
	public const float Epsilon = 0.0001f;

	/// <summary>
	/// The largest count FormatItemCount shows in full; more shows as "999+".
	/// </summary>
	private const int ITEM_COUNT_DISPLAY_MAX = 999;

	/// <summary>
	/// The number with a comma between each group of three digits, e.g. 1234567 as "1,234,567".
	/// </summary>
	public static string Number2StringComma(long number)
	{
		return number.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// An item count for a small badge: at most four characters.
	/// </summary>
	public static string FormatItemCount(long count)
	{
		return count > ITEM_COUNT_DISPLAY_MAX ? ITEM_COUNT_DISPLAY_MAX + "+" : count.ToString();
	}

	public static long Abs(long value)
	{
		return value < 0 ? -value : value;
	}

	/// <summary>
	/// True with the given chance in percent (0 never, 100 always).
	/// </summary>
	public static bool Percent(int percent)
	{
		return Random.Range(0, 100) < percent;
	}

	public static bool RandomBool()
	{
		return Random.Range(0, 2) == 0;
	}

	/// <summary>
	/// One of the given values, each as likely as the others.
	/// </summary>
	public static T SelectRandom<T>(params T[] values)
	{
		return values[Random.Range(0, values.Length)];
	}

	/// <summary>
	/// One value of the table, chosen with a chance in proportion to its weight (the key).
	/// </summary>
	public static T GetRandom<T>(List<KeyValuePair<float, T>> table)
	{
		float total = 0f;
		for (int i = 0; i < table.Count; i++)
		{
			total += table[i].Key;
		}
		float value = Random.Range(0f, total);
		for (int i = 0; i < table.Count; i++)
		{
			value -= table[i].Key;
			if (value < 0f)
			{
				return table[i].Value;
			}
		}
		return table[table.Count - 1].Value;
	}

	/// <summary>
	/// How many bits of the value are set.
	/// </summary>
	public static int GetBitCount(int value)
	{
		int count = 0;
		uint bits = (uint)value;
		while (bits != 0)
		{
			count += (int)(bits & 1);
			bits >>= 1;
		}
		return count;
	}

	/// <summary>
	/// The point of the list nearest to p.
	/// </summary>
	public static Vector3 GetNearPoint(Vector3 p, IList<Vector3> points)
	{
		Vector3 near = points[0];
		float nearDistance = (near - p).sqrMagnitude;
		for (int i = 1; i < points.Count; i++)
		{
			float distance = (points[i] - p).sqrMagnitude;
			if (distance < nearDistance)
			{
				near = points[i];
				nearDistance = distance;
			}
		}
		return near;
	}

	/// <summary>
	/// Cubic ease-in from begin (t = 0) to end (t = 1).
	/// </summary>
	public static float EasingCubicIn(float t, float begin, float end)
	{
		return begin + (end - begin) * t * t * t;
	}

	/// <summary>
	/// Cubic ease-out from begin (t = 0) to end (t = 1).
	/// </summary>
	public static float EasingCubicOut(float t, float begin, float end)
	{
		float u = 1f - t;
		return begin + (end - begin) * (1f - u * u * u);
	}

	/// <summary>
	/// This device's IPv4 address on its network, or an empty string when it has none.
	/// </summary>
	public static string GetIP()
	{
		try
		{
			foreach (System.Net.IPAddress address in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
			{
				if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					return address.ToString();
				}
			}
		}
		catch (System.Net.Sockets.SocketException)
		{
		}
		return string.Empty;
	}
}
