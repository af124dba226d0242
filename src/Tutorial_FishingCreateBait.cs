/*
 * Teaches bait making at the bait factory once LetsFishing has ended and the fishing level reaches
 * CreateBaitLevel. CheckFishingLevel sets static flags that Update reads in WAIT_FISHING_LEVEL,
 * and the tutorial quits early if the factory is already creating bait. OnTapBaitFactory sets the
 * tap flag read in WAIT_TAP_BAIT_FACTORY. After the speech, the camera moves to the factory, and
 * arrows then lead to the popup's Button_0 and on to the cook button.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingCreateBait : TutorialBase2<Tutorial_FishingCreateBait>
{
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_FISHING_LEVEL,

		SPEECH21,

		MOVE_CAMERA,
		WAIT_TAP_BAIT_FACTORY,
		WAIT_TAP_BUTTON_0,
		WAIT_TAP_CREATE_BUTTON,
	};
	
	public void WAIT_TUTORIAL_OF_LETS_FISHING()
	{
		
	}
	
	public void WAIT_FISHING_LEVEL()
	{
	}
	
	public void SPEECH21()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 21, 0, false);
		// Cleared here so that a tap on the factory before the arrow appears does not skip
		// WAIT_TAP_BAIT_FACTORY.
		HasTappedBaitFactory = false;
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
		SaveProgress();
		ActiveArrowAndWaitTapButton(ButtonType.FACILITY_COOK);
	}
	protected override void Update()
	{
		base.Update();
		switch(Progress)
		{
		case (int)StateList.WAIT_TUTORIAL_OF_LETS_FISHING:
			if(TutorialController.IsTutorialEnd("LetsFishing")) NextTutorial(0);
			break;
			
		case (int)StateList.WAIT_FISHING_LEVEL:
			if (HasUsedBaitFactory) {
				QuitTutorial();
			}
			if(HasOverLevel)
			{
				FishingPoint.Quit();
				NextTutorial(1.0f);
			}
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
	
	static bool HasOverLevel = false;
	static bool HasUsedBaitFactory = false;
	public static void CheckFishingLevel()
	{
		if (FishingController.sInstance.m_TutorialParam.CreateBaitLevel <= FishingController.GetLevel()) {
			HasOverLevel = true;
		}
		ProcessingFacilityManager fac = FishingController.GetBaitFactory ().GetComponent<ProcessingFacilityManager> ();
		// GetComponent may return null; only a factory that is actively creating counts as already
		// used.
		if (fac != null && fac.IsCreating) {
			HasUsedBaitFactory = true;
		}
	}

	public override void OnPopUpClose(PopupType type)
	{
		base.OnPopUpClose(type);
		
	}


}
