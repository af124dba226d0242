/*
 * Sends the player to the fish shop for a new rod after they lose, or after they have no rod they
 * can equip. OnLose and OnNeedAnotherRod set static flags that Update reads in WAIT_NEED.
 * IsLoseMode chooses which speech SPEECH plays, and SHOP1 looks up which buyable rod to point at.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingBuyRod : TutorialBase2<Tutorial_FishingBuyRod>
{
	/*
	 * Init
	 */
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_FISHING_LEVEL,
		WAIT_NEED,

		SPEECH,

		SHOP0,
		SHOP1,
	};

	/*
	 * Action
	 */
	ItemList BuyableRod = ItemList.NONE;
	static bool WasNeed = false;
	static bool IsLoseMode = false;

	public void WAIT_TUTORIAL_OF_LETS_FISHING()
	{

	}
	
	public void WAIT_FISHING_LEVEL()
	{
		SaveProgress();
	}

	public void WAIT_NEED()
	{
	}

	public void SPEECH()
	{
		SaveProgress();
		if (IsLoseMode)
		{
			Speech(SpeechCatType.AKINDO, 23);
		}
		else
		{
			Speech(SpeechCatType.AKINDO, 24);
		}
	}

	public void SHOP0()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait(ShopType.FISH);
	}

	public void SHOP1()
	{
		BuyableRod = FishingController.GetBuyableRod(true, true);
		SetArrowOnShopItemAndWait(BuyableRod.ToString());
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
				if(FishingController.sInstance.m_TutorialParam.NewRodLevel <= FishingController.GetLevel()) {
					// Clears any earlier signal, so only a loss or rod shortage that happens after
					// the level is reached counts.
					WasNeed = false;
					NextTutorial();
				}
				break;


			case (int)StateList.WAIT_NEED:
				if(WasNeed) {
					FishingPoint.Quit();
					NextTutorial();
				}
				break;
			
			case (int)StateList.SHOP1:
				// With no buyable rod there is nothing to point at, so the tutorial advances
				// instead of waiting forever.
				if (BuyableRod == ItemList.NONE || FishingController.sInstance.m_RodList.ContainsKey(BuyableRod.ToString())) 
				{
					NextTutorial();
				}
				break;
		}

	}

	/*
	 * Event
	 */
	public static void OnLose()
	{
		WasNeed = true;
		IsLoseMode = true;
	}

	public static void OnNeedAnotherRod()
	{
		// This only counts when no owned rod can be equipped and the shop still has a rod to sell;
		// in that case loss mode is cleared.
		if (!FishingController.HasEquipableRod () && FishingController.GetBuyableRod (true, true) != ItemList.NONE) {
			WasNeed = true;
			IsLoseMode = false;
		}
	}
}
