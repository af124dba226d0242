using System.Collections;
using UnityEngine;

/// <summary>
/// Rides the WaterSideViking boat. Each rider sits on its seat and calls Ready; the first rider
/// to find every seat ready (or its wait over) becomes the actor: it swings the boat and pushes
/// the angle and the shared action animation to the other riders (SyncAngle, SyncAnime). When
/// the swing has stopped every rider gets up at its sit-start point and walks back out.
/// </summary>
public class CharacterState_Decoparts_WaterSideViking : CharacterState_DecopartsBase
{
	WaterSideViking m_Decoparts;
	WaterSideViking.RoutineParam m_Param;
	bool m_IsActor;
	bool m_IsSitting;
	bool m_Taped;

	public CharacterState_Decoparts_WaterSideViking(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WaterSideViking)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0);
		if (m_Decoparts != null && m_Param != null)
		{
			if (m_IsActor)
			{
				// A swing cut short keeps swaying and settles by itself.
				if (!m_Decoparts.IsStoped())
				{
					m_Decoparts.Deceleate();
				}
			}
			m_Decoparts.Finish(m_Param.useFlag, m_Param.characterIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null)
		{
			m_Decoparts.SetParam(0, 0);
			m_Decoparts.SetBoardAngle(0);
		}
		SetRotate(0);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts as WaterSideViking;
		m_Param = param_ as WaterSideViking.RoutineParam;
		m_Decoparts.Assign(this, m_Param);

		// The boat may still be settling from an earlier ride.
		if (!m_Decoparts.IsStoped())
		{
			SetLookDirection(m_Decoparts.GetCenter());
			animeManager.PlayLoop(CharaAnime.Wait, false);
			var settled = false;
			m_Decoparts.Deceleate(() => { settled = true; });
			while (!settled)
			{
				yield return null;
			}
		}

		KeepGotoNoNormalize(m_Param.sitStartPoint);
		yield return null;

		m_Decoparts.PlayRandomSE();
		SetLookDirection(m_Param.entryPoint);
		var sitPosition = m_Decoparts.SetBoardAngle(m_Decoparts.GetBoardAngle(), m_Param.characterIndex);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition.offset, m_Param.sitTime);
		yield return null;
		m_IsSitting = true;
		m_Decoparts.Ready(this, m_Param);

		// Wait for the other seats; every waitActionInterval call a free cat over.
		var waitLimit = m_Param.maxWaitTimeSec > 0.0f ? m_Param.maxWaitTimeSec : m_Decoparts.LimitWaitTimeSecond;
		var actionTimer = 0.0f;
		while (!m_Decoparts.Playing && !RequestingAbort() && !m_Decoparts.GetFullLength() && waitLimit > 0.0f)
		{
			var dt = Time.deltaTime;
			waitLimit -= dt;
			actionTimer -= dt;
			if (actionTimer < 0.0f)
			{
				if (m_Decoparts.IsBusy() && !m_Decoparts.IsAllBusy() && decoparts.GetGotoDecopartsChara() == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				actionTimer = m_Param.waitActionInterval > 0.0f ? m_Param.waitActionInterval : 1.0f;
			}
			yield return null;
		}

		if (!RequestingAbort())
		{
			m_Decoparts.SetRunMode(m_Param);
			if (!m_Decoparts.Playing)
			{
				m_Decoparts.Playing = true;
				m_IsActor = true;
				m_Decoparts.SetActor(this, m_Param);
			}

			playing = true;
			if (m_IsActor)
			{
				yield return _Swing();
			}
			else
			{
				yield return _Ride();
			}
			playing = false;
		}

		// Get off.
		SetRotate(0);
		SetLookDirection(m_Param.entryPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Param.sitStartPoint, m_Param.sitTime);
		yield return null;
		m_IsSitting = false;

		if (!RequestingAbort())
		{
			if (m_Param.threshouldActions != null && m_Param.threshouldActions.Count > 0)
			{
				var index = Random.Range(0, m_Param.threshouldActions.Count);
				PlayAnimeAsync(m_Param.threshouldActions[index].anime, false);
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
			}
			GotoWalkLinerNoNormalize(m_Param.entryPoint);
		}
		else
		{
			GotoRunningLinerNoNormalize(m_Param.entryPoint, false);
		}
		yield return null;
	}

	/// <summary>
	/// Actor: swings with the same pendulum model as the swings (accelerate for a random time,
	/// then brake until inside the exit window) and drives every passenger.
	/// </summary>
	IEnumerator _Swing()
	{
		var angle = -0.001f;
		var maxAngularSpeed = m_Decoparts.maxAngularSpeed * Random.Range(1.0f, 1.15f);
		var angularSpeed = m_Decoparts.startAngularSpeed * Random.Range(0.8f, 1.5f);
		var angularForce = m_Decoparts.angularForce * Random.Range(1.0f, 1.1f);
		var acceleForceMultipier = m_Decoparts.acceleForceMultipier * Random.Range(1.0f, 1.2f);
		var swingTime = m_Decoparts.GetPlaytime();
		var accelerate = true;
		var partition = Mathf.Max(1, m_Decoparts.Partition);
		var timeScale = m_Decoparts.timeScale / partition;
		m_Decoparts.SetParam(angle, angularSpeed);

		while (true)
		{
			var realDt = Time.deltaTime;
			var dt = realDt * timeScale;
			swingTime -= realDt;
			if (accelerate && (swingTime < 0.0f || RequestingAbort()))
			{
				accelerate = false;
			}
			if (!accelerate
				&& Mathf.Abs(angle) < m_Decoparts.exitAngular
				&& Mathf.Abs(angularSpeed) < m_Decoparts.exitAngularSpeed)
			{
				break;
			}

			var playVoice = false;
			for (var i = 0; i < partition; i++)
			{
				angle += angularSpeed * dt;
				var force = angle > 0.0f ? -angularForce : angularForce;
				if (accelerate && angularSpeed * force > 0.0f)
				{
					force *= acceleForceMultipier * (m_Taped ? m_Decoparts.tapCoeff : 1.0f);
					playVoice |= m_Taped;
				}
				else if (!accelerate && angularSpeed * force < 0.0f)
				{
					force *= m_Decoparts.deceleForceMultipier;
				}
				angularSpeed += force * dt;
				angularSpeed = Mathf.Clamp(angularSpeed, -maxAngularSpeed, maxAngularSpeed);
			}
			m_Taped = false;
			if (playVoice)
			{
				animeManager.PlayGladSE();
			}

			// Now and then everyone on board strikes the same pose for a while.
			if (accelerate && !m_Decoparts.Action && !m_Decoparts.KeepAction && m_Decoparts.HasAction())
			{
				m_Decoparts.Action = true;
				m_Decoparts.Keep(m_Decoparts.GetPlaytime(),
					() =>
					{
						m_Decoparts.GetRandomAnime();
						m_Decoparts.AllSyncAnime();
					},
					() =>
					{
						m_Decoparts.ResetAnime();
						m_Decoparts.AllSyncAnime();
					});
			}

			m_Decoparts.SetParam(angle, angularSpeed);
			SyncAngle(angle);
			m_Decoparts.AllSyncAngle(angle);
			yield return null;
		}

		m_Decoparts.SetParam(0, 0);
		SyncAngle(0);
		m_Decoparts.AllSyncAngle(0);
		m_Decoparts.ResetAnime();
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Passenger: the actor moves this rider; wait until the boat has swung and stopped again.
	/// </summary>
	IEnumerator _Ride()
	{
		var started = false;
		var limit = m_Decoparts.maxSwingTime + m_Decoparts.LimitWaitTimeSecond + 10.0f;
		while (!RequestingAbort() && limit > 0.0f)
		{
			limit -= Time.deltaTime;
			var stopped = m_Decoparts.IsStoped();
			if (!started)
			{
				started = !stopped;
			}
			else if (stopped)
			{
				break;
			}
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
	}

	protected override void TapReaction()
	{
		if (playing)
		{
			m_Taped = true;
		}
	}

	/// <summary>Places this rider on its seat for the board angle.</summary>
	public void SyncAngle(float angle)
	{
		if (!m_IsSitting)
		{
			return;
		}
		var position = m_Decoparts.SetBoardAngle(angle, m_Param.characterIndex);
		SetPosition(position.offset);
		SetRotate(position.angle);
	}

	/// <summary>Plays the boat's shared action animation, or the plain sit when there is none.</summary>
	public void SyncAnime()
	{
		if (!m_IsSitting)
		{
			return;
		}
		if (m_Decoparts.ActionAnime != CharaAnime.None)
		{
			animeManager.PlayLoop(m_Decoparts.ActionAnime);
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Sit);
		}
	}
}
