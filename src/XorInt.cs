/// <summary>
/// An int kept in memory masked with a random key, so a memory scanner cannot find the plain
/// value. It converts to and from int both ways; default(XorInt) is 0.
/// </summary>
public struct XorInt
{
	static System.Random s_Random = new System.Random();

	int m_Key;
	int m_Masked;

	public XorInt(int value)
	{
		lock (s_Random)
		{
			m_Key = s_Random.Next(int.MinValue, int.MaxValue);
		}
		m_Masked = value ^ m_Key;
	}

	public int Value
	{
		get { return m_Masked ^ m_Key; }
	}

	public static implicit operator int(XorInt x)
	{
		return x.Value;
	}

	public static implicit operator XorInt(int value)
	{
		return new XorInt(value);
	}

	public static XorInt operator ++(XorInt x)
	{
		return new XorInt(x.Value + 1);
	}

	public static XorInt operator --(XorInt x)
	{
		return new XorInt(x.Value - 1);
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
