/*
 * Drives a character through one of four scripted visits to a zoo elephant area decoration, chosen
 * by the action type in the routine parameter. DecopartsRoutine stores the cast decoration and
 * parameter, sets a starting facing and hands one action coroutine to RunAsyncAndBlockedResume.
 * The two guest actions walk to a spot and idle there. The other two jump onto points of the
 * decoration: one triggers ElephantRightPlay while idling and clears it at the end, the other sits
 * at the exit point and follows frame indices reported by the decoration. OnFinished calls Finish
 * on the decoration and resets the character's rotation, which the sitting action changes.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Decoparts_ZooElephantArea : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs; OnFinished and OnDecopartsMoving check it before use.
	/// </summary>
	private ZooElephantArea m_Decoparts;

	private ZooElephantArea.RoutineParam m_Param;

	/// <summary>
	/// The param and resume arguments are unused here; DecopartsRoutine gets its own parameter.
	/// </summary>
	public CharacterState_Decoparts_ZooElephantArea(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ZooElephantArea)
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
		if (character != null)
		{
			character.transform.localRotation = Quaternion.identity;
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
		m_Decoparts = (ZooElephantArea)decoparts;
		m_Param = (ZooElephantArea.RoutineParam)param_;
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
		// ELEPHANT_LEFT runs the sitting action and ELEPHANT_RIGHT the jumping one; any other
		// value does nothing after the first yield.
		switch (m_Param.actionType)
		{
		case ZooElephantArea.ActionType.ELEPHANT_LEFT:
			RunAsyncAndBlockedResume(_SitDownLeftAction());
			break;
		case ZooElephantArea.ActionType.ELEPHANT_RIGHT:
			RunAsyncAndBlockedResume(_PandaRightAction());
			break;
		case ZooElephantArea.ActionType.GUEST_LEFT_01:
			RunAsyncAndBlockedResume(_GuestLeftAction());
			break;
		case ZooElephantArea.ActionType.GUEST_RIGHT_01:
			RunAsyncAndBlockedResume(_GuestRightAction());
			break;
		}
	}

	/// <summary>
	/// Guest actions match those of the plain zoo area: walk to entry then exit, idle with an 11 in
	/// 100 chance per pass of voice plus GladMute2, then walk back.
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
	/// Walks to the entry point, jumps onto the exit point, idles there while triggering the
	/// decoration's right-side play, then jumps back to the entry point.
	/// </summary>
	private IEnumerator _PandaRightAction()
	{
		GotoRunningLiner(m_Param.entryPoint);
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
		// The jump target is exitPoint itself, unlike the sitting action, which adds a vertical
		// offset.
		PlayJumpMotionAsync(m_Param.exitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// At the exit point a turned decoration gives Left and an untouched one gives Right.
		if (m_Decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		float time = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			// Values 0 to 20 of 0 to 99 give about 21 in 100 passes that call ElephantRightPlay.
			int rnd2 = Random.Range(0, 100);
			if (rnd2 <= 20)
			{
				m_Decoparts.ElephantRightPlay();
				PlayAnimeAsync(CharaAnime.Wait);
				// This branch yields an extra time before the voice and GladMute2, so such a pass
				// takes two yields but still subtracts only one deltaTime.
				yield return null;
				CatVoice();
				PlayAnimeAsync(CharaAnime.GladMute2, 2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Wait);
			}
			yield return null;
		}
		CatVoice();
		// Clears the effect started by ElephantRightPlay before the jump back, even if it was
		// never triggered.
		m_Decoparts.ElephantRightClear();
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;
		PlayJumpMotionAsync(m_Param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
	}

	/// <summary>
	/// Jumps to a point 0.4 units above the exit point, sinks down to it, sits while following the
	/// decoration's frame index, then rises and jumps back.
	/// </summary>
	private IEnumerator _SitDownLeftAction()
	{
		// Vertical offset for landing; the character jumps to exitPoint + sit and is then lowered
		// to exitPoint.
		Vector3 sit = new Vector3(0f, 0.4f, 0f);
		GotoRunningLiner(m_Param.entryPoint);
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
		// The jump target includes the 0.4 offset, so the descent loop below starts from where the
		// jump ends.
		PlayJumpMotionAsync(m_Param.exitPoint + sit, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// The shadow stays hidden while sitting and is only shown again by RestoreShadow after the
		// jump back, or by OnFinished.
		HideShadow();
		yield return null;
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
		// Lerp factor intempc / sitTime: with a deltaTime of 0.05 it passes 0.25, 0.5, 0.75 and
		// 1.0 over four passes; Vector3.Lerp clamps a factor above 1.
		float intempc = 0f;
		float sitTime = 0.2f;
		while (intempc < sitTime)
		{
			intempc += Time.deltaTime;
			// Moves from exitPoint + sit down to exitPoint over about 0.2 seconds.
			SetPosition(Vector3.Lerp(m_Param.exitPoint + sit, m_Param.exitPoint, intempc / sitTime));
			yield return null;
		}
		float time = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		while (time > 0f)
		{
			// A value of -1 resets the character to exitPoint with no tilt; other values adjust
			// position and tilt by m_Param.index.
			int frameIndex = m_Decoparts.ElephantLeftIndex();
			if (frameIndex != -1)
			{
				if (m_Param.index == 0)
				{
					// Position and rotation are reset first, so frame values other than 1 to 4
					// leave the character plain at exitPoint.
					character.transform.localPosition = m_Param.exitPoint;
					character.transform.localRotation = Quaternion.identity;
					// Frames 1 and 4 tilt by 6 degrees and frames 2 and 3 by 8; 354 and 352 are
					// the same tilts in the other direction, chosen by IsTurned.
					if (frameIndex == 1 || frameIndex == 4)
					{
						// The offset for index 0 is passed through RevisionTurn before being
						// added; index 1 uses (0.18, 0.15, 0) instead.
						character.transform.localPosition = m_Param.exitPoint + m_Decoparts.RevisionTurn(new Vector3(-0.07f, 0.33f, 0f));
						if (m_Decoparts.IsTurned())
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 6f);
						}
						else
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 354f);
						}
					}
					if (frameIndex == 2 || frameIndex == 3)
					{
						character.transform.localPosition = m_Param.exitPoint + m_Decoparts.RevisionTurn(new Vector3(-0.07f, 0.33f, 0f));
						if (m_Decoparts.IsTurned())
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
						}
						else
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 352f);
						}
					}
				}
				else if (m_Param.index == 1)
				{
					character.transform.localPosition = m_Param.exitPoint;
					character.transform.localRotation = Quaternion.identity;
					if (frameIndex == 1 || frameIndex == 4)
					{
						character.transform.localPosition = m_Param.exitPoint + m_Decoparts.RevisionTurn(new Vector3(0.18f, 0.15f, 0f));
						if (m_Decoparts.IsTurned())
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 6f);
						}
						else
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 354f);
						}
					}
					if (frameIndex == 2 || frameIndex == 3)
					{
						character.transform.localPosition = m_Param.exitPoint + m_Decoparts.RevisionTurn(new Vector3(0.18f, 0.15f, 0f));
						if (m_Decoparts.IsTurned())
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
						}
						else
						{
							character.transform.localRotation = Quaternion.Euler(0f, 0f, 352f);
						}
					}
				}
			}
			else
			{
				// An index outside 0 and 1 with a frame other than -1 leaves the transform as it
				// was; only -1 reaches this reset.
				character.transform.localPosition = m_Param.exitPoint;
				character.transform.localRotation = Quaternion.identity;
			}
			// The sit time counts down once per pass, after the transform update, so at least one
			// pass always runs when the time is positive.
			time -= Time.deltaTime;
			PlayAnimeAsync(CharaAnime.Sit);
			yield return null;
		}
		animeManager.Play(CharaAnime.Sitdown);
		yield return null;
		// Reuses the counter to lift the character back from exitPoint to exitPoint + sit over the
		// same 0.2 seconds before jumping.
		intempc = 0f;
		while (intempc < sitTime)
		{
			intempc += Time.deltaTime;
			SetPosition(Vector3.Lerp(m_Param.exitPoint, m_Param.exitPoint + sit, intempc / sitTime));
			yield return null;
		}
		PlayJumpMotionAsync(m_Param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		// Brings back the shadow hidden after the first jump.
		RestoreShadow();
		yield return null;
	}

	/// <summary>
	/// Same voice choice as the plain zoo area: 0 to 79, with 21, 20, 20 and 19 values for voices 1
	/// to 4.
	/// </summary>
	private void CatVoice()
	{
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
