using UnityEngine;

/// <summary>
/// The customer book standing on the second island (sInstance): its look (m_Book) shows there once
/// the book has appeared (CustomerBookManager.ApperCustomerBook), and a tap on it opens the book;
/// Check brings it up to date.
/// </summary>
public class CustomerBookGameObject : MonoBehaviour
{
	public static CustomerBookGameObject sInstance;

	public GameObject m_Book;

	private void Awake()
	{
		sInstance = this;
	}

	private void Start()
	{
		Check();
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void Check()
	{
		bool unlocked = CustomerBookManager.sInstance != null && CustomerBookManager.sInstance.IsUnlocked
			&& PlayerController.sInstance != null && PlayerController.sInstance.IsSecondMap();
		if (m_Book != null)
		{
			m_Book.SetActive(unlocked);
		}
	}
}
