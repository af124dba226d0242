using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A visiting traveler cheers the scoop factory (TravelerParam): it goes there and cheers, and the
/// scoop being made is marked sped up (its FacilityWaitItem.timeCoefficient, 2).
/// </summary>
public class CharacterState_TravelerCheerShovel : CharacterStateBase
{
	public class Parameter
	{
		public ObjectManager shovelFactory;
	}

	private const int CHEER_COUNT = 3;
	private const float CHEER_TIME_COEFFICIENT = 2.0f;
	/// <summary>Where the traveler stands by the facility.</summary>
	private static readonly Vector3 STAND_OFFSET = new Vector3(0.8f, -0.6f, 0.0f);

	public CharacterState_TravelerCheerShovel(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerCheerShovel, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Parameter param = (Parameter)param_;
		if (param.shovelFactory == null)
		{
			yield break;
		}
		Vector3 factory = character.transform.parent.InverseTransformPoint(param.shovelFactory.transform.position);
		GotoWalkLiner(factory + STAND_OFFSET);
		yield return null;
		SetLookDirectionLR(factory);

		character.SetFront();
		PlayAnimeAsync(CharaAnime.Glad, CHEER_COUNT);
		yield return null;

		// The item being made is marked sped up.
		ProcessingFacilityManager facility = param.shovelFactory.GetComponent<ProcessingFacilityManager>();
		if (facility != null && facility.IsCreating)
		{
			List<FacilityWaitItem> waitItems = facility.GetWaitItemList();
			if (waitItems != null && waitItems.Count > 0)
			{
				waitItems[0].timeCoefficient = CHEER_TIME_COEFFICIENT;
			}
		}
	}
}
