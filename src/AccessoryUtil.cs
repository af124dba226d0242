/// <summary>
/// When tapping a cat may show its name plate or the way to the accessory shop.
/// </summary>
public static class AccessoryUtil
{
	/// <summary>
	/// The accessory shop is open once the second island is (the name plate then offers it and a tapped
	/// walking cat stays in focus while it is shown).
	/// </summary>
	public static bool IsShopReady()
	{
		return PlayerController.I != null && PlayerController.I.IsSecondMapOpened();
	}

	/// <summary>The free states whose tap leads to the focus state, which waits for the name plate.</summary>
	public static bool IsNamePlateEnableState(CharacterState state)
	{
		switch (state)
		{
			case CharacterState.Walk:
			case CharacterState.Sleep:
			case CharacterState.Focus:
			case CharacterState.AccessoryPose:
				return true;
		}
		return false;
	}

	/// <summary>The states a cat can be taken from to dress up: awake and free.</summary>
	public static bool IsAccessoryShopEnableState(CharacterState state)
	{
		switch (state)
		{
			case CharacterState.Walk:
			case CharacterState.Focus:
			case CharacterState.AccessoryPose:
				return true;
		}
		return false;
	}
}
