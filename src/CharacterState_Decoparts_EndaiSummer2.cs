/*
 * The routine only yields a single frame and then completes; everything else for this state is
 * left to the base class.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_EndaiSummer2 : CharacterState_DecopartsBase {
    public	CharacterState_Decoparts_EndaiSummer2(Character chara, CharacterAnimeManager anime, object param, bool resume)
                                                                            : base( chara, anime, CharacterState.Decoparts_EndaiSummer2 ) {
    }

    protected	override	IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        yield return null;
    }
}
