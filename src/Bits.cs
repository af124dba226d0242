using System.Text;

/// <summary>
/// A row of on/off flags. Its text form (saved and sent to the server) is one character per flag,
/// '1' for on and '0' for off; Bits(string) reads that form back.
/// </summary>
public class Bits
{
	private bool[] m_Bits;

	public Bits(int length)
	{
		m_Bits = new bool[length < 0 ? 0 : length];
	}

	public Bits(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			m_Bits = new bool[0];
			return;
		}
		m_Bits = new bool[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			m_Bits[i] = text[i] == '1';
		}
	}

	public int Length
	{
		get { return m_Bits.Length; }
	}

	public bool this[int index]
	{
		get { return m_Bits[index]; }
		set { m_Bits[index] = value; }
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder(m_Bits.Length);
		foreach (bool bit in m_Bits)
		{
			sb.Append(bit ? '1' : '0');
		}
		return sb.ToString();
	}
}
