/*
 * Waters each growing field that holds the target item, heading each time for the nearest field
 * not yet visited in the current round. Routine keeps fieldSet, the set from
 * FieldManager.GetGrowingField, together with a working list, nonWateredField. Fields that leave
 * the Grow state are dropped from the list, and an empty list is refilled from fieldSet for
 * another round. The interrupt registered in the constructor fires once fieldSet is empty and runs
 * GladAndQuitRoutine. When fieldSet has exactly one field, that field is watered a second time
 * from its other side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 農作業状態
/// </summary>
public class CharacterState_Farming : CharacterStateBase
{
    private ItemList targetItem;

    private FieldManager currentTargetField;

    private HashSet<FieldManager> fieldSet;

    public CharacterState_Farming(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Farming, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    /// <summary>
    /// Offsets passed along with the field's object to GotoRunning and GotoWalk.
    /// </summary>
    private static readonly Vector2Int[] moveOffset = { new Vector2Int(0, 0), new Vector2Int(1, 1) };

    public override IEnumerator Routine(object param, bool resumed)
    {

        // The argument is a boxed int, converted to the item enum.
        targetItem = (ItemList)(int)param;
        currentTargetField = null;

        fieldSet = FieldManager.GetGrowingField(targetItem);
        var nonWateredField = new List<FieldManager>(fieldSet);

        // On resume the character is placed at one of four spots around a random growing field, or
        // at coord (14, 6) when nothing is growing.
        if (resumed)
        {
            if (fieldSet.Count > 0)
            {
                var fields = new FieldManager[fieldSet.Count];
                fieldSet.CopyTo(fields);
                var pos = fields[Random.Range(0, fields.Length)].transform.localPosition;

                float[] x = { -1, 1, 1, -1 };
                float[] y = { 1.5f, 1.5f, 0.5f, 0.5f };

                var index = Random.Range(0, x.Length);
                SetNormalizePosition(pos + new Vector3(x[index], y[index], 0));
            }
            else
            {
                SetPosition(MapController.sInstance.GetPositionByCoord(14, 6));
            }
        }

        while (true)
        {
            currentTargetField = null;

            float nearFieldDistance = float.MaxValue;
            var pos = GetPosition();
            var nearFieldIndex = -1;
            // Drops fields no longer in Grow state, with i-- keeping the index correct after
            // RemoveAt. It picks the field with the smallest squared distance to either of two
            // points, 2 units left or right of the character and 1 up.
            for (int i = 0; i < nonWateredField.Count; i++)
            {
                var field = nonWateredField[i];
                if (field.m_State != FieldManager.FieldState.Grow)
                {
                    nonWateredField.RemoveAt(i--);
                    continue;
                }

                float distance = Mathf.Min(
                    (pos + new Vector3(-2, 1) - field.transform.localPosition).sqrMagnitude,
                    (pos + new Vector3(2, 1) - field.transform.localPosition).sqrMagnitude
                );
                // On a tie the earlier field is kept.
                if (nearFieldDistance <= distance)
                    continue;

                nearFieldIndex = i;
                nearFieldDistance = distance;
                currentTargetField = field;
            }

            if (nearFieldIndex >= 0)
            {
                nonWateredField.RemoveAt(nearFieldIndex);
            }

            // With no candidate, the routine ends if nothing is growing; otherwise a new round
            // starts with every growing field.
            if (currentTargetField == null)
            {
                if (fieldSet.Count == 0)
                    break;
                nonWateredField.Clear();
                nonWateredField.AddRange(fieldSet);
                continue;
            }
            ObjectManager objManager = currentTargetField.GetComponent<ObjectManager>();
            RegisterMoveTarget(objManager);
            // A squared distance over 100, meaning more than 10 units, makes the character run
            // instead of walk.
            if (nearFieldDistance > 100)
            {
                GotoRunning(objManager, moveOffset);
            }
            else
            {
                GotoWalk(objManager, moveOffset);
            }
            yield return null;

            // The field may have stopped growing during the move, in which case watering is
            // skipped.
            if (currentTargetField.m_State == FieldManager.FieldState.Grow)
            {
                RunAsyncAndBlockedResume(Watering(currentTargetField));
                yield return null;
            }
            UnregisterMoveTarget();
            // With a single growing field left, the character walks over the top to the opposite
            // side, waters again, then walks back. E.g. with the field at x=0 and the character at
            // x=3, it goes via (0,2) to (-2,1), waters, and then returns via (0,2) to (2,1).
            if (currentTargetField.m_State == FieldManager.FieldState.Grow && fieldSet.Count == 1)
            {
                var basePosition = currentTargetField.transform.localPosition;
                var up = basePosition + new Vector3(0, 2);
                var opposite = basePosition.x < GetPosition().x ? new Vector3(-2, 1) : new Vector3(2, 1);
                GotoWalkLiner(new Vector3[]
                {
                    up,
                    basePosition + opposite,
                });
                yield return null;
                RunAsyncAndBlockedResume(Watering(currentTargetField));
                yield return null;
                opposite.x = -opposite.x;
                GotoWalkLiner(new Vector3[]
                {
                    up,
                    basePosition + opposite,
                });
                yield return null;
            }
        }
    }

    /// <summary>
    /// Returns false until Routine has set fieldSet, so the interrupt cannot fire before the first
    /// lookup.
    /// </summary>
    private bool _IsCompleted()
    {
        if (fieldSet == null)
            return false;
        return fieldSet.Count <= 0;
    }
}
