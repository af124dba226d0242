/*
 * Plays a seated acoustic guitar. The character runs through the parameter's move points relative
 * to the decoration and slides into the sit point. It strums until the parameter's time has passed
 * or an abort is requested, then stands up at the last move point and walks back to the entry
 * point. SitDownAction and SitUpAction share the same 0.2-second interpolation, which snaps to the
 * target at the end.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_MusicSitGuitar : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_MusicSitGuitar(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_MusicSitGuitar)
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
		this.m_param = (DecoMusicAcousticGuitar.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		DecoMusicAcousticGuitar guitar = (DecoMusicAcousticGuitar)this.decoparts;
		Vector3 fromPosition = basePosition + this.m_param.entryPoint;
		// movePoints must hold at least one point, because the stand-up target is its last
		// element.
		Vector3 endPosition = basePosition + this.m_param.movePoints[this.m_param.movePoints.Length - 1];
		foreach (Vector3 p in this.m_param.movePoints)
		{
			this.GotoRunningLinerNoNormalize(basePosition + p, false, 1f, false);
			yield return null;
		}
		this.HideShadow();
		if (!this.decoparts.IsTurned())
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		this.RunAsyncAndBlockedResume(this.SitDownAction(basePosition + this.m_param.sitPoint), null, null);
		yield return null;
		guitar.PlaySound();
		guitar.RegistGuitar();
		this.PlayAnimeAsync(CharaAnime.TeaPourEnd, false);
		yield return null;
		this.WaitForSecondWithRequestingAbort(0.5f);
		float t = this.m_param.time;
		float startTime = Time.fixedTime;
		// The time limit is checked against Time.fixedTime only between strum cycles. With a time
		// of 5, the last cycle can start just before start plus 5 and finish after it.
		while (startTime + t >= Time.fixedTime && !this.RequestingAbort())
		{
			this.PlayAnimeAsync(CharaAnime.TeaPourBegin, 1, false);
			yield return null;
			this.PlayAnimeAsync(CharaAnime.TeaPourEnd, false);
			yield return null;
		}
		guitar.StopSound();
		guitar.UnregistGuitar();
		this.PlayLoop(CharaAnime.Sit2);
		this.WaitForSecondWithRequestingAbort(0.2f);
		yield return null;
		this.RunAsyncAndBlockedResume(this.SitUpAction(endPosition), null, null);
		yield return null;
		this.RestoreShadow();
		this.GotoWalkLinerNoNormalize(fromPosition, null, 1f);
		yield return null;
		yield break;
	}

	private IEnumerator SitDownAction(Vector3 targetPos)
	{
		Vector3 basePos = this.GetPosition();
		float t = 0f;
		float time = 0.2f;
		this.animeManager.Play(CharaAnime.Sitdown, null, false);
		while (t < time)
		{
			t += Time.deltaTime;
			// Vector3.Lerp clamps its fraction, so an overshoot such as t = 0.21 against 0.2 still
			// lands on targetPos, and the SetPosition after the loop pins the end point exactly.
			this.SetPosition(Vector3.Lerp(basePos, targetPos, t / time));
			yield return null;
		}
		this.SetPosition(targetPos);
		this.PlayLoop(CharaAnime.Sit2);
		// After settling, the sit loop is held for another 0.2 seconds before returning.
		t = 0.2f;
		while (t > 0f)
		{
			t -= Time.deltaTime;
			yield return null;
		}
		yield break;
	}

	private IEnumerator SitUpAction(Vector3 targetPos)
	{
		float time = 0.2f;
		Vector3 basePos = this.GetPosition();
		this.animeManager.Play(CharaAnime.Situp, null, false);
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			this.SetPosition(Vector3.Lerp(basePos, targetPos, t / time));
			yield return null;
		}
		this.SetPosition(targetPos);
		this.PlayLoop(CharaAnime.Wait);
		yield return null;
		yield break;
	}

	private DecoMusicAcousticGuitar.RoutineParam m_param;

	private Vector3 defaultPosition = Vector3.zero;
}
