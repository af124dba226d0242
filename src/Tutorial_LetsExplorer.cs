using UnityEngine;

/// <summary>
/// The explorer's first tutorial: an arrow stands on the broken explorer house until it is tapped;
/// then the tutorial waits for the jewelry studio's popup to be closed. A player who already holds
/// an item the jewelry studio makes skips it (ProcessingFacilityUI calls OnTutorialSkip). The static
/// flags are set by those callers and polled in Update.
/// </summary>
public class Tutorial_LetsExplorer : TutorialBase2<Tutorial_LetsExplorer>
{
	public enum StateList
	{
		WAIT_TAP_BROKEN_EXPLORER_CAVE,
		WAIT_CLOSE_JEWELRY_STUDIO,
	}

	static bool HasTappedBrokenExplorerCave = false;
	static bool HasClosedJewelryStudio = false;
	static bool IsTutorialSkip = false;

	public void WAIT_TAP_BROKEN_EXPLORER_CAVE()
	{
		BrokenExplorerCave cave = FindObjectOfType<BrokenExplorerCave>();
		if (cave != null)
		{
			line.ActiveGameArrow(new Vector3(0.0f, 3.0f, -1.0f), cave.transform);
		}
	}

	public void WAIT_CLOSE_JEWELRY_STUDIO()
	{
		SaveProgress();
	}

	protected override void Update()
	{
		base.Update();
		if (IsTutorialSkip)
		{
			QuitTutorial();
			return;
		}
		switch (Progress)
		{
			case (int)StateList.WAIT_TAP_BROKEN_EXPLORER_CAVE:
				if (HasTappedBrokenExplorerCave)
				{
					NextTutorial(0.0f);
				}
				break;
			case (int)StateList.WAIT_CLOSE_JEWELRY_STUDIO:
				if (HasClosedJewelryStudio)
				{
					NextTutorial(0.0f);
				}
				break;
		}
	}

	public static void OnTapBrokenExplorerCave()
	{
		HasTappedBrokenExplorerCave = true;
	}

	public static void OnColseJewelryStudio()
	{
		HasClosedJewelryStudio = true;
	}

	public static void OnTutorialSkip()
	{
		IsTutorialSkip = true;
	}

	/// <summary>The player holds one of the items the jewelry studio makes.</summary>
	public static bool IsExistJewelryItem()
	{
		string studio = ItemList.JEWELRYSTUDIO.ToString();
		foreach (Transform facility in GameController.GetFacilityTransforms())
		{
			ProcessingFacilityManager manager = facility.GetComponent<ProcessingFacilityManager>();
			if (facility.name != studio || manager == null)
			{
				continue;
			}
			foreach (ItemList item in manager.m_ItemMenuList)
			{
				if (PlayerController.GetItemCount(item) > 0)
				{
					return true;
				}
			}
		}
		return false;
	}
}
