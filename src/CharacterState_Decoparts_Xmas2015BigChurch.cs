using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cat performing in the Xmas 2015 big church (one of the two piano slots). The cat waits a
/// while for a partner (calling free cats over), climbs onto the stage along its paths, and then:
/// the performer sits at the piano, starts the church's music, trumpets and notes, and summons
/// singers and an audience; the other cat follows its action route (actionPoints1 for a pianist
/// type, actionPoints2 for a singer type) and keeps its closing pose while the music lasts.
/// Without a partner the cat performs alone. Afterwards the cat climbs down the same paths and
/// leaves by its exit point.
/// </summary>
public class CharacterState_Decoparts_Xmas2015BigChurch : CharacterState_DecopartsBase
{
	Xmas2015BigChurch m_Decoparts;
	Xmas2015BigChurch.RoutineParam m_RoutineParam;
	Xmas2015BigChurch.MoveState m_NowState;
	int m_CatIndex = -1;
	bool m_IsPerformer;
	bool m_StartedMusic;

	/// <summary>True once this cat has reached the stage (its partner waits for it).</summary>
	public bool OnStage { get; private set; }

	public Xmas2015BigChurch.RoutineParam RoutineParam
	{
		get { return m_RoutineParam; }
	}

	public CharacterState_Decoparts_Xmas2015BigChurch(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Xmas2015BigChurch)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0f);
		if (m_Decoparts != null && m_RoutineParam != null)
		{
			if (m_StartedMusic)
			{
				m_Decoparts.StopMainBGM(true);
			}
			m_Decoparts.Release(this, m_RoutineParam);
			m_Decoparts.Finish(m_RoutineParam);
			if (m_CatIndex >= 0)
			{
				m_Decoparts.SetNotUsingIndex(m_CatIndex);
			}
			m_Decoparts.ResetParams();
			m_Decoparts.StopStageBGM();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		playing = false;
		SetRotate(0f);
		if (m_Decoparts != null && m_RoutineParam != null)
		{
			if (m_StartedMusic)
			{
				m_Decoparts.Reset();
				m_StartedMusic = false;
			}
			m_Decoparts.Release(this, m_RoutineParam);
			m_Decoparts.SetResetIsUsingIndex();
		}
		return base.OnDecopartsMoving();
	}

	CharacterState_Decoparts_Xmas2015BigChurch _GetPartner()
	{
		return m_Decoparts.GetPartner(m_RoutineParam);
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Xmas2015BigChurch)decoparts;
		m_RoutineParam = (Xmas2015BigChurch.RoutineParam)param_;
		m_NowState = Xmas2015BigChurch.MoveState.WAIT_PARTNER;
		m_Decoparts.BaseState = m_NowState;
		m_CatIndex = m_Decoparts.getCatIndex();

		while (m_NowState != Xmas2015BigChurch.MoveState.ABORT)
		{
			switch (m_NowState)
			{
				case Xmas2015BigChurch.MoveState.WAIT_PARTNER:
					yield return _Wait();
					break;

				case Xmas2015BigChurch.MoveState.GO_LANDING_POINT:
					yield return _Walk(m_RoutineParam.goLandingPoints, Xmas2015BigChurch.MoveState.GO_TOP_POINT_2);
					break;

				case Xmas2015BigChurch.MoveState.GO_TOP_POINT_2:
					yield return _Walk(m_RoutineParam.goTop2Points, Xmas2015BigChurch.MoveState.GO_TOP_POINT_1);
					break;

				case Xmas2015BigChurch.MoveState.GO_TOP_POINT_1:
					yield return _Walk(m_RoutineParam.goTop1Points, Xmas2015BigChurch.MoveState.WAIT_TOP_POINT_1);
					break;

				case Xmas2015BigChurch.MoveState.WAIT_TOP_POINT_1:
				case Xmas2015BigChurch.MoveState.WAIT_TOP_POINT_2:
					yield return _WaitTop();
					break;

				case Xmas2015BigChurch.MoveState.PIANO_READY:
					yield return _PianoReady();
					break;

				case Xmas2015BigChurch.MoveState.PIANO_PLAY:
					yield return _PianoPlay();
					break;

				case Xmas2015BigChurch.MoveState.ACTION_1:
					yield return _Action(m_RoutineParam.actionPoints1);
					break;

				case Xmas2015BigChurch.MoveState.ACTION_2:
					yield return _Action(m_RoutineParam.actionPoints2);
					break;

				case Xmas2015BigChurch.MoveState.FINISH:
					yield return _Finish();
					break;

				default:
					m_NowState = Xmas2015BigChurch.MoveState.FINISH;
					break;
			}
			if (RequestingAbort() && m_NowState != Xmas2015BigChurch.MoveState.FINISH)
			{
				m_NowState = OnStage ? Xmas2015BigChurch.MoveState.FINISH : Xmas2015BigChurch.MoveState.ABORT;
			}
			m_Decoparts.BaseState = m_NowState;
		}

		// 終わったら戻る
		GotoRunningLinerNoNormalize(m_RoutineParam.exitPoint, false, 1f);
		yield return null;
	}

	/// <summary>
	/// Registers with the church and waits for a partner until MaxWaitTime runs out, turning
	/// now and then and calling a free cat when nobody is heading here.
	/// </summary>
	IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		m_Decoparts.Assign(this, m_RoutineParam);

		var actionTimer = 0f;
		var limit = m_Decoparts.MaxWaitTime;
		while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
		{
			var dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					limit += actionTimer * 0.5f;
				}
				var beforeDirection = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = m_Decoparts.WaitActionInterval;
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		if (RequestingAbort())
		{
			m_NowState = Xmas2015BigChurch.MoveState.ABORT;
			yield break;
		}

		// The performer plays the piano; with two non-performers (or a lone cat) slot 0 plays.
		var partner = _GetPartner();
		m_IsPerformer = m_RoutineParam.performer
			|| partner == null
			|| (!partner.RoutineParam.performer && m_RoutineParam.Index == 0);

		if (partner == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 1);
			yield return null;
		}

		WaitForSecondWithRequestingAbort(m_Decoparts.WaitTimeOnTop);
		yield return null;
		m_NowState = Xmas2015BigChurch.MoveState.GO_LANDING_POINT;
	}

	IEnumerator _Walk(List<Vector3> points, Xmas2015BigChurch.MoveState next)
	{
		if (points != null && points.Count > 0)
		{
			GotoRunningLinerNoNormalize(points.ToArray(), false, 1f);
			yield return null;
		}
		m_NowState = next;
	}

	IEnumerator _WaitTop()
	{
		OnStage = true;
		animeManager.PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(m_Decoparts.WaitTimeOnTop);
		yield return null;

		if (m_IsPerformer)
		{
			m_NowState = Xmas2015BigChurch.MoveState.PIANO_READY;
		}
		else if (m_RoutineParam.type == Xmas2015BigChurch.ActionType.PLAY_PIANIST)
		{
			m_NowState = Xmas2015BigChurch.MoveState.ACTION_1;
		}
		else
		{
			m_NowState = Xmas2015BigChurch.MoveState.ACTION_2;
		}
	}

	/// <summary>Walks the piano route and sits down at the keys.</summary>
	IEnumerator _PianoReady()
	{
		if (m_RoutineParam.actionPoints1 != null)
		{
			foreach (var route in m_RoutineParam.actionPoints1)
			{
				GotoRunningLinerNoNormalize(route.Point, false, _Speed(route));
				yield return null;
				_Face(route);
			}
		}

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, GetPosition() + m_Decoparts.RevisionTurn(m_Decoparts.SitdownOffset), m_Decoparts.SitdownTime);
		yield return null;
		m_NowState = Xmas2015BigChurch.MoveState.PIANO_PLAY;
	}

	/// <summary>
	/// Plays the piano while the church's music lasts; the trumpets, the flying notes, the
	/// singers and the audience go with it.
	/// </summary>
	IEnumerator _PianoPlay()
	{
		playing = true;
		m_Decoparts.Playing = true;
		m_Decoparts.Singing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.PlayMainBGM();
		m_StartedMusic = m_Decoparts.SoundPlay;
		m_Decoparts.PlayTrumpet();
		m_Decoparts.SummonSinger(character);
		m_Decoparts.SummonAudience(character);

		animeManager.PlayLoop(CharaAnime.Piano);
		var time = m_Decoparts.BgmTime;
		var noteTimer = 0f;
		while (time > 0f && !RequestingAbort())
		{
			var dt = Time.deltaTime;
			time -= dt;
			noteTimer -= dt;
			if (noteTimer <= 0f)
			{
				m_Decoparts.PlayNote();
				noteTimer = 1f;
			}
			yield return null;
		}

		m_Decoparts.Singing = false;
		m_Decoparts.StopTrumpet(true);
		if (m_StartedMusic)
		{
			m_Decoparts.StopMainBGM(true);
			m_StartedMusic = false;
		}
		m_Decoparts.SetLight(false);

		PlayAnimeAndMoveAsync(CharaAnime.Situp, GetPosition() - m_Decoparts.RevisionTurn(m_Decoparts.SitdownOffset), m_Decoparts.SitdownTime);
		yield return null;

		if (!RequestingAbort())
		{
			m_Decoparts.CreateParticle(true);
		}
		m_Decoparts.LeaveAudience();
		playing = false;
		m_NowState = Xmas2015BigChurch.MoveState.FINISH;
	}

	/// <summary>
	/// The partner's part: follows the route, playing each point's action; at an End point it
	/// keeps the point's animation going until the performer's music is over.
	/// </summary>
	IEnumerator _Action(List<Xmas2015BigChurch.Route> routes)
	{
		playing = true;
		var defaultAnime = m_RoutineParam.type == Xmas2015BigChurch.ActionType.PLAY_SINGER ? CharaAnime.Sing : CharaAnime.Dance;
		if (routes != null)
		{
			foreach (var route in routes)
			{
				GotoRunningLinerNoNormalize(route.Point, false, _Speed(route));
				yield return null;
				_Face(route);

				if (route.Action && route.Anime != CharaAnime.None)
				{
					PlayAnimeAsync(route.Anime, 1);
					yield return null;
				}

				if (route.End)
				{
					yield return _KeepPerforming(route.Anime != CharaAnime.None ? route.Anime : defaultAnime);
				}
				SetRotate(0f);

				if (route.Finish || RequestingAbort())
				{
					break;
				}
			}
		}
		playing = false;
		m_NowState = Xmas2015BigChurch.MoveState.FINISH;
	}

	IEnumerator _KeepPerforming(CharaAnime anime)
	{
		var started = false;
		var limit = m_Decoparts.BgmTime + m_Decoparts.MaxWaitTime * 2f;
		while (!RequestingAbort() && limit > 0f)
		{
			if (m_Decoparts.Playing)
			{
				started = true;
			}
			else if (started || _GetPartner() == null)
			{
				break;
			}
			limit -= Time.deltaTime;
			PlayAnimeAsync(anime, 1);
			yield return null;
		}
	}

	/// <summary>Takes a bow and climbs back down the way it came.</summary>
	IEnumerator _Finish()
	{
		SetRotate(0f);
		if (!RequestingAbort())
		{
			if (_GetPartner() == null && !m_IsPerformer)
			{
				PlayAngryOrHeartBrokenAnimeAsync();
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Glad, 2);
			}
			yield return null;
		}

		if (OnStage)
		{
			yield return _WalkBack(m_RoutineParam.goTop1Points);
			yield return _WalkBack(m_RoutineParam.goTop2Points);
			if (m_RoutineParam.goReverseLandingPoints != null && m_RoutineParam.goReverseLandingPoints.Count > 0)
			{
				GotoRunningLinerNoNormalize(m_RoutineParam.goReverseLandingPoints.ToArray(), false, 1f);
				yield return null;
			}
			else
			{
				yield return _WalkBack(m_RoutineParam.goLandingPoints);
			}
		}
		m_NowState = Xmas2015BigChurch.MoveState.ABORT;
	}

	IEnumerator _WalkBack(List<Vector3> points)
	{
		if (points == null || points.Count == 0)
		{
			yield break;
		}
		var path = new List<Vector3>(points);
		path.Reverse();
		GotoRunningLinerNoNormalize(path.ToArray(), false, 1f);
		yield return null;
	}

	float _Speed(Xmas2015BigChurch.Route route)
	{
		return route.Speed > 0f ? route.Speed : 1f;
	}

	/// <summary>Turns the cat the way the route point says (mirrored when the church is turned).</summary>
	void _Face(Xmas2015BigChurch.Route route)
	{
		var right = route.IsRight ^ route.ReverseLR ^ m_Decoparts.IsTurned();
		character.Direction = (right ? Character.DIRECTION.Right : Character.DIRECTION.Left)
			| (route.IsFront ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		animeManager.UpdateImage();
		if (route.CharaRotate != 0f)
		{
			SetRotate(m_Decoparts.IsTurned() ? -route.CharaRotate : route.CharaRotate);
		}
	}
}
