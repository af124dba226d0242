/// <summary>
/// Values shared by every decoration.
/// </summary>
public static class Decoparts
{
	/// <summary>
	/// Squared distance within which a character counts as standing on an entry point.
	/// </summary>
	public const float ENTRY_DISTANCE_LIMIT_SQR = 0.5f;
}
