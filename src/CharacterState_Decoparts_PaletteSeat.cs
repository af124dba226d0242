/*
 * Runs a character through a palette seat decoration: it walks in by the entry and middle points,
 * slides into the seat, sits for a random time and stands up. Depending on the use flag, it may
 * then tumble or pass the centre point. It leaves either by jumping to the exit or by a slip that
 * paints the seat through SetPaint before walking out. SlipMotion rotates and moves the character
 * transform directly, so OnFinished and OnDecopartsMoving reset rotation and shadow; the moving
 * path also resets the decoration's scale and rotation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PaletteSeat : CharacterState_DecopartsBase
{
    //------------------------------------------------
    // routine

    PaletteSeat paletteSeat;   // 親ステートの現在のPaletteSeat
    PaletteSeat.RoutineParam routineParam;

    public CharacterState_Decoparts_PaletteSeat(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PaletteSeat)
    {
    }

    public override void OnFinished()
    {
        // Undoes what SlipMotion may have left, restoring the shadow and zero rotation before the
        // base cleanup.
        RestoreShadow();
        if (character != null)
        {
            character.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        base.OnFinished();

        if (decoparts != null)
        {
            if (routineParam != null)
            {
                (decoparts as PaletteSeat).Finish(routineParam.useFlag);
            }
            animeManager.SetActiveShadow(true);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (character != null)
        {
            character.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        animeManager.SetActiveShadow(true);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        routineParam = (PaletteSeat.RoutineParam)_param;
        paletteSeat = (PaletteSeat)decoparts;

        Vector3 entryPosition = routineParam.entryPoint;
        Vector3 sitPosition = routineParam.actionPoint;
        Vector3 middlePosition = routineParam.middlePoint;
        Vector3 centerPosition = routineParam.centerPoint;
        Vector3 tumblePosition = routineParam.tumblePoint;
        Vector3 slipPosition = routineParam.slipPoint;
        Vector3 exitPosition = routineParam.exitPoint;


        playing = true;

        KeepGotoNoNormalize(entryPosition);
        yield return null;
        KeepGotoNoNormalize(middlePosition);
        yield return null;
        Character.DIRECTION sitDirection = entryPosition.x < sitPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        character.Direction = sitDirection;

        animeManager.Play(CharaAnime.Sitdown);
        // The sit slide lasts a fixed 0.4 seconds, and Lerp's clamped factor keeps it between the
        // middle point and the seat.
        for (float Maxtime = 0.4f, t = 0; t < Maxtime; t += Time.deltaTime)
        {
            SetPosition(Vector3.Lerp(middlePosition, sitPosition, t / Maxtime));
            yield return null;
        }
        animeManager.PlayLoop(CharaAnime.Sit, false);

        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;

        animeManager.Play(CharaAnime.Situp);
        // Waits out the full Situp clip length frame by frame. Unlike the Glad wait below, this
        // wait does not check for abort requests.
        for (float time = 0.0f; time < animeManager.GetAnimeLength(CharaAnime.Situp); time += Time.deltaTime)
        {
            yield return null;
        }

        if (routineParam.useFlag != 1) // 残ってる色
        {
            // Integer Random.Range(0, 99) returns 0 to 98, so the tumble branch runs 50 times in
            // 99.
            if (UnityEngine.Random.Range(0, 99) < 50)
            {
                KeepGotoNoNormalize(tumblePosition);
                yield return null;
                animeManager.Play(CharaAnime.Tumble);
                for (float time = 0.0f; time < animeManager.GetAnimeLength(CharaAnime.Tumble); time += Time.deltaTime)
                {
                    yield return null;
                }
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            else
            {
                KeepGotoNoNormalize(centerPosition);
                yield return null;
            }
        }
        // The jump exit happens with a 10 in 100 chance, or whenever more than two colours are
        // mixed; otherwise the slip path runs.
        if (UnityEngine.Random.Range(0, 100) < 10 || 2 < paletteSeat.GetMixedColorCount())
        {
            SetLookDirection(exitPosition);
            PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
            yield return null;
            GladOrFarmCare();
            yield return null;
            playing = false;
        }
        else
        {
            KeepGotoNoNormalize(slipPosition);
            yield return null;

            animeManager.SetActiveShadow(false);
            // index is the base-2 log of the flag, rounded down: flag 1 gives 0, flag 4 gives 2,
            // and flag 8 gives 3.
            int index = Mathf.FloorToInt(Mathf.Log(routineParam.useFlag, 2));
            RunAsyncAndBlockedResume(SlipMotion(index));
            yield return null;
            animeManager.SetActiveShadow(true);

            animeManager.Play(CharaAnime.Glad);
            for (float t = 0.0f; t < animeManager.GetAnimeLength(CharaAnime.Glad); t += Time.deltaTime)
            {
                if (RequestingAbort())
                {
                    break;
                }
                yield return null;
            }
            playing = false;
            KeepGotoNoNormalize(exitPosition);
            yield return null;
        }
    }

    IEnumerator SlipMotion(int index)
    {
        // The start pose is saved so the transform can be put back at the end.
        Vector3 BaseRotation = character.transform.rotation.eulerAngles;
        Vector3 BasePosition = character.transform.position;
        character.Direction = Character.DIRECTION.Left;

        float SlipAngle = 15;

        animeManager.PlayLoop(CharaAnime.Sit, false);

        float timeMax = 0.3f;
        // First 0.3 seconds: tilt, shift 0.5 to the left and sink by up to 0.5 along y.
        for (float t = 0; t < timeMax; t += Time.deltaTime)
        {
            character.transform.rotation = Quaternion.Euler(BaseRotation + new Vector3(0, 0, -SlipAngle + ((t / timeMax))));
            character.transform.position = BasePosition + new Vector3(-0.5f, -0.5f * t / timeMax, 0);
            yield return null;
        }

        // The paint is applied between the slide and the hop.
        paletteSeat.SetPaint(index);

        Vector3 height = Vector3.zero;
        for (float t = 0; t < timeMax; t += Time.deltaTime)
        {
            character.transform.rotation = Quaternion.Euler(BaseRotation + new Vector3(0, 0, -SlipAngle + SlipAngle + (t / timeMax)));
            // calcHeight(1, 0.3, t) rises from 0 to 0.3 at t 0.5 and falls back to 0 at t 1. The
            // character therefore hops from 0.5 below the start to 0.2 below and back.
            height.y = -0.5f + calcHeight(1f, 0.3f, Mathf.Clamp01(t / timeMax));
            character.transform.position = BasePosition + height;

            yield return null;
        }

        // A further 0.3-second pause before the transform is reset.
        for (float t = 0; t < timeMax; t += Time.deltaTime)
        {
            yield return null;
        }

        character.transform.position = BasePosition;
        character.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// Parabola through 0 at t 0 and t 1, with peak q at t 0.5: r = sqrt(q / a), x = 2rt spans 0 to
    /// 2r, and h = -a(x - r)^2 + q. Example with a 1 and q 0.3: r is about 0.548, h is 0 at both
    /// ends and 0.3 at the middle. A non-positive a or q returns 0.
    /// </summary>
    float calcHeight(float a, float q, float t)
    {
        if (a <= 0f || q <= 0f)
        {
            return 0f;
        }
        float r = Mathf.Sqrt(q / a);
        float x = 2f * r * t;
        float h = -a * Mathf.Pow(x - r, 2f) + q;
        return h;
    }

}
