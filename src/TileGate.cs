/*
 * Runs a gate that one character at a time can use. IsUsable sets the single used flag for the
 * first entry point within range and returns that entry's entry, wait and exit points after
 * RevisionTurn. Finish clears the flag again. The door is driven by coroutines that build clip
 * names from the object name and play them on m_DoorAnimation, with a separate clip when
 * objManager reports HasTurned. ResetDoor stops the animation and puts the door back at its
 * default position.
 */
using System.Collections;
using UnityEngine;

public class TileGate : DecopartsManager
{
    [SerializeField]
    Vector3[] m_EntryPoints;
    [SerializeField]
    Vector3[] m_WaitPoint;
    [SerializeField]
    Vector3[] m_ExitPoints;

    [SerializeField]
    GameObject m_DoorObject;

    [SerializeField]
    Animation m_DoorAnimation;

    readonly string DOOR_ANIME_NAME = "_Door";
    readonly string DOOR_OPEN = "_Open";
    readonly string DOOR_CLOSE = "_Close";
    readonly string DOOR_TURN = "___turn";

    [SerializeField]
    Vector3 m_DoorDefaultPosition = new Vector3(0.5f, 1.25f, 0);
    
    bool used;

    public override Vector3[] GetEntryPoints ()
    {
        return RevisionTurn(m_EntryPoints);
    }
    
    public override bool IsBusy ()
    {
        return used;
    }
    
    public override bool IsAllBusy ()
    {
        return (used);
    }

    public override bool IsBusyByEntryPoint (int entryPointIndex)
    {
        // Every entry point shares the one flag, so any index reports the same as IsAllBusy.
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return m_DoorAnimation.isPlaying;
    }

    public void Finish()
    {
        used = false;
    }

    protected override void Awake()
    {
        base.Awake();
        used = false;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            if (this.IsBusyByEntryPoint(i))
            {
                continue;
            }

            //入口側で判定: 判定に入口と入る座標で同じ値を使用する
            Vector3 startPoint = RevisionTurn(this.m_EntryPoints[i]);
            if ((startPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            used = true;
            RoutineParam info = new RoutineParam();
            info.entryPoint = startPoint;
            // m_WaitPoint and m_ExitPoints are read with the entry index, so they need at least as
            // many entries as m_EntryPoints.
            info.waitPoint = RevisionTurn(m_WaitPoint[i]);
            info.exitPoint = RevisionTurn(m_ExitPoints[i]);
            return CreateParam(CharacterState.Decoparts_TileGate, info);
        }

        return null;
    }

    /// <summary>
    /// ドアのトランスフォームを戻す。トンネル向きから側面に戻すアニメ付きなので
    /// </summary>
    public void ResetDoor()
    {
        m_DoorAnimation.Stop();
        // The default position goes through RevisionTurn, like the entry points.
        m_DoorAnimation.transform.localPosition = RevisionTurn(m_DoorDefaultPosition);
    }

    /// <summary>
    /// 扉を開ける
    /// </summary>
    public IEnumerator PlayOpenDoorAnimation()
    {
        // For an object named Gate this gives Gate_Door_Open, or Gate_Door_Open___turn when
        // turned.
        string doorAnimationName = transform.name + DOOR_ANIME_NAME + DOOR_OPEN;
        
        if (objManager.HasTurned)
        {
            doorAnimationName += DOOR_TURN;
        }

        // ドアを開ける動作が始まるまで待つ
        if (!m_DoorAnimation.isPlaying)
        {
            // The clip starts only if the door animation is idle; if another clip is already
            // playing, nothing starts and the loop below ends once the named clip is not playing.
            m_DoorAnimation.Play(doorAnimationName);
            yield return null;
        }

        // ドアを開ける動作の終わりまで待つ
        while (m_DoorAnimation.IsPlaying(doorAnimationName))
        {
            // Yields one frame at a time until the named clip stops.
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// 扉を閉める
    /// </summary>
    public IEnumerator PlayCloseDoorAnimation()
    {
        string doorAnimationName = transform.name + DOOR_ANIME_NAME + DOOR_CLOSE;

        if (objManager.HasTurned)
        {
            doorAnimationName += DOOR_TURN;
        }

        // ドアを閉める動作が始まるまで待つ
        if (!m_DoorAnimation.isPlaying)
        {
            // Unlike opening, closing returns after one more frame without waiting for the clip to
            // end.
            m_DoorAnimation.Play(doorAnimationName);
            yield return null;
        }

        yield return null;
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 waitPoint;
        public Vector3 exitPoint;
    }
}
