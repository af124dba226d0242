/// <summary>
/// The forced placement of the first tutorials, in which bought objects (the first four fields,
/// the bakery, the mission board, ...) were set down for the player on fixed cells. Those cells
/// are not in the tree, so the game runs as after that phase: the player places what they buy.
/// </summary>
public static class ForceDispositionManager
{
	public static bool IsEnded
	{
		get { return true; }
	}

	/// <summary>
	/// Places the objects still owed by the forced placement; once it has ended there are none.
	/// </summary>
	public static void Apply()
	{
	}
}
