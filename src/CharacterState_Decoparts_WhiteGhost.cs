/*
 * Plays a startled reaction beside a WhiteGhost deco part: an optional pause facing its center, a
 * shudder, a flight away from it, then an optional FarmCare animation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WhiteGhost : CharacterState_DecopartsBase
{
    private WhiteGhost.RoutineParam routineParam;

    public CharacterState_Decoparts_WhiteGhost(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_WhiteGhost) { }
    
    public override void OnFinished()
    {
        base.OnFinished();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Random.Range(0, 100) returns 0 to 99, so the pause happens 70 times in 100.
        if (Random.Range(0, 100) < 70)
        {
            animeManager.PlayLoop(CharaAnime.Wait, false);
            SetLookDirection(decoparts.GetCenter());

            WaitForSecond(0.5f);
            yield return null;
        }
        
        Shudder(1.6f, 0.07f, 0.08f);
        yield return null;

        Escape(decoparts.GetCenter(), 3);
        yield return null;

        // 30 of the 100 possible values pass, giving the FarmCare animation a 30% chance.
        if (Random.Range(0, 100) < 30)
        {
            PlayAnimeAsync(CharaAnime.FarmCare, false);
            yield return null;
        }
    }
}
