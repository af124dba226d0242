using System;

/// <summary>
/// Serializable system save state: last badge version, 0 by default, and a second-map flag.
/// </summary>
[Serializable]
public class SystemSaveModel
{
	public int lastBadgeVersion = 0;
	public bool isCreateSecondMap = false;
}
