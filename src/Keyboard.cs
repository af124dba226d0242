/*
 * Opens the platform touch keyboard and waits for it to finish. It then cleans the text by
 * trimming, dropping surrogate pairs and capping the length, and shows it in a child TextMesh,
 * masked when secure. The callback given to Open gets the cleaned text once. The check methods
 * read the displayed TextMesh text, not InputText.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class Keyboard : MonoBehaviour
{
	public enum RESULT
	{
		SUCCESS = 1,
		ERROR_SPACE_ONLY = -1
	}

	[Serializable]
	public class OpenInfo
	{
		public TouchScreenKeyboardType type;

		public bool secure;

		public int text_length_max = 1;

		public int text_trimming_size;
	}

	public Camera m_camera;

	public OpenInfo info;

	public string InputText;

	private Action<RESULT, string> m_OnCompleteHandle;

	private TextMesh m_cachedTextMesh;

	public void Start()
	{
		m_cachedTextMesh = GetComponentInChildren<TextMesh>();
	}

	public void Open(Action<RESULT, string> onCompleteHandle)
	{
		m_OnCompleteHandle = onCompleteHandle;
		StartCoroutine(InputInviteCode());
	}

	private IEnumerator InputInviteCode()
	{
		// Autocorrection and multiline are off; the keyboard is polled once per frame until it is
		// done.
		TouchScreenKeyboard key = TouchScreenKeyboard.Open(InputText, info.type, false, false, info.secure);
		while (!key.done)
		{
			yield return new WaitForEndOfFrame();
		}
		Close(key.text);
	}

	private string ReplaceSurrogateChar(string source, string newValue)
	{
		for (int i = 0; i < source.Length; i++)
		{
			if (char.IsSurrogate(source, i))
			{
				// Removes two chars at the first surrogate, then rescans from the start. With an
				// empty newValue this drops characters outside the Basic Multilingual Plane.
				source = source.Remove(i, 2);
				source = source.Insert(i, newValue);
				return ReplaceSurrogateChar(source, newValue);
			}
		}
		return source;
	}

	public void Close(string text)
	{
		text = text.Trim();
		text = ReplaceSurrogateChar(text, string.Empty);
		// text_length_max defaults to 1, so an unset OpenInfo keeps only one character.
		text = text.Substring(0, Mathf.Min(text.Length, info.text_length_max));
		RESULT result = RESULT.SUCCESS;
		InputText = text;
		if (m_cachedTextMesh != null)
		{
			m_cachedTextMesh.text = ((!info.secure) ? InputText : new string('*', text.Length));
		}
		// Example: a size of 5 with 8 chars shows the first 4 chars plus an ellipsis.
		if (info.text_trimming_size > 0 && info.text_trimming_size < text.Length)
		{
			m_cachedTextMesh.text = m_cachedTextMesh.text.Substring(0, info.text_trimming_size - 1);
			m_cachedTextMesh.text += "…";
		}
		if (m_OnCompleteHandle != null)
		{
			m_OnCompleteHandle(result, text);
			// Cleared so that a later Close does not call it again.
			m_OnCompleteHandle = null;
		}
	}

	public bool IsEmpty()
	{
		return m_cachedTextMesh.text.Length == 0;
	}

	public bool IsCheckLength()
	{
		return m_cachedTextMesh.text.Length == 0;
	}

	public bool CheckLength(int min, int max = -1)
	{
		if (max == -1)
		{
			max = min;
		}
		// Returns false when the length is within [min, max] and true otherwise; a max of -1 means
		// exactly min.
		if (min <= m_cachedTextMesh.text.Length && m_cachedTextMesh.text.Length <= max)
		{
			return false;
		}
		return true;
	}

	public bool CheckAlpabet()
	{
		// Empty text matches.
		bool result = Regex.IsMatch(m_cachedTextMesh.text, "^[a-zA-Z0-9_]*$");
		return result;
	}

	public string GetText()
	{
		return InputText;
	}

	public void SetText(string text)
	{
		m_cachedTextMesh.text = text;
	}

	public void Clear()
	{
		TextMesh componentInChildren = GetComponentInChildren<TextMesh>();
		if (componentInChildren != null)
		{
			componentInChildren.text = string.Empty;
		}
		InputText = string.Empty;
	}
}
