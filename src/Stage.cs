/*
 * Fills StageBase's overrides for the live stage. The show list comes from performances, each
 * performance needs as many performers as it has start points, and the state hooks cast performer
 * and visitor states to the live stage's state types before forwarding. A state of any other type
 * makes the cast throw InvalidCastException. Unlike the kids' stage, it has no closing sound of
 * its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The live stage: performers (CharacterState_Decoparts_StagePerfomer) sing and dance to the
/// stage music under the lights, visitors (CharacterState_Decoparts_Stage) watch (see StageBase).
/// </summary>
public class Stage : StageBase
{
	[SerializeField] public Vector3[] perfomerInRoute = new Vector3[0];
	[SerializeField] public Vector3[] perfomerOutRoute = new Vector3[0];
	[SerializeField] public List<Performance> performances = new List<Performance>();

	protected override CharacterState PerformerCharacterState { get { return CharacterState.Decoparts_StagePerfomer; } }
	protected override CharacterState VisitorCharacterState { get { return CharacterState.Decoparts_Stage; } }

	protected override int GetPerformanceCount()
	{
		return performances.Count;
	}

	protected override int GetPerformerCount(int performance)
	{
		// Indexes performances directly, so performance must be in 0..GetPerformanceCount()-1.
		return performances[performance].startPoint.Length;
	}

	protected override void StartPerformance(Performer performer, int performance)
	{
		((CharacterState_Decoparts_StagePerfomer)performer.state).StartPerformance(performances[performance]);
	}

	protected override int PerformerStateOf(Performer performer)
	{
		return (int)((CharacterState_Decoparts_StagePerfomer)performer.state).PerformerState;
	}

	protected override bool IsPerformerAborted(Performer performer)
	{
		return ((CharacterState_Decoparts_StagePerfomer)performer.state).AbortPerformance;
	}

	protected override void NotifyLeave(Performer performer, CharacterState_DecopartsBase leaver)
	{
		((CharacterState_Decoparts_StagePerfomer)performer.state).NotifyLeave((CharacterState_Decoparts_StagePerfomer)leaver);
	}

	protected override void Encore(Performer performer)
	{
		((CharacterState_Decoparts_StagePerfomer)performer.state).Encore();
	}

	protected override void VisitorActionTo(Visitor visitor, VisitorAction action, long period)
	{
		((CharacterState_Decoparts_Stage)visitor.state).Action(action, period);
	}
}
