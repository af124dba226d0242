/*
 * Shows how to equip a rod once LetsFishing has ended and the player owns at least two rods. After
 * the speech and the dialog, three arrow steps lead to the rod box, then the rod in the rod popup,
 * then its equip button. Static OnTap handlers set flags that Update polls to advance. Each step
 * clears the flag for the following step before that step starts, so an earlier tap is not
 * counted.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingEquipRod : TutorialBase2<Tutorial_FishingEquipRod>
{
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_BUY_SECOND_ROD,

		SPEECH22,

		SHOW_DIALOG,
		WAIT_TAP_ROD_BUTTON,
		WAIT_TAP_ROD,
		WAIT_TAP_EQUIP_ROD,
	};

	static bool HasTappedRodButton = false;
	static bool HasTappedRod = false;
	static bool HasTappedEquipRod = false;
	
	public void WAIT_TUTORIAL_OF_LETS_FISHING()
	{
		
	}
	
	public void WAIT_BUY_SECOND_ROD()
	{
	}
	
	public void SPEECH22()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 22);
	}
	
	public void SHOW_DIALOG()
	{
		OpenDialog("FISHINGRODTUTORIALTITLE1", "FISHINGRODTUTORIALCOMMENT1", "TutorialAnime_EquipRod", "Tutorial_EquipRod");
		HasTappedRodButton = false;
	}

	public void WAIT_TAP_ROD_BUTTON()
	{
		SaveProgress();
		// Finds the rod box by its path under "Game", centres the camera 2 units above it, and
		// places the arrow 3 units above it.
		Transform obj = GameObject.Find ("Game").transform.FindChild("FishingPointLocater/FishingPoint/RodBox");
		Vector3 pos = obj.position + new Vector3 (0, 2, 0);
		GameCamera.Move(pos, -1f, null);
		Vector3 delta = new Vector3(0, 3, -1);
		line.ActiveGameArrow(delta, obj);
		HasTappedRod = false;
	}

	public void WAIT_TAP_ROD()
	{
		SaveProgress();
		Transform obj = GameObject.Find ("UI").transform.FindChild("FishingRodPopUp/Menu/FrontPage/Button_1");
		Vector3 delta = new Vector3(0, -130, -1);
		// The arrow sits 130 units below the button and is turned 180 degrees about Z, unlike the
		// equip step, which leaves it unrotated.
		line.ActiveUIArrow(delta, Quaternion.Euler(new Vector3(0, 0, 180)), obj);
		HasTappedEquipRod = false;
	}
	public void WAIT_TAP_EQUIP_ROD()
	{
		SaveProgress();
		Transform obj = GameObject.Find ("UI").transform.FindChild("FishingRodPopUp/Info/EquipButton");
		Vector3 delta = new Vector3(0, 210, -1);
		line.ActiveUIArrow(delta, Quaternion.Euler(new Vector3(0, 0, 0)), obj);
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
			
		case (int)StateList.WAIT_BUY_SECOND_ROD:
			// The second rod is detected by the rod list size, not by which rods it holds.
			if (FishingController.sInstance.m_RodList.Count >= 2) NextTutorial();
			break;
			
		case (int)StateList.WAIT_TAP_ROD_BUTTON:
			if(HasTappedRodButton) NextTutorial();
			break;

		case (int)StateList.WAIT_TAP_ROD:
			if(HasTappedRod) NextTutorial();
			break;

		case (int)StateList.WAIT_TAP_EQUIP_ROD:
			if(HasTappedEquipRod) NextTutorial();
			break;
		}
		
	}

	public static void OnTapRodButton()
	{
		HasTappedRodButton = true;
	}

	public static void OnTapRod()
	{
		HasTappedRod = true;
	}

	public static void OnTapEquipRod()
	{
		HasTappedEquipRod = true;
	}

	public override void OnTutorialStart()
	{
		FishingRodDialog.sInstance.GetDiffTime();
	}
	public override void OnTutorialResume(int progress)
	{
		FishingRodDialog.sInstance.GetDiffTime();
	}
}
