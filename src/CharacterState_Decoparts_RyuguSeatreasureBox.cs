/*
 * Drives a character through the treasure-box decoration: it runs to the box's entry point, turns
 * toward it, waits, has the box open and play its effect, reacts with a surprise, then idles. Each
 * step is queued and followed by a frame yield. OnFinished passes the stored parameters back to
 * the box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_RyuguSeatreasureBox : CharacterState_DecopartsBase
{
	private RyuguSeatreasureBox m_Decoparts;

	private RyuguSeatreasureBox.RoutineParam routineParam;

	public CharacterState_Decoparts_RyuguSeatreasureBox(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RyuguSeatreasureBox)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is set only once DecopartsRoutine starts, so a state finished before then
		// skips the box's Finish call.
		if (decoparts != null && routineParam != null)
		{
			((RyuguSeatreasureBox)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (RyuguSeatreasureBox.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<RyuguSeatreasureBox>();
		GotoRunningLinerNoNormalize(routineParam.entryPoint, false, 1f, false);
		yield return null;
		// A turned decoration gets Back and an unturned one BackRight, so the character ends up
		// facing the box either way.
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(1f);
		yield return null;
		m_Decoparts.PlayOpen();
		WaitForSecond(0.4f);
		yield return null;
		m_Decoparts.PlayEffect();
		WaitForSecond(0.1f);
		yield return null;
		PlayAnimeAsync(CharaAnime.Surprise, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(2f);
		yield return null;
	}
}
