/*
 * Tutorial steps for the start of the second island. Each StateList entry has a method of the same
 * name, and the StateList order is the step order. Most steps save progress and show a cat or
 * merchant speech line. One step grants starter cat coins and advances at once.
 */
using UnityEngine;

public class Tutorial_Island2Start1 : TutorialBase2<Tutorial_Island2Start1>
{
	public enum StateList
	{
		SPEECH57,
		AKINDOSPEECH48,
		AKINDOSPEECH49,
		AKINDOSPEECH50,
		ADDCATCOIN,
		SPEECH58,
	}

	public static Tutorial_Island2Start1 sInstance;


	public void SPEECH57()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 57, 0, true);
	}
	public void AKINDOSPEECH48()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 48, 0, true);
	}
	public void AKINDOSPEECH49()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 49, 0, true);
	}
	public void AKINDOSPEECH50()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 50, 0, true);
	}
	public void ADDCATCOIN()
	{
		SaveProgress();
		// Coins are granted only when the balance is exactly 0. Both the real and the displayed
		// amount rise by 100, so repeating this step adds nothing.
		if(PlayerController.GetCatCoin() == 0)
		{
			PlayerController.AddCatCoin(100, "tutorial");
			PlayerController.AddDisplayCatCoin(100, true);
		}
		NextTutorial();
	}
	public void SPEECH58()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 58, 0, true);
	}
	private void Update()
	{
		// sInstance is set on the first Update in which it is still null.
		base.Update();
		if(Tutorial_Island2Start1.sInstance == null)
		{
			Tutorial_Island2Start1.sInstance = this;
		}
	}
}
