using UnityEngine;

/// <summary>
/// The explorer's place on the first island (sInstance): the broken cave stands there until its repair
/// (ExtendBuildingObject "BrokenCave") finishes and UnlockExploring puts up the explorer's house in its
/// place, and opens the explorer's function (felled trees give timber, orders bring scoops).
/// GetScoopFactory finds the scoop factory among the island's facilities.
/// </summary>
public class ExplorerController : MonoBehaviour
{
	public static ExplorerController sInstance;

	[SerializeField]
	private GameObject m_BrokenCave;
	[SerializeField]
	private GameObject m_ExplorerHouse;

	private void Awake()
	{
		sInstance = this;
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public void UnlockExploring()
	{
		m_BrokenCave.SetActive(false);
		m_ExplorerHouse.SetActive(true);
		FunctionController.I.AddUnlockedFunction(FunctionType.EXPLORER);
	}

	/// <summary>The scoop factory placed on this island; null when there is none.</summary>
	public static Transform GetScoopFactory()
	{
		return GameController.GetFacilityTransform(ItemNameCache.ToStringCache(ItemList.SCOOPFACTORY));
	}
}
