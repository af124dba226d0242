/// <summary>
/// The rights holder whose notice an item shows ("COPYRIGHT_" + name is its text key).
/// </summary>
public enum CopyRightType
{
	NONE = 0,
	None = NONE,
	SNOOPY,
}
