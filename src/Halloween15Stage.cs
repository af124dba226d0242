/*
 * Supplies the per-stage data and callbacks that StageBase drives. Each performance's performer
 * count is its startPoint length. Starting, state, abort, leave and encore calls are forwarded to
 * the performer's state, cast to CharacterState_Decoparts_Halloween15StagePerformer. Visitor
 * actions go to CharacterState_Decoparts_Halloween15Stage. These casts hold only because
 * PerformerCharacterState and VisitorCharacterState choose those states. The curtain helpers
 * return enumerators that wait until their animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Halloween stage: the curtain closes while the performers (CharacterState_Decoparts_Halloween15StagePerformer)
/// take their places and opens on the show, each performance under its own light; visitors
/// (CharacterState_Decoparts_Halloween15Stage) watch (see StageBase).
/// </summary>
public class Halloween15Stage : StageBase
{
	[SerializeField] public Vector3[] perfomerInRoute = new Vector3[0];
	[SerializeField] public Vector3[] perfomerOutRoute = new Vector3[0];
	[SerializeField] public List<Performance> performances = new List<Performance>();
	/// <summary>The light of each performance (by its place in performances).</summary>
	[SerializeField] private GameObject[] performanceLights = new GameObject[0];
	[SerializeField] private Animation curtain;
	[SerializeField] private string curtainOpenAnime = "CurtainOpen";
	[SerializeField] private string curtainCloseAnime = "CurtainClose";

	protected override CharacterState PerformerCharacterState { get { return CharacterState.Decoparts_Halloween15StagePerformer; } }
	protected override CharacterState VisitorCharacterState { get { return CharacterState.Decoparts_Halloween15Stage; } }

	protected override int GetPerformanceCount()
	{
		return performances.Count;
	}

	protected override int GetPerformerCount(int performance)
	{
		// An index outside performances throws here, so StageBase must pass an index below
		// GetPerformanceCount.
		return performances[performance].startPoint.Length;
	}

	protected override void StartPerformance(Performer performer, int performance)
	{
		((CharacterState_Decoparts_Halloween15StagePerformer)performer.state).StartPerformance(performances[performance]);
	}

	protected override int PerformerStateOf(Performer performer)
	{
		// The performer's state enum is returned as an int so that StageBase can compare states
		// without knowing this stage's enum.
		return (int)((CharacterState_Decoparts_Halloween15StagePerformer)performer.state).PerformerState;
	}

	protected override bool IsPerformerAborted(Performer performer)
	{
		return ((CharacterState_Decoparts_Halloween15StagePerformer)performer.state).AbortPerformance;
	}

	protected override void NotifyLeave(Performer performer, CharacterState_DecopartsBase leaver)
	{
		((CharacterState_Decoparts_Halloween15StagePerformer)performer.state).NotifyLeave((CharacterState_Decoparts_Halloween15StagePerformer)leaver);
	}

	protected override void Encore(Performer performer)
	{
		((CharacterState_Decoparts_Halloween15StagePerformer)performer.state).Encore();
	}

	protected override void VisitorActionTo(Visitor visitor, VisitorAction action, long period)
	{
		((CharacterState_Decoparts_Halloween15Stage)visitor.state).Action(action, period);
	}

	/// <summary>The stage lights, with the light of this performance.</summary>
	public void SetLight(bool on, Performance performance)
	{
		SetLight(on);
		// IndexOf gives -1 when the performance is not in the list, and then every performance
		// light goes off while the stage lights still follow on. With on true and index 2, only
		// performanceLights[2] is active.
		int index = performances.IndexOf(performance);
		for (int i = 0; i < performanceLights.Length; i++)
		{
			if (performanceLights[i] != null)
			{
				performanceLights[i].SetActive(on && i == index);
			}
		}
	}

	public IEnumerator OpenCurtain()
	{
		// Nothing plays until the caller iterates the returned enumerator, for example with
		// StartCoroutine or yield return.
		return _PlayCurtain(curtainOpenAnime);
	}

	public IEnumerator CloseCurtain()
	{
		return _PlayCurtain(curtainCloseAnime);
	}

	IEnumerator _PlayCurtain(string anime)
	{
		// Without a curtain the enumerator ends at once, so a caller waiting on it does not hang.
		if (curtain == null)
		{
			yield break;
		}
		curtain.Play(anime);
		// The loop waits one frame at a time while the Animation component reports that it is
		// playing.
		while (curtain.isPlaying)
		{
			yield return null;
		}
	}
}
