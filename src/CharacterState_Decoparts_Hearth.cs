/*
 * Walks a character from a Hearth's entry point through its middle point to its action point, sits
 * there for a random time between the parameter's min and max, then walks back out the same way.
 * The routine parameter is kept so OnFinished can pass its useFlag to Hearth.Finish.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_Hearth : CharacterState_DecopartsBase
{
	private Hearth.RoutineParam routineParam;

	public CharacterState_Decoparts_Hearth(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Hearth)
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		if(this.decoparts != null && this.routineParam != null)
		{
			Hearth hearth = (Hearth)this.decoparts;
			hearth.Finish(this.routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Hearth.RoutineParam)param_;

		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;

		// Approaching upward in y counts as front and selects Sit2 instead of Sit; for example,
		// middle (1,0) and action (2,1) give Right|Front and Sit2.
		bool front = false;

		if(middlePosition.y < toPosition.y)
		{
			front = true;
		}


		this.KeepGotoNoNormalize(middlePosition);
		yield return null;

		this.KeepGotoNoNormalize(toPosition);
		yield return null;

		Character.DIRECTION sitDirection = ((middlePosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((middlePosition.y < toPosition.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);

		this.character.Direction = sitDirection;

		if(front)
		{
			this.animeManager.PlayLoop(CharaAnime.Sit2);
			this.SetPosition(toPosition);

			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;

			// Turns toward the entry before walking back out.
			this.SetLookDirectionLR(fromPosition, false);
		}
		else
		{
			this.animeManager.PlayLoop(CharaAnime.Sit);
			this.SetPosition(toPosition);

			this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;

			this.SetLookDirectionLR(fromPosition, false);
		}

		this.GotoWalkLinerNoNormalize(middlePosition);
		yield return null;

		this.GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
