/*
 * Has a character walk out to a spot near a kite decoration, wait two seconds while the kite
 * appears, then hold a pose while it flies for a random time that can be aborted. The kite then
 * disappears and the character walks back to the entry point. Entry and action points are offsets
 * from the decoration's local position. Moving away plays the kite's disappear animation, and
 * finishing releases it with the stored mask.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Kite : CharacterState_DecopartsBase
{
    Kite Kite;
    Kite.RoutineParam param;
    Kite.KiteType  type;

    public CharacterState_Decoparts_Kite( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_Kite )
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // param is only set in DecopartsRoutine, so a state that finishes before the routine
        // started skips the release.
        if ( decoparts != null && param != null )
        {
            ( (Kite)decoparts ).Finish( param.useMask );
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {

        if ( decoparts != null && param != null )
        {

            ( (Kite)decoparts ).PlayDisappearAnimation();
        }
        return base.OnDecopartsMoving();

       
    }

    protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
    {
        this.Kite = decoparts.GetComponent<Kite>();
        
        param =(Kite.RoutineParam)_param;


        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 actionPoint = basePosition + param.actionPoint;
        type = param.bowlType;

        character.SetFront();
        SetDirection(false);

        GotoWalkLinerNoNormalize(actionPoint);
       
        yield return null;

        Kite.PlayAppearAnimation();
        character.SetFront();
        SetDirection(true);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(2f);
        Kite.PlayFlyingAnimation();

        animeManager.PlayLoop(CharaAnime.FishingSuccessWait);

        // Random time between the min and max action times; an abort ends it early, and the kite
        // still disappears before the walk back.
        WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));

        yield return null;

        Kite.PlayDisappearAnimation();

        base.GotoWalkLiner(entryPoint);

        yield return null;

    }


}    
