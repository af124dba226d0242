/*
 * Debug work state that jumps the character to the Vector3 passed as param and then calls
 * DefaultWalk.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_DebugJump : CharacterStateBase
{
	public CharacterState_DebugJump(Character chara, CharacterAnimeManager anime, System.Object param, bool resume = false) : base(chara, anime, CharacterState.DebugJump, CharacterStateType.Work)
	{}
	public override IEnumerator Routine(System.Object param, bool resumed)
	{
		Vector3 target = (Vector3)param;
		Jump (target, true, true);
		yield return null;
		character.DefaultWalk();
		yield return null;
	}
}
