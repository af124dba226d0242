/*
 * Drives a character through one of four scripted visits to a zoo area decoration, chosen by the
 * action type in the routine parameter. DecopartsRoutine casts the base class's decoparts and
 * parameter into the two fields, sets the starting facing and then hands one of four action
 * coroutines to RunAsyncAndBlockedResume. Each action walks to the entry point and then the exit
 * point, idles there for a random time while playing occasional cat voices and animations, and
 * walks back to the entry point. OnFinished and OnDecopartsMoving read the same two fields, so
 * they only act on the decoration once the routine has stored them.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Decoparts_ZooArea : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set by DecopartsRoutine; stays null until it runs, which OnFinished and OnDecopartsMoving
	/// check for.
	/// </summary>
	private ZooArea m_Decoparts;

	private ZooArea.RoutineParam m_Param;

	/// <summary>
	/// The param and resume arguments are not kept here; the routine parameter arrives later
	/// through DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_ZooArea(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooArea)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		// Both fields are only set once DecopartsRoutine has run, so an early finish skips Finish
		// and only resets the rotation.
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
		if (character != null)
		{
			character.transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Puts the decoration back to unit scale and zero rotation before the base moving routine
	/// runs.
	/// </summary>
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

	/// <summary>
	/// Both casts throw if decoparts or param_ are of another type; an actionType outside the four
	/// cases does nothing after the first yield.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (ZooArea)decoparts;
		m_Param = (ZooArea.RoutineParam)param_;
		// Turned decorations start with BackRight, others with Back; each action later sets its
		// own facing at the exit point.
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
		case ZooArea.ActionType.GUEST_LEFT_01:
			RunAsyncAndBlockedResume(_GuestLeftAction());
			break;
		case ZooArea.ActionType.GUEST_RIGHT_01:
			RunAsyncAndBlockedResume(_GuestRightAction());
			break;
		case ZooArea.ActionType.GUEST_SONG_LEFT_01:
			RunAsyncAndBlockedResume(_GuestSongLeftAction());
			break;
		case ZooArea.ActionType.GUEST_SONG_RIGHT_01:
			RunAsyncAndBlockedResume(_GuestSongRightAction());
			break;
		}
	}

	/// <summary>
	/// Left actions take the facing opposite to the starting one (Back when turned), while right
	/// actions keep it.
	/// </summary>
	private IEnumerator _GuestLeftAction()
	{
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
		GotoRunningLiner(m_Param.exitPoint);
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
		// The idle time is a float range, so it may include maxActionTime; each pass subtracts one
		// frame's deltaTime and yields once.
		float time = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = Random.Range(0, 100);
			// Random.Range(0, 100) gives 0 to 99, so values 0 to 10 hit about 11 times in 100
			// passes and play a voice with GladMute2.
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
		// After the idle time runs out, a final voice and GladMute2 with a second argument of 2
		// play before the walk back.
		CatVoice();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
	}

	/// <summary>
	/// Same as the left guest action except that the idle facing matches the starting one.
	/// </summary>
	private IEnumerator _GuestRightAction()
	{
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
		GotoRunningLiner(m_Param.exitPoint);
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
		float time = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = Random.Range(0, 100);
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
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
	}

	/// <summary>
	/// Like the plain guest actions, with an added Sing branch in the idle loop.
	/// </summary>
	private IEnumerator _GuestSongLeftAction()
	{
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
		GotoRunningLiner(m_Param.exitPoint);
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
		float time = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = Random.Range(0, 100);
			// Values 0 to 10 (11 in 100) give GladMute2, 11 to 20 (10 in 100) give Sing with a
			// voice, the other 79 give Wait.
			if (rnd <= 10)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else if (rnd <= 20)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.Sing, 2);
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
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
	}

	private IEnumerator _GuestSongRightAction()
	{
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
		GotoRunningLiner(m_Param.exitPoint);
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
		float time = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			int rnd = Random.Range(0, 100);
			if (rnd <= 10)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else if (rnd <= 20)
			{
				CatVoice();
				PlayAnimeAsync(CharaAnime.Sing, 2);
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
		GotoRunningLiner(m_Param.entryPoint);
		yield return null;
	}

	/// <summary>
	/// Plays one of four cat voice sound effects chosen at random.
	/// </summary>
	private void CatVoice()
	{
		// Random.Range(0, 80) gives 0 to 79: values 0 to 20 pick voice 1 (21 of 80), 21 to 40
		// voice 2, 41 to 60 voice 3 (20 each), 61 to 79 voice 4 (19).
		int rnd = Random.Range(0, 80);
		if (rnd <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1);
		}
		else if (rnd <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2);
		}
		else if (rnd <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4);
		}
	}
}
