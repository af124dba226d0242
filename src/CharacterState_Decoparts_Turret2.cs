/*
 * Runs the same entry jump, drum and exit jump sequence as the turret visit, for a Turret2
 * decopart with its own loop sound. It also switches the shadow: SetActiveShadow(false) before
 * each jump, and true once the character reaches the drum point and again after the exit jump.
 * OnDecopartsMoving calls RestoreShadow before Finish. defaultPosition is recorded at routine
 * start for OnFinished to walk back to, and the routine points are offsets from the decopart's
 * local position.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Turret2 : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_Turret2(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Turret2)
    {

    }

    public override void OnFinished()
    {
        GotoWalkLiner(defaultPosition);
        base.OnFinished();
    }

    /// <summary>
    /// Runs the base moving routine, clears playing and calls RestoreShadow, then calls
    /// Turret2.Finish if the decopart is still set.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        RestoreShadow();
        if (decoparts != null) { ((Turret2)decoparts).Finish(); }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        Turret2.RoutineParam routineParam = (Turret2.RoutineParam)param_;
        Turret2 turret2 = (Turret2)decoparts;
        defaultPosition = GetPosition();

        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 drumPosition = decoparts.transform.localPosition + routineParam.drumPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        playing = true;

        UpdateCharacterDivision(true);


        // The control point is the midpoint raised by twice Character.JumpVector. Jump2's elapsed
        // time over its length, clamped to [0, 1], places the character on the arc.
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + drumPosition) * 0.5f + Character.JumpVector * 2f, drumPosition);
        SetDirection(false);
        character.SetFront();
        // The shadow stays off for the whole entry jump and is switched back on at the drum point.
        animeManager.SetActiveShadow(false);
        animeManager.Play(CharaAnime.Jump1);
        while (animeManager.IsPlaying())
        {
            yield return 0;
        }

        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump2);
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t = 0;
        while (animeManager.IsPlaying())
        {
            Vector3 p = bezier.GetPointAtTime(Mathf.Clamp01(t / time));
            SetPosition(p);
            t += Time.deltaTime;
            yield return 0;
        }

        // Sets the exact curve end, since the last frame's parameter can fall short of 1.
        SetPosition(bezier.GetPointAtTime(1));

        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump3);
        while (animeManager.IsPlaying())
        {
            yield return 0;
        }
        SetDirection(false);
        character.SetFront();

        SetPosition(drumPosition);
        animeManager.SetActiveShadow(true);
        turret2.SummonVisitor(character);
        animeManager.PlayLoop(CharaAnime.Drum, false);

        EL_Singleton<SoundManager>.GetInstance().PlayLoop(SoundManager.SE.Torret2, SoundManager.ObjectManagerToSubIndex(turret2.GetComponent<ObjectManager>()));
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f);

        // Drum time is a random float between drumTimeMin and drumTimeMax, cut short if
        // RequestingAbort returns true.
        float sittime = Random.Range(routineParam.drumTimeMin, routineParam.drumTimeMax);

        float now = 0f;
        float counter = 0f;
        while (now < sittime && !RequestingAbort())
        {
            // The first frame has now = 0 and skips. TurretMove then replays each time now passes
            // 0, 1, 2 and so on, so a 2.5-second drum plays it three times.
            if (counter < now)
            {
                turret2.GetComponent<Animation>().Play("TurretMove");
                counter += 1f;
            }
            now += Time.deltaTime;
            yield return 0;
        }

        yield return null;

        turret2.LeaveVisitor();

        Bezier2 bezier2 = new Bezier2(drumPosition, (drumPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        SetDirection(true);
        character.SetBack();
        // The exit jump also runs without a shadow, which comes back only after Jump3 has
        // finished.
        animeManager.SetActiveShadow(false);
        animeManager.Play(CharaAnime.Jump1);
        while (animeManager.IsPlaying())
        {
            yield return 0;
        }

        SetDirection(true);
        character.SetBack();
        animeManager.Play(CharaAnime.Jump2);
        float time2 = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t2 = 0;
        while (animeManager.IsPlaying())
        {
            Vector3 p = bezier2.GetPointAtTime(Mathf.Clamp01(t2 / time2));
            SetPosition(p);
            t2 += Time.deltaTime;
            yield return 0;
        }

        SetPosition(exitPosition);
        animeManager.Play(CharaAnime.Jump3);
        while (animeManager.IsPlaying())
        {
            yield return 0;
        }

        yield return null;
        animeManager.SetActiveShadow(true);
        playing = false;
        if (decoparts != null) { ((Turret2)decoparts).Finish(); }
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }

    /// <summary>
    /// Stays Vector3.zero until DecopartsRoutine records the start position, so an OnFinished
    /// before that walks toward zero.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    /// <summary>
    /// Entering faces back and to the left, or back and to the right when the object has turned.
    /// Leaving faces front with the sides swapped.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned) { character.SetRight(); }
            else { character.SetLeft(); }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned) { character.SetLeft(); }
            else { character.SetRight(); }
        }
    }
}
