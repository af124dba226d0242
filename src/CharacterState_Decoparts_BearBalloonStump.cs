/*
 * Seats a character on the bear balloon stump. It runs to standPoint, starts the decoration, snaps
 * to sitPoint and loops the Sit animation until the decoration reports that its state has ended.
 * It then stands, releases the decoration and walks to entryPoint. All points are offsets from the
 * decoration's local position, and both OnFinished and OnDecopartsMoving restore the shadow and
 * call Finish with the action type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using nyanya;

/// <summary>
/// クマの風船切り株
/// </summary>
public class CharacterState_Decoparts_BearBalloonStump : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BearBalloonStump(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_BearBalloonStump) { }

	/// <summary>
	/// Entering faces back and leaving faces front; the left or right side is mirrored when
	/// objManager.HasTurned is set.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The base moving routine runs first; only then is playing cleared and the shadow
		// restored.
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;
		RestoreShadow();
		animeManager.SetActiveShadow(true);
		if (decoparts != null && m_param != null)
			((BearBalloonStump)decoparts).Finish(m_param.type);
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();
		animeManager.SetActiveShadow(true);

		if (decoparts != null && m_param != null)
			((BearBalloonStump)decoparts).Finish(m_param.type);
	}

	BearBalloonStump m_deco;
	BearBalloonStump.RoutineParam m_param;

	Vector3 m_sitPoint;
	Vector3 m_standPoint;
	Vector3 m_endPos;

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<BearBalloonStump>();
		m_param = (BearBalloonStump.RoutineParam)param_;
		var basePos = m_deco.transform.localPosition;
		m_sitPoint = basePos + m_param.sitPoint;
		m_standPoint = basePos + m_param.standPoint;
		m_endPos = basePos + m_param.entryPoint;

		switch (m_param.type)
		{
		case BearBalloonStump.ActionType.CUSTOMER_00:
			RunAsyncAndBlockedResume(DefaultAction());
			break;

		default:
			// Only CUSTOMER_00 has an action; any other type throws.
			throw new Exception("unknown customer type");
		}

		yield return null;
	}

	IEnumerator DefaultAction()
	{
		// 入室後、風船に座る
		UpdateCharacterDivision(true);
		// SetFront overrides the back facing set just before, which keeps only the left/right
		// choice.
		character.SetFront();
		GotoRunningLinerNoNormalize(m_standPoint);
		yield return null;

		m_deco.StartDeco();

		SetPosition(m_sitPoint);
		UpdateCharacterDivision(true);
		character.SetFront();

		while (!m_deco.IsStateEnd())
		{
			PlayLoop(CharaAnime.Sit);
			yield return null;
		}

		SetPosition(m_standPoint);
		yield return null;

		m_deco.ReleaseDeco();
		GotoWalkLinerNoNormalize(m_endPos);
		yield return null;
	}
}
