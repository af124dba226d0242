/*
 * Supplies StageBase's hooks for one stage: the inspector's performances list gives how many
 * performances there are and, through each one's start points, how many performers it takes. Each
 * hook casts the character's state to the Funassyi performer or visitor state and passes the call
 * on, so a character in any other state makes the cast throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The outdoor stage of the Funassyi event: performers (CharacterState_Decoparts_FunassyiStagePerfomer)
/// play, visitors (CharacterState_Decoparts_FunassyiStage) watch (see StageBase).
/// </summary>
public class FunassyiStage : StageBase
{
	[SerializeField] public Vector3[] perfomerInRoute = new Vector3[0];
	[SerializeField] public Vector3[] perfomerOutRoute = new Vector3[0];
	/// <summary>
	/// A performance number passed to the hooks below is an index into this list.
	/// </summary>
	[SerializeField] public List<Performance> performances = new List<Performance>();

	protected override CharacterState PerformerCharacterState { get { return CharacterState.Decoparts_FunassyiStagePerfomer; } }
	protected override CharacterState VisitorCharacterState { get { return CharacterState.Decoparts_FunassyiStage; } }

	protected override int GetPerformanceCount()
	{
		return performances.Count;
	}

	protected override int GetPerformerCount(int performance)
	{
		// One performer per start point: a performance with three start points takes three
		// performers.
		return performances[performance].startPoint.Length;
	}

	protected override void StartPerformance(Performer performer, int performance)
	{
		((CharacterState_Decoparts_FunassyiStagePerfomer)performer.state).StartPerformance(performances[performance]);
	}

	protected override int PerformerStateOf(Performer performer)
	{
		// The performer state enum goes back as a plain int.
		return (int)((CharacterState_Decoparts_FunassyiStagePerfomer)performer.state).PerformerState;
	}

	protected override bool IsPerformerAborted(Performer performer)
	{
		return ((CharacterState_Decoparts_FunassyiStagePerfomer)performer.state).AbortPerformance;
	}

	/// <summary>
	/// The leaver must also be a Funassyi performer, or this cast throws.
	/// </summary>
	protected override void NotifyLeave(Performer performer, CharacterState_DecopartsBase leaver)
	{
		((CharacterState_Decoparts_FunassyiStagePerfomer)performer.state).NotifyLeave((CharacterState_Decoparts_FunassyiStagePerfomer)leaver);
	}

	protected override void Encore(Performer performer)
	{
		((CharacterState_Decoparts_FunassyiStagePerfomer)performer.state).Encore();
	}

	protected override void VisitorActionTo(Visitor visitor, VisitorAction action, long period)
	{
		((CharacterState_Decoparts_FunassyiStage)visitor.state).Action(action, period);
	}
}
