/*
 * Plays a turret decopart visit: the character jumps from an entry point onto the drum point,
 * drums for a random time while the turret animates, then jumps to an exit point and walks on.
 * DecopartsRoutine stores the starting position in defaultPosition, and OnFinished walks the
 * character back there. The three routine points are offsets added to the decopart's local
 * position. Each jump plays Jump1, Jump2 and Jump3 in turn, moving along a quadratic Bezier only
 * during Jump2. Turret.Finish is called at the end of the routine and from OnDecopartsMoving.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Turret : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_Turret(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Turret)
    {

    }

    public override void OnFinished()
    {
        GotoWalkLiner(defaultPosition);
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        if (decoparts != null) { ((Turret)decoparts).Finish(); }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        Turret.RoutineParam routineParam = (Turret.RoutineParam)param_;
        Turret turret = (Turret)decoparts;
        defaultPosition = GetPosition();

        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 drumPosition = decoparts.transform.localPosition + routineParam.drumPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        playing = true;

        UpdateCharacterDivision(true);


        // The control point is the midpoint raised by twice Character.JumpVector, so the arc peaks
        // above the straight line. Jump2's elapsed time divided by its length, clamped to [0, 1],
        // is the curve parameter.
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + drumPosition) * 0.5f + Character.JumpVector * 2f, drumPosition);
        SetDirection(false);
        character.SetFront();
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
        turret.SummonVisitor(character);
        animeManager.PlayLoop(CharaAnime.Drum, false);
        EL_Singleton<SoundManager>.GetInstance().PlayLoop(SoundManager.SE.Drum, SoundManager.ObjectManagerToSubIndex(turret.GetComponent<ObjectManager>()));
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f);

        // Float Random.Range picks a drum time between drumTimeMin and drumTimeMax;
        // RequestingAbort can end the wait early.
        float sittime = Random.Range(routineParam.drumTimeMin, routineParam.drumTimeMax);

        float now = 0f;
        float counter = 0f;
        while (now < sittime && !RequestingAbort())
        {
            // On the first frame now is 0, so nothing plays. After that, TurretMove replays each
            // time now passes counter (0, 1, 2 and so on), so a 2.5-second sit plays it three
            // times.
            if (counter < now)
            {
                turret.GetComponent<Animation>().Play("TurretMove");
                counter += 1f;
            }
            now += Time.deltaTime;
            yield return 0;
        }

        yield return null;

        turret.LeaveVisitor();

        // The return jump faces back and mirrors the entry jump, from the drum point to the exit
        // point.
        Bezier2 bezier2 = new Bezier2(drumPosition, (drumPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        SetDirection(true);
        character.SetBack();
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

        playing = false;
        if (decoparts != null) { ((Turret)decoparts).Finish(); }
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }

    /// <summary>
    /// Stays Vector3.zero until DecopartsRoutine captures the start position, so an OnFinished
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
