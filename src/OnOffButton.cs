using UnityEngine;

/// <summary>An on/off switch of the settings dialogs: m_IsOn, shown by its "on" and "off" objects.</summary>
public class OnOffButton : MonoBehaviour
{
	public enum ButtonType
	{
		SE,
		BGM,
		PUSH,
		SECURITY,
		STOPPER,
		SNS,
		JALRIZO_CHAT,
		SAVING_SOUND,
		SAVING_DECO,
	}

	public ButtonType m_ButtonType;
	public bool m_IsOn;
	[SerializeField]
	private GameObject m_OnObject;
	[SerializeField]
	private GameObject m_OffObject;

	public void On()
	{
		_Set(true);
	}

	public void Off()
	{
		_Set(false);
	}

	public void toggle()
	{
		_Set(!m_IsOn);
	}

	private void _Set(bool isOn)
	{
		m_IsOn = isOn;
		if (m_OnObject != null)
		{
			m_OnObject.SetActive(isOn);
		}
		if (m_OffObject != null)
		{
			m_OffObject.SetActive(!isOn);
		}
	}
}
