using UnityEngine;

/// <summary>
/// Marks the head of a fish's shadow, so that a block it runs into (FishBlock) knows which fish
/// hit it.
/// </summary>
public class FishHead : MonoBehaviour
{
	public Fish fish;

	/// <summary>Puts a FishHead on the head object for the fish.</summary>
	public static FishHead Create(Fish fish, GameObject head)
	{
		FishHead fishHead = head.GetComponent<FishHead>();
		if (fishHead == null)
		{
			fishHead = head.AddComponent<FishHead>();
		}
		fishHead.fish = fish;
		return fishHead;
	}
}
