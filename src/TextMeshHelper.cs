using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the text of a TextMesh (its own, or m_TextMesh), by value or by GameString key, with its
/// colour, size and outline colour, and can blink between several texts (StartBlink).
/// </summary>
public class TextMeshHelper : MonoBehaviour
{
	/// <summary>One text shown in turn by StartBlink.</summary>
	public class BlinkParam
	{
		public string text;
		public Color color;
		public float characterSize;

		public BlinkParam(string text, Color color, float characterSize)
		{
			this.text = text;
			this.color = color;
			this.characterSize = characterSize;
		}
	}

	/// <summary>Seconds each blink text stays.</summary>
	private const float BLINK_INTERVAL = 1f;

	/// <summary>Blinking texts change together: they count from one start time.</summary>
	private static float s_BlinkOrigin;

	public TextMesh m_TextMesh;
	/// <summary>The copies of the text drawn behind it as its outline.</summary>
	[SerializeField]
	private TextMesh[] m_Outlines = new TextMesh[0];

	private List<BlinkParam> m_BlinkList;
	private int m_BlinkIndex = -1;

	public static void ResetStaticValues()
	{
		s_BlinkOrigin = Time.time;
	}

	private TextMesh _TextMesh
	{
		get
		{
			if (m_TextMesh == null)
			{
				m_TextMesh = GetComponent<TextMesh>();
				if (m_TextMesh == null)
				{
					m_TextMesh = gameObject.AddComponent<TextMesh>();
				}
			}
			return m_TextMesh;
		}
	}

	public string text
	{
		get { return _TextMesh.text; }
		set { SetText(value); }
	}

	public Color Color
	{
		get { return _TextMesh.color; }
		set { SetColor(value); }
	}

	public Color OutlineColor
	{
		get { return m_Outlines.Length > 0 ? m_Outlines[0].color : Color.black; }
		set
		{
			foreach (TextMesh outline in m_Outlines)
			{
				outline.color = value;
			}
		}
	}

	public void SetText(string value)
	{
		m_BlinkList = null;
		_SetText(value);
	}

	/// <summary>Shows the GameString text of key, followed by addText.</summary>
	public void SetTextByKeyString(string key, bool isPopup = false, string addText = "")
	{
		SetText(GameString.GetString(key, false, isPopup) + addText);
	}

	public void SetColor(Color color)
	{
		_TextMesh.color = color;
	}

	public void SetCharacterSize(float size)
	{
		_TextMesh.characterSize = size;
		foreach (TextMesh outline in m_Outlines)
		{
			outline.characterSize = size;
		}
	}

	/// <summary>Shows the texts one after another, each with its colour and size, until SetText.</summary>
	public void StartBlink(List<BlinkParam> list)
	{
		m_BlinkList = (list != null && list.Count > 0) ? list : null;
		m_BlinkIndex = -1;
		_UpdateBlink();
	}

	private void _SetText(string value)
	{
		_TextMesh.text = value;
		foreach (TextMesh outline in m_Outlines)
		{
			outline.text = value;
		}
	}

	private void _UpdateBlink()
	{
		int index = (int)((Time.time - s_BlinkOrigin) / BLINK_INTERVAL) % m_BlinkList.Count;
		if (index == m_BlinkIndex)
		{
			return;
		}
		m_BlinkIndex = index;
		BlinkParam param = m_BlinkList[index];
		_SetText(param.text);
		SetColor(param.color);
		SetCharacterSize(param.characterSize);
	}

	private void Update()
	{
		if (m_BlinkList == null)
		{
			return;
		}
		_UpdateBlink();
	}
}
