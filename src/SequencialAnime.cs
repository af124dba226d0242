using UnityEngine;

/// <summary>
/// Plays a decoration's sprite animations one after another (its clips in the order listed), once
/// or looping, and tells which one plays now.
/// </summary>
public class SequencialAnime : MonoBehaviour
{
	[SerializeField]
	private exSpriteAnimation m_SpriteAnimation;
	[SerializeField]
	private string[] m_AnimeNames = new string[0];

	private int m_CurrentNo = -1;
	private bool m_Loop;
	private System.Action m_OnFinished;

	void Awake()
	{
		if (m_SpriteAnimation == null)
		{
			m_SpriteAnimation = GetComponent<exSpriteAnimation>();
		}
	}

	/// <summary>Starts at the clip with this number; when the last one ends it starts over if loop.</summary>
	public void Play(int startNo = 0, bool loop = true, System.Action onFinished = null)
	{
		m_Loop = loop;
		m_OnFinished = onFinished;
		_PlayNo(startNo);
	}

	/// <summary>Starts at the clip with this name.</summary>
	public void Play(string animeName, bool loop)
	{
		Play(System.Array.IndexOf(m_AnimeNames, animeName), loop);
	}

	public void Stop()
	{
		m_CurrentNo = -1;
		m_OnFinished = null;
		if (m_SpriteAnimation != null)
		{
			m_SpriteAnimation.Stop();
		}
	}

	public bool IsPlaying()
	{
		return m_CurrentNo >= 0;
	}

	/// <summary>The number of the clip playing now; -1 when stopped.</summary>
	public int GetCurrentNo()
	{
		return m_CurrentNo;
	}

	void _PlayNo(int no)
	{
		if (no < 0 || no >= m_AnimeNames.Length || m_SpriteAnimation == null)
		{
			_Finish();
			return;
		}
		m_CurrentNo = no;
		m_SpriteAnimation.Play(m_AnimeNames[no]);
	}

	void _Finish()
	{
		m_CurrentNo = -1;
		System.Action onFinished = m_OnFinished;
		m_OnFinished = null;
		if (onFinished != null)
		{
			onFinished();
		}
	}

	void Update()
	{
		if (m_CurrentNo < 0 || m_SpriteAnimation.IsPlaying(m_AnimeNames[m_CurrentNo]))
		{
			return;
		}
		int next = m_CurrentNo + 1;
		if (next >= m_AnimeNames.Length)
		{
			if (!m_Loop)
			{
				_Finish();
				return;
			}
			next = 0;
		}
		_PlayNo(next);
	}
}
