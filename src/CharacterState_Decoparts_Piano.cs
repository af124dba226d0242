/*
 * Runs a character's piano session at a piano decoration. The routine walks it part way toward the
 * play point, slides it into the seat during the sit-down animation and loops the piano animation
 * and sound effect. The session ends after 21 seconds of frame time or earlier on an abort
 * request; the character then slides back and walks to the entry point. The routine records that
 * entry point in defaultPosition, which OnFinished later walks back to. Both OnFinished and
 * OnDecopartsMoving tell an attached piano to finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Piano : CharacterState_DecopartsBase
{
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_Piano(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Piano)
	{
	}

	public override void OnFinished()
	{
		// defaultPosition is still Vector3.zero if the routine ended before recording the entry
		// point.
		GotoWalkLiner(defaultPosition, null);
		this.RestoreShadow();
		base.OnFinished();
		if (this.decoparts != null)
		{
			((Piano)this.decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Clears the playing flag and finishes the piano before the base moving routine runs,
		// blocking resume.
		this.playing = false;
		if (this.decoparts != null)
		{
			((Piano)this.decoparts).Finish();
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Piano.RoutineParam param = (Piano.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + param.entryPoint;
		Vector3 toPosition = basePosition + param.playPoint;
		this.defaultPosition = fromPosition;
		this.playing = true;
		// For example, a sitStartTimings of 0.5 with an entry point of (0,0,0) and a play point of
		// (2,0,0) stops the walk at (1,0,0); the sit-down slide covers the remaining distance.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, param.sitStartTimings);
		this.KeepGotoNoNormalize(middlePosition);
		yield return null;
		this.UpdateCharacterDivision(true);
		// Faces RIGHT when the entry point lies at or to the right of the play point on x.
		Character.DIRECTION sitDirection = (fromPosition.x >= toPosition.x) ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;
		this.character.Direction = sitDirection;
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		float t = 0f;
		float time = param.sitTime;
		// A zero sitTime skips the slide; on the last frame t/time may pass 1, but Vector3.Lerp
		// clamps it.
		while (t < time)
		{
			t += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		this.animeManager.Play(CharaAnime.Sit, null, false);
		yield return null;
		this.animeManager.PlayLoop(CharaAnime.Piano, false);
		this.SetPosition(toPosition);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Piano, -1);
		EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1f, null);
		float se_t = 0f;
		// Frame time is accumulated until 21 seconds pass or an abort is requested.
		while (se_t < 21f && !base.RequestingAbort())
		{
			se_t += Time.deltaTime;
			yield return null;
		}
		// The piano sound is stopped here only on abort.
		if (base.RequestingAbort())
		{
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Piano);
		}
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1f, false, null);
		this.SetLookDirectionLR(fromPosition, false);
		this.animeManager.Play(CharaAnime.Situp, null, false);
		float t_up = 0f;
		float time_up = param.sitTime;
		while (t_up < time_up)
		{
			t_up += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(toPosition, middlePosition, t_up / time_up));
			yield return null;
		}
		this.SetPosition(middlePosition);
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		this.playing = false;
		yield break;
	}

	/// <summary>
	/// Entering shows the back with a side chosen by HasTurned; leaving shows the front with the
	/// opposite side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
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
}
