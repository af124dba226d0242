/*
 * Seats a character on a Moon16 ornament. It walks to the entry point, jumps to just above the
 * seat, settles onto sitPoint and eats for a while, then rises and jumps back to the entry point.
 * The ornament's flag is true from before the jump up until just before the jump back. OnFinished
 * returns the slot with the use flag and index.
 */
using System.Collections;
using UnityEngine;
using ex2D;

public class CharacterState_Decoparts_Moon16Ornament
	: CharacterState_DecopartsBase
{
	private Moon16Ornament			m_Decoparts;
	private Moon16Ornament.RoutineParam		routineParam;

	//------------------------------
	public CharacterState_Decoparts_Moon16Ornament(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Moon16Ornament)
	{

	}

	//------------------------------
	public override void OnFinished()
	{
		RestoreShadow();
		// Skipped when DecopartsRoutine never stored its parameter; the shadow is restored either
		// way.
		if (decoparts != null && routineParam != null)
		{
			((Moon16Ornament)decoparts).Finish ( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}

	//------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// 移動中っていうかデコパーツ出て行こうとしてるんだけどね
		RestoreShadow();
		if (decoparts != null)
		{
			(decoparts).transform.localScale = Vector3.one;
			(decoparts).transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	//------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Moon16Ornament.RoutineParam)param_;
		m_Decoparts = (decoparts).GetComponent<Moon16Ornament>();

		// イスの上に向かって難破状態で歩行
		GotoRunningLinerNoNormalize(routineParam.entryPoint, false);
		yield return null;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;
		m_Decoparts.SetFlag(true);
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		HideShadow();
		// Lands half a unit above the seat; PlayAnimeAndMoveAsync then lowers the character onto
		// sitPoint while Sit plays.
		PlayJumpMotionAsync(routineParam.sitPoint + (Vector3.up * 0.5f),
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, routineParam.sitPoint, -1);
		yield return null;
		// ここでカリカリ食う時間
		var time = Random.Range(5.0f, 10.0f);
		PlayLoop(CharaAnime.EatMiddle);
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// 座り終わり直後に飛ばないように
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, routineParam.sitPoint + (Vector3.up * 0.5f), -1);
		yield return null;

		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Wait);
		yield return null;
		WaitForSecond(1f);
		yield return null;	
		m_Decoparts.SetFlag(false);
		PlayJumpMotionAsync(routineParam.entryPoint,
			DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

}
