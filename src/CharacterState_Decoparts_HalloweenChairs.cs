/*
 * Moves a character from an entry point through a middle point onto a chair, holds it seated for a
 * random time and brings it back out. Sitting down and standing up are linear moves that each last
 * actionTime. While the character is seated, MoveDeco(false) and MoveCharacter(character, false)
 * apply. Standing up reverses them and kills the chairs' tween. Reset does the same when the
 * decoration is moved.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_HalloweenChairs : CharacterState_DecopartsBase
{
	private HalloweenChairs.RoutineParam m_Param;

	private HalloweenChairs m_Decoparts;

	public CharacterState_Decoparts_HalloweenChairs(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HalloweenChairs)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((HalloweenChairs)decoparts).Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		Reset();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	private void Reset()
	{
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.MoveDeco(true);
			m_Decoparts.TweenKill();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (HalloweenChairs.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<HalloweenChairs>();
		Vector3 fromPosition = m_Param.entryPoint;
		Vector3 toPosition = m_Param.actionPoint;
		Vector3 middlePosition = m_Param.middlePoint;
		KeepGotoNoNormalize(fromPosition);
		yield return null;
		float t = 0f;
		float time = m_Param.actionTime;
		// The float Range includes both bounds, and the result becomes the seated wait that an
		// abort can cut short.
		float timer = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		playing = true;
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		// Bit 0 is set when the seat is not to the right of the entry. Bit 1 is set when the
		// entry's y is at least the seat's y plus 0.3. Example: from (0, 1) to (1, 0.5) gives 0 |
		// 2 = 2.
		Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 0 : 1) | ((!(fromPosition.y < toPosition.y + 0.3f)) ? 2 : 0));
		character.Direction = sitDirection;
		animeManager.Play(CharaAnime.Sitdown2, null);
		// t / time runs from 0 towards 1, and Lerp clamps any overshoot on the last frame. The
		// position is snapped to the seat afterwards.
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit2);
		yield return null;
		SetPosition(toPosition);
		m_Decoparts.MoveDeco(false);
		m_Decoparts.MoveCharacter(character, false);
		yield return null;
		WaitForSecondWithRequestingAbort(timer);
		yield return null;
		SetLookDirection(fromPosition);
		animeManager.Play(CharaAnime.Situp2, null);
		yield return null;
		SetLookDirection(fromPosition);
		t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		// Snaps to the middle point before releasing the chairs, because the interpolation may
		// stop just short of it.
		SetPosition(middlePosition);
		m_Decoparts.MoveDeco(true);
		m_Decoparts.MoveCharacter(character, true);
		m_Decoparts.TweenKill();
		yield return null;
		playing = false;
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
