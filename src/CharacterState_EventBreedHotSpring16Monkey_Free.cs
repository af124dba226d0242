/*
 * Drives a character through a free visit to a hot-spring event. DecopartsRoutine fetches the
 * event components from the decoparts object and runs the character to the event. It then hands
 * off to _GuestKineAction, which walks in, jumps to the water spot, sits for 10 to 15 seconds and
 * jumps back out. m_Decoparts is filled only by DecopartsRoutine. Both exit paths restore the
 * shadow and finish the event, skipping Finish while that field is still null.
 */
using System;
using System.Collections;

using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_EventBreedHotSpring16Monkey_Free : CharacterState_DecopartsBase
{
	private HotSpring16MonkeyEvent m_Decoparts;
	private EventBreedManager m_EventBreed;
	private ObjectManager m_ObjManager;

	public CharacterState_EventBreedHotSpring16Monkey_Free(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventBreedHotSpring16Monkey_Free)
	{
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

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// All three components are read from the same GameObject, which must carry them before
		// this routine runs.
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();
		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<HotSpring16MonkeyEvent>();
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;
		RunAsyncAndBlockedResume(_GuestKineAction());
		yield return null;
	}

	private IEnumerator _GuestKineAction()
	{
		// actionPointList is read at indices 0, 1 and 2 below, so the SIT parameters need at least
		// three points: the approach point, the jump target and the sitting spot.
		HotSpring16MonkeyEvent.ActionParam actionParam = m_Decoparts.GetActionParam(HotSpring16MonkeyEvent.ACTION_TYPE.SIT);
		GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(actionParam.actionPointList[0]), true, 1f, false);
		yield return null;
		// IsTurned mirrors each facing here and below, so the pose matches a flipped layout.
		if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		// The ripple is spawned at the landing point before the jump starts.
		m_Decoparts.CreateRipple(TransformPoint(actionParam.actionPointList[1]));
		PlayJumpMotionAsync(TransformPoint(actionParam.actionPointList[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(actionParam.actionPointList[2]), -1f);
		yield return null;
		m_Decoparts.StartVisible();
		animeManager.PlayLoop(CharaAnime.Sit, false);
		// The float overload includes both ends, so the sit lasts 10 to 15 seconds unless an abort
		// comes first.
		float waitTime = UnityEngine.Random.Range(10f, 15f);
		while (!RequestingAbort())
		{
			if (waitTime <= 0f)
			{
				break;
			}
			waitTime -= Time.deltaTime;
			// The int overload excludes 100, giving 0..99, and only 0 and 1 pass. Each frame
			// therefore has a 2% chance to splash and play SitShake twice before the Sit loop
			// resumes.
			if (UnityEngine.Random.Range(0, 100) <= 1)
			{
				m_Decoparts.DrarivanSplashEmit();
				PlayAnimeAsync(CharaAnime.SitShake, 2, false);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit, false);
			}
			yield return null;
		}
		// Leaving reverses the entry: stand up toward point 1, face the other way, then jump back
		// to point 0.
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(actionParam.actionPointList[1]), -1f);
		yield return null;
		if (!m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayJumpMotionAsync(TransformPoint(actionParam.actionPointList[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}

	private Vector3 TransformPoint(Vector3 p)
	{
		return m_Decoparts.TransformPoint(p);
	}

	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		// Counts down by frame time and stops on the first frame an abort is requested.
		while (s > 0f)
		{
			s -= Time.deltaTime;
			if (RequestingAbort())
			{
				break;
			}
			yield return null;
		}
		yield break;
	}

	private void CatVoice()
	{
		// Range gives 0..79, so the four voices get 21, 20, 20 and 19 chances out of 80. For
		// example, 20 plays CatVoice1 and 21 plays CatVoice2.
		int index = UnityEngine.Random.Range(0, 80);
		if (index <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if (index <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if (index <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
