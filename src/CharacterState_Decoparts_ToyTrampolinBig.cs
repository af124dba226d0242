/*
 * Moves a character onto a big toy trampoline and bounces it along a route. It runs in through the
 * entry, turn and middle points, waits until the trampoline reports ready, jumps on, follows the
 * route, jumps off, runs back out and may play a random reaction. Each route step runs a Bezier
 * arc (_Jump with two points), then a spring simulation (_Jump with a ground target) that squashes
 * the step's ground object. The two share the character and shadow transforms, the shadow offsets,
 * positionY, velocity and basePosition. m_Param is shared with the trampoline: action, cState and
 * jumping are written here while the route runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

/// <summary>
/// キャラクターがおもちゃのトランポリン(大)を飛ぶためのキャラステート
/// </summary>
public class CharacterState_Decoparts_ToyTrampolinBig : CharacterState_DecopartsBase
{
    #region Member Variables

    private ToyTrampolinBig.RoutineParam m_Param;
    private ToyTrampolinBig m_Decoparts;

    /// <summary>
    /// Both are looked up at the start of _InnerRoute and stay null before that; both _Jump
    /// variants use them.
    /// </summary>
    private Transform charaTransform;
    private Transform shadow;

    /// <summary>
    /// The shadow's rest offset from the character: the arc restores it after each step, and the
    /// spring subtracts the vertical offset from it.
    /// </summary>
    private Vector3 shadowLocalPosition;
    private Vector3 shadowBeginPositon;
    private Vector3 shadowEndPosition;

    /// <summary>
    /// Vertical spring state in units along Character.JumpVector; positionY &gt; 0 is above the
    /// surface. Both carry over from one route step to the next.
    /// </summary>
    private float velocity;
    private float positionY;

    /// <summary>
    /// Recorded at the start of DecopartsRoutine; OnDecopartsMoving snaps the character back to it.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;
    private Vector3 jumpPosition = Vector3.zero;
    private Vector3 beginPosition = Vector3.zero;
    /// <summary>
    /// Ground point for the current route step, set per step in _InnerRoute; the spring offset is
    /// added to it.
    /// </summary>
    private Vector3 basePosition = Vector3.zero;
    #endregion // Member Variables


    #region Public Methods

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    public CharacterState_Decoparts_ToyTrampolinBig(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyTrampolinBig)
    {
    }

    /// <summary>
    /// m_Param is null if the routine never ran, so Finish and ResetScale are skipped in that case.
    /// </summary>
    public override void OnFinished()
    {
        RestoreShadow();

        base.OnFinished();
        animeManager.SetActiveShadow(true);

        if (decoparts != null && m_Param != null)
        {
            ((ToyTrampolinBig)decoparts).Finish(m_Param.index);
            ((ToyTrampolinBig)decoparts).ResetScale();
        }
    }

    /// <summary>
    /// Puts the character back at its start, resets the decoration's scale and rotation, and stops
    /// its play with KillPlay before the base move handling runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        SetPosition(defaultPosition);
        animeManager.SetActiveShadow(true);

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            ((ToyTrampolinBig)decoparts).KillPlay();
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
        m_Param = (ToyTrampolinBig.RoutineParam)param_;

        m_Decoparts = (ToyTrampolinBig)decoparts;

        defaultPosition = GetPosition();

        // The four waypoints are offsets from the decoration; the same list is walked in reverse
        // on the way out.
        Vector3 entryPosition = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 turnPosition = decoparts.transform.localPosition + m_Param.turnPoint;
        Vector3 actionPosition = decoparts.transform.localPosition + m_Param.actionPoint;
        Vector3 middlePosition = decoparts.transform.localPosition + m_Param.middlePoint;

        GotoRunningLiner(entryPosition, false, true);
        yield return null;

        SetLookDirection(turnPosition);

        GotoRunningLiner(turnPosition, false, true);
        yield return null;

        SetLookDirection(middlePosition);

        GotoRunningLiner(middlePosition, false, true);
        yield return null;

        // Hands this slot's route to the trampoline before the character announces JUMPSTART.
        m_Decoparts.SetCurrentLastRoute(m_Param, m_Param.index);

        // Waits, playing a glad loop facing front, until the trampoline's GetStateCount returns
        // true.
        m_Param.action = true;
        m_Param.cState = ToyTrampolinBig.ActionState.JUMPSTART;

        while (!m_Decoparts.GetStateCount())
        {
            animeManager.PlayLoop(CharaAnime.GladMute, false);
            UpdateCharacterDivision(false);
            yield return null;
        }

        SetLookDirection(actionPosition);

        // Jumps onto the trampoline with the default jump and hides the shadow for the bounce.
        PlayJumpMotionAsync(actionPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        animeManager.SetActiveShadow(false);
        yield return null;

        m_Decoparts.Playing = true;

        playing = true;

        jumpPosition = basePosition + m_Param.jumpPoint;

        // Runs the whole bounce route; playing is true only while it runs.
        RunAsyncAndBlockedResume(_InnerRoute(m_Decoparts, m_Param.route, false));
        yield return null;

        playing = false;
        
        yield return null;

        // The surface scale is reset and action cleared before the character jumps back down to
        // the middle point.
        m_Decoparts.ResetScale();

        m_Param.action = false;

        SetLookDirection(middlePosition);

        PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds (0.5f);

        SetLookDirection(turnPosition);

        GotoRunningLiner(turnPosition, false, true);
        yield return null;

        SetLookDirection(entryPosition);

        GotoRunningLiner(entryPosition, false, true);
        yield return null;

        // The integer Range gives 0 to 3; case 3 has no branch, so one result in four plays no
        // reaction.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
                break;
        }

        // END tells the trampoline this character's turn is over.
        m_Param.cState = ToyTrampolinBig.ActionState.END;

        yield return null;
    }

    /// <summary>
    /// With reverse set, Array.Reverse flips the passed array in place, so the route stored in
    /// m_Param would change as well.
    /// </summary>
    protected IEnumerator _InnerRoute(ToyTrampolinBig decoparts, ToyTrampolinBig.ActionRoute[] route, bool reverse = false)
    {
        if(reverse)
        {
            Array.Reverse(route);
        }

        // Starts Jump1 only if no jump is already under way.
        if(!m_Param.jumping)
        {
            m_Param.jumping = true;
            animeManager.PlayLoop(CharaAnime.Jump1, false);
        }

        charaTransform = character.transform;
        // Requires a child named "Shadow" on the character; its offset is kept so it can be moved
        // during jumps and put back.
        shadow = character.transform.Find("Shadow");
        shadowLocalPosition = shadow.localPosition;
        animeManager.SetActiveShadow(false);

        // For each point, the facing is taken from the current position to the target. GLAD and
        // TURN steps first play a reaction and snap z to the target's z. Then Jump1, Jump2, the
        // arc and the spring bounce run in that order.
        for (int i = 0; i < route.Length; i++)
        {
            ToyTrampolinBig.ActionRoute routes = route[i];

            Vector3 fromPosition = GetPosition();
            Vector3 toPosition = routes.point;
            // The spring offsets for this step are measured from where the character stands when
            // the step begins.
            basePosition = GetPosition();

            character.Direction = _GetDirection(fromPosition, toPosition);

            if (routes.type == ToyTrampolinBig.ActionType.GLAD)
            {
                m_Param.jumping = false;
                PlayAnimeAsync(CharaAnime.GladMute, 2);

                Vector3 tempPosition = fromPosition;
                tempPosition.z = toPosition.z;

                SetPosition(tempPosition);
                yield return null;
            }

            else if (routes.type == ToyTrampolinBig.ActionType.TURN)
            {
                m_Param.jumping = false;
                PlayAnimeAsync(CharaAnime.Turn, 2);

                Vector3 tempPosition = fromPosition;
                tempPosition.z = toPosition.z;

                SetPosition(tempPosition);
                yield return null;
            }

            m_Param.jumping = true;

            animeManager.PlayLoop(CharaAnime.Jump1, false);
            yield return null;
            animeManager.PlayLoop(CharaAnime.Jump2);
            yield return null;

            if (m_Param.jumping)
            {
                // The arc to the point is started first, then the spring bounce on the step's
                // ground object from the same points.
                RunAsyncAndBlockedResume(_Jump(fromPosition, toPosition));
                RunAsyncAndBlockedResume(_Jump(routes.groundTarget, fromPosition, toPosition));

                yield return null;
            }

            // A step marked end plays the Jump3 landing loop.
            if (routes.end)
            {
                m_Param.jumping = false;
                animeManager.PlayLoop(CharaAnime.Jump3, false);
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// The shadow starts at the character's world position plus its rest offset. The end point adds
    /// the local-space move to the target; e.g. local (0,0,0) to target (2,1,0) shifts the end by
    /// (2,1,0).
    /// </summary>
    private void _ResetShadowParam(Vector3 target)
    {
        shadowBeginPositon = character.transform.position + shadowLocalPosition;
        shadowEndPosition = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
    }

    /// <summary>
    /// The arc lasts one Jump2 clip. The Bezier control point is the midpoint raised by JumpVector
    /// times JumpHeight, while the shadow moves in a straight line. The final snap to target covers
    /// the last partial frame, which the loop can stop short of.
    /// </summary>
    private IEnumerator _Jump(Vector3 from, Vector3 target)
    {
        _ResetShadowParam(target);

        animeManager.PlayLoop(CharaAnime.Jump2);
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

        Bezier2 bezier = new Bezier2((from), ((from + target) * 0.5f + Character.JumpVector * character.JumpHeight), (target));

        for (float t = 0; t <= time; t += Time.deltaTime)
        {
            float weight = Mathf.Clamp01(t / time);
            Vector3 pos = bezier.GetPointAtTime(weight);
            charaTransform.localPosition = pos;
            shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, weight);
            yield return null;
        }

        shadow.localPosition = shadowLocalPosition;

        Vector3 point = (target);
        point.z = from.z;

        charaTransform.localPosition = (target);
    }

    /// <summary>
    /// Integrates positionY over 16 equal substeps of the frame time read once at entry; at 60 fps
    /// each substep is about 0.00104 s. Above the surface, param1 alone drives velocity. Below it
    /// while velocity &lt;= 0, param1 plus positionY times param2 drives it. Below it while rising,
    /// param3 drives it. param2 and param3 are varied by plus or minus 10 percent per call.
    /// </summary>
    protected IEnumerator _Jump(GameObject groundTarget, Vector3 fromPosition, Vector3 toPosition)
    {
        bool quit1 = false;
        bool quit2 = false;
        
        float param2 = m_Decoparts.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
        float param3 = m_Decoparts.param3 * UnityEngine.Random.Range(0.9f, 1.1f);

        var dt = Time.deltaTime;

        while(true)
        {
            var partition = 16;
            var m = dt / partition;

            for (int i = 0; i < partition; ++i)
            {                
                // quit1 records that the character has been above the surface. quit2 records that
                // it then rose from below. The coroutine ends on the first substep above the
                // surface after both are set.
                if(positionY > 0f)
                {
                    velocity += m_Decoparts.param1 * m;
                    quit1 = true;

                    if(quit2)
                    {
                        yield break;
                    }
                }

                else if(velocity <= 0f)
                {
                    velocity += (m_Decoparts.param1 + positionY * param2) * m;
                }

                else
                {
                    velocity += param3 * m;

                    if(quit1)
                    {
                        quit2 = true;
                    }
                }

                positionY += velocity * m;
            }

            Vector3 jump = Character.JumpVector;

            if(groundTarget != null)
            {
                if (positionY > 0f)
                {
                    groundTarget.transform.localScale = Vector3.one;
                }

                else
                {
                    // Squash ratio is positionY / param4, capped at param5; e.g. positionY = -0.2,
                    // param4 = -1, param5 = 0.5 gives r = 0.2 and a y scale of 0.8.
                    var r = Mathf.Min((positionY / m_Decoparts.param4), m_Decoparts.param5);
                    groundTarget.transform.localScale = new Vector3(1 - r * m_Decoparts.param6, 1 - r, 1);
                    // With z zeroed, the shadow's z offset is left unchanged while the character
                    // is in the surface.
                    jump.z = 0f;
                }
            }

            // Position is basePosition plus JumpVector times positionY, with z forced to the
            // target's. The shadow is moved by the opposite offset so it stays on the ground.
            Vector3 pos = jump * positionY;
            Vector3 apply = pos + basePosition;
            apply.z = toPosition.z;

            SetPosition(apply);

            shadow.localPosition = shadowLocalPosition - (pos);
            yield return null;
        }
    }

    #endregion // Public Methods

    #region Private Methods

    /// <summary>
    /// キャラクターの座標を置き換える
    /// </summary>
    /// <param name="IsEnteringRoom"></param>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // False, the only value used here, puts the character at the front, on the right if
        // objManager.HasTurned and otherwise on the left; the sides are the reverse of the piano
        // state's version.
        if (IsEnteringRoom)
        {
            character.SetBack();

            if (objManager.HasTurned)
            {
                character.SetLeft();
            }

            else
            {
                character.SetRight();
            }
        }

        else
        {
            character.SetFront();

            if (objManager.HasTurned)
            {
                character.SetRight();
            }

            else
            {
                character.SetLeft();
            }
        }
    }

    private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
    {
        // Bit 1 is set when moving right and bit 2 when the target is no more than 0.3 below or is
        // above; e.g. from (0,1) to (1,0.8) gives 1 | 2 = 3.
        Character.DIRECTION direction = (Character.DIRECTION)((from.x < to.x ? 1 : 0) | (from.y < to.y + 0.3f ? 2 : 0));
        return direction;
    }

    #endregion Private Methods
}
