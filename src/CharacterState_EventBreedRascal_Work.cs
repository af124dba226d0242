/*
 * Runs a cat character's work at a rascal event house, reached through the EventBreedManager on
 * the GameObject passed as param. Routine dispatches on m_ActionType, but while m_DecoMove is set
 * it first runs the wait action that approaches from the side cell. The wait loop, the stump
 * action and the house action set m_ActionType and the house flags. For house states LEVEL1 to
 * LEVEL3 two interrupts are registered: completion leaves through GladAndQuitRoutine, and the move
 * handler reads m_WaitFlag and sets m_DecoMove again. OnFinished restores the shadow and calls
 * Finish on the house.
 */
using UnityEngine;

public class CharacterState_EventBreedRascal_Work : CharacterStateBase
{
	private RascalEventHouse m_Decoparts;

	private EventBreedManager m_EventBreed;

	private RascalEventHouse.RoutineParam m_Param;

	private ObjectManager m_ObjManager;

	private RascalEventHouse.ACTION_TYPE m_ActionType;

	private bool m_Playing;

	/// <summary>
	/// Set once the wait action has reached the wait position; the move handler uses it to choose
	/// between snapping back there and restarting from the init state.
	/// </summary>
	private bool m_WaitFlag;

	/// <summary>
	/// Starts true, so the first Routine pass runs the side-first wait. The wait loop clears it on
	/// its first check and exits, and the next pass dispatches WAIT normally.
	/// </summary>
	private bool m_DecoMove = true;

