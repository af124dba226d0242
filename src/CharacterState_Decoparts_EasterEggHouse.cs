/*
 * Drives a character through a visit to an EasterEggHouse decoration. It waits for the house's
 * animation to stop, opens the door and enters by one of three randomly chosen jump routes. It
 * sits through a first stay and a random number of further stays while the house animates, then
 * exits to the entry point and plays a random closing gesture. DecopartsRoutine saves the routine
 * parameters and the start position in fields, and OnDecopartsMoving and OnFinished later read
 * them to reset the character and release the house. Each door sequence is wrapped in
 * RequestLockAnimation(true) and RequestLockAnimation(false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_EasterEggHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Captured when DecopartsRoutine starts. OnDecopartsMoving returns the character here, so it
    /// is still Vector3.zero if that runs first.
    /// </summary>
    Vector3 DEFAULT_POSITION = Vector3.zero;

    /// <summary>
    /// Null until DecopartsRoutine runs, so OnFinished calls Finish with its useFlag only after a
    /// routine has begun.
    /// </summary>
    EasterEggHouse.RoutineParam routineParam_;

    public CharacterState_Decoparts_EasterEggHouse(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_EasterEggHouse) {
    }

    public override void OnFinished() {
        base.OnFinished();
        if (decoparts != null) {
            if (routineParam_ != null) {
                ((EasterEggHouse)decoparts).Finish(routineParam_.useFlag);
            }
            //影つける
            animeManager.SetActiveShadow(true);
        }
    }

    /// <summary>
    /// Resets the character, then the house's scale, rotation and door. It then runs the base
    /// moving behaviour and restores the shadow that the visit hides.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving() {
        SetPosition(DEFAULT_POSITION);
        if (decoparts != null) {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            ((EasterEggHouse)decoparts).ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        //影つける
        animeManager.SetActiveShadow(true);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
        routineParam_ = (EasterEggHouse.RoutineParam)param_;
        EasterEggHouse decoHouse = ((EasterEggHouse)decoparts);

        DEFAULT_POSITION = GetPosition();

        Vector3 entryPosition = decoparts.transform.localPosition + routineParam_.entryPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + routineParam_.stayPoint;
        UpdateCharacterDivision(true);

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating()) { yield return null; }
        decoHouse.OpenDoor();
        animeManager.SetActiveShadow(false);

        // Route choice when there are at least two stairs: a first roll of 0–99 below 50 runs up
        // every stair (about 50%). Otherwise a second, independent roll below 80 jumps straight to
        // the top stair (0.8 × 0.5 = 40%), and the remaining 10% jumps to the landing. With fewer
        // than two stairs, only the landing route is used.
        Vector3[] stairs = decoHouse.getStairsPos();

        //階段を飛び上がる
        if (Random.Range(0, 100) < 50 && stairs.Length > 1) {
            //階段を駆け上がる
            for (int i = 0; i < stairs.Length; ++i) {
                PlayJumpMotionAsync(stairs[i], 14.4f, 0.3f);
                yield return null;
            }
            PlayJumpMotionAsync(decoHouse.getJumpPosition(), routineParam_.jumpSpeed, routineParam_.jumpHeight);
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;
        } else if (Random.Range(0, 100) < 80 && stairs.Length > 1) {
            //ジャンプで一段昇る
            PlayJumpMotionAsync(stairs[stairs.Length - 1], 10.8f, 0.4f);
            yield return null;
            PlayJumpMotionAsync(decoHouse.getJumpPosition(), routineParam_.jumpSpeed, routineParam_.jumpHeight);
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;
        } else {
            // This route skips the run to stayPosition, so the position check below snaps the
            // character there.
            PlayJumpMotionAsync(decoHouse.getLandingPosition(), 10.8f, 0.1f);
            yield return null;
            PlayJumpMotionAsync(decoHouse.getJumpPosition(), routineParam_.jumpSpeed, routineParam_.jumpHeight);
            yield return null;
        }
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        //入室位置に移動
        if (character.transform.localPosition != stayPosition) {
            //一見ワープにしか見えない距離だったら直でのワープもやむなし
            SetPosition(stayPosition);
        }

        // The 0.1 forward shift on sitting is undone by the 0.1 back shift before leaving, so the
        // exit starts from the stay position.
        playing = true;
        animeManager.PlayLoop(CharaAnime.Sit);
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);
        UpdateCharacterDivision(false);

        // The first stay uses the tap animation plus an extra second. The further stay count comes
        // from integer Random.Range, whose upper bound is exclusive, so min 2 and max 5 give 2 to
        // 4 more cycles. That loop also stops early once an abort is requested.
        RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam_.stayAnimTime));
        yield return null;
        //部屋の滞在時間中
        for (int stayCount = Random.Range(routineParam_.minStayCount, routineParam_.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--) {
            RunAsyncAndBlockedResume(_StayAnimation(routineParam_.stayAnimTime));
            yield return null;
        }

        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom()) { yield return null; }
        //退室
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition += Vector3.back * 0.1f;
        SetPosition(sitUpPosition);
        playing = false;

        decoHouse.OpenDoor();
        GotoWalkLinerNoNormalize(decoHouse.getJumpPosition());
        yield return null;
        // Places the character at the jump position, offset on z by NORMALIZE_POSITION_REVISION,
        // before the low jump (height 0.01) back down to the entry point.
        SetPosition(decoHouse.getJumpPosition() + new Vector3(0.0f, 0.0f, NORMALIZE_POSITION_REVISION));
        SetLookDirection(entryPosition);
        animeManager.SetActiveShadow(false);
        PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.01f);
        yield return null;
        //影つける
        animeManager.SetActiveShadow(true);
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);

        // Integer Random.Range(0, 4) yields 0 to 3, so each case has a 1 in 4 chance, and 3 falls
        // to default, which plays nothing.
        switch (Random.Range(0, 4)) {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad, false);
                yield return null;
                break;
            case 1:
                //畑仕事
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
                break;
            case 2:
                //転ぶ
                PlayAnimeAsync(CharaAnime.Tumble, false);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise, false);
                yield return null;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Starts the house's tap animation and waits animTime seconds by summing frame deltas, then
    /// one more second. An animTime of zero or less goes straight to the extra second.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime) {

        var decoHouse = ((EasterEggHouse)decoparts);

        //1回目だけ調整用に長めにアニメーションさせる
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayTapAnimation();
        while (now < limit) {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Same timing as _FirstStayAnimation, but it plays the house's regular animation and ends with
    /// a random pause of 0.1 to 0.5 seconds.
    /// </summary>
    protected IEnumerator _StayAnimation(float animTime) {

        var decoHouse = ((EasterEggHouse)decoparts);

        //そのほか指定時間滞在
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayAnimation();
        while (now < limit) {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
    }

    /// <summary>
    /// Entering faces back and leaving faces front, and the side flips with objManager.HasTurned.
    /// When turned, entering picks left and leaving picks right; otherwise the reverse.
    /// </summary>
    void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        //向きの調整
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
}
