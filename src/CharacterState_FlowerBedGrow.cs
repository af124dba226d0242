/*
 * Walks a character between the Empty flower beds that FlowerBedManager.GetGrowingField returns
 * for an item, and waters each one. A working list of unvisited beds, copied from m_FieldSet,
 * supplies the nearest Empty bed on each pass and is refilled from the set once it runs out. Both
 * the loop and the registered interrupt end on an empty set, and nothing in this class removes
 * beds from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CharacterState_FlowerBedGrow : CharacterStateBase
{
    ItemList m_TargetItem;
    FlowerBedManager m_CurrentTargetField;
    HashSet<FlowerBedManager> m_FieldSet;
    private readonly static Vector2Int[] moveOffset = { new Vector2Int(0, 0), new Vector2Int(1, 1) };
    public CharacterState_FlowerBedGrow(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.FlowerBedGrow, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        m_TargetItem = (ItemList)param;
        m_CurrentTargetField = null;

        m_FieldSet = FlowerBedManager.GetGrowingField(m_TargetItem);

        List<FlowerBedManager> nonWateredField = new List<FlowerBedManager>(m_FieldSet);
        // On resume the character is placed beside a random bed, at one of four corners offset by
        // (-1,1.5), (1,1.5), (1,0.5) or (-1,0.5) from the bed's position. With no beds it goes to
        // a fixed map coordinate instead.
        if (resumed)
        {
            if(m_FieldSet.Count > 0)
            {
                FlowerBedManager[] fields = new FlowerBedManager[m_FieldSet.Count];
                m_FieldSet.CopyTo(fields);
                Vector3 pos = fields[UnityEngine.Random.Range(0, fields.Length)].transform.localPosition;

                var xList = new float[]{ -1, 1, 1, -1 };
                var yList = new float[]{ 1.5f, 1.5f, 0.5f, 0.5f };
                int i = UnityEngine.Random.Range(0, xList.Length);
                SetNormalizePosition(pos + new Vector3(xList[i], yList[i], 0));
            }
            else
            {
                SetPosition(MapController.sInstance.GetPositionByCoord(14, 6));
            }
        }

        while (true)
        {
            m_CurrentTargetField = null;
            float nearFieldDistance = float.MaxValue;
            Vector3 pos = GetPosition();
            int nearFieldIndex = -1;
            for(int i = 0; i < nonWateredField.Count; i++)
            {
                FlowerBedManager field = nonWateredField[i];
                if(field.m_GrowState != FlowerBedManager.GrowState.Empty)
                {
                    // Beds that are no longer Empty are dropped here. The i-- stops the next bed
                    // from being skipped after RemoveAt shifts the list.
                    nonWateredField.RemoveAt(i--);
                    continue;
                }


                // The squared distance is measured from the character's position shifted by (-2,1)
                // and by (2,1), and the smaller one is kept. Example: character at (0,0), bed at
                // (3,1): (-5,0) gives 25 and (-1,0) gives 1, so the distance is 1.
                Vector3 tmp = pos + new Vector3(-2f, 1f) - field.transform.localPosition;
                float distance = Mathf.Min(tmp.sqrMagnitude, (pos + new Vector3(2f, 1f) - field.transform.localPosition).sqrMagnitude);
                if (nearFieldDistance > distance)
                {
                    nearFieldIndex = i;
                    nearFieldDistance = distance;
                    m_CurrentTargetField = field;
                }
            }

            if(nearFieldIndex >= 0)
            {
                nonWateredField.RemoveAt(nearFieldIndex);
            }

            // No Empty bed is left in the list. Stop if the set is empty; otherwise start a new
            // pass over every bed in the set.
            if (m_CurrentTargetField == null)
            {
                if (m_FieldSet.Count == 0)
                {
                    break;
                }

                nonWateredField.Clear();
                nonWateredField.AddRange(m_FieldSet);
                continue;
            }

            var objManager = m_CurrentTargetField.GetComponent<ObjectManager>();
            RegisterMoveTarget(objManager);

            // The value is squared, so beds more than 10 units away are approached at a run.
            if (nearFieldDistance > 100f)
            {
                GotoRunning(objManager, moveOffset);
            }
            else
            {
                GotoWalk(objManager, moveOffset);
            }
            yield return null;


            if (m_CurrentTargetField.m_GrowState == FlowerBedManager.GrowState.Empty)
            {
                RunAsyncAndBlockedResume(Watering(m_CurrentTargetField));
                yield return null;
            }

            UnregisterMoveTarget();
            // When this is the only bed and it is still Empty, the character walks over the top of
            // it to the far side, waters again, then walks back over the top. opposite first picks
            // the side away from the character, and its x is flipped for the return.
            if(m_CurrentTargetField.m_GrowState == FlowerBedManager.GrowState.Empty && m_FieldSet.Count == 1)
            {
                Vector3 basePosition = m_CurrentTargetField.transform.localPosition;
                Vector3 up = basePosition + new Vector3(0, 2f);

                Vector3 opposite = basePosition.x < GetPosition().x ? new Vector3(2f, 1f) : new Vector3(-2f, 1f);

                GotoWalkLiner(new Vector3[] { up, basePosition + opposite });
                yield return null;

                RunAsyncAndBlockedResume(Watering(m_CurrentTargetField));
                yield return null;

                opposite.x = -opposite.x;

                GotoWalkLiner(new Vector3[] { up, basePosition + opposite });
                yield return null;
            }
        }

        yield break;
    }

    private bool _IsCompleted()
    {
        return m_FieldSet != null && m_FieldSet.Count <= 0;
    }
}
