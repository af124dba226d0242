using UnityEngine;

/// <summary>
/// The dark screen behind the open dialog (sInstance): DialogManager shows it when a dialog opens,
/// moves it behind the forefront dialog, and hides it when the last one closes. SetBgFlag is true
/// while it fades in or out.
/// </summary>
public class BackGroundAnimation : MonoBehaviour
{
	private const float FADE_TIME = 0.2f;
	/// <summary>How far behind the dialog the dark screen sits.</summary>
	private const float BEHIND_DIALOG_Z = 10f;

	public static BackGroundAnimation sInstance;

	public GameObject m_Background;

	private Vector3 m_DefaultPosition;
	private bool m_IsDark;
	private float m_FadeTime;

	public bool IsDark
	{
		get { return m_IsDark; }
	}

	public bool SetBgFlag
	{
		get { return m_FadeTime > 0f; }
	}

	private void Awake()
	{
		sInstance = this;
		UIController.MakePlaceholder(this);
		m_DefaultPosition = m_Background.transform.localPosition;
		m_Background.SetActive(false);
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void SetBg(bool isVisible, bool isAnimation)
	{
		m_IsDark = isVisible;
		m_FadeTime = isAnimation ? FADE_TIME : 0f;
		if (isVisible || !isAnimation)
		{
			m_Background.SetActive(isVisible);
		}
	}

	/// <summary>Puts the dark screen just behind dialog.</summary>
	public void Reposition(DialogBase dialog)
	{
		if (dialog == null)
		{
			return;
		}
		Vector3 pos = m_Background.transform.position;
		m_Background.transform.position = new Vector3(pos.x, pos.y, dialog.transform.position.z + BEHIND_DIALOG_Z);
	}

	public void ResetPosition()
	{
		m_Background.transform.localPosition = m_DefaultPosition;
	}

	/// <summary>Back to the plain dark colour (a dialog may have tinted it).</summary>
	public void ClearColor()
	{
		Renderer renderer = m_Background.GetComponent<Renderer>();
		if (renderer != null && renderer.material != null)
		{
			renderer.material.color = new Color(0f, 0f, 0f, 0.5f);
		}
	}

	private void Update()
	{
		if (m_FadeTime <= 0f)
		{
			return;
		}
		m_FadeTime -= Time.deltaTime;
		if (m_FadeTime <= 0f)
		{
			m_FadeTime = 0f;
			m_Background.SetActive(m_IsDark);
		}
	}
}
