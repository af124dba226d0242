using UnityEngine;

/// <summary>
/// Base of the island's kept creatures (AnimalManager): what kind of creature it is.
/// </summary>
public class CreatureManager : MonoBehaviour
{
	/// <summary>The same order as DomesticAnimalManager.AnimalType.</summary>
	public enum CreatureType
	{
		CHICKEN,
		BEE,
		COW,
		PIG,
	}

	public CreatureType m_AnimalType;
}
