/*
 * Plays a standing electric guitar. The character runs through the move points relative to the
 * decoration and faces right or left depending on its turn. It loops a playing animation and
 * registers with the guitar while the sound runs, then unregisters after short pauses and walks
 * back to the entry point. Unlike the seated version, the shadow is left alone.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_MusicStandGuitar : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_MusicStandGuitar(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_MusicStandGuitar)
	{
	}

	public override void OnFinished()
	{
		base.GotoWalkLiner(this.defaultPosition, null);
		this.RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.playing = false;
		if (this.decoparts != null)
		{
			this.decoparts.OnFinish();
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_param = (DecoMusicElectricGuitar.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		DecoMusicElectricGuitar guitar = (DecoMusicElectricGuitar)this.decoparts;
		Vector3 fromPosition = basePosition + this.m_param.entryPoint;
		// An empty movePoints array skips the run, and playing starts in place.
		foreach (Vector3 p in this.m_param.movePoints)
		{
			this.GotoRunningLinerNoNormalize(basePosition + p, false, 1f, false);
			yield return null;
		}
		if (!this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		guitar.PlaySound();
		guitar.RegistGuitar();
		this.PlayLoop(CharaAnime.FishingCatching);
		float t = this.m_param.time;
		// Frame time is counted down here. An abort request ends the loop early, and a time of
		// zero or less ends it at once.
		while (t > 0f && !this.RequestingAbort())
		{
			t -= Time.deltaTime;
			yield return null;
		}
		this.WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
		guitar.StopSound();
		guitar.UnregistGuitar();
		this.WaitForSecondWithRequestingAbort(0.2f);
		yield return null;
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}

	private DecoMusicElectricGuitar.RoutineParam m_param;

	private Vector3 defaultPosition = Vector3.zero;
}
