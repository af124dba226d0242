using UnityEngine;

/// <summary>
/// NeedExperience is indexed by level, so element 0 belongs to level 0.
/// </summary>
public class ShopLevelParam : DataClassBase
{
	[SerializeField]
	private	int		[]NeedExperience;

	/// <summary>
	/// Needs the level up experience.
	/// </summary>
	/// <returns>The level up experience.</returns>
	/// <param name="level">Level.</param>
	public int GetNeedLevelUpExperience( int level )
	{
		// A level below 0 or above GetLimitLevel throws IndexOutOfRangeException.
		return NeedExperience[ level ];
	}

	/// <summary>
	/// Gets the limit level.
	/// </summary>
	/// <returns>The limit level.</returns>
	public int GetLimitLevel()
	{
		// With five entries the limit is level 4, the last valid index.
		return NeedExperience.Length - 1;
	}
}
