/// <summary>
/// Rules of how decorations call cats (DecopartsManager.attractsWhenCall).
/// </summary>
public static class PlacementManager
{
	public static class ATTRACTSTYPE
	{
		/// <summary>Every free cat answers the call.</summary>
		public const int ATTRACTS_ALWAYS = int.MaxValue;
	}
}
