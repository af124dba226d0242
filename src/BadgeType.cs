/// <summary>
/// Shop shelf badge look; a layout names its badge by this enum's member name.
/// </summary>
public enum BadgeType
{
	NONE,
}
