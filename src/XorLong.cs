/// <summary>
/// A long kept in memory masked with a random key, so a memory scanner cannot find the plain
/// value. It converts to and from long both ways; default(XorLong) is 0.
/// </summary>
public struct XorLong
{
	static System.Random s_Random = new System.Random();

	long m_Key;
	long m_Masked;

	public XorLong(long value)
	{
		lock (s_Random)
		{
			m_Key = s_Random.NextInt64(long.MinValue, long.MaxValue);
		}
		m_Masked = value ^ m_Key;
	}

	public long Value
	{
		get { return m_Masked ^ m_Key; }
	}

	public static implicit operator long(XorLong x)
	{
		return x.Value;
	}

	public static implicit operator XorLong(long value)
	{
		return new XorLong(value);
	}

	public static XorLong operator ++(XorLong x)
	{
		return new XorLong(x.Value + 1);
	}

	public static XorLong operator --(XorLong x)
	{
		return new XorLong(x.Value - 1);
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
