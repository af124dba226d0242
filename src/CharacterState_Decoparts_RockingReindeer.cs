/*
 * Puts a cat on a rocking reindeer and takes it off again. DecopartsRoutine derives the entry,
 * jump, action and exit points from the decoration's local position and jumps the cat up with its
 * shadow hidden. For the Sit action it registers the cat with GetOn and copies the reindeer's
 * position and rotation onto it each frame for a random time. Landing and Exit record those two
 * phases and are public for other code to read. OnFinished gives the seat back through GetOff and
 * Finish and resets the shadow, rotation and both flags.
 */
using System;
using System.Collections;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_RockingReindeer : CharacterState_DecopartsBase
{
    private RockingReindeer.RoutineParam routineParam;
    private RockingReindeer rockingReindeer;

    public CharacterState_Decoparts_RockingReindeer(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_RockingReindeer)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        this.animeManager.SetActiveShadow(true);
        this.RestoreShadow();
        this.SetRotate(0f);
        this.Landing = false;
        this.Exit = false;
        if (((this.decoparts != null) && (this.rockingReindeer != null)) && (this.routineParam != null))
        {
            this.rockingReindeer.GetOff(this.routineParam);
            this.rockingReindeer.Finish(this.routineParam);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        base.animeManager.SetActiveShadow(true);
        this.RestoreShadow();
        this.SetRotate(0f);
        this.Exit = false;
        this.Landing = false;
        // This method has no yield, so the resets and OnFinished run immediately when it is
        // called. The base moving routine is returned for the caller to run.
        this.OnFinished();
        return base.OnDecopartsMoving();
    }

    private RockingReindeerManager.CharaTransform _GetTransform()
    {
        return this.rockingReindeer.GetCatTransform(this.routineParam);
    }

    public bool Landing { get; private set; }

    public bool Exit { get; private set; }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (RockingReindeer.RoutineParam) param_;
        Vector3 basePosition = base.decoparts.transform.localPosition;
        this.rockingReindeer = base.decoparts.GetComponent<RockingReindeer>();
        Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
        Vector3 jumpPosition = basePosition + this.routineParam.jumpPoint;
        Vector3 exitPosition = basePosition + this.routineParam.exitPoint;
        Vector3 toPosition = basePosition + this.routineParam.actionPoint;
        if (this.rockingReindeer.IsTurned())
        {
            // Facing depends on whether the reindeer is turned and on which side of the jump point
            // the entry lies. The exit jump uses the opposite facings.
            this.character.Direction = (fromPosition.x > jumpPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.FrontRight;
        }
        else
        {
            this.character.Direction = (fromPosition.x > jumpPosition.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.BackRight;
        }
        base.animeManager.SetActiveShadow(false);
        this.PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        if (this.routineParam.actionType == RockingReindeer.ActionType.Sit)
        {
            Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.FrontLeft : Character.DIRECTION.FrontRight;
            this.character.Direction = sitDirection;
            base.animeManager.Play(CharaAnime.Ride, null, false);
            yield return null;
            this.SetPosition(toPosition);
            this.rockingReindeer.GetOn(this, this.routineParam);
            this.Landing = true;
            float sitTime = UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime);
            // Each frame the cat takes its pose from GetCatTransform, so it moves with the
            // rocking. An abort ends the ride early.
            for (float t = 0f; t < sitTime; t += Time.deltaTime)
            {
                if (RequestingAbort())
                {
                    break;
                }
                else
                {
                    this.PlayLoop(CharaAnime.Ride);
                    RockingReindeerManager.CharaTransform trans = this._GetTransform();
                    this.SetPosition(trans.position);
                    this.SetRotate(trans.rotate);
                    yield return null;
                }
            }
        }
        // Every action type reaches this point. Non-Sit actions come straight from the jump point
        // and are placed upright at the action point before the exit jump.
        this.Exit = true;
        this.SetPosition(toPosition);
        this.SetRotate(0f);
        if (this.rockingReindeer.IsTurned())
        {
            this.character.Direction = (fromPosition.x > jumpPosition.x) ? Character.DIRECTION.FrontRight : Character.DIRECTION.BackLeft;
        }
        else
        {
            this.character.Direction = (fromPosition.x > jumpPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft;
        }
        this.PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        // Range(0, 100) yields 0 to 99, so values 0 to 59 give GladMute 60% of the time and
        // FarmCare otherwise.
        if (UnityEngine.Random.Range(0, 100) < 60)
        {
            this.PlayAnimeAsync(CharaAnime.GladMute, 3, false);
            yield return null;
        }
        else
        {
            this.PlayAnimeAsync(CharaAnime.FarmCare, false);
            yield return null;
        }
    }
}
