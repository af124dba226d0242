using UnityEngine;

/// <summary>
/// The fishing point the tutorial's cat shows fishing at (CharacterState_TutorialFishing takes it as its
/// param): the cat's route there (in the cats' space), the rod, line and float it uses, and the spot on
/// the water it casts to (local to this point).
/// </summary>
public class TutorialFishingPoint : MonoBehaviour
{
	public Vector3[] Routes = new Vector3[0];

	public FishingRod rod;

	public FishingLine line;

	public Float fishingFloat;

	public Vector3 fishingPoint;
}
