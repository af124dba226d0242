/// <summary>
/// Shop shelf label look; a layout names its label by this enum's member name ("NONE": no label).
/// </summary>
public enum LabelType
{
	NONE,
}
