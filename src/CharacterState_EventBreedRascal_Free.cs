/*
 * Lets a cat character idle freely around a rascal event house for a limited time.
 * DecopartsRoutine finds the RascalEventHouse and its ObjectManager from the base's decoparts,
 * then repeatedly runs the action held in m_ActionType. Once CheckTimeOut reports 25 seconds since
 * the routine began, it runs to a cell beside the house and leaves the loop. _WaitAction idles
 * facing the house and switches m_ActionType when the house raises HouseFlag or StumpFlag. The
 * stump and house actions play fixed sequences and set the action back to WAIT.
 */
using UnityEngine;

public class CharacterState_EventBreedRascal_Free : CharacterState_DecopartsBase
{
	private RascalEventHouse m_Decoparts;

	private ObjectManager m_ObjManager;

	private RascalEventHouse.RoutineParam m_Param;

	/// <summary>
	/// Time.time at the start of DecopartsRoutine; CheckTimeOut measures from it.
	/// </summary>
	private float m_oldTime;

	private RascalEventHouse.ACTION_TYPE m_ActionType;

	public CharacterState_EventBreedRascal_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.EventBreedRascal_Free)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		// Defers to the base class's move handling and blocks until it finishes.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	private bool CheckTimeOut()
	{
		// Also true when the difference is negative. For example, with a start of 100 and a
		// current time of 126, 26 > 25 times out.
		if (Time.time - m_oldTime < 0f || Time.time - m_oldTime > 25f)
		{
			return true;
		}
		return false;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// Stamped before anything else, so the timeout counts from entering the routine.
		m_oldTime = Time.time;
		if (decoparts != null)
		{
			m_Decoparts = decoparts.GetComponent<RascalEventHouse>();
		}
		if (m_Decoparts != null)
		{
			m_ObjManager = m_Decoparts.GetComponent<ObjectManager>();
		}
		while (true)
		{
			// WAIT, WALK and SIT all run the same wait routine.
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
			// Checked after each action finishes, so a long action delays the exit past 25
			// seconds.
			if (CheckTimeOut())
			{
				Vector2Int hosei = default(Vector2Int);
				if (m_Decoparts.IsTurned())
				{
					// The side cell depends on the house orientation: (1,2) when turned, (-1,0)
					// otherwise. For example, coordinate (5,5) unturned gives (4,5).
					hosei = new Vector2Int(1, 2);
				}
				else
				{
					hosei = new Vector2Int(-1, 0);
				}
				GotoRunning(m_ObjManager.m_Coord + hosei, true);
				yield return null;
				// Breaking here ends the while loop and with it the routine.
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// With runToSideFirst set the cat first runs to the side cell, then walks to the wait position and faces
	/// the house before idling.
	/// </summary>
	private System.Collections.IEnumerator _WaitAction(bool runToSideFirst = false)
	{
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
		// Cooldown before another sleep or dance; it starts at 0, so one can come on the first
		// frame.
		float time = 0f;
		while (true)
		{
			Character chara;
			// Checks run in this order each frame: timeout, house, stump, glad. The first one hit
			// ends the wait.
			if (CheckTimeOut())
			{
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
			if (m_Decoparts.GladFlag)
			{
				// GladFlag is cleared but m_ActionType stays unchanged, so the outer loop enters
				// the wait again after the cheer.
				m_Decoparts.GladFlag = false;
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
				break;
			}
			// The cat turns toward the rascal character, using the vector from the wait position
			// to that character's transformed local position.
			chara = m_Decoparts.GetRascalChara();
			if (chara != null)
			{
				character.SetDirectionByVector(m_Decoparts.TransformPoint(chara.transform.localPosition) - m_Decoparts.GetWaitPosition());
			}
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			time -= Time.deltaTime;
			// rnd runs from 0 to 99. Values 0–8 (9%) start a sleep, 9–16 (8%) start a dance, and
			// the rest do nothing this frame.
			int rnd = Random.Range(0, 100);
			bool special = false;
			if (time <= 0f)
			{
				time = 0f;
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
				// After a sleep or dance the cooldown becomes 10 seconds and all three house flags
				// are cleared, so triggers raised meanwhile are dropped.
				time = 10f;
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
			// Only the last point of the stump route is used as the standing spot.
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
			// Four rounds of a cat voice and a cheer, each followed by Wait.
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
			// Without a stump parameter the action falls straight back to WAIT.
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		}
	}

	private System.Collections.IEnumerator _HouseAction()
	{
		m_Param = m_Decoparts.GetParam(RascalEventHouse.ACTION_TYPE.HOUSE);
		if (m_Param != null)
		{
			// Route point 0 is the door spot and point 1 is the inside. The door opens on arrival,
			// closes once the cat is inside, and reopens after six seconds to let it out.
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
				// Accumulates frame time until at least 6 seconds have passed.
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
			m_ActionType = RascalEventHouse.ACTION_TYPE.WAIT;
		}
	}

	private void CatVoice()
	{
		// The integer range gives 0 to 79. Values 0–20 (21 values) play the first voice, 21–40 and
		// 41–60 (20 each) the next two, and 61–79 (19) the fourth.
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
