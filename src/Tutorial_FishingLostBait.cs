/*
 * Handles running out of bait: once LetsFishing has ended and the caution is closed, it quits
 * fishing, plays a merchant speech and leads the player to make bait at the bait factory. Static
 * OnTapBaitFactory and OnCloseCaution set the flags that Update polls for the two waiting states.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using static Tutorial;

public class Tutorial_FishingLostBait : TutorialBase2<Tutorial_FishingLostBait>
{
	/*
	 * Init
	 */

	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_CLOSE_CAUTION,

		SPEECH19,
		
		MOVE_CAMERA,
		WAIT_TAP_BAIT_FACTORY,
		WAIT_TAP_BUTTON_0,
		WAIT_TAP_CREATE_BUTTON,
	};
	
	/*
	 * Action
	 */
	public void WAIT_TUTORIAL_OF_LETS_FISHING()
	{
		
	}
	
	public void WAIT_CLOSE_CAUTION()
	{
		
	}
	
	public void SPEECH19()
	{
		SaveProgress();
		// The speech starts 0.8 seconds later through DelayStart, while the fishing session is
		// quit at once.
		StartCoroutine (DelayStart (0.8f));
		FishingPoint.Quit();
		// Cleared so that a factory tap before the arrow shows does not count.
		HasTappedBaitFactory = false;
	}

	IEnumerator DelayStart(float Delay)
	{
		yield return new WaitForSeconds(Delay);
		Speech(SpeechCatType.AKINDO, 19, 0, false);
	}

	public void MOVE_CAMERA()
	{
		Transform baitFactory = FishingController.GetBaitFactory();
		Vector3 pos = baitFactory.position + new Vector3 (0, 2, 0);
		GameCamera.Move(pos, -1f, null);
		NextTutorial(0);
	}
	
	public void WAIT_TAP_BAIT_FACTORY()
	{
		SaveProgress();
		Transform baitFactory = FishingController.GetBaitFactory();
		Vector3 delta = new Vector3(0.5f, 6f, -1);	
		line.ActiveGameArrow(delta, baitFactory);
	}
	
	public void WAIT_TAP_BUTTON_0()
	{
		ActiveArrowOnPopupItemAndWait(PopupType.FACILITY, "Button_0");
	}
	
	public void WAIT_TAP_CREATE_BUTTON()
	{
		ActiveArrowAndWaitTapButton(ButtonType.FACILITY_COOK);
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
			
		case (int)StateList.WAIT_CLOSE_CAUTION:
			if(HasClosedCaution) NextTutorial();
			break;
			
		case (int)StateList.WAIT_TAP_BAIT_FACTORY:
			if(HasTappedBaitFactory) {
				// The flag is consumed here so it cannot satisfy a later wait.
				HasTappedBaitFactory = false;
				NextTutorial();
			}
			break;

		}
	}

	// イベントハンドル
	static bool HasTappedBaitFactory = false;
	public static void OnTapBaitFactory()
	{
		HasTappedBaitFactory = true;
	}
	
	static bool HasClosedCaution = false;
	public static void OnCloseCaution()
	{
		HasClosedCaution = true;
	}
	

	public override void OnPopUpClose(PopupType type)
	{
		base.OnPopUpClose(type);
		
	}

}
