/*
 * Leads the player to buy FISHROD2 in the fish shop once three conditions are met in turn: the
 * LetsFishing tutorial has ended, the fishing level has reached NewRodLevel, and a fishing session
 * has finished. Update polls each waiting state, and OnFinishFishing sets the static flag that
 * WAIT_FINISH_FISHING reads.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingBuyBambooRod : TutorialBase2<Tutorial_FishingBuyBambooRod>
{
	/*
	 * Init
	 */
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_FISHING_LEVEL,
		WAIT_FINISH_FISHING,

		SPEECH,

		SHOP0,
		SHOP1,
	};

	/*
	 * Action
	 */
	public void WAIT_TUTORIAL_OF_LETS_FISHING()
	{

	}
	
	public void WAIT_FISHING_LEVEL()
	{
		SaveProgress();
	}

	public void WAIT_FINISH_FISHING()
	{
	}

	public void SPEECH()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 25);
	}

	public void SHOP0()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait(ShopType.FISH);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait(ItemList.FISHROD2.ToString());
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
			
			case (int)StateList.WAIT_FISHING_LEVEL:
				if(FishingController.sInstance.m_TutorialParam.NewRodLevel <= FishingController.GetLevel()) NextTutorial();
				break;

			case (int)StateList.WAIT_FINISH_FISHING:
				if(m_HasFishingFinish) {
					// The fishing session is closed before the tutorial moves on to the shop
					// speech.
					FishingPoint.Quit();
					NextTutorial(0.5f);
				}
				break;

			case (int)StateList.SHOP1:
				// Owning FISHROD2 ends the whole tutorial, not just this step.
				if (FishingController.sInstance.m_RodList.ContainsKey(ItemList.FISHROD2.ToString()))
				{
					QuitTutorial();
				}
				break;
		}

	}

	/*
	 * Event
	 */
	static bool m_HasFishingFinish = false;
	public static void OnFinishFishing()
	{
		m_HasFishingFinish = true;
	}
}
