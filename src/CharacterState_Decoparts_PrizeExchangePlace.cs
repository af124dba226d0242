/*
 * Pairs two characters at a prize-exchange decoration. Each state assigns itself with its param,
 * walks through the middle point to its action point and waits until GetPartner returns the other
 * state. The Customer side rolls a win and plays the lottery. The other side loops a glad
 * animation until it reads the partner's quit field. Each state reads the partner's abort, quit
 * and win fields directly to pick its final reaction. Release runs at the routine's end and again
 * in OnFinished.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PrizeExchangePlace : CharacterState_DecopartsBase
{
	private PrizeExchangePlace m_Decoparts;

	private PrizeExchangePlace.RoutineParam m_Params;

	private bool abort;

	private bool quit;

	private bool win;

	public CharacterState_Decoparts_PrizeExchangePlace(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PrizeExchangePlace)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Decoparts != null && m_Params != null)
		{
			m_Decoparts.ResetBallParam();
			m_Decoparts.Release(this, m_Params);
			m_Decoparts.Finish(m_Params);
		}
	}

	private CharacterState_Decoparts_PrizeExchangePlace _GetPartner()
	{
		return m_Decoparts.GetPartner(m_Params);
	}

	/// <summary>
	/// The wait ends on a partner, an abort request or maxWaitTime running out. actionTimer starts
	/// at 0, so the first action fires on the first frame.
	/// </summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionTimer = 0f;
		float limit = m_Decoparts.maxWaitTime;
		while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, far: false, 1);
				}
				else
				{
					// When a character is already heading here, the limit is cut by half of
					// actionTimer's small overshoot. Example: actionTimer -0.02 reduces limit by
					// 0.01.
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
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	/// <summary>
	/// Clamps z to 0.1 below the decoration's z minus EdgeLength. Example: decoration z 10 and edge
	/// 1 give a maximum of 9, so z 9.5 becomes 8.9.
	/// </summary>
	private void _RevisionZ()
	{
		Vector3 pos = GetPosition();
		float decopartsMaxZ = decoparts.transform.localPosition.z - objManager.EdgeLength();
		if (pos.z > decopartsMaxZ)
		{
			pos.z = decopartsMaxZ - 0.1f;
			SetPosition(pos);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Params = (PrizeExchangePlace.RoutineParam)_param;
		m_Decoparts = (PrizeExchangePlace)decoparts;
		playing = true;
		m_Decoparts.Assign(this, m_Params);
		SetLookDirection(m_Decoparts.GetCenter());
		KeepGotoNoNormalize(m_Params.middlePoint);
		yield return null;
		KeepGotoNoNormalize(m_Params.actionPoint);
		yield return null;
		RunAsyncAndBlockedResume(_Wait());
		yield return null;
		// Without a partner the main routine is skipped, and the character only releases its slot
		// and walks back.
		if (!RequestingAbort() && _GetPartner() != null)
		{
			RunAsyncAndBlockedResume(_MainRoutine(m_Params.type));
			yield return null;
		}
		m_Decoparts.Release(this, m_Params);
		playing = false;
		KeepGotoNoNormalize(m_Params.middlePoint);
		yield return null;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Params.entryPoint);
		yield return null;
	}

	private IEnumerator _MainRoutine(PrizeExchangePlace.ActionType type)
	{
		CharacterState_Decoparts_PrizeExchangePlace partner = null;
		if (type == PrizeExchangePlace.ActionType.Customer)
		{
			partner = _GetPartner();
			animeManager.PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(2f);
			yield return null;
			// A roll below winningRate counts as a win, so a higher rate gives more wins.
			if (UnityEngine.Random.value < m_Decoparts.winningRate)
			{
				win = true;
			}
			else
			{
				win = false;
			}
			m_Decoparts.SetBallColor(win);
			SetLookDirection(m_Decoparts.GetCenter());
			m_Decoparts.PlayLotteryAnimation();
			m_Decoparts.PlayBallAnimation();
			PlayAnimeAsync(CharaAnime.Lottery);
			yield return null;
			if (RequestingAbort())
			{
				abort = true;
			}
			// quit is set once the lottery finishes, even after an abort, and this ends the other
			// side's glad loop.
			quit = true;
		}
		else
		{
			float actionTimer = 0f;
			// Faces BackRight when the entry point lies to the right of the action point,
			// otherwise BackLeft.
			character.Direction = ((!(m_Params.entryPoint.x > m_Params.actionPoint.x)) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight);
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
					animeManager.Play(CharaAnime.GladMute2, 3);
					yield return null;
					actionTimer = m_Decoparts.waitActionInterval;
				}
				yield return null;
			}
		}
		// A missing partner or an abort on either side gives an angry or heartbroken reaction.
		// Otherwise a win on either side gives a glad reaction.
		if (RequestingAbort() || partner == null || partner.abort)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		else if (win || partner.win)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3);
			yield return null;
		}
		else
		{
			if (type == PrizeExchangePlace.ActionType.Customer)
			{
				PlayAngryOrHeartBrokenAnimeAsync();
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Heartbroken, 5);
			}
			yield return null;
		}
	}
}
