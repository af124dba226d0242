using System;
using UnityEngine;

/// <summary>
/// A page of the traveler dialogs (MyTravelerDialog, TravelerMailBoxDialog): the dialog shows one page
/// at a time, readies it (Initialize), opens it, runs it each frame while it shows (OnUpdate), scrolls
/// its contents with the dialog's drag (AddScroll) and closes it before the next page opens. A page's
/// buttons send their presses to the page (ButtonManager.CallBackClass).
/// </summary>
public class TravelerDialogBase : MonoBehaviour
{
	/// <summary>What scrolls (a page without one does not scroll), and how far it goes down.</summary>
	[SerializeField]
	protected Transform m_ScrollRoot;
	[SerializeField]
	protected float m_ScrollLength;

	private bool m_Prepared = false;

	protected virtual void Awake()
	{
		Prepare();
	}

	/// <summary>
	/// The page's parts (blank where no art gives them); a page is set up before it is first shown, so
	/// before it wakes.
	/// </summary>
	protected void Prepare()
	{
		if (!m_Prepared)
		{
			m_Prepared = true;
			UIController.MakePlaceholder(this);
		}
	}

	/// <summary>The dialog the page belongs to (also while it is still hidden).</summary>
	protected T GetParentDialog<T>() where T : DialogBase
	{
		T[] dialogs = GetComponentsInParent<T>(true);
		return dialogs.Length > 0 ? dialogs[0] : null;
	}

	public virtual void Initialize()
	{
		Prepare();
		m_ScrollRoot.localPosition = Vector3.zero;
	}

	public virtual void Open(Action onOpened = null)
	{
		gameObject.SetActive(true);
		if (onOpened != null)
		{
			onOpened();
		}
	}

	public virtual void Close(Action onClosed)
	{
		gameObject.SetActive(false);
		if (onClosed != null)
		{
			onClosed();
		}
	}

	public virtual void OnUpdate()
	{
	}

	/// <summary>Scrolls the contents by move, between the top and m_ScrollLength below it.</summary>
	public virtual void AddScroll(Vector3 move)
	{
		Vector3 position = m_ScrollRoot.localPosition + new Vector3(0.0f, move.y, 0.0f);
		position.y = Mathf.Clamp(position.y, 0.0f, Mathf.Max(m_ScrollLength, 0.0f));
		m_ScrollRoot.localPosition = position;
	}

	public virtual void ButtonReleased(ButtonManager button)
	{
	}
}
