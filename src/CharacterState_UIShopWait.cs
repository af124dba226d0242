/*
 * Shows a shop-screen character looping the Wait animation forever. The routine never ends, and
 * its traits flag it for Menu, MapView and VisiterMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_UIShopWait : CharacterStateBase
{
    public CharacterState_UIShopWait(Character chara, CharacterAnimeManager anime, object param, bool resume) :
            base(chara, anime, CharacterState.UIShopWait, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.Menu | Character.ROUTINE_TRAITS.MapView | Character.ROUTINE_TRAITS.VisiterMode;
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        PlayLoop(CharaAnime.Wait);

        while (true)
        {
            yield return null;
        }
    }
}
