/*
 * Drives a character through one visit to a BubbleSeaShell deco part: it walks to a target point,
 * loops a given animation while the part runs, then walks back to an entry point. DecopartsRoutine
 * reads the RoutineParam, turns its offsets into positions relative to the part and starts
 * EntryAction. OnDecopartsMoving and OnFinished both restore the shadow and call Finish on the
 * part.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BubbleSeaShell : CharacterState_DecopartsBase
{
	private BubbleSeaShell m_deco;

	private BubbleSeaShell.RoutineParam m_param;

	private Vector3 m_entryPos;

	private Vector3 m_targetPos;

	private CharaAnime m_charaAnime;

	private float m_activeTime;

	private Vector3 m_beforePos = Vector3.zero;

	public CharacterState_Decoparts_BubbleSeaShell(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BubbleSeaShell)
	{
	}

	/// <summary>
	/// Entering uses the back view and leaving uses the front view. The left or right side flips
	/// when objManager.HasTurned is set.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		RestoreShadow();
		animeManager.SetActiveShadow(true);
		// m_param is only assigned in DecopartsRoutine, so this guard skips Finish when the state
		// ends before that routine ran.
		if (decoparts != null && m_param != null)
		{
			((BubbleSeaShell)decoparts).Finish(m_param.type);
		}
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		animeManager.SetActiveShadow(true);
		if (decoparts != null && m_param != null)
		{
			((BubbleSeaShell)decoparts).Finish(m_param.type);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<BubbleSeaShell>();
		m_param = (BubbleSeaShell.RoutineParam)param_;
		Vector3 basePos = m_deco.transform.localPosition;
		m_entryPos = basePos + m_param.entryPoint;
		m_targetPos = basePos + m_param.targetPoint;
		m_charaAnime = m_param.charaAnime;
		m_activeTime = m_param.activeTime;
		// Only CUSTOMER_00 is handled; any other type throws.
		switch (m_param.type)
		{
		case BubbleSeaShell.ActionType.CUSTOMER_00:
			RunAsyncAndBlockedResume(EntryAction());
			break;
		default:
			throw new Exception("unknown customer type");
		}
		yield return null;
	}

	private IEnumerator EntryAction()
	{
		UpdateCharacterDivision(IsEnteringRoom: false);
		SetDirection(true);
		character.SetBack();
		GotoWalkLinerNoNormalize(m_targetPos);
		yield return null;
		PlayLoop(m_charaAnime);
		m_deco.PrepareDeco();
		// The part is prepared and polled until IsStateEnd before StartDeco, and the same
		// handshake runs again before ReleaseDeco.
		while (!m_deco.IsStateEnd())
		{
			yield return null;
		}
		m_deco.StartDeco();
		// The test is >= 0, so an activeTime of 0 still waits one frame before the part is
		// prepared again.
		float timer = m_activeTime;
		while (timer >= 0f)
		{
			timer -= Time.deltaTime;
			yield return null;
		}
		m_deco.PrepareDeco();
		while (!m_deco.IsStateEnd())
		{
			yield return null;
		}
		m_deco.ReleaseDeco();
		GotoWalkLinerNoNormalize(m_entryPos);
		yield return null;
	}
}
