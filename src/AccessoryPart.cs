/// <summary>
/// Where a worn accessory sits: its part resource's name says it (a name holding "HEAD" sits on the head,
/// one holding "BODY" on the body, as the decoration states that hide worn parts read it). NONE is a part
/// with neither, and as a filter (IsLoadComplete, SetActiveParts) it stands for every part.
/// </summary>
public enum AccessoryPart
{
	NONE,
	HEAD,
	BODY,
}
