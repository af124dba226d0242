/*
 * Runs one of two visits to a house decoration, chosen by the param's actionType, after first
 * going to the entry point. OUT_HOUSE goes to the middle point, slides to the action point while
 * sitting, waits a random time, stands up and jumps back to the entry. IN_HOUSE walks through the
 * door, using the decoration's OpenDoor and CloseDoor routines, and walks between floor positions
 * until minPlayTime has passed. It then sets actionType to OUT_HOUSE and runs _ActionOutHouse to
 * leave. OnFinished restores the shadow, calls Finish with useFlag and resets the door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_OkinawaHouse : CharacterState_DecopartsBase
{
    private OkinawaHouse m_Decoparts = null;
    private OkinawaHouse.RoutineParam m_Param = null;
    private List<Vector3> m_FloorList = null;
    /// <summary>
    /// Current index into m_FloorList; _NextIndex advances it and wraps it back to 0.
    /// </summary>
    private int startIndex;

    public CharacterState_Decoparts_OkinawaHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_OkinawaHouse)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();

        base.OnFinished();

        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useFlag);
        }

        // Runs even when m_Param is null, as long as the decoration component was found.
        if (m_Decoparts != null)
        {
            m_Decoparts.ResetDoor();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (OkinawaHouse.RoutineParam)param_;
        // GetComponent returns null when the decoration has no OkinawaHouse component.
        m_Decoparts = decoparts.GetComponent<OkinawaHouse>();

        // 沖縄ハウスに入る直前の位置
        var fromPosition = m_Param.entryPoint;
        var toPosition = m_Param.actionPoint;
        // 沖縄ハウスに入る前に座る場所
        var middlePosition = m_Param.middlePoint;

        if(m_Param.actionType == OkinawaHouse.ActionType.IN_HOUSE)
        {
            // Floor positions are fetched only for IN_HOUSE, which is the only branch that indexes
            // them.
            m_FloorList = m_Decoparts.GetFloorPosition();
        }

        // 一旦ハウス前に行く
        KeepGotoNoNormalize(fromPosition);

        yield return null;

        if (m_Param.actionType == OkinawaHouse.ActionType.OUT_HOUSE)
        {
            playing = true;

            KeepGotoNoNormalize(middlePosition);
            // 方向を中央に向ける
            yield return null;

            // Same scheme as the statue sit: entry (0,0) and action point (1,0.5) give
            // RIGHT|FRONT, with a 0.3 margin favouring FRONT.
            var sitDirection =
            (fromPosition.x < toPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) |
            (fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.FRONT : Character.DIRECTION.BACK);

            character.Direction = sitDirection;

            animeManager.Play(CharaAnime.Sitdown2);

            // 座る
            var t = 0f;
            var time = m_Param.actionTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }

            animeManager.PlayLoop(CharaAnime.Sit2);

            SetPosition(toPosition);

            // 座ったまま待つ
            WaitForSecondWithRequestingAbort(Random.Range(m_Param.minActionTime, m_Param.maxActionTime));
            yield return null;

            SetLookDirection(fromPosition);

            animeManager.Play(CharaAnime.Situp2);

            // 立ち上がる
            t = 0f;
            // The stand-up slide lasts actionStartTiming, while the sit-down slide used
            // actionTime.
            time = m_Param.actionStartTiming;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }

            playing = false;

            SetLookDirection(fromPosition);
            // ジャンプして帰る
            PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
        // ハウスの中に入る場合
        else if(m_Param.actionType == OkinawaHouse.ActionType.IN_HOUSE)
        {
            playing = true;

            startIndex = 0;

            KeepGotoNoNormalize(middlePosition);

            yield return null;

            animeManager.PlayLoop(CharaAnime.Wait);

            // A real Unity delay, unlike the yield return null after Goto calls.
            yield return new WaitForSeconds(0.5f);

            SetLookDirection(toPosition);

            KeepGotoNoNormalize(toPosition);

            yield return null;

            animeManager.PlayLoop(CharaAnime.Wait);

            yield return new WaitForSeconds(1);

            // ハウスのドアを開く
            RunAsyncAndBlockedResume(m_Decoparts.OpenDoor());

            yield return null;

            animeManager.PlayLoop(CharaAnime.Wait);

            yield return new WaitForSeconds(1);

            // The first floor point is index 0, matching startIndex.
            KeepGotoNoNormalize(m_FloorList[startIndex]);

            yield return null;

            // ハウスのドアを閉める
            RunAsyncAndBlockedResume(m_Decoparts.CloseDoor());

            yield return null;

            var t_nowTime = 0.0f;
            float t_limit = m_Param.minPlayTime;
            var t_startTime = Time.time;
            // t_nowTime is the time elapsed since the cat started walking inside.
            while (t_limit > t_nowTime)
            {
                t_nowTime = Time.time - t_startTime;
                // ハウスに入って中を歩き回るメソッド
                RunAsyncAndBlockedResume(_ActionInHouse(fromPosition, toPosition));
                yield return null;
            }

            // ハウスから出る
            m_Param.actionType = OkinawaHouse.ActionType.OUT_HOUSE;
            RunAsyncAndBlockedResume(_ActionOutHouse(fromPosition, toPosition, middlePosition));

            yield return null;
        }
    }

    protected IEnumerator _ActionInHouse(Vector3 fromPosition, Vector3 toPosition)
    {
        var nextPosition = m_FloorList[_NextIndex()];

        GotoWalkLinerNoNormalize(nextPosition);

        yield return null;
    }

    protected IEnumerator _ActionOutHouse(Vector3 fromPosition, Vector3 toPosition, Vector3 middlePosition)
    {
        GotoWalkLinerNoNormalize(m_FloorList[0]);

        yield return null;

        SetLookDirection(toPosition);

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(1f);

        // ハウスのドアを開く
        RunAsyncAndBlockedResume(m_Decoparts.OpenDoor());

        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(1f);

        // The exit target differs by z depending on HasTurned: 0.005 nearer in one case and 0.003
        // further in the other.
        if (!objManager.HasTurned)
        {
            var endPos = toPosition;
            endPos.z -= 0.005f;
            SetLookDirection(endPos);

            GotoWalkLinerNoNormalize(endPos);
        }
        else
        {
            // préfabの軸と見た目の軸が違っていたので誤差を修正
            var endPos = toPosition;
            endPos.z += 0.003f;
            SetLookDirection(endPos);

            GotoWalkLinerNoNormalize(endPos);
        }

        yield return null;

        // ハウスのドアを閉める
        RunAsyncAndBlockedResume(m_Decoparts.CloseDoor());

        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(1f);

        SetLookDirection(middlePosition);

        GotoWalkLinerNoNormalize(middlePosition);

        yield return null;

        SetLookDirection(fromPosition);
        // ジャンプして帰る
        PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        // Cleared only after the jump home, so playing stays true through the whole exit.
        playing = false;
    }

    private int _NextIndex()
    {
        // With three floor points and startIndex 0, successive calls return 1, 2, 0, 1 and so on.
        if (startIndex == m_FloorList.Count - 1)
        {
            startIndex = 0;
        }
        else
        {
            startIndex++;
        }
        return startIndex;
    }

}
