/*
 * Walks the player through feeding the chickens in the coop and then shows the egg dialog, jumping
 * straight to MSG2 whenever every chicken is already fed. _Initialize runs on start and on resume
 * and caches the coop, the chickens and their AnimalManager components in matching order; FEED and
 * _GetFeedCount read those arrays. OnFeed moves progress to FEED_END when a chicken is fed during
 * COOP, WHEAT_POPUP or FEED. FEED_END then either advances or sends progress back to FEED until
 * all chickens are fed.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_Feedstuff : TutorialBase2<Tutorial_Feedstuff>
{
	Transform coop;
	Transform[] chickens;
	AnimalManager[] managers;

	/* --------------------
	 * Sepcial Method
	 * --------------------*/
	private enum StateList
	{
		START,
		MSG0,
		MSG1,
		COOP,
		WHEAT_POPUP,
		FEED,
		FEED_END,
		WAIT0,
		MSG2,
		WAIT1,
		MSG3,
	}

	/* --------------------
	 * State
	 * --------------------*/
	public void START()
	{
		int feed_count = _GetFeedCount();
		// Progress 8 is MSG2 in StateList, so a fully fed coop skips every feeding step.
		if (feed_count == chickens.Length) MoveTutorial(8);
		else NextTutorial();
	}

	public void MSG0()
	{
		SaveProgress();
		Speech(SpeechCatType.CAT, 3);
	}

	public void MSG1()
	{
		OpenDialog("FEEDTUTORIALTITLE1", "FEEDTUTORIALCOMMENT1", "TutorialAnime_Feedstuff", "Tutorial_Feedstuff");
	}

	public void COOP()
	{
		if (_GetFeedCount() == chickens.Length)
		{
			MoveTutorial(8);
		}
		else
		{
			MoveCamera(coop.position + Vector3.up * 3, 6);
			ActiveArrowAndWaitPopupOpen(PopupType.ANIMAL, coop.transform, new Vector3(0, 3, -5));
			ActiveGhostHand(coop.position + Vector3.up * 3, "GhostTap");
		}
	}

	public void WHEAT_POPUP()
	{
		ActiveArrowOnPopupItemAndWait(PopupType.ANIMAL, "Dialog");
		ActiveGhostHand(coop.position + Vector3.up * 3, "GhostHandSeedAnimal");
	}

	/* --------------------
	 * Method
	 * --------------------*/
	public void FEED()
	{
		for (int i = 0; i < chickens.Length; i++)
		{
			// The arrow goes to the first chicken still in state NONE, meaning not yet fed; once
			// none remain, the ghost hand is hidden and the tutorial advances.
			if (managers[i].m_State != AnimalManager.AnimalState.NONE) continue;
			ActiveGameArrow(chickens[i].transform, Vector3.up * 3);
			return;
		}

		DeactiveGhostHand();	//	追加、ひよこに餌を上げると消えます
		NextTutorial();
	}

	public void FEED_END()
	{
		SaveProgress();

		if (_GetFeedCount() == chickens.Length) {
			NextTutorial();
			DeactiveGhostHand();	//	追加、さっき出した円とか、でてたら消えるようにしました
		}
		else {
			// Progress 5 is FEED, which points the arrow at the next unfed chicken.
			MoveTutorial(5);	//	ほんとにもう一つ餌があるためstart戻り前提です
		}
	}

	public void WAIT0()
	{
		SaveProgress();
		NextTutorial(1);
	}
	
	public void MSG2()
	{
		OpenDialog("EGGTUTORIALTITLE1", "EGGTUTORIALCOMMENT1", "Tutorial_Feedstuff2");
	}

	public void WAIT1()
	{
		SaveProgress();
		NextTutorial(2);
	}

	public void MSG3()
	{
		Speech(SpeechCatType.CAT, 4);
	}

	/* --------------------
	 * Event
	 * --------------------*/
	public override void OnFeed(AnimalManager animal)
	{
		base.OnFeed(animal);
		
		// Progress 3 to 5 covers COOP, WHEAT_POPUP and FEED; progress 6 is FEED_END, which checks
		// whether feeding is complete.
		if(animal.m_AnimalType == CreatureManager.CreatureType.CHICKEN && 3 <= Progress && Progress <= 5) 
		{
			MoveTutorial(6, 0);
		}
	}

	int _GetFeedCount()
	{
		int feed_cnt = 0;
		foreach (AnimalManager ac in managers)
		{
			// A fed chicken is growing its egg (GROW) or has it ready (FINISH); the count is compared
			// against the chicken count to decide whether feeding is complete.
			if (ac.m_State == AnimalManager.AnimalState.GROW || ac.m_State == AnimalManager.AnimalState.FINISH)
			{
				feed_cnt++;
			}
		}

		return feed_cnt;
	}

	public override bool IsAbort()
	{
		// 卵を既に２つ以上もっているなら何もしない
		return PlayerController.GetItemCount(ItemList.EGG) >= 2;
	}

	public override void OnTutorialStart()
	{
		_Initialize();
	}
	
	public override void OnTutorialResume(int progress)
	{
		_Initialize();
	}

	void _Initialize()
	{
		coop = TutorialUtility.GetChickenCoop();
		chickens = TutorialUtility.GetChickensInCoop();
		managers = new AnimalManager[chickens.Length];

		// 3体で並ぶと邪魔なのでどけておく
		Transform temp = chickens[0];
		chickens[0] = chickens[1];
		chickens[1] = temp;

		// managers is filled after the swap, so managers[i] belongs to chickens[i] and FEED can
		// index both arrays together.
		for(int i = 0; i < chickens.Length; i++) {
			managers[i] = chickens[i].gameObject.GetComponent<AnimalManager>();
		}
	}

	public override void OnTutorialQuit()
	{
		base.OnTutorialQuit();
		DeactiveGhostHand();
	}

	public static void DebugSkip()
	{
		// Adds three eggs, which meets IsAbort's threshold of two.
		PlayerController.AddItemCount(ItemList.EGG, 3);
	}
}
