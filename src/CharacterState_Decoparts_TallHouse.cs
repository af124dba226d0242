/*
 * Runs a character through one of two deco part visits, chosen by actionType. ENTERING walks them
 * through a door into the building, loops stay animations with light and smoke on, then walks them
 * out and may play a random reaction. RIDE jumps them onto the part, where they either sleep or
 * sit, then jumps them back down to the entry point. DecopartsRoutine stores the part, its
 * parameters and the entry position in fields. OnDecopartsMoving and OnFinished use those fields
 * to put the character back and to release the part.
 */
using System;
using System.Collections;
using UnityEngine;

/** @class   CharacterState_Decoparts_TallHouse
 *  @brief   TallHouseのContentState
 */
public class CharacterState_Decoparts_TallHouse : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_TallHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_TallHouse) {}

    /// <summary>
    /// The base cleanup runs first, then the shadow is restored. Finish gets useMask only if the
    /// routine has stored both fields.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving(){
        RestoreShadow();

        // Returns the character to the entry point saved by DecopartsRoutine. It is Vector3.zero
        // if the routine has not run yet.
        SetPosition(m_EntryPos);

        if (m_Decoparts != null)
        {
            // スケールと回転をリセット
            m_Decoparts.transform.localScale = Vector3.one;
            // Resets the part's scale and rotation to identity and resets the door before the base
            // moving routine runs.
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            m_Decoparts.ResetDoor();
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    TallHouse m_Decoparts = null;
    TallHouse.RoutineParam m_Param = null;
    Vector3 m_EntryPos = Vector3.zero;

    /// <summary>
    /// Action types other than ENTERING and RIDE start nothing, so the routine ends at once.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (TallHouse)decoparts;
        m_Param = (TallHouse.RoutineParam)param_;
        m_EntryPos = m_Param.entryPoint;

        switch(m_Param.actionType)
        {
            case TallHouse.ActionType.ENTERING:
                RunAsyncAndBlockedResume(_StayMode());
                yield return null;
                break;

            case TallHouse.ActionType.RIDE:
                RunAsyncAndBlockedResume(_RideMode());
                yield return null;
                break;
        }
    }

    /// <summary>
    /// Starts the tap animation, waits animTime seconds by adding up frame time, then waits one
    /// more fixed second.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        TallHouse decoHouse = (TallHouse)decoparts;

        float now = 0.0f;
        float limit = animTime;

        decoHouse.PlayTapAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;    // ディレイの秒数追加

            yield return null;
        }

        yield return new WaitForSeconds(1.0f);
    }

    protected IEnumerator _StayAnimation(float animTime)
    {
        TallHouse decoHouse = (TallHouse)decoparts;

        float now = 0.0f;
        float limit = animTime;
        
        // Same wait pattern as _FirstStayAnimation, but it starts PlayAnimation and ends with a
        // random 0.1 to 0.5 s pause.
        decoHouse.PlayAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;    // ディレイの秒数追加

            yield return null;
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
    }

    // キャラクターがドアの後ろを通ったとき、前に見せるようにunitychan_girl.cs のstate_updateを参考に
    void UpdateCharacterDivision(bool IsEnteringRoom){
        // Entering calls SetBack, and leaving calls SetFront. The left or right side is swapped
        // again when objManager.HasTurned, so entering without a turn gives SetRight and leaving
        // without a turn gives SetLeft.
        if(IsEnteringRoom){
            // 自キャラが家に入る場合、下に表示
            character.SetBack();

            // 座標にかかわらず、いったん左右逆の設定にしているため。
            if(objManager.HasTurned){
                character.SetLeft();
            }else{
                character.SetRight();
            }
        }else{
            // 自キャラが家から出る場合、上に表示
            character.SetFront();

            // 座標にかかわらず、いったん左右逆の設定にしているため。
            if(objManager.HasTurned){
                character.SetRight();
            }else{
                character.SetLeft();
            }
        }
    }

    /// <summary>
    /// The door is locked around both passes through the doorway. Each pass waits until the part
    /// stops animating, opens the door, runs through threshold, closes it and unlocks. playing is
    /// true only between the two passes.
    /// </summary>
    IEnumerator _StayMode()
    {
        Vector3 entryPosition = m_Param.entryPoint;     // 建物の外側
        Vector3 thresholdPosition = m_Param.thresholdPoint;     // 建物の入り口
        Vector3 stayPosition = m_Param.stayPoint;               // 建物の中

        // ドア前振り向きモーション
        UpdateCharacterDivision(true);
        animeManager.Play(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);

        // ドアを自動で開く
        m_Decoparts.RequestLockAnimation(true);
        // Waits every frame until the part reports no animation, so the door opens from a still
        // state.
        while( m_Decoparts.IsAnimating() ){
            yield return null;
        }

        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(thresholdPosition);
        yield return null;

        GotoRunningLinerNoNormalize(stayPosition);
        yield return null;


        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        // 滞在モード開始
        playing = true;

        // 部屋の明かり点灯
        // 部屋にエフェクトが出る。
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        animeManager.Play(CharaAnime.Sit);

        //画面から見えないように手前に少し移動
        Vector3 sitDownPosition = character.transform.localPosition;
        // Moves 0.1 along +z once seated. The exit step later moves 0.1 along −z, which cancels
        // this shift.
        sitDownPosition = sitDownPosition + Vector3.forward*0.1f;
        SetPosition( sitDownPosition );

        UpdateCharacterDivision(false);

        RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime));
        yield return null;

        // The int Random.Range excludes maxStayCount, so with 2 and 5 the count is 2, 3 or 4. An
        // abort request stops the loop before the next round.
        for (int stayCount=UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount); stayCount>0 && !RequestingAbort() ; --stayCount)
        {
            RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime));
            yield return null;
        }

        m_Decoparts.RequestLockAnimation(true);
        // Leaves only once the part has stopped animating and CanExitRoom is true.
        while( m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom() ){
            yield return null;
        }

        //画面から見えないように奥に少し移動
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition = sitUpPosition + Vector3.back*0.1f;
        SetPosition( sitUpPosition );

        // 滞在モード終了
        playing = false;

        // 部屋の明かり消灯
        // 部屋のエフェクトを止める
        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        // ドアを自動で開く
        m_Decoparts.OpenDoor();

        GotoRunningLinerNoNormalize(thresholdPosition);
        yield return null;

        GotoRunningLinerNoNormalize(entryPosition);
        yield return null;


        // Normalizes the position only after reaching the entry point. Every move before this uses
        // the NoNormalize variants.
        SetNormalizePosition();
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        // 部屋退出後
        switch (UnityEngine.Random.Range(0, 4))
        {
            // Random.Range(0, 4) gives 0 to 3. Value 3 has no case, so one time in four no
            // reaction plays. Case 2 plays Tumble and then Surprise.
            case 0:
                PlayAnimeAsync(CharaAnime.Glad,false);
                yield return null;
                break;

            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare,false);
                yield return null;
                break;

            case 2:
                PlayAnimeAsync(CharaAnime.Tumble,false);
                yield return null;

                PlayAnimeAsync(CharaAnime.Surprise,false);
                yield return null;
                break;
        }
    }

    /// <summary>
    /// The character jumps to landingPoint and walks to sleepPoint. Then it either sleeps, or
    /// slides between a middle point and sitPoint while sitting. At the end it walks back to
    /// landingPoint and jumps to entryPoint.
    /// </summary>
    IEnumerator _RideMode()
    {
        Vector3 entryPosition = m_Param.entryPoint;
        Vector3 landingPosition = m_Param.landingPoint;
        Vector3 sleepPosition = m_Param.sleepPoint;
        Vector3 sitPosition = m_Param.sitPoint;

        // middlePosition lies sitStartTiming of the way from landing to sit. For example, 0.25
        // gives a quarter of the distance.
        Vector3 middlePosition = Vector3.Lerp(landingPosition, sitPosition, m_Param.sitStartTiming);

        // 影は飛ぶ前に隠す
        HideShadow();

        // 一度ジャンプして着地点まで移動
        SetLookDirection(landingPosition);
        PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        SetLookDirection(sleepPosition);
        GotoWalkLinerNoNormalize(sleepPosition);
        yield return null;

        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                SetDirection(true);

                // 寝始めのアニメーション
                PlayAnimeAsync(CharaAnime.SleepBegin, false);
                yield return null;

                // 寝続けるアニメーション
                animeManager.PlayLoop(CharaAnime.Sleeping);

                // The sleep time is a random float in [minSleepSec, maxSleepSec]. It is counted by
                // frame time and cut short when an abort is requested.
                float limit = UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
                for (float t = 0.0f; t < limit; t += Time.deltaTime)
                {
                    if (RequestingAbort()) { break; }
                    yield return null;
                }

                // 寝終わりのアニメーション
                PlayAnimeAsync(CharaAnime.SleepEnd, false);
                yield return null;
                break;

            case 1:
                // 飛んでいる向きで正しく座る方向を判定する
                if (landingPosition.y < sleepPosition.y)
                {
                    // The facing is chosen by comparing the y of the landing and sleep points.
                    SetDirection(true);
                }
                else
                {
                    SetDirection(false);
                }
                animeManager.Play(CharaAnime.Sitdown);

                float time0;
                float time;
                // Slides from middlePosition to sitPosition over sitTime seconds. Vector3.Lerp
                // clamps its t, so a last frame past the end still stops at sitPosition. A sitTime
                // of 0 skips the slide.
                for (time0 = 0.0f, time = (float)m_Param.sitTime ; time0 < time ; )
                {
                    time0 += Time.deltaTime;
                    SetPosition( Vector3.Lerp(middlePosition , sitPosition , time0 / time) );
                    yield return null;
                }
                animeManager.PlayLoop(CharaAnime.Sit);

                // The sit period reuses the sleep range for its random duration.
                float sitTime = UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
                WaitForSecondWithRequestingAbort(sitTime);
                yield return null;

                animeManager.Play(CharaAnime.Situp);
                for (time0 = 0.0f, time = (float)m_Param.sitTime; time0 < time; )
                {
                    time0 += Time.deltaTime;
                    SetPosition( Vector3.Lerp(sitPosition , middlePosition , time0 / time) );
                    yield return null;
                }
                // Snaps exactly to middlePosition once the slide back ends, so the walk to
                // landingPosition starts there.
                SetPosition(middlePosition);
                break;
        }

        // 着地点まで一度移動して、ジャンプで降りる
        SetLookDirection(landingPosition);
        GotoWalkLinerNoNormalize(landingPosition);
        yield return null;
        SetLookDirection(entryPosition);
        PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        yield return null;
    }
}
