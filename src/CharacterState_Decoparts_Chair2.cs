/*
 * Runs a character onto a Chair2 decoration. For the IN action it runs in from the entry point
 * through path[0] and path[1], and faces the seat by the chair's turned state. It sits while
 * moving to path[2] and stays a random time between timeMin and timeMax. It then stands back to
 * path[1] and runs to path[0]. OnFinished passes useFlag, the character and the index to the
 * chair's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Chair2 : CharacterState_DecopartsBase{
    public CharacterState_Decoparts_Chair2( Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base( chara, anime, CharacterState.Decoparts_Chair2 ) {
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // CharacterState
    public override void OnFinished() {
        RestoreShadow();
        // Finish is skipped when the routine never stored its parameters.
        if (decoparts != null && routineParam != null)
            ((Chair2)decoparts).Finish( routineParam.useFlag, character, routineParam.index);
        base.OnFinished();
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // Overrides
    protected override IEnumerator OnDecopartsMoving() {
        RestoreShadow();
        // Resets the decoration's local scale and rotation before the base handling runs.
        if (decoparts != null) {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.identity;
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    // My
    private Chair2 m_Decoparts;
    private Chair2.RoutineParam routineParam;
    private Chair2.RouteParam routeParam;
    private Chair2.ActionType actionType = Chair2.ActionType.NUM;

    protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
        routineParam = (Chair2.RoutineParam)param_;
        m_Decoparts = decoparts.GetComponent<Chair2>();

        // Only IN has a routine; any other action type ends immediately.
        var actionType = routineParam.actionType;
        switch(actionType){
        case Chair2.ActionType.IN:
            RunAsyncAndBlockedResume( InRoutine(routineParam, resumed) );
            yield return null;
            break;
        }
    }

    private IEnumerator InRoutine( Chair2.RoutineParam param, bool resumed ){
        GotoRunningLiner( param.entryPoint, true, true );
        yield return null;
        GotoRunningLinerNoNormalize( TransformPoint( param.param.path[0]), true );
        yield return null;
        GotoRunningLinerNoNormalize( TransformPoint( param.param.path[1]), true );
        yield return null;
        // Faces left on an unturned chair and right on a turned one.
        if( m_Decoparts.IsTurned() == false ){
            character.Direction = Character.DIRECTION.Left;
        } else {
            character.Direction = Character.DIRECTION.Right;
        }
        // The shadow is hidden before each sitting step and restored only after standing up.
        HideShadow();
        PlayAnimeAndMoveAsync( CharaAnime.Sit, TransformPoint(param.param.path[2]), 0.5F);
        yield return null;
        HideShadow();
        animeManager.PlayLoop( CharaAnime.Sit );
        yield return null;
        // Counts the stay down by frame time. For example, timeMin 3 and timeMax 5 drawing 4 keeps
        // the character seated about 4 seconds, with no abort check.
        float time = Random.Range( param.timeMin, param.timeMax );
        while(time > 0){
            time -= Time.deltaTime;
            yield return null;
        }
        HideShadow();
        PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint(param.param.path[1]), 0.5F);
        yield return null;
        RestoreShadow();
        GotoRunningLinerNoNormalize( TransformPoint( param.param.path[0]), true );
        yield return null;
    }
}
