/*
 * Runs a character through a timed visit to a doll-house decoration. DecopartsRoutine stores the
 * decoration and its route parameters, rolls a duration and a food variant, and starts one of five
 * action coroutines. Each action follows the same order: wait for the house animation, enter
 * through the door, switch on light and smog, perform until the time runs out or an abort is
 * requested, then wait until the house allows leaving and walk back to the entry point.
 * OnDecopartsMoving resets the house's door, props, food and window when the decoration is moved,
 * and OnFinished releases the house.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Character state bound to an Xmas2015DollHouse decoration; all per-visit state lives in the
/// fields below and is filled in by DecopartsRoutine, not by the constructor.
/// </summary>
public class CharacterState_Decoparts_Xmas2015DollHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Decoration being visited; null until DecopartsRoutine runs, which OnFinished and
    /// OnDecopartsMoving check for.
    /// </summary>
    Xmas2015DollHouse m_Decoparts;
    /// <summary>
    /// Routes, timing limits, action type and mask flag for this visit; also null until
    /// DecopartsRoutine runs.
    /// </summary>
    Xmas2015DollHouse.RoutineParam m_Param;
    /// <summary>
    /// Seconds the in-house performance lasts, rolled once per visit and shared by every action.
    /// </summary>
    float m_ActionTime;
    /// <summary>
    /// Food variant, 0 or 1, used both to show the food while eating and to hide it again on reset.
    /// </summary>
    int m_FoodId;
	
	/// <summary>
	/// The param and resume arguments are ignored here; the routine receives its parameter
	/// separately through DecopartsRoutine.
	/// </summary>
	public CharacterState_Decoparts_Xmas2015DollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Xmas2015DollHouse)
    {

    }
	
    public override void OnFinished()
    {
        base.OnFinished();
        this.RestoreShadow();

        // Both fields are needed because Finish takes the mask flag from m_Param; a state that
        // ends before its routine starts skips the call.
        if (this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        this.RestoreShadow();

        // The reset below puts the house back to its idle look so a move never leaves an open
        // door, a lit room or visible food behind.
        if (this.m_Decoparts != null)
        {
            this.m_Decoparts.transform.localScale = Vector3.one;
            this.m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            // Turning the food off reuses m_FoodId, so it hides the same variant that EAT may have
            // shown.
            this.m_Decoparts.ResetDoor();
            this.m_Decoparts.ResetPhenomObject();
            this.m_Decoparts.PlayFoodAnimation(false, this.m_FoodId);
            this.m_Decoparts.CloseWindow();
        }
		
        // The base moving routine runs only after the house has been reset.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

	/// <summary>
	/// Point the character walks back to and is snapped onto at the end of every action; zero until
	/// DecopartsRoutine copies it from the parameter.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		// Both casts throw if the base state holds a different decoration or parameter type.
		this.m_Decoparts = (Xmas2015DollHouse)decoparts;
		this.m_Param     = (Xmas2015DollHouse.RoutineParam)param_;

        this.m_EntryPos = this.m_Param.entryPoint;
        
		// Float Random.Range includes both ends, so a range of 3 to 5 can give any value from 3.0
		// to 5.0 seconds.
		this.m_ActionTime = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
        // Int Random.Range excludes the upper bound, so this yields only 0 or 1.
        this.m_FoodId = UnityEngine.Random.Range(0, 2);

        // An action type not listed here starts no coroutine, and the routine ends without moving
        // the character.
        switch (this.m_Param.actionType)
        {
            case Xmas2015DollHouse.ActionType.TREE:
				RunAsyncAndBlockedResume(this._TreeAction());
                // TREE ends the routine straight after starting its coroutine, while the other
                // cases first yield one frame.
                yield break;
            case Xmas2015DollHouse.ActionType.CALENDAR:
				RunAsyncAndBlockedResume(this._CalendarAction());
				yield return null;
				break;
            case Xmas2015DollHouse.ActionType.EAT:
				RunAsyncAndBlockedResume(this._EatAction());
				yield return null;
				break;
            case Xmas2015DollHouse.ActionType.SLEEP:
				RunAsyncAndBlockedResume(this._SleepAction());
				yield return null;
				break;
            case Xmas2015DollHouse.ActionType.FUN:
				RunAsyncAndBlockedResume(this._FunAction());
				yield return null;
				break;
        }
    }

    #region Helper Function

    /// <summary>
    /// Faces the character for walking through the door: entering shows its back, leaving shows its
    /// front, and the left or right side flips with the house's turned state so the character faces
    /// the door either way.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
			base.character.SetBack();
			
            if (this.objManager.HasTurned)
            {
				base.character.SetLeft();
            }
            else
            {
				base.character.SetRight();
            }
        }
        else
        {
			base.character.SetFront();
			
            if (this.objManager.HasTurned)
            {
				base.character.SetRight();
            }
            else
            {
				base.character.SetLeft();
            }
        }
    }

    #endregion

    #region Action defination

    /// <summary>
    /// Christmas-tree visit: after entering, each frame redraws between the Kone animation and Wait
    /// until the action time is used up.
    /// </summary>
    private IEnumerator _TreeAction()
    {
        // This is the same list or array held in m_Param, not a copy, so the Reverse call later
        // acts on the parameter's route.
        var toActionPoints = this.m_Param.actionRoute1;

        // Step 1. Enter the doll house.
        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        // Locking here and waiting for the house's current animation to finish keeps the door from
        // opening in the middle of another house animation.
        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating())
            yield return null;

        this.m_Decoparts.OpenDoor();

        // The entry path goes from the first point of actionRoute3 to thresholdPoint, and the exit
        // path uses actionRoute3[0] again.
        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_Param.thresholdPoint);
        yield return null;

        this.m_Decoparts.CloseDoor();

        // Step 2. Start action in the doll house.
        this.m_Decoparts.RequestLockAnimation(false);
        // playing stays true from here until the character has walked back to the threshold on the
        // way out.
        this.playing = true;

        this.m_Decoparts.SetLight(true);
        this.m_Decoparts.SetSmog(true);

        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        var time = 0.0f;
        var delayTime = this.m_ActionTime;

        // Abort is checked once per frame, so an abort request ends the performance on the next
        // frame but still runs the full exit sequence below.
        while (time < delayTime && !this.RequestingAbort())
        {
            // Range(0, 10) gives 0 to 9; cases 0 to 3 are 4 of 10 values, a 40% chance of Kone
            // each frame and 60% of Wait.
            switch (UnityEngine.Random.Range(0, 10))
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    PlayAnimeAsync(CharaAnime.Kone, 2);
                    break;
                default:
                    PlayAnimeAsync(CharaAnime.Wait, 3);
                    break;
            }

			// time grows only by frame time, so at 60 fps an action time of 3 seconds gives about
			// 180 frames and draws.
			time += Time.deltaTime;
            yield return null;
        }

        // Step 3. Stop action and exit the doll house.
        this.m_Decoparts.PlayPhenomAnimation();
        // Leaving starts only after the phenomenon animation has finished and the house reports
        // the room can be left.
        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating() || !this.m_Decoparts.CanExitRoom())
            yield return null;

        // The character walks the entry route backwards to reach the threshold again before the
        // door opens.
        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        this.playing = false;

        this.m_Decoparts.SetLight(false);
        this.m_Decoparts.SetSmog(false);

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_EntryPos);
        yield return null;

        // Snapping to the entry point makes sure the character ends exactly on it, whatever point
        // the last walk stopped at.
        this.SetPosition(this.m_EntryPos);
        yield return null;

        // Unlocking only after the door closes lets the house run its own animations once the
        // character is back outside.
        this.m_Decoparts.CloseDoor();
        this.m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Calendar visit: same entry and exit as the tree; the performance redraws each frame between
    /// Sing (values 0 to 2, 30%) and Wait (70%).
    /// </summary>
    private IEnumerator _CalendarAction()
    {
        var toActionPoints = this.m_Param.actionRoute1;

        // Step 1. Enter the doll house.
        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating())
            yield return null;

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_Param.thresholdPoint);
        yield return null;

        this.m_Decoparts.CloseDoor();

        // Step 2. Start action in the doll house.
        this.m_Decoparts.RequestLockAnimation(false);
        this.playing = true;

        this.m_Decoparts.SetLight(true);
        this.m_Decoparts.SetSmog(true);

        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        var time = 0.0f;
        var delayTime = this.m_ActionTime;

        while (time < delayTime && !this.RequestingAbort())
        {
            switch (UnityEngine.Random.Range(0, 10))
            {
                case 0:
                case 1:
                case 2:
                    PlayAnimeAsync(CharaAnime.Sing, 4);
                    break;
                default:
                    PlayAnimeAsync(CharaAnime.Wait, 3);
                    break;
            }

            time += Time.deltaTime;
            yield return null;
        }

        // Step 3. Stop action and exit the doll house.
        this.m_Decoparts.PlayPhenomAnimation();
        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating() || !this.m_Decoparts.CanExitRoom())
            yield return null;

        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        this.playing = false;

        this.m_Decoparts.SetLight(false);
        this.m_Decoparts.SetSmog(false);

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_EntryPos);
        yield return null;

        this.SetPosition(this.m_EntryPos);
        yield return null;

        this.m_Decoparts.CloseDoor();
        this.m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Meal visit: the character walks in, sits at actionRoute2[0], shows the rolled food while
    /// sitting, and stands back up before walking out.
    /// </summary>
    private IEnumerator _EatAction()
    {
        var toActionPoints = this.m_Param.actionRoute1;

        // Step 1. Enter the doll house.
        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating())
            yield return null;

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_Param.thresholdPoint);
        yield return null;

        this.m_Decoparts.CloseDoor();

        // Step 2. Start action in the doll house.
        this.m_Decoparts.RequestLockAnimation(false);
        this.playing = true;

        this.m_Decoparts.SetLight(true);
        this.m_Decoparts.SetSmog(true);

        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        // Step 2-1. Sit down.
        var fromPosition = GetPosition();
        // The seat is the first point of actionRoute2; the sit animation moves the character from
        // a point a quarter of the way there onto the seat.
        var toPosition = this.m_Param.actionRoute2[0];

        // Example: from (0,0,0) to a seat at (4,0,0) gives a middle point of (1,0,0).
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);

        // IsTurned adds 0 or 1 to the RIGHT value, choosing between the two facings noted here.
        var sitDirection = Character.DIRECTION.RIGHT + (this.m_Decoparts.IsTurned() ? 0 : 1); // .RIGHT:   looking back (frondside); .LEFT:    looking front (backside)
        character.Direction = sitDirection;

        animeManager.Play(CharaAnime.Sitdown);
        {
            var time = 0.0f;
            const float sitTime = 0.2f;

            // Over 0.2 seconds the character slides from the middle point onto the seat; after 0.1
            // s the t value is 0.5, so the position is halfway between them.
            while (time < sitTime)
            {
                time += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, time / sitTime));

                yield return null;
            }
        }

        // Vector3.Lerp clamps t to 1, and setting the seat position afterwards removes any gap
        // left by the last frame.
        animeManager.PlayLoop(CharaAnime.Sit);
        SetPosition(toPosition);

        // Step 2-2. Start eating.
        this.m_Decoparts.PlayFoodAnimation(true, this.m_FoodId);

        {
            var time = 0.0f;
            var delayTime = this.m_ActionTime;

            while (time < delayTime && !this.RequestingAbort())
            {
                // 30% of draws (values 0 to 2) hold Sit2 for 2 seconds, and the rest play SitShake
                // four times; both count their length toward time.
                switch (UnityEngine.Random.Range(0, 10))
                {
                    case 0:
                    case 1:
                    case 2:
                        // An abort request is seen only after this 2-second wait ends.
                        PlayLoop(CharaAnime.Sit2);
                        yield return new WaitForSeconds(2.0f);
                        time += 2.0f;
                        yield return null;
                        break;
                    default:
                        PlayAnimeAsync(CharaAnime.SitShake, 4);
                        yield return null;
                        // SitShake played four times counts as four times its clip length; for
                        // example a 0.5 s clip adds 2 seconds.
                        time += GetAnimeLength(CharaAnime.SitShake) * 4;
                        break;
                }

                // Each round also adds one frame's time, so every round uses up a bit more than
                // its animation length.
                time += Time.deltaTime;
                yield return null;
            }
        }

		// Step 3. Stop action and exit the doll house.
		this.m_Decoparts.PlayPhenomAnimation();
		this.m_Decoparts.RequestLockAnimation(true);
		
		while (this.m_Decoparts.IsAnimating() || !this.m_Decoparts.CanExitRoom())
			yield return null;
		
		// The food is hidden only once the house allows leaving, so it stays visible while the
		// exit waits.
		this.m_Decoparts.PlayFoodAnimation(false, this.m_FoodId);

		// Step 3-1. Get up.
		SetLookDirectionLR(fromPosition);

		// Standing up moves the character back from the seat to the middle point over 0.25
		// seconds, mirroring the sit-down.
		animeManager.Play(CharaAnime.Situp);
		{
			var time = 0.0f;
			var arisingTime = 0.25f;
			while(time < arisingTime) {
				time += Time.deltaTime;
				SetPosition( Vector3.Lerp(toPosition, middlePosition, time/arisingTime));
				yield return null;
			}
		}
		// The return walk starts from the middle point, not from where the character stood before
		// sitting.
		SetPosition(middlePosition);

		toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        this.playing = false;

        this.m_Decoparts.SetLight(false);
        this.m_Decoparts.SetSmog(false);

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_EntryPos);
        yield return null;

        this.SetPosition(this.m_EntryPos);
        yield return null;

        this.m_Decoparts.CloseDoor();
        this.m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Sleep visit: the character lies down at actionRoute2[0] with SleepBegin, loops Sleeping for
    /// the action time unless aborted, then moves back with SleepEnd.
    /// </summary>
    private IEnumerator _SleepAction()
    {
        var toActionPoints = this.m_Param.actionRoute1;

        // Step 1. Enter the doll house.
        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating())
            yield return null;

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_Param.thresholdPoint);
        yield return null;

        this.m_Decoparts.CloseDoor();

        // Step 2. Start action in the doll house.
        this.m_Decoparts.RequestLockAnimation(false);
        this.playing = true;

        this.m_Decoparts.SetLight(true);
        this.m_Decoparts.SetSmog(true);

        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        // Step 2-1. Lie down.
        var fromPosition = GetPosition();
        var toPosition = this.m_Param.actionRoute2[0];

        // SleepBegin moves the character to the bed point, and SleepEnd later returns it to
        // fromPosition, so the reversed route starts where the character stood.
        PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, toPosition);
        yield return null;

        PlayLoop(CharaAnime.Sleeping);
        WaitForSecondWithRequestingAbort(this.m_ActionTime);
        yield return null;

        // Step 3. Stop action and exit the doll house.
        this.m_Decoparts.PlayPhenomAnimation();
        this.m_Decoparts.RequestLockAnimation(true);

        // The character stays lying down until the house animation ends and leaving is allowed,
        // and only then does SleepEnd play.
        while (this.m_Decoparts.IsAnimating() || !this.m_Decoparts.CanExitRoom())
            yield return null;

        // Step 2-2. Get up.
        PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, fromPosition);
        yield return null;

        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        this.playing = false;

        this.m_Decoparts.SetLight(false);
        this.m_Decoparts.SetSmog(false);

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_EntryPos);
        yield return null;

        SetPosition(this.m_EntryPos);
        yield return null;

        this.m_Decoparts.CloseDoor();
        this.m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// Fun visit: each frame draws 0 to 9; 0, 3, 4 and 5 (40%) sing, 1 and 6 (20%) dance, 2 and 7
    /// (20%) turn, and 8 and 9 (20%) fall to Wait.
    /// </summary>
    private IEnumerator _FunAction()
    {
        var toActionPoints = this.m_Param.actionRoute1;

        // Step 1. Enter the doll house.
        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        this.m_Decoparts.RequestLockAnimation(true);

        while (this.m_Decoparts.IsAnimating())
            yield return null;

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_Param.thresholdPoint);
        yield return null;

        this.m_Decoparts.CloseDoor();

        // Step 2. Start action in the doll house.
        this.m_Decoparts.RequestLockAnimation(false);
        this.playing = true;

        this.m_Decoparts.SetLight(true);
        this.m_Decoparts.SetSmog(true);

        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        var time = 0.0f;
        var delayTime = this.m_ActionTime;

        while (time < delayTime && !this.RequestingAbort())
        {
            switch (UnityEngine.Random.Range(0, 10))
            {
                case 0:
                case 3:
                case 4:
                case 5:
                    PlayAnimeAsync(CharaAnime.Sing, 4);
                    break;
                case 1:
                case 6:
                    PlayAnimeAsync(CharaAnime.Dance, 2);
                    break;
                case 2:
                case 7:
                    PlayAnimeAsync(CharaAnime.Turn, 3);
                    break;
                default:
                    // This case calls animeManager.Play directly and does not go through
                    // PlayAnimeAsync as the other cases do.
                    animeManager.Play(CharaAnime.Wait);
                    break;
            }

            time += Time.deltaTime;
            yield return null;
        }

        // Step 3. Stop action and exit the doll house.
        this.m_Decoparts.PlayPhenomAnimation();
        this.m_Decoparts.RequestLockAnimation(true);

        // Like the other actions, the exit waits for both the house animation and the room's exit
        // check before reversing the route.
        while (this.m_Decoparts.IsAnimating() || !this.m_Decoparts.CanExitRoom())
            yield return null;

        toActionPoints.Reverse();
        GotoRunningLinerNoNormalize(toActionPoints.ToArray());
        yield return null;

        this.playing = false;

        this.m_Decoparts.SetLight(false);
        this.m_Decoparts.SetSmog(false);

        this.m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(this.m_Param.actionRoute3[0]);
        yield return null;

        GotoRunningLinerNoNormalize(this.m_EntryPos);
        yield return null;

        this.SetPosition(this.m_EntryPos);
        yield return null;

        // Closing the door and then unlocking ends the visit with the house idle and the character
        // at m_EntryPos.
        this.m_Decoparts.CloseDoor();
        this.m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    #endregion
}
