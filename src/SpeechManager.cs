using System;
using UnityEngine;

/// <summary>
/// A speech balloon: shows a GameString text (its {0}..{2} filled in) over its owner until the
/// player taps, or for a set time; then calls its finish callback. m_SpeechingFlag is true while
/// any balloon speaks.
/// </summary>
public class SpeechManager : MonoBehaviour
{
	public static bool m_SpeechingFlag;

	public TextMeshHelper m_Text;

	private Action<SpeechManager> m_OnFinish;
	private float m_Time;
	private bool m_IsSpeeching;

	public static void ResetStaticValues()
	{
		m_SpeechingFlag = false;
	}

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	/// <summary>
	/// Speaks the text of key; time &gt; 0 ends it after that many seconds, else a tap ends it.
	/// camera is the one the balloon is drawn with.
	/// </summary>
	public void SetParam(Action<SpeechManager> onFinish, string key, Camera camera, float time, string arg0, string arg1, string arg2)
	{
		m_OnFinish = onFinish;
		m_Time = time;
		SetText(string.Format(GameString.GetString(key, false, true), arg0, arg1, arg2));
		m_IsSpeeching = true;
		m_SpeechingFlag = true;
	}

	public void SetText(string text)
	{
		m_Text.SetText(text);
	}

	public void Finish()
	{
		if (!m_IsSpeeching)
		{
			return;
		}
		m_IsSpeeching = false;
		m_SpeechingFlag = false;
		if (m_OnFinish != null)
		{
			m_OnFinish(this);
		}
	}

	private void Update()
	{
		if (!m_IsSpeeching)
		{
			return;
		}
		if (m_Time > 0f)
		{
			m_Time -= Time.deltaTime;
			if (m_Time <= 0f)
			{
				Finish();
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			Finish();
		}
	}

	private void OnDestroy()
	{
		if (m_IsSpeeching)
		{
			m_SpeechingFlag = false;
		}
	}
}
