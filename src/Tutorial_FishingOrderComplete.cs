/*
 * Waits for OnFinishFishingOrder to set a static flag, then advances past its single state;
 * IsAbort reports true at fishing level 4 or higher.
 */
using UnityEngine;

public class Tutorial_FishingOrderComplete : TutorialBase2<Tutorial_FishingOrderComplete>
{
	/*
	 * Init
	 */
	public enum StateList
	{
		WAIT_FINISH_FISHING_ORDER,
	};
	
	/*
	 * Action
	 */
	public void WAIT_FINISH_FISHING_ORDER()
	{
	}
	
	/*
	 * Method
	 */
	
	protected override void Update()
	{
		base.Update();
		
		switch(Progress) {
			
		case (int)StateList.WAIT_FINISH_FISHING_ORDER:
			if(HasOrderFinish) NextTutorial();
			break;
		}
	}
	/*
	 * Event
	 */
	static bool HasOrderFinish = false;
	public static void OnFinishFishingOrder()
	{
		HasOrderFinish = true;
	}

	public override bool IsAbort()
	{
		return FishingController.GetLevel () >= 4;
	}
}
