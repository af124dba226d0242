/*
 * Gates a gold fish mode behind three conditions checked in order: the end of LetsFishing, the
 * GoldFishLevel threshold, and the GoldFishExp threshold. During WAIT_FISH_GOLDFISH,
 * IsGoldFishMode reports true. OnFinishGoldFishMode sets the flag that Update polls, and
 * FINISH_GOLDFISH_MODE then clears the mode and quits.
 */
using UnityEngine;

public class Tutorial_FishingGoldenFish : TutorialBase2<Tutorial_FishingGoldenFish>
{
	/*
	 * Init
	 */
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_OVER_FISHING_LEVEL,
		WAIT_OVER_FISHING_EXP,
		WAIT_FISH_GOLDFISH,
		FINISH_GOLDFISH_MODE,
		
	};
	
	/*
	 * Action
	 */
	public void WAIT_TUTORIAL_OF_LETS_FISHING()
	{
	}

	public void WAIT_OVER_FISHING_LEVEL()
	{
	}

	public void WAIT_OVER_FISHING_EXP()
	{

	}

	public void WAIT_FISH_GOLDFISH()
	{
		SaveProgress();
		m_IsGoldFishMode = true;
	}
	
	public void FINISH_GOLDFISH_MODE()
	{
		m_IsGoldFishMode = false;
		QuitTutorial();
	}

	/*
	 * Method
	 */
	
	protected override void Update()
	{
		base.Update();
		
		switch(Progress) {
			
		case (int)StateList.WAIT_TUTORIAL_OF_LETS_FISHING:
			if(TutorialController.IsTutorialEnd("LetsFishing")) NextTutorial();
			break;
			
		case (int)StateList.WAIT_OVER_FISHING_LEVEL:
			// Only the level is tested here; the exp threshold is tested in the next state.
			if(FishingController.sInstance.m_TutorialParam.GoldFishLevel <= FishingController.sInstance.m_FishingLevel) NextTutorial();
			break;
			
		case (int)StateList.WAIT_OVER_FISHING_EXP:
			if(FishingController.sInstance.m_TutorialParam.GoldFishExp <= FishingController.sInstance.m_FishingExp) NextTutorial();
			break;
			
		case (int)StateList.WAIT_FISH_GOLDFISH:
			if(m_HasGoldFishModeFinished) NextTutorial();
			break;
		}
	}
	/*
	 * Event
	 */
	static bool m_IsGoldFishMode = false;
	static bool m_HasGoldFishModeFinished = false;

	public static bool IsGoldFishMode()
	{
		return m_IsGoldFishMode;
	}

	public static void OnFinishGoldFishMode()
	{
		m_HasGoldFishModeFinished = true;
	}
}
