/*
 * Runs a character through one of two jobs at a toy workshop. The character runs to the entry
 * point, then works the lever for WORK1 or paints presents for WORK2, then runs back to the entry
 * point; any other action type goes straight back. Both jobs run to path[0], jump to path[1], act
 * while polling the workshop each frame, and jump back to path[0]. The lever job switches the
 * lever flag and belt on and off around its loop, while the present job only watches them.
 * OnFinished hands useFlag, the character and the slot index to the workshop's Finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

/// <summary>
/// キャラクターがにゃんこ動物おもちゃ工場を動かすためのキャラステート
/// </summary>
public class CharacterState_Decoparts_ToyWorkShop : CharacterState_DecopartsBase
{
    #region Member Variables
    
    private ToyWorkShop m_Decoparts;
    private ToyWorkShop.RoutineParam routineParam;
    private ToyWorkShop.RouteParam routeParam;
    private ToyWorkShop.ActionType actionType = ToyWorkShop.ActionType.NUM;

    #endregion // Member Variables


    #region Public Methods

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    public CharacterState_Decoparts_ToyWorkShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyWorkShop)
    {
    }

    /// <summary>
    /// routineParam is null if the routine never ran, and Finish is skipped then.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            ((ToyWorkShop)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

    /// <summary>
    /// Resets the decoration's scale and rotation before the base move handling runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// <summary>
    /// デコパーツの動作ループ
    /// </summary>
    /// <param name="param"></param>
    /// <param name="resumed"></param>
    /// <returns></returns>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (ToyWorkShop.RoutineParam)param_;

        m_Decoparts = decoparts.GetComponent<ToyWorkShop>();

        GotoRunningLiner(routineParam.entryPoint, true, true);
        yield return null;

        switch (routineParam.actionType)
        {
            case ToyWorkShop.ActionType.WORK1:
                RunAsyncAndBlockedResume(LeverRoutine(routineParam, resumed));
                yield return null;
                break;

            case ToyWorkShop.ActionType.WORK2:
                RunAsyncAndBlockedResume(PresentRoutine(routineParam, resumed));
                yield return null;
                break;
        }

        // Returns to the same entry point it arrived at, including after a lever job that gave up.
        GotoRunningLiner(routineParam.entryPoint, true, true);
        yield return null;
    }

    #endregion // Public Methods

    #region Private Methods

    private IEnumerator LeverRoutine(ToyWorkShop.RoutineParam param, bool resumed)
    {
        // Path points are local to the decoration and are converted with TransformPoint before
        // use.
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true, 1f, false);
        yield return null;

        if (m_Decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }

        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, 0.1f, null);
        yield return null;

        if(m_Decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Right;
        }

        else
        {
            character.Direction = Character.DIRECTION.Left;
        }

        PlayLoop(CharaAnime.Wait);
        yield return null;

        // Waits up to 10 seconds for slot 1 to become active. If it does not, the character plays
        // a heartbroken reaction and jumps back. yield break ends only this job, so
        // DecopartsRoutine continues.
        float time = 0f;

        while(true)
        {
            time += Time.deltaTime;

            if(time >= 10f)
            {
                PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                yield return null;
                PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, 0.1f, null);
                yield return null;
                yield break;       
            }

            if(m_Decoparts.IsActive(1))
            {
                break;
            }

            yield return null;
        }

        m_Decoparts.PlayBGM();

        // The lever flag and belt are switched on for the length of the work loop and off, in
        // reverse order, after it.
        m_Decoparts.SetLeverFlag(true);
        m_Decoparts.BeltActive(true);

        bool isAction = false;

        // The loop ends once the lever flag is off and no present box is active. While a WORK1 box
        // is present the front animation plays each pass. isAction makes the return to Wait happen
        // once, not on every idle frame.
        while (true)
        {
            if(!m_Decoparts.CheckLeverFlag() && !m_Decoparts.IsActivePresentBox())
            {
                break;
            }
            
            else if(m_Decoparts.IsWork1PresentBox())
            {
                isAction = true;
                PlayAnimeAsync(CharaAnime.ToyWorkShopFront);
                yield return null;
            }

            else
            {
                if (isAction)
                {
                    isAction = false;
                    PlayLoop(CharaAnime.Wait);
                }

                yield return null;
            }
        }

        m_Decoparts.BeltActive(false);
        m_Decoparts.SetLeverFlag(false);

        // Jumps back to path[0]; the same jump is used on the give-up path above.
        PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, 0.1f, null);
        yield return null;
    }

    private IEnumerator PresentRoutine(ToyWorkShop.RoutineParam param, bool resumed)
    {
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true, 1f, false);
        yield return null;

        // The facings here are swapped relative to the lever job for the same IsTurned value.
        if (m_Decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        else
        {
            character.Direction = Character.DIRECTION.Back;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, 0.1f, null);
        yield return null;

        if (m_Decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }

        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }

        PlayLoop(CharaAnime.Wait);

        bool isAction = false;

        while (true)
        {
            // The job also ends as soon as slot 0 is no longer active, before the lever and box
            // checks.
            if(!m_Decoparts.IsActive(0))
            {
                break;
            }

            if (!m_Decoparts.CheckLeverFlag() && !m_Decoparts.IsActivePresentBox())
            {
                break;
            }

            else if(m_Decoparts.IsWork2PresentBox())
            {
                isAction = true;
                PlayAnimeAsync(CharaAnime.PaintNonBlush);
                yield return null;
            }

            else
            {
                if (isAction)
                {
                    isAction = false;
                    PlayLoop(CharaAnime.Wait);
                }

                yield return null;
            }
        }

        // Turns sideways before jumping back to path[0].
        if (m_Decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }

        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, 0.1f, null);
        yield return null;
    }
    #endregion // Private Methods
}
