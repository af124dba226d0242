using UnityEngine;

/// <summary>
/// The fishery's first broken boat: the tutorial waits for a boat to break and for the broken-boat
/// dialog to be closed (FisheryBoat, FisheryController and DialogFisheryBoatBroken set the static
/// flags), then an arrow stands on the boat until it is no longer broken.
/// </summary>
public class Tutorial_RepairFishery : TutorialBase2<Tutorial_RepairFishery>
{
	public enum StateList
	{
		WAIT_BROKEN_BOAT,
		WAIT_CLOSE_DIALOG,
		WAIT_REPAIR_BOAT,
	}

	static bool HasBrokenBoat = false;
	static bool HasClosedDialog = false;

	public void WAIT_BROKEN_BOAT()
	{
	}

	public void WAIT_CLOSE_DIALOG()
	{
	}

	public void WAIT_REPAIR_BOAT()
	{
		SaveProgress();
		Transform boat = FisheryManager.sInstance.transform.Find(FisheryController.sInstance.m_UsingBoat.ToString());
		if (boat != null)
		{
			line.ActiveGameArrow(new Vector3(0.0f, 3.0f, -1.0f), boat);
		}
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
			case (int)StateList.WAIT_BROKEN_BOAT:
				if (HasBrokenBoat)
				{
					NextTutorial(0.0f);
				}
				break;
			case (int)StateList.WAIT_CLOSE_DIALOG:
				if (HasClosedDialog)
				{
					NextTutorial(0.0f);
				}
				break;
			case (int)StateList.WAIT_REPAIR_BOAT:
				if (!FisheryManager.IsBrokenUsingBoat())
				{
					NextTutorial(0.0f);
				}
				break;
		}
	}

	public static void OnBrokenBoat()
	{
		HasBrokenBoat = true;
	}

	public static void OnCloseDialog()
	{
		HasClosedDialog = true;
	}
}
