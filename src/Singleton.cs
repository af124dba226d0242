/*
 * Gives each MonoBehaviour subclass one shared instance: GetInstance finds it lazily in the scene,
 * and Awake keeps the first instance and destroys the GameObject of any other.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static T m_Instance = null;

	protected abstract void Initialize();

	public static T GetInstance()
	{
		if (m_Instance == null) 
		{
			// Stays null if no active T is found, so the next call searches again.
			m_Instance = (T)FindObjectOfType(typeof(T));
		}
		return m_Instance;
	}

	private void Awake()
	{
		// An instance that GetInstance found before its own Awake equals this, so it still runs
		// Initialize.
		if (m_Instance != null && m_Instance != (T)this)
		{
			Destroy(this.gameObject);
		} 
		else
		{
			this.Initialize();
			m_Instance = (T)this;
		}
	}

	public static T I
	{
		get
		{
			return GetInstance();
		}
	}
}
