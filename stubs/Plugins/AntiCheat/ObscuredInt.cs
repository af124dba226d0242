// Stand-in for the anti-cheat plug-in's obscured types (CodeStage.AntiCheat.ObscuredTypes): ObscuredInt keeps an int
// in memory masked with a key of its own and converts to and from int; ObscuredIntArray is only named by the game.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		private static readonly Random s_keys = new Random();

		private int m_key;
		private int m_hiddenValue;

		private ObscuredInt(int value)
		{
			lock (s_keys)
			{
				m_key = s_keys.Next(int.MinValue, int.MaxValue);
			}
			m_hiddenValue = value ^ m_key;
		}

		private int GetDecrypted()
		{
			return m_hiddenValue ^ m_key;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.GetDecrypted();
		}

		public bool Equals(ObscuredInt other)
		{
			return GetDecrypted() == other.GetDecrypted();
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt && Equals((ObscuredInt)obj);
		}

		public override int GetHashCode()
		{
			return GetDecrypted().GetHashCode();
		}

		public override string ToString()
		{
			return GetDecrypted().ToString();
		}
	}

	public class ObscuredIntArray
	{
	}
}
