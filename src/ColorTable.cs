using UnityEngine;

/// <summary>
/// Text colours shared by the dialogs.
/// </summary>
public static class ColorTable
{
	/// <summary>
	/// Order dialogs: reward amounts in their normal colour, raised ones (shop level bonus) and the
	/// added bonus amount.
	/// </summary>
	public static class ORDER
	{
		public static readonly Color NORMAL_EXP		= Color.black;
		public static readonly Color INCREASE_EXP	= new Color(0.85f, 0.2f, 0.15f, 1.0f);
		public static readonly Color NORMAL_MONEY	= Color.black;
		public static readonly Color INCREASE_MONEY	= new Color(0.85f, 0.2f, 0.15f, 1.0f);
		public static readonly Color BONUS_MONEY	= new Color(0.95f, 0.45f, 0.05f, 1.0f);
	}
}
