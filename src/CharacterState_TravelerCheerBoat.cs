using System.Collections;
using UnityEngine;

/// <summary>
/// A visiting traveler cheers the fishing boat's repair (TravelerParam): it cheers where it stands, and
/// the repair goes on at the given speed (FisheryManager.RepairTimeScale).
/// </summary>
public class CharacterState_TravelerCheerBoat : CharacterStateBase
{
	public class Parameter
	{
		public float timeScale;
	}

	private const int CHEER_COUNT = 3;

	public CharacterState_TravelerCheerBoat(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerCheerBoat, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Parameter param = (Parameter)param_;

		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad, CHEER_COUNT);
		yield return null;

		if (FisheryManager.sInstance != null)
		{
			FisheryManager.sInstance.RepairTimeScale = param.timeScale;
		}
	}
}
