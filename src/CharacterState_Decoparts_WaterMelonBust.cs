/*
 * Runs one of two paired characters at a watermelon decoparts: it claims a slot, walks to
 * actionPoint, waits for a partner, plays a role, then releases the slot and walks back to
 * entryPoint. The Bust role looks around and strikes the melon, while the other role cheers until
 * the striker sets quit. The two instances reach each other only through the part's GetPartner,
 * and each reads the other's abort and quit flags.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaterMelonBust : CharacterState_DecopartsBase
{
	private WaterMelonBust m_Decoparts;

	private WaterMelonBust.RoutineParam m_Params;

	/// <summary>
	/// The partner reads these: abort records an abort seen during the role, and quit marks the
	/// strike as done.
	/// </summary>
	private bool abort;

	private bool quit;

	private bool playAnime;

	public CharacterState_Decoparts_WaterMelonBust(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_WaterMelonBust)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// For the Bust role, the stick hidden during the strike is shown again and the part is
		// reset before release.
		if (m_Decoparts != null && m_Params != null)
		{
			if (m_Params.type == WaterMelonBust.ActionType.Bust)
			{
				m_Decoparts.SetStickActive(true);
				m_Decoparts.ResetParam();
			}
			m_Decoparts.Release(this, m_Params);
			m_Decoparts.Finish(m_Params);
		}
	}

	private CharacterState_Decoparts_WaterMelonBust _GetPartner()
	{
		return m_Decoparts.GetPartner(m_Params);
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);
		float actionTimer = 0f;
		float limit = m_Decoparts.maxWaitTime;
		// actionTimer starts at 0, so the first frame already acts. When GetGotoDecopartsChara()
		// is nonzero, limit loses half the overshoot, e.g. actionTimer -0.02 takes 0.01 off.
		while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
		{
			float frameTime = Time.deltaTime;
			actionTimer -= frameTime;
			limit -= frameTime;
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, false, new int?(1));
				}
				else
				{
					limit += actionTimer * 0.5f;
				}
				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				actionTimer = m_Decoparts.waitActionInterval;
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		if (_GetPartner() == null)
		{
			base.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
		}
	}

	/// <summary>
	/// Keeps z at least 0.1 below the part's z minus EdgeLength: part z 5 and edge 1 give limit 4,
	/// so z 4.5 becomes 3.9.
	/// </summary>
	private void _RevisionZ()
	{
		Vector3 position = GetPosition();
		float limitZ = decoparts.transform.localPosition.z - objManager.EdgeLength();
		if (position.z > limitZ)
		{
			position.z = limitZ - 0.1f;
			SetPosition(position);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Params = (WaterMelonBust.RoutineParam)_param;
		m_Decoparts = (WaterMelonBust)decoparts;
		playing = true;
		m_Decoparts.Assign(this, m_Params);
		_RevisionZ();
		KeepGotoNoNormalize(m_Params.actionPoint);
		yield return null;
		base.RunAsyncAndBlockedResume(_Wait(), null);
		yield return null;
		// With no partner after waiting, or with an abort pending, the role is skipped, but
		// release and the walk back still run.
		if (!RequestingAbort() && _GetPartner() != null)
		{
			base.RunAsyncAndBlockedResume(_MainRoutine(m_Params.type), null);
			yield return null;
		}
		m_Decoparts.Release(this, m_Params);
		playing = false;
		_RevisionZ();
		GotoRunningOrWalkNoNormalizeIfAbort(m_Params.entryPoint);
		yield return null;
	}

	private void _KickPartnerAnime()
	{
		CharacterState_Decoparts_WaterMelonBust partner = _GetPartner();
		if (partner == null)
		{
			return;
		}
		partner.playAnime = true;
	}

	private IEnumerator _MainRoutine(WaterMelonBust.ActionType type)
	{
		CharacterState_Decoparts_WaterMelonBust partner = null;
		if (type == WaterMelonBust.ActionType.Bust)
		{
			partner = _GetPartner();
			m_Decoparts.SetStickActive(false);
			animeManager.PlayLoop(CharaAnime.Wait, false);
			SetLookDirection(m_Params.incorrectPoint);
			yield return null;
			KeepGotoNoNormalize(Vector3.Lerp(GetPosition(), m_Params.correctPoint, 0.5f));
			yield return null;
			// The abort is only recorded here; the strike still proceeds, and the flag turns the
			// partner's ending angry.
			if (RequestingAbort())
			{
				abort = true;
			}
			animeManager.PlayLoop(CharaAnime.Wait, false);
			// One random left/right turn per 0.32 s, so lookAroundTime 1.0 gives turns at t 0,
			// 0.32, 0.64 and 0.96.
			float t = 0f;
			float time = m_Decoparts.lookAroundTime;
			while (t < time && !RequestingAbort())
			{
				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
				base.WaitForSecondWithRequestingAbort(0.32f);
				yield return null;
				t += 0.32f;
			}
			yield return null;
			if (RequestingAbort())
			{
				abort = true;
			}
			KeepGotoNoNormalize(m_Params.correctPoint);
			yield return null;
			m_Decoparts.SetStickActive(true);
			m_Decoparts.PlayStickAnimation();
			base.PlayAnimeAsync(CharaAnime.DestroyNoTool, false);
			yield return null;
			m_Decoparts.SetStickActive(false);
			base.RunAsyncAndBlockedResume(m_Decoparts.SetWaterMelon(true), null);
			yield return null;
			// quit releases the cheering partner from its loop.
			quit = true;
		}
		else
		{
			float actionTimer = 0f;
			SetLookDirection(m_Decoparts.GetCenter());
			// The first GladMute2 plays at once. This character's own abort breaks out of the loop
			// and is flagged for the partner.
			while ((partner = _GetPartner()) != null && !partner.quit)
			{
				if (RequestingAbort())
				{
					abort = true;
					break;
				}
				float dt = Time.deltaTime;
				actionTimer -= dt;
				if (actionTimer < 0f)
				{
					animeManager.Play(CharaAnime.GladMute2, 3, null, false);
					yield return null;
					actionTimer = m_Decoparts.waitActionInterval;
				}
				yield return null;
			}
		}
		if (RequestingAbort() || partner == null || partner.abort)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		else
		{
			// Random.Range(0, 100) < 60 picks GladMute for draws 0–59, 60 of 100, and FarmCare
			// otherwise.
			if (UnityEngine.Random.Range(0, 100) < 60)
			{
				base.PlayAnimeAsync(CharaAnime.GladMute, 3, false);
				yield return null;
			}
			else
			{
				base.PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Wait, false);
		}
		base.RunAsyncAndBlockedResume(m_Decoparts.SetWaterMelon(false), null);
		yield return null;
	}
}
