/*
 * Plays a glad reaction and then restores default walking.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Glad : CharacterStateBase
{
    public CharacterState_Glad(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Glad, CharacterStateType.Free)
    {
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        // The integer Random.Range(2, 3) always yields 2.
        PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(2, 3));
        yield return null;

        if (IsNotMovable())
        {
            UnityEngine.Vector3 currentPosition = GetPosition();
            Vector2Int currentCoord = MapController.sInstance.Position2NearCoord(currentPosition);
            UnityEngine.Vector3 currentGridPosition = GetPositionByCoord(currentCoord);
            // A squared gap above 0.01 means the character is more than 0.1 units off the nearest
            // grid point. Only then does a not-movable character walk back onto it.
            if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
            {
                GotoWalkLiner(currentGridPosition);
                yield return null;
            }
        }

        character.DefaultWalk();
    }
}
