/*
 * Plays a trumpet decoration. The character runs through the move points relative to it and faces
 * right or left depending on its turn. It loops a hold animation with the trumpet registered and
 * sounding for the parameter's time, then stops and walks back to the entry point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_MusicTrumpet : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_MusicTrumpet(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_MusicTrumpet)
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
		// playing is cleared and the decoration is told to finish before the base handling for a
		// moved decoration runs.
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
		this.m_param = (DecoMusicTrumpet.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		DecoMusicTrumpet trumpet = (DecoMusicTrumpet)this.decoparts;
		Vector3 fromPosition = basePosition + this.m_param.entryPoint;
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
		trumpet.PlaySound();
		trumpet.RegistTrumpet();
		this.PlayLoop(CharaAnime.FishWait);
		float t = this.m_param.time;
		// The countdown uses frame time and also stops on an abort request, so sound and
		// registration are undone on either exit.
		while (t > 0f && !this.RequestingAbort())
		{
			t -= Time.deltaTime;
			yield return null;
		}
		trumpet.StopSound();
		trumpet.UnregistTrumpet();
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}

	private DecoMusicTrumpet.RoutineParam m_param;

	private Vector3 defaultPosition = Vector3.zero;
}
