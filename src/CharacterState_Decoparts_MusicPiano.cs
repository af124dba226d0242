/*
 * Plays a piano decoration. The character is placed at the entry point relative to the decoration,
 * faces the keys, and loops the piano animation while the decoration plays its sound for the
 * parameter's time. It then walks back to the entry point. An abort cuts the timed loop short, and
 * moving the decoration stops playback before the base handling runs.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_MusicPiano : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_MusicPiano(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_MusicPiano)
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
		this.m_param = (DecoMusicPiano.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		DecoMusicPiano trumpet = (DecoMusicPiano)this.decoparts;
		Vector3 fromPosition = basePosition + this.m_param.entryPoint;
		this.SetPosition(fromPosition);
		this.HideShadow();
		if (this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		this.animeManager.PlayLoop(CharaAnime.Piano, false);
		trumpet.PlaySound();
		float t = this.m_param.time;
		// The countdown uses frame time and ends as soon as an abort is requested, so a time of
		// zero or less skips playing at once.
		while (t > 0f && !this.RequestingAbort())
		{
			t -= Time.deltaTime;
			yield return null;
		}
		trumpet.StopSound();
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		this.RestoreShadow();
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// Entering faces back and leaving faces front, with the side opposite in each case and
		// mirrored when objManager reports a turn.
		if (IsEnteringRoom)
		{
			this.character.SetBack();
			if (this.objManager.HasTurned)
			{
				this.character.SetRight();
			}
			else
			{
				this.character.SetLeft();
			}
		}
		else
		{
			this.character.SetFront();
			if (this.objManager.HasTurned)
			{
				this.character.SetLeft();
			}
			else
			{
				this.character.SetRight();
			}
		}
	}

	private DecoMusicPiano.RoutineParam m_param;

	private Vector3 defaultPosition = Vector3.zero;
}
