using UnityEngine;

/// <summary>
/// The first treasure a traveler brings for the dictionary: the tutorial waits for the item to be
/// taken (TouchController, OtherTravelerDialog) and then ends.
/// </summary>
public class Tutorial_TravelerDictionary : TutorialBase2<Tutorial_TravelerDictionary>
{
	public enum StateList
	{
		WAIT_GET_DICTIONARY_ITEM,
	}

	static bool HasGotDictionaryItem = false;

	public void WAIT_GET_DICTIONARY_ITEM()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_GET_DICTIONARY_ITEM && HasGotDictionaryItem)
		{
			NextTutorial(0.0f);
		}
	}

	public static void OnGetDictionaryItem()
	{
		HasGotDictionaryItem = true;
	}
}
