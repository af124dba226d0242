using System.Collections;
using UnityEngine;

/// <summary>
/// The player's own traveler back from its trip with a present: it waits by the travel base, glad now
/// and then, until a tap takes the present (TouchController, WebRequest.ReqTravelerGetPresent) and it
/// goes back to CharacterState_MyTraveler.
/// </summary>
public class CharacterState_MyTravelerPresent : CharacterStateBase
{
	private const float GLAD_INTERVAL = 4.0f;

	public CharacterState_MyTravelerPresent(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.MyTravelerPresent, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			character.SetFront();
			PlayLoop(CharaAnime.Wait);
			WaitForSecond(GLAD_INTERVAL);
			yield return null;
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
		}
	}
}
