/*
 * Seats a character on a parade train and keeps it riding until the parade finishes. The character
 * runs to the entry point and then the action point, jumps onto its seat index and is marked
 * seated. Each frame it is positioned, turned and animated from the car it rides. An abort request
 * asks the train to finish. On finish the shadow is restored and the train is told whether its use
 * flag was set.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ThemeParkParadeTrain : CharacterState_DecopartsBase
{
    private ThemeParkParadeTrain unique;
    private ParadeBase.RoutineParam routineParam;
    
    public CharacterState_Decoparts_ThemeParkParadeTrain(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ThemeParkParadeTrain)
    {
    }

    public override void OnFinished()
    {
        // The train is finished only when both the decoparts and the routine parameters exist,
        // which means DecopartsRoutine has started.
        RestoreShadow();

        if(decoparts!=null && routineParam!=null)
            ((ThemeParkParadeTrain)decoparts).Finish(routineParam.useFlag);

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if(decoparts != null)
        {
            // Moving the decoparts resets its scale and rotation.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (ParadeBase.RoutineParam)param_;

        this.unique = decoparts.GetComponent<ThemeParkParadeTrain>();
        Vector3 fromPosition = this.routineParam.entryPoint;
        Vector3 toPosition = this.routineParam.actionPoint;

        GotoRunningLinerNoNormalize(fromPosition);
        yield return null;
        
        GotoRunningLinerNoNormalize(toPosition);
        yield return null;

        // The character faces back-right if the train is turned, and straight back otherwise.
        if (unique.IsTurned()) character.Direction = Character.DIRECTION.BackRight;
        else                   character.Direction = Character.DIRECTION.Back;

        // The seat position for this index is used as the jump target, and after that it is set
        // every frame.
        Vector3 pos = unique.UpdatePosition(character.gameObject, routineParam.index);
        PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED , DEFAULT_JUMP_HEIGHT);
        yield return null;

        unique.SetSitDown(routineParam.index, true, character);

        PlayLoop(CharaAnime.Wait);
        yield return null;



        // An abort requests the finish from the train and leaves at once, without waiting for the
        // FINISH state.
        while (unique.IsState(ParadeBase.State.FINISH) == false)
        {
            if (RequestingAbort())
            {
                unique.ReqFinish();
                break;
            }

            character.transform.localPosition = unique.UpdatePosition(character.gameObject, routineParam.index);
            // When this seat has no ride or car, only the position updates and the previous
            // direction and animation are kept.
            var ride = unique.GetRideCar(this.routineParam.index);
            ParadeCarBase car = null;
            if (ride != null) car = ride.car;
            if (car != null)
            {
                character.Direction = car.GetNowDirection();

                PlayLoop(car.GetCharaAnime());
            }

            yield return null;
        }


        yield return null;
    }
}