	public CharacterState_EventBreedRascal_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRascal_Work, CharacterStateType.Work)
	{
		// param is cast to GameObject, so it must be the event object.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		m_DecoMove = true;
		m_WaitFlag = false;
		m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		if (m_EventBreed != null)
		{
			m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
			m_Decoparts = m_EventBreed.GetComponent<RascalEventHouse>();
		}
		// Interrupts exist only in these three states.
		RascalEventUtil.STATE rascalHouseState = RascalEventUtil.GetRascalHouseState();
		if (rascalHouseState == RascalEventUtil.STATE.LEVEL1 || rascalHouseState == RascalEventUtil.STATE.LEVEL2 || rascalHouseState == RascalEventUtil.STATE.LEVEL3)
		{
			RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
			RegisterInterrupt(_DecopartsIsMoving, _OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	private bool _DecopartsIsMoving()
	{
		if (m_ObjManager == null)
		{
			return false;
		}
		return !m_ObjManager.IsFixed();
	}

	private System.Collections.IEnumerator _OnDecopartsMoving()
	{
		RestoreShadow();
		RascalEventUtil.STATE state = RascalEventUtil.GetRascalHouseState();
		// At LEVEL1 the cat snaps to a normalized cell, plays the angry or heartbroken animation
		// when m_Playing is set, records LastUseDecopartsTime and quits.
		if (state == RascalEventUtil.STATE.LEVEL1)
		{
			SetPosition(NormalizePosition(GetPosition()));
			if (m_Playing)
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}
		// After reaching the wait spot, the cat is put back there facing front: left when the
		// house is turned, right otherwise. If it never got there, it restarts from the init
		// state.
		if (m_WaitFlag)
		{
			SetPosition(m_Decoparts.GetWaitPosition());
			if (m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			character.SetFront();
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
		}
		else
		{
			SetPosition(NormalizePosition(GetPosition()));
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			ChangeState(CharacterState.EventBreedRascal_Init, m_EventBreed.gameObject);
			yield return null;
		}
		// Raising this makes the running wait loop break, and Routine then redoes the side-first
		// approach.
		m_DecoMove = true;
		yield return null;
	}

	public override System.Collections.IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			if (m_DecoMove)
			{
				RunAsyncAndBlockedResume(_WaitAction(true));
				yield return null;
			}
			else
			{
				switch (m_ActionType)
				{
					case RascalEventHouse.ACTION_TYPE.WAIT:
						RunAsyncAndBlockedResume(_WaitAction());
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.WALK:
						RunAsyncAndBlockedResume(_WaitAction());
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.STUMP_STAND:
						RunAsyncAndBlockedResume(_StumpStandAction());
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.HOUSE:
						RunAsyncAndBlockedResume(_HouseAction());
						yield return null;
						break;
					case RascalEventHouse.ACTION_TYPE.SIT:
						RunAsyncAndBlockedResume(_WaitAction());
						yield return null;
						break;
				}
				yield return null;
			}
		}
	}

	private System.Collections.IEnumerator _WaitAction(bool runToSideFirst = false)
	{
		// The side cell offset is (1,2) for a turned house and (-1,0) otherwise, added to the
		// object's coordinate.
		Vector2Int hosei = default(Vector2Int);
		if (runToSideFirst)
		{
			if (m_Decoparts.IsTurned())
			{
				hosei = new Vector2Int(1, 2);
			}
			else
			{
				hosei = new Vector2Int(-1, 0);
			}
			GotoRunning(m_ObjManager.m_Coord + hosei, true);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_Decoparts.GetWaitPosition(), false, 0.6f);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		character.SetBack();
		yield return null;
		m_WaitFlag = true;
		float waitTime = 0f;
		while (true)
		{
			Character chara;
			// A pending move signal wins over the house flags; it is cleared and the wait ends
			// without changing m_ActionType.
			if (m_DecoMove)
			{
				m_DecoMove = false;
				break;
			}
			if (m_Decoparts.HouseFlag)
			{
				m_ActionType = RascalEventHouse.ACTION_TYPE.HOUSE;
				break;
			}
			if (m_Decoparts.StumpFlag)
			{
				m_ActionType = RascalEventHouse.ACTION_TYPE.STUMP_STAND;
				break;
			}
			// The cheer clears GladFlag and keeps WAIT, so the next Routine pass waits again.
			if (m_Decoparts.GladFlag)
			{
				m_Decoparts.GladFlag = false;
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
				break;
			}
			// Turns toward the rascal character at its transformed position relative to the wait
			// position.
			chara = m_Decoparts.GetRascalChara();
			if (chara != null)
			{
				character.SetDirectionByVector(m_Decoparts.TransformPoint(chara.transform.localPosition) - m_Decoparts.GetWaitPosition());
			}
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			waitTime -= Time.deltaTime;
			// Of the values 0–99, 0–8 give a 9% sleep and 9–16 an 8% dance once the cooldown has
			// run out.
			int rnd = Random.Range(0, 100);
			bool special = false;
			if (waitTime <= 0f)
			{
				waitTime = 0f;
				if (rnd <= 8)
				{
					special = true;
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Sleeping);
					WaitForSecondWithRequestingAbort(Random.Range(5f, 10f));
					yield return null;
					PlayAnimeAsync(CharaAnime.SleepEnd);
					yield return null;
				}
				else if (rnd <= 16)
				{
					special = true;
					PlayAnimeAsync(CharaAnime.Dance);
					yield return null;
					PlayAnimeAsync(CharaAnime.FastDance);
					yield return null;
					PlayAnimeAsync(CharaAnime.HipDance);
					yield return null;
				}
			}
			if (special)
			{
				// Ten seconds of cooldown; the house flags are cleared so triggers raised during
				// the act are dropped.
				waitTime = 10f;
				m_Decoparts.HouseFlag = false;
				m_Decoparts.StumpFlag = false;
				m_Decoparts.GladFlag = false;
			}
		}
	}

	private System.Collections.IEnumerator _StumpStandAction()
	{
		m_Param = m_Decoparts.GetParam(RascalEventHouse.ACTION_TYPE.STUMP_STAND);
		if (m_Param != null)
		{
			// Stands on the last route point, then plays four rounds of a voice, a cheer and Wait
			// before returning to WAIT.
			Vector3 pos = m_Param.actionRoute[m_Param.actionRoute.Count - 1];
			GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(pos), false, 0.6f);
			yield return null;
			if (m_Decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			character.SetBack();
			yield return null;
			CatVoice();
			PlayAnimeAsync(CharaAnime.GladMute2);
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			CatVoice();
			PlayAnimeAsync(CharaAnime.GladMute2);
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			CatVoice();
			PlayAnimeAsync(CharaAnime.GladMute2);
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			CatVoice();
			PlayAnimeAsync(CharaAnime.GladMute2);
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
			yield return null;
		}
		else
		{
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		}
	}

	private System.Collections.IEnumerator _HouseAction()
	{
		m_Param = m_Decoparts.GetParam(RascalEventHouse.ACTION_TYPE.HOUSE);
		if (m_Param != null)
		{
			// Route point 0 is at the door and point 1 is inside. The door opens and closes around
			// each move, and the cat stays inside for six seconds.
			Vector3 pos = m_Param.actionRoute[0];
			GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(pos), false, 0.6f);
			yield return null;
			m_Decoparts.Door(true);
			CatVoice();
			PlayAnimeAsync(CharaAnime.GladMute2);
			yield return null;
			pos = m_Param.actionRoute[1];
			GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(pos), false, 0.6f);
			yield return null;
			m_Decoparts.Door(false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			float time = 0f;
			while (true)
			{
				// Adds frame time until the total reaches 6 seconds.
				time += Time.deltaTime;
				if (!(time < 6f))
				{
					break;
				}
				yield return null;
			}
			m_Decoparts.Door(true);
			pos = m_Param.actionRoute[0];
			GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(pos), false, 0.6f);
			yield return null;
			CatVoice();
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
			m_Decoparts.Door(false);
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
			yield return null;
		}
		else
		{
			// A missing house parameter falls back to WAIT.
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		}
	}

	private bool _IsCompleted()
	{
		// True for LEVEL1 and for every state other than LEVEL2 and LEVEL3.
		RascalEventUtil.STATE state = RascalEventUtil.GetRascalHouseState();
		if (state == RascalEventUtil.STATE.LEVEL2 || state == RascalEventUtil.STATE.LEVEL3)
		{
			return false;
		}
		return true;
	}

	protected void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	private System.Collections.IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts s down by frame time and stops early when RequestingAbort returns true; for
		// example, 5 seconds at 30 frames per second is about 150 frames.
		while (s > 0f)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
	}

	private void CatVoice()
	{
		// Picks from 0 to 79: 21 values for the first voice, 20 each for the second and third, and
		// 19 for the fourth.
		int voice = Random.Range(0, 80);
		if (voice <= 20)
		{
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if (voice <= 40)
		{
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if (voice <= 60)
		{
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			SoundManager.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
