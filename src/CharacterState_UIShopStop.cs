/*
 * Shows a shop-screen character holding the looping ShopStop animation forever. The routine never
 * ends, and its traits flag it for Menu, MapView and VisiterMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_UIShopStop : CharacterStateBase
{
    public CharacterState_UIShopStop(Character chara, CharacterAnimeManager anime, object param, bool resume) :
            base(chara, anime, CharacterState.UIShopStop, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.Menu | Character.ROUTINE_TRAITS.MapView | Character.ROUTINE_TRAITS.VisiterMode;
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        PlayLoop(CharaAnime.ShopStop);
        while (true)
        {
            yield return null;
        }
    }
}
