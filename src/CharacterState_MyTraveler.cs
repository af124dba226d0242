using System.Collections;
using UnityEngine;

/// <summary>
/// The player's own traveler at home: it waits by the travel base, looking about now and then. A tap
/// on it opens its menu (TouchController, MyTravelerDialog), from which it is sent on a trip.
/// </summary>
public class CharacterState_MyTraveler : CharacterStateBase
{
	private const float LOOK_AROUND_INTERVAL = 5.0f;

	public CharacterState_MyTraveler(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.MyTraveler, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			character.SetFront();
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(LOOK_AROUND_INTERVAL);
			yield return null;
			LookAround(2.0f);
			yield return null;
		}
	}
}
