using UnityEngine;

/// <summary>
/// The traveler cats (TravelerController, TravelerBasePoint): made from the same cat prefab as the
/// island's cats.
/// </summary>
public partial class CatController : MonoBehaviour
{
	/// <summary>Travelers arriving together land this far apart.</summary>
	private static readonly Vector3 TRAVELER_ARRIVAL_STEP = new Vector3(0.5f, 0.0f, 0.0f);

	/// <summary>
	/// A traveler cat at the travel base (position, map space): another player's (param) that walks
	/// about the island, the index-th of those arriving together, or the player's own (isMyTraveler),
	/// which waits by the base. It carries param (TravelerParam) and wears its colour and clothes.
	/// </summary>
	public static Character CreateTraveler(Vector3 position, TravelerCharaModel param, bool isMyTraveler, int index)
	{
		GameObject obj = Instantiate(sInstance.characterPrefab);
		obj.transform.parent = GameController.sInstance.m_Game.transform;
		// At a cat's depth (as every cat on the island stands), in front of the base.
		obj.transform.localPosition = CharacterStateBase.NormalizePosition(position + TRAVELER_ARRIVAL_STEP * index);
		Character chara = obj.GetComponent<Character>();

		TravelerParam subParam = new TravelerParam();
		subParam.Initialize(chara, param);
		chara.SetSubParam(subParam, isMyTraveler);
		chara.charaColor = param.bodyColor;
		foreach (int accessory in new int[] { param.headID, param.bodyID })
		{
			if (accessory > 0 && chara.m_AccessoryManager != null)
			{
				chara.m_AccessoryManager.SetWearAccessory(ItemNameCache.ToStringCache((ItemList)accessory), true);
			}
		}
		chara.SetStartState(isMyTraveler ? CharacterState.MyTraveler : CharacterState.Walk);
		return chara;
	}
}
