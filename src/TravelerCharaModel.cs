using UnityEngine;

/// <summary>
/// A traveler cat on the island (the TravelerParam each one carries): another player's traveler
/// visiting (its island, what it says, its looks, how long it stays, whether it may be liked), or the
/// player's own.
/// </summary>
public class TravelerCharaModel
{
	public int id;
	/// <summary>The user whose island the traveler comes from.</summary>
	public int islandID;
	public string islandName;
	public int likeCount;
	public string talkText;
	public int headID;
	public int bodyID;
	public Color bodyColor = Color.white;
	/// <summary>Seconds it stays before it goes home.</summary>
	public float leaveTime;
	public bool canLike;
}
