/*
 * A free-type state whose routine waits one frame and then ends. It sets no traits and registers
 * no interrupts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_WaitShop : CharacterStateBase
{
    public CharacterState_WaitShop(Character chara, CharacterAnimeManager anime, object param, bool resume) :
            base(chara, anime, CharacterState.WaitShop, CharacterStateType.Free)
    {
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        yield return null;
    }
}
