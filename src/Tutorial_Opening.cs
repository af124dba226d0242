/*
 * A single-step tutorial whose only state, MSG0, shows cat speech 1.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_Opening : TutorialBase2<Tutorial_Opening>
{
	public void MSG0()
	{
		Speech(SpeechCatType.CAT, 1, 0.0f, true);
	}

	private enum StateList
	{
		MSG0,
	}
}
