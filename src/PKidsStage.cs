/*
 * Fills StageBase's overrides for the kids' stage. The show list comes from performances, and a
 * performance needs one performer per start point. Each state hook casts the performer's or
 * visitor's state to the kids' stage state type and forwards the call. A state of any other type
 * makes the cast throw InvalidCastException. PlayActionSE plays the closing sound on this stage's
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kids' stage: performers (CharacterState_Decoparts_PKidsStagePerfomer) perform and end the
/// show with its closing sound, visitors (CharacterState_Decoparts_PKidsStage) watch (see StageBase).
/// </summary>
public class PKidsStage : StageBase
{
	[SerializeField] public Vector3[] perfomerInRoute = new Vector3[0];
	[SerializeField] public Vector3[] perfomerOutRoute = new Vector3[0];
	[SerializeField] public List<Performance> performances = new List<Performance>();
	/// <summary>The sound that closes a show.</summary>
	[SerializeField] private SoundManager.SE actionSE = SoundManager.SE.NONE;

	protected override CharacterState PerformerCharacterState { get { return CharacterState.Decoparts_PKidsStagePerfomer; } }
	protected override CharacterState VisitorCharacterState { get { return CharacterState.Decoparts_PKidsStage; } }

	protected override int GetPerformanceCount()
	{
		return performances.Count;
	}

	protected override int GetPerformerCount(int performance)
	{
		// Indexes performances directly, so performance must be in 0..GetPerformanceCount()-1. For
		// example, a performance with three start points needs three performers.
		return performances[performance].startPoint.Length;
	}

	protected override void StartPerformance(Performer performer, int performance)
	{
		((CharacterState_Decoparts_PKidsStagePerfomer)performer.state).StartPerformance(performances[performance]);
	}

	protected override int PerformerStateOf(Performer performer)
	{
		return (int)((CharacterState_Decoparts_PKidsStagePerfomer)performer.state).PerformerState;
	}

	protected override bool IsPerformerAborted(Performer performer)
	{
		return ((CharacterState_Decoparts_PKidsStagePerfomer)performer.state).AbortPerformance;
	}

	protected override void NotifyLeave(Performer performer, CharacterState_DecopartsBase leaver)
	{
		((CharacterState_Decoparts_PKidsStagePerfomer)performer.state).NotifyLeave((CharacterState_Decoparts_PKidsStagePerfomer)leaver);
	}

	protected override void Encore(Performer performer)
	{
		((CharacterState_Decoparts_PKidsStagePerfomer)performer.state).Encore();
	}

	protected override void VisitorActionTo(Visitor visitor, VisitorAction action, long period)
	{
		((CharacterState_Decoparts_PKidsStage)visitor.state).Action(action, period);
	}

	public void PlayActionSE()
	{
		// Stays silent when no sound is set or no SoundManager exists. The sub-index ties the
		// sound to this stage's objManager.
		if (actionSE != SoundManager.SE.NONE && SoundManager.GetInstance() != null)
		{
			SoundManager.GetInstance().Play(actionSE, SoundManager.ObjectManagerToSubIndex(objManager));
		}
	}
}
