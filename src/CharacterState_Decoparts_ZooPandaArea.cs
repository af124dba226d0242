/*
 * Plays a cat's visit to a panda area, choosing one of six action coroutines from the param's
 * actionType, with PANDA_SMALL sharing the left panda routine. DecopartsRoutine stores the cast
 * area and param in fields and faces the cat toward the area. Each action runs to entryPoint and
 * then exitPoint (the sit actions jump to a point above exitPoint instead), faces the side given
 * by IsTurned, loops for a random time with a fresh random choice each frame, and returns to
 * entryPoint. OnFinished and OnDecopartsMoving restore the shadow, and OnFinished also tells the
 * area to finish using the param's useMask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ZooPandaArea : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both fields are set only when DecopartsRoutine starts, which is why OnFinished checks them
	/// for null.
	/// </summary>
	private ZooPandaArea m_Decoparts;

	private ZooPandaArea.RoutineParam m_Param;

	public CharacterState_Decoparts_ZooPandaArea(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooPandaArea)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (ZooPandaArea)decoparts;
		m_Param = (ZooPandaArea.RoutineParam)param_;
		// A turned area has the cat face BackRight, otherwise Back.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		character.SetBack();
		yield return null;
		switch (m_Param.actionType)
		{
		case ZooPandaArea.ActionType.SITDOWN_LEFT:
			RunAsyncAndBlockedResume(_SitDownLeftAction());
			break;
		case ZooPandaArea.ActionType.SITDOWN_RIGHT:
			RunAsyncAndBlockedResume(_SitDownRightAction());
			break;
		case ZooPandaArea.ActionType.PANDA_SMALL:
		// PANDA_SMALL shares the left routine, which checks actionType again to pick the
		// small-panda calls.
		case ZooPandaArea.ActionType.PANDA_LEFT:
			RunAsyncAndBlockedResume(_PandaLeftAction());
			break;
		case ZooPandaArea.ActionType.PANDA_RIGHT:
			RunAsyncAndBlockedResume(_PandaRightAction());
			break;
		case ZooPandaArea.ActionType.GUEST_RIGHT_01:
			RunAsyncAndBlockedResume(_GuestRightAction());
			break;
		case ZooPandaArea.ActionType.GUEST_LEFT_01:
			RunAsyncAndBlockedResume(_GuestLeftAction());
			break;
		}
	}

	private IEnumerator _GuestLeftAction()
	{
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
		GotoRunningLiner(m_Param.exitPoint, false, true);
		yield return null;
		// A left guest faces Back when the area is turned and BackRight otherwise; the right-side
		// routines use the opposite pair, so turning the area mirrors the choice.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;
		float time = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		// A new roll happens every frame until the time runs out: values 0–10 of 0–99 (11 in 100)
		// play a voice and the glad animation. At 60 fps a 3 s visit makes about 180 rolls.
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = UnityEngine.Random.Range(0, 100);
			if (rnd <= 10)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
	}

	private IEnumerator _GuestRightAction()
	{
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
		GotoRunningLiner(m_Param.exitPoint, false, true);
		yield return null;
		// The mirror of the left guest's facing.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;
		float time = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = UnityEngine.Random.Range(0, 100);
			if (rnd <= 10)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
	}

	private IEnumerator _PandaLeftAction()
	{
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.exitPoint);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;
		float time = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		PlayAnimeAsync(CharaAnime.GiveBambooWait);
		yield return null;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = UnityEngine.Random.Range(0, 100);
			// Rolls of 0–50 (51 in 100) make the panda play and the cat give bamboo; the rest keep
			// the waiting pose.
			if (rnd <= 50)
			{
				if (m_Param.actionType == ZooPandaArea.ActionType.PANDA_SMALL)
				{
					m_Decoparts.PandaSmallPlay();
				}
				else
				{
					m_Decoparts.PandaBigLeftPlay();
				}
				PlayAnimeAsync(CharaAnime.GiveBamboo);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.GiveBambooWait);
			}
			yield return null;
		}
		// Clears whichever panda this routine played, small or big left.
		if (m_Param.actionType == ZooPandaArea.ActionType.PANDA_SMALL)
		{
			m_Decoparts.PandaSmallClear();
		}
		else
		{
			m_Decoparts.PandaBigLeftClear();
		}
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
	}

	private IEnumerator _PandaRightAction()
	{
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
		GotoRunningLinerNoNormalize(m_Param.exitPoint);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;
		PlayAnimeAsync(CharaAnime.GiveBambooWait);
		yield return null;
		float time = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			// The same 51-in-100 per-frame roll as the left panda, always with the big right
			// panda.
			if (UnityEngine.Random.Range(0, 100) <= 50)
			{
				m_Decoparts.PandaBigRightPlay();
				PlayAnimeAsync(CharaAnime.GiveBamboo);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.GiveBambooWait);
			}
			yield return null;
		}
		CatVoice();
		m_Decoparts.PandaBigRightClear();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
	}

	private IEnumerator _SitDownLeftAction()
	{
		// The cat lands 0.4 units above exitPoint and then sinks onto it.
		Vector3 sit = new Vector3(0f, 0.4f, 0f);
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;
		PlayJumpMotionAsync(m_Param.exitPoint + sit);
		yield return null;
		// The shadow stays hidden while seated and comes back after the jump home.
		HideShadow();
		yield return null;
		// Turns sideways to sit: Right when turned, Left otherwise.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
		animeManager.Play(CharaAnime.Sitdown);
		float time = 0f;
		float animeTime = 0.2f;
		while (time < animeTime)
		{
			time += Time.deltaTime;
			// Lowers the cat over 0.2 s; the lerp factor clamps at 1, so it ends exactly on
			// exitPoint.
			SetPosition(Vector3.Lerp(m_Param.exitPoint + sit, m_Param.exitPoint, time / animeTime));
			yield return null;
		}
		float randTime = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (randTime > 0f)
		{
			randTime -= Time.deltaTime;
			// The Sit animation is reissued every frame until the random sit time runs out.
			PlayAnimeAsync(CharaAnime.Sit);
			yield return null;
		}
		animeManager.Play(CharaAnime.Sitdown);
		yield return null;
		time = 0f;
		while (time < animeTime)
		{
			time += Time.deltaTime;
			// Rises back to the raised point before jumping home to entryPoint.
			SetPosition(Vector3.Lerp(m_Param.exitPoint, m_Param.exitPoint + sit, time / animeTime));
			yield return null;
		}
		PlayJumpMotionAsync(m_Param.entryPoint);
		yield return null;
		RestoreShadow();
		yield return null;
	}

	private IEnumerator _SitDownRightAction()
	{
		// Mirrors the left sit with the facings swapped.
		Vector3 sit = new Vector3(0f, 0.4f, 0f);
		GotoRunningLiner(m_Param.entryPoint, false, true);
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;
		PlayJumpMotionAsync(m_Param.exitPoint + sit);
		yield return null;
		HideShadow();
		yield return null;
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		animeManager.Play(CharaAnime.Sitdown);
		float time = 0f;
		float animeTime = 0.2f;
		while (time < animeTime)
		{
			time += Time.deltaTime;
			SetPosition(Vector3.Lerp(m_Param.exitPoint + sit, m_Param.exitPoint, time / animeTime));
			yield return null;
		}
		float randTime = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (randTime > 0f)
		{
			randTime -= Time.deltaTime;
			PlayAnimeAsync(CharaAnime.Sit);
			yield return null;
		}
		animeManager.Play(CharaAnime.Sitdown);
		yield return null;
		time = 0f;
		while (time < animeTime)
		{
			time += Time.deltaTime;
			SetPosition(Vector3.Lerp(m_Param.exitPoint, m_Param.exitPoint + sit, time / animeTime));
			yield return null;
		}
		PlayJumpMotionAsync(m_Param.entryPoint);
		yield return null;
		RestoreShadow();
		yield return null;
	}

	private void CatVoice()
	{
		// The roll is 0 to 79: 0–20 plays voice 1 (21 values), 21–40 voice 2, 41–60 voice 3 and
		// 61–79 voice 4 (19 values).
		int voiceRoll = UnityEngine.Random.Range(0, 80);
		if (voiceRoll <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
		}
		else if (voiceRoll <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
		}
		else if (voiceRoll <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}
}
