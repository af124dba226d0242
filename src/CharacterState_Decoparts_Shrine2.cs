using System.Collections;
using UnityEngine;

/// <summary>
/// A pair of cats at the shrine (Shrine2): each walks to its place and waits for a partner,
/// calling a free cat over now and then. When both are there they ring the bell to the shrine's
/// music, which the first cat starts, for as long as it plays; then each walks out. A cat left
/// alone sulks and goes.
/// </summary>
public class CharacterState_Decoparts_Shrine2 : CharacterState_DecopartsBase
{
	private Shrine2 m_Decoparts = null;
	private Shrine2.RoutineParam m_Param = null;
	private bool m_PlayingBGM;

	public CharacterState_Decoparts_Shrine2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Shrine2)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			_StopBGM();
			m_Decoparts.Release(this, m_Param);
			m_Decoparts.Finish(m_Param.useMask, m_Param.characterIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		_StopBGM();
		RestoreShadow();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (Shrine2.RoutineParam)param_;
		m_Decoparts = (Shrine2)decoparts;

		GotoRunningLinerNoNormalize(m_Param.entryPoint);
		yield return null;
		GotoWalkLinerNoNormalize(m_Param.toSitPoints);
		yield return null;
		GotoWalkLinerNoNormalize(m_Param.sitPoint);
		yield return null;

		playing = true;
		m_Decoparts.Assign(this, m_Param);

		RunAsyncAndBlockedResume(_Wait());
		yield return null;

		if (!RequestingAbort() && _GetPartner() != null)
		{
			SetLookDirection(m_Decoparts.GetCenter());
			if (m_Param.characterIndex == 0)
			{
				m_Decoparts.RequestPlayBGM();
				m_PlayingBGM = true;
			}
			PlayLoop(CharaAnime.RingBell);
			WaitForSecondWithRequestingAbort(m_Param.sitTimeSec);
			yield return null;
			_StopBGM();
			if (!RequestingAbort())
			{
				PlayAnimeAsync(CharaAnime.GladMute, Random.Range(2, 4));
				yield return null;
			}
		}

		playing = false;

		GotoWalkLinerNoNormalize(m_Param.toExitPoints);
		yield return null;
		GotoWalkLinerNoNormalize(m_Param.exitPoint);
		yield return null;
	}

	private CharacterState_Decoparts_Shrine2 _GetPartner()
	{
		return m_Decoparts.GetPartner(m_Param);
	}

	private void _StopBGM()
	{
		if (m_PlayingBGM && m_Decoparts != null)
		{
			m_Decoparts.RequestStopBGM();
		}
		m_PlayingBGM = false;
	}

	/// <summary>Waits for the partner at most maxWaitTimeSec, calling a free cat while none is coming.</summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);

		float actionTimer = 0f;
		float limit = m_Param.maxWaitTimeSec;
		while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				Character.DIRECTION beforeDirection = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = m_Param.waitActionInterval;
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
}
