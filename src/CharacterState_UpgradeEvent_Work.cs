/*
 * Has a character work around a facility during its upgrade. The param is the UpgradeEventManager,
 * whose ObjectManager supplies the footprint. Routine runs to the object, computes four corner
 * positions, and walks a ring of them at random. Each step picks a point on an edge, faces the
 * character by that edge, plays a work loop chosen by facing and lowFacility, waits 4 to 10
 * seconds and moves to the corner. One interrupt ends the state with GladAndQuitRoutine once the
 * upgrade stops running or becomes upgradable again. Another restarts the state when the object is
 * being moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_UpgradeEvent_Work : CharacterStateBase
{
    private UpgradeEventManager m_upgrade;
    private ObjectManager m_ObjManager;
    private bool          m_Playing;
    private bool          m_WaitFlag;

    public CharacterState_UpgradeEvent_Work(
            Character chara, CharacterAnimeManager anime, object param, bool resume)
            : base(chara, anime, CharacterState.UpgradeEvent_Work, CharacterStateType.Work)
    {
        // If param is null, m_ObjManager stays null and the moving-object interrupt never fires.
        m_upgrade = ((UpgradeEventManager)param);
        m_WaitFlag = false;

        if(m_upgrade != null)
        {
            m_ObjManager = m_upgrade.GetComponent<ObjectManager>();
        }

        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
        RegisterInterrupt(_DecopartsIsMoving, _OnDecopartsMoving);
    }

    public override void OnFinished()
    {
        // The shadow is restored before the base class finishes the state.
        RestoreShadow();
        base.OnFinished();
    }

    private bool _DecopartsIsMoving ()
    {
        if (m_ObjManager == null)
        { return false; }
        return ! m_ObjManager.IsFixed();
    }

    private IEnumerator _OnDecopartsMoving()
    {
        SetPosition( NormalizePosition( GetPosition() ) );
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;
        // Re-entering the same state with the same manager makes Routine compute the corners again
        // from the object's new coordinate.
        ChangeState(CharacterState.UpgradeEvent_Work, m_upgrade );
        yield break;
    }


    public override IEnumerator Routine(object param, bool resumed)
    {
        RegisterMoveTarget(m_ObjManager);
        // Used as the side length of the square the corners span.
        int size = m_ObjManager.EdgeLength();

        int index = 0;
        int prev = index;
        Vector3[] basePos = new Vector3[4];

        Vector2Int pos = m_ObjManager.m_Coord;
        Vector2Int hosei = new Vector2Int( 0, 0 );
        if ( m_ObjManager.HasTurned == true )
        {
            hosei = new Vector2Int(1, 0);
        }
        else
        {
            hosei = new Vector2Int(1, 0);
        }

        // Corners in ring order. With pos (10,4), size 3 and hosei (1,0), the coordinates are
        // (11,4), (8,4), (8,7) and (11,7).
        basePos[0] = GetPositionByCoord(pos + new Vector2Int( 0, 0 ) + hosei);
        basePos[1] = GetPositionByCoord(pos + new Vector2Int(-size, 0) + hosei);
        basePos[2] = GetPositionByCoord(pos + new Vector2Int(-size, size) + hosei);
        basePos[3] = GetPositionByCoord(pos + new Vector2Int(0, size) + hosei);

        GotoRunning(m_ObjManager, Vector3.zero);
        yield return null;

        UnregisterMoveTarget();
        while (true)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            // On the first pass prev and index are both 0, so the first edge runs between corner 0
            // and a neighbour.
            if (prev != index)
            {
                prev = index;
            }
            // The draw is 0..99, so <= 50 steps backward on 51 outcomes and forward on 49.
            if (rnd <= 50)
            {
                index--;
            }
            else
            {
                index++;
            }

            // Wraps the index around the ring of four corners: -1 becomes 3 and 4 becomes 0.
            if (index < 0)
            {
                index = basePos.Length - 1;
            }
            if (index >= basePos.Length)
            {
                index = 0;
            }


            // Picks a point 30% to 70% of the way from the new corner toward the previous one,
            // somewhere along that edge.
            Vector3 temp = Vector3.Lerp(basePos[index], basePos[prev], UnityEngine.Random.Range(0.3f, 0.7f));
            GotoRunningLiner(temp);
            yield return null;
            // Facing depends only on the edge, not the travel direction: edge 0-1 gives BackRight,
            // 1-2 Right, 2-3 Left, and 3-0 Back.
            if (index == 0 && prev == 1)
            {
                this.character.Direction = Character.DIRECTION.BackRight;
            }
            else if (index == 1 && prev == 0)
            {
                this.character.Direction = Character.DIRECTION.BackRight;
            }
            else if (index == 1 && prev == 2)
            {
                this.character.Direction = Character.DIRECTION.Right;
            }
            else if (index == 2 && prev == 1)
            {
                this.character.Direction = Character.DIRECTION.Right;
            }
            else if (index == 2 && prev == 3)
            {
                this.character.Direction = Character.DIRECTION.Left;
            }
            else if (index == 3 && prev == 2)
            {
                this.character.Direction = Character.DIRECTION.Left;
            }
            else if (index == 0 && prev == 3)
            {
                this.character.Direction = Character.DIRECTION.Back;
            }
            else if (index == 3 && prev == 0)
            {
                this.character.Direction = Character.DIRECTION.Back;
            }
            yield return null;

            // Back-facing edges use fa1 or fa2, and Right-facing ones use fa3 or fa4. On edge 2-3
            // the character faces Left, so neither block plays.
            if (character.Direction == Character.DIRECTION.Back || character.Direction == Character.DIRECTION.BackRight)
            {
                int rnd2 = UnityEngine.Random.Range(0, 100);
                if (this.m_upgrade.lowFacility == true)
                {
                    fa1(rnd2);
                }
                else
                {
                    fa2(rnd2);
                }
                yield return null;
            }
            if (character.Direction == Character.DIRECTION.Front || character.Direction == Character.DIRECTION.Right)
            {
                int rnd2 = UnityEngine.Random.Range(0, 100);
                if (this.m_upgrade.lowFacility == true)
                {
                    fa3(rnd2);
                }
                else
                {
                    fa4(rnd2);
                }
                yield return null;
            }

            // A float range, so the pause is anywhere from 4 to 10 seconds.
            float time = UnityEngine.Random.Range(4.0f, 10.0f);
            while (time > 0.0f)
            {
                time -= Time.deltaTime;
                yield return null;
            }
            // After the pause the character finishes the edge by going to the corner itself.
            GotoRunningLiner(basePos[index]);
            yield return null;
        }
    }

    private bool _IsCompleted()
    {
        // Ends the work when the manager reports it is upgradable again or is no longer upgrading.
        return m_upgrade.IsUpgradable() || !m_upgrade.IsUpgrading();
    }


    /// <summary>
    /// Swaps Back and BackRight before playing the low-facility back loop.
    /// </summary>
    private void fa1(int rnd)
    {
        // 低設備
        if (character.Direction == Character.DIRECTION.Back)
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else if (character.Direction == Character.DIRECTION.BackRight)
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayLoop(CharaAnime.StarCake_Low_Back_00);
    }

    private void fa2(int rnd)
    {
        // A roll of 0..33, 34 of the 100 outcomes, swaps the back facing and plays Back_01. The
        // rest play Back_02.
        if (rnd <= 33)
        {
            if (character.Direction == Character.DIRECTION.Back)
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            else if (character.Direction == Character.DIRECTION.BackRight)
            {
                character.Direction = Character.DIRECTION.Back;
            }
            PlayLoop(CharaAnime.StarCake_Back_01);
        }
        else
        {
            PlayLoop(CharaAnime.StarCake_Back_02);
        }
    }

    private void fa3(int rnd)
    {
        // Gathering on 34 of 100 outcomes and GatheringFast on the other 66.
        if (rnd <= 33)
        {
            // 低設備
            PlayLoop(CharaAnime.Gathering);
        }
        else if (rnd <= 66)
        {
            // 低設備
            PlayLoop(CharaAnime.GatheringFast);
        }
        else
        {
            // 低設備
            PlayLoop(CharaAnime.GatheringFast);
        }
    }

    private void fa4(int rnd)
    {
        // Splits the 100 outcomes 34, 33 and 33 across the three front loops.
        if (rnd <= 33)
        {
            PlayLoop(CharaAnime.StarCake_Front_00);
        }
        else if (rnd <= 66)
        {

            PlayLoop(CharaAnime.StarCake_Front_01);
        }
        else
        {
            PlayLoop(CharaAnime.StarCake_Front_02);
        }
    }
}
