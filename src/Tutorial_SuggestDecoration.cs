using UnityEngine;

/// <summary>
/// The island map's fireworks icon: the first tap waits for this tutorial to end before the island
/// decoration shop opens (MoveFriendIslandDialog), so the tutorial ends on that tap.
/// </summary>
public class Tutorial_SuggestDecoration : TutorialBase2<Tutorial_SuggestDecoration>
{
	public enum StateList
	{
		WAIT_TAP_FW_ICON,
	}

	static bool HasTappedFWIcon = false;

	public void WAIT_TAP_FW_ICON()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_TAP_FW_ICON && HasTappedFWIcon)
		{
			NextTutorial(0.0f);
		}
	}

	public static void OnTapFWIcon()
	{
		HasTappedFWIcon = true;
	}
}
