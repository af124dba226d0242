/*
 * Walks a character to a Flower decoration's watering point, waters two or three times, and walks
 * back to the entry point, with an abort path that returns the same way.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Flower : CharacterState_DecopartsBase
{
	private Flower.RoutineParam routineParam;

	/// <summary>
	/// Stays null until DecopartsRoutine computes the entry point, which tells _Abort whether there
	/// is anywhere to walk back to.
	/// </summary>
	private Nullable<Vector3> fromPosition;

	public CharacterState_Decoparts_Flower(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Flower)
	{
		base.RegisterInterrupt(new CharacterStateBase.ConditionDelegate(this.RequestingAbort), new CharacterStateBase.CharacterRoutine(this._Abort));
	}

	private IEnumerator _Abort()
	{
		// Before the routine has set an entry point, an abort does nothing; afterwards it walks
		// back and then quits the state.
		if (this.fromPosition == null)
		{
			yield break;
		}
		this.GotoWalkLinerNoNormalize(this.fromPosition.Value, null, 1f);
		yield return null;
		base.QuitCurrentState();
		yield return null;
		yield break;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (base.decoparts != null)
		{
			// Only a non-null decoration is required here, since Finish takes no routine data.
			Flower flower = base.decoparts as Flower;
			flower.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Flower.RoutineParam)param_;
		Vector3 basePosition = base.decoparts.transform.localPosition;
		this.fromPosition = new Nullable<Vector3>(basePosition + this.routineParam.entryPoint);
		Vector3 toPosition = basePosition + this.routineParam.wateringPoint;
		this.KeepGotoNoNormalize(toPosition);
		yield return null;
		int i = 0;
		// Integer Range excludes its upper bound, so loop is 2 or 3.
		int loop = UnityEngine.Random.Range(2, 4);
		while (i < loop)
		{
			this.RunAsyncAndBlockedResume(this.Watering(this.objManager), null, null);
			yield return null;
			i++;
		}
		this.GotoWalkLinerNoNormalize(this.fromPosition.Value, null, 1f);
		yield return null;
		yield break;
	}
}
