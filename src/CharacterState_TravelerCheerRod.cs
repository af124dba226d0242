using System.Collections;
using UnityEngine;

/// <summary>
/// A visiting traveler cheers the rod being repaired (TravelerParam): it cheers where it stands, and
/// the repair goes on at double speed (FishingController.SetRepairRodScale).
/// </summary>
public class CharacterState_TravelerCheerRod : CharacterStateBase
{
	public class Parameter
	{
		/// <summary>Where to cheer; null to cheer where the traveler stands.</summary>
		public ObjectManager factory;
	}

	private const int CHEER_COUNT = 3;
	private const float CHEER_TIME_SCALE = 2.0f;

	public CharacterState_TravelerCheerRod(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerCheerRod, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Parameter param = (Parameter)param_;
		if (param.factory != null)
		{
			Vector3 factory = character.transform.parent.InverseTransformPoint(param.factory.transform.position);
			GotoWalkLiner(factory);
			yield return null;
		}

		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad, CHEER_COUNT);
		yield return null;

		FishingController.SetRepairRodScale(CHEER_TIME_SCALE);
	}
}
