using UnityEngine;

/// <summary>
/// The first traveler's mail: the tutorial waits until the mail box is opened with mail in it
/// (TravelerMailBoxDialog) and then ends.
/// </summary>
public class Tutorial_TravelerPost : TutorialBase2<Tutorial_TravelerPost>
{
	public enum StateList
	{
		WAIT_OPEN_POST,
	}

	static bool HasOpenedPost = false;

	public void WAIT_OPEN_POST()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_OPEN_POST && HasOpenedPost)
		{
			NextTutorial(0.0f);
		}
	}

	public static void OnOpenPost()
	{
		HasOpenedPost = true;
	}
}
