using UnityEngine;

/// <summary>
/// Fishing's first tutorial (the other fishing tutorials wait for its end): once the player has the
/// level fishing opens at, an arrow stands on the broken fishing spot until it is tapped; then the
/// tutorial presents its rod (equipped) and baits (FishingController.TutorialParam) and waits for a bait
/// to be picked at the fishing spot. The static flags are set by the spot
/// (BrokenFishingObject) and the bait popup (FishingPopup) and polled in Update.
/// </summary>
public class Tutorial_LetsFishing : TutorialBase2<Tutorial_LetsFishing>
{
	public enum StateList
	{
		WAIT_UNLOCK_LEVEL,
		WAIT_TAP_BROKEN_FISH_POINT,
		PRESENT_ROD,
		WAIT_TAP_BAIT,
	}

	static bool HasTappedBrokenFishPoint = false;
	static bool HasTappedBait = false;

	public void WAIT_UNLOCK_LEVEL()
	{
	}

	public void WAIT_TAP_BROKEN_FISH_POINT()
	{
		SaveProgress();
		BrokenFishingObject point = FindObjectOfType<BrokenFishingObject>();
		if (point != null)
		{
			line.ActiveGameArrow(new Vector3(0.0f, 3.0f, -1.0f), point.transform);
		}
	}

	public void PRESENT_ROD()
	{
		FishingController.TutorialParam param = FishingController.sInstance.m_TutorialParam;
		FishingController.BuyRod(param.PresentRod.ToString());
		FishingController.EquipRod(param.PresentRod);
		PlayerController.AddItemCount(param.PresentBait, param.PresentBaitNum);
		NextTutorial(0.0f);
	}

	public void WAIT_TAP_BAIT()
	{
		SaveProgress();
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
			case (int)StateList.WAIT_UNLOCK_LEVEL:
				if (FishingController.sInstance != null && PlayerController.GetLevel() >= FishingController.sInstance.m_TutorialParam.UnlockLevel)
				{
					NextTutorial(0.0f);
				}
				break;
			case (int)StateList.WAIT_TAP_BROKEN_FISH_POINT:
				if (HasTappedBrokenFishPoint)
				{
					NextTutorial(0.0f);
				}
				break;
			case (int)StateList.WAIT_TAP_BAIT:
				if (HasTappedBait)
				{
					NextTutorial(0.0f);
				}
				break;
		}
	}

	public static void OnTapBrokenFishPoint()
	{
		HasTappedBrokenFishPoint = true;
	}

	public static void OnTapBait()
	{
		HasTappedBait = true;
	}
}
