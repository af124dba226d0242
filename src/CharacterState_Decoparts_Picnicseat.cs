/*
 * Makes a character nap on a picnic seat. It shifts the character by a -0.5 z offset, walks it to
 * the sleep point plus that offset and faces it a random way. It then sleeps for a random time,
 * cut short on an abort request, wakes and walks back to the entry point. The seat index from the
 * parameter is kept so OnFinished can pass it to Picnicseat.Finish.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Picnicseat : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays -1 if the routine never ran, and is passed to Finish as is.
	/// </summary>
	private int sleepIndex = -1;

	public CharacterState_Decoparts_Picnicseat(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Picnicseat)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null)
		{
			((Picnicseat)this.decoparts).Finish(this.sleepIndex);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Picnicseat.RoutineParam param = (Picnicseat.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		this.sleepIndex = param.index;
		// The same offset is added to the current position and to the target, so the walk keeps a
		// steady z shift.
		Vector3 revision = new Vector3(0f, 0f, -0.5f);
		Vector3 fromPosition = basePosition + param.entryPoint;
		Vector3 toPosition = basePosition + param.sleepPoint + revision;
		this.SetPosition(CharacterStateBase.NormalizePosition(this.GetPosition()) + revision);
		this.KeepGotoNoNormalize(toPosition);
		yield return null;
		// Random.value below 0.5 gives about an even chance for either direction.
		this.SetDirection(UnityEngine.Random.value < 0.5f);
		this.playing = true;
		base.PlayAnimeAsync(CharaAnime.SleepBegin, false);
		yield return null;
		float sleepTime = UnityEngine.Random.Range(param.minSleepTime, param.maxSleepTime);
		this.PlaySleepingAnimeWithRequestingAbort(sleepTime, null);
		yield return null;
		base.PlayAnimeAsync(CharaAnime.SleepEnd, false);
		yield return null;
		this.playing = false;
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}
}
