using UnityEngine;

/// <summary>
/// The rest of Character: the members that lean on the accessory, map and placed-object classes.
/// </summary>
public partial class Character : MonoBehaviour
{
	/// <summary>The cat's worn accessories (the CharacterAccessoryManager beside it).</summary>
	[System.NonSerialized]
	public CharacterAccessoryManager m_AccessoryManager;

	partial void _AwakeParts()
	{
		m_AccessoryManager = GetComponent<CharacterAccessoryManager>();
	}

	/// <summary>Stands the cat on a map cell.</summary>
	public void SetPositionByCoord(Vector2Int coord)
	{
		transform.localPosition = MapController.sInstance.GetPositionByCoord(coord);
	}

	//===================================================================
	// DECORATIONS
	//===================================================================
	/// <summary>Calls free cats (not this one) to the decoration of objManager.</summary>
	public void GotoFreeCatToDecoparts(ObjectManager objManager, bool far, int? count = null)
	{
		CatController.GotoFreeCatToDecoparts(objManager, far, count, this);
	}
}
