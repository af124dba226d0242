/*
 * Walks a character through a tile gate. Entry, wait and exit points are offsets from the gate's
 * position. The character walks to the wait point and waits until any gate animation ends. It
 * opens the door, walks most of the way through, closes the door and walks on to the exit. On
 * finish, the gate is told it is done; moving it resets its transform and door.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TileGate : CharacterState_DecopartsBase
{
    private TileGate m_Decoparts;
    private TileGate.RoutineParam m_Param;

    public CharacterState_Decoparts_TileGate(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_TileGate)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (TileGate)decoparts;
        m_Param = (TileGate.RoutineParam)param_;

        // The routine's points are offsets that are added to the gate's local position.
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + m_Param.entryPoint;
        Vector3 waitPosition = basePosition + m_Param.waitPoint;
        Vector3 toPosition = basePosition + m_Param.exitPoint;

        // Entry to the left of the wait point gives right-back facing; otherwise left-back.
        character.Direction = fromPosition.x < waitPosition.x ? Character.DIRECTION.RightBack : Character.DIRECTION.LeftBack;
        GotoWalkLinerNoNormalize(waitPosition);
        yield return null;

        animeManager.Play(CharaAnime.Wait);
        // The door sequence can start only after the gate's current animation has stopped.
        while(m_Decoparts.IsPlayingAnimation())
        {
            yield return null;
        }

        RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation());
        yield return null;

        // The door closes once the character is 70% of the way from the wait point to the exit;
        // wait x 0 and exit x 10 stop it at x 7.
        GotoWalkLinerNoNormalize(Vector3.Lerp(waitPosition, toPosition, 0.7f));
        yield return null;

        RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation());
        yield return null;

        GotoWalkLinerNoNormalize(toPosition);
        yield return null;
    }
}
