/*
 * Takes a cat through one use of the rice cake grill. DecopartsRoutine stores the routine
 * parameter, fetches the RiceCakeGrill component and runs InRoutine only for the IN action.
 * InRoutine runs the cat to the entry point and along the path, then faces it to the grill. It
 * loops Smoked while the grill's fire burns and both mochi advance through three stages over 15
 * seconds, then plays GladMute2 and runs back. OnFinished passes routineParam's flag and index
 * back to the grill, so it relies on DecopartsRoutine having stored that parameter first.
 */
using System.Collections;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_RiceCakeGrill : CharacterState_DecopartsBase
{
    private RiceCakeGrill m_Decoparts;
    private RiceCakeGrill.RoutineParam routineParam;
    private RiceCakeGrill.RouteParam routeParam;
    private RiceCakeGrill.ActionType actionType = RiceCakeGrill.ActionType.NUM;

    public CharacterState_Decoparts_RiceCakeGrill(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_RiceCakeGrill)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();
        // Both references are set only once DecopartsRoutine has run, so a state that ends before
        // that skips the grill's Finish call.
        if ((decoparts != null) && (routineParam != null))
        {
            ((RiceCakeGrill) decoparts).Finish(routineParam.useFlag, this.character, routineParam.index);
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (RiceCakeGrill.RoutineParam) param_;
        this.m_Decoparts = this.decoparts.GetComponent<RiceCakeGrill>();
        RiceCakeGrill.ActionType actionType = this.routineParam.actionType;
        // Any other action type ends the routine at once without moving the cat.
        if (actionType == RiceCakeGrill.ActionType.IN)
        {
            RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed), null, null);
            yield return null;
        }
    }

    private IEnumerator InRoutine(RiceCakeGrill.RoutineParam param, bool resumed)
    {
        this.GotoRunningLinerNoNormalize(param.entryPoint, true, 1f, false);
        yield return null;
        this.GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true, 1f, false);
        yield return null;
        // Facing depends on whether the grill is turned: BackRight normally and Back when turned.
        // After grilling the two facings are swapped.
        if (!this.m_Decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Back;
        }
        base.animeManager.PlayLoop(CharaAnime.Smoked, false);
        yield return null;
        this.m_Decoparts.SetActFire(true);
        float limit = 15f;
        float time = 0f;
        // The mochi stage follows elapsed time in thirds of the 15-second limit: 3.2 s gives stage
        // 1, 7.5 s gives 2 and 12 s gives 3. Time is added before the checks, so the last frame
        // may pass 15 and still sets stage 3.
        while (time <= limit)
        {
            time += Time.deltaTime;
            if (time <= (limit / 3f))
            {
                this.m_Decoparts.SetMochi1(1);
                this.m_Decoparts.SetMochi2(1);
            }
            else if (time <= ((2f * limit) / 3f))
            {
                this.m_Decoparts.SetMochi1(2);
                this.m_Decoparts.SetMochi2(2);
            }
            else
            {
                this.m_Decoparts.SetMochi1(3);
                this.m_Decoparts.SetMochi2(3);
            }
            yield return null;
        }
        if (!this.m_Decoparts.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.BackRight;
        }
        this.PlayAnimeAsync(CharaAnime.GladMute2, 3, false);
        yield return null;
        // The cat returns to the first point of the same path it came in on.
        this.GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path[0]), true, 1f, false);
        yield return null;
    }
}
