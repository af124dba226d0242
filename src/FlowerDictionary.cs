using UnityEngine;

/// <summary>
/// The flower book building. Its mark shows while the book holds something new (a flower not yet
/// looked at or a goal reached and not yet seen); FlowerBedController calls Check when that may
/// have changed.
/// </summary>
public class FlowerDictionary : MonoBehaviour
{
	public static FlowerDictionary sInstance;

	[SerializeField]
	private GameObject m_NewMark;

	void Awake()
	{
		sInstance = this;
	}

	void Start()
	{
		Check();
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void Check()
	{
		if (m_NewMark != null)
		{
			m_NewMark.SetActive(FlowerBedController.I.HasNewFlowerAllFlower());
		}
	}
}
