using UnityEngine;

/// <summary>
/// The fish book standing at the fishing point (FishingPoint/Book): it carries a flag while the seasonal
/// fish book's event runs.
/// </summary>
public class FishDictionaryObject : MonoBehaviour
{
	public static FishDictionaryObject sInstance;

	[SerializeField]
	private GameObject m_EventFlag;

	void Awake()
	{
		sInstance = this;
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void SetEventFlagVisible(bool visible)
	{
		if (m_EventFlag != null)
		{
			m_EventFlag.SetActive(visible);
		}
	}

	/// <summary>Shows the event flag as the seasonal fish book's event stands now.</summary>
	public static void Check()
	{
		if (sInstance != null)
		{
			sInstance.SetEventFlagVisible(EventFishDictionarySettings.I.IsEventEnable());
		}
	}
}
