/*
 * Takes a character across a tire decoparts by one of two routes. With no running path, it jumps
 * to the end point either directly or by way of the jump point. The way-point hop is a coin flip
 * and includes a random pause animation there. With a running path, the character runs through
 * each point and then to the end point. On finish, the tire is told it is done and the character's
 * shadow is restored.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Tire : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_Tire(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Tire)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            ((Tire)decoparts).Finish();
        }
        RestoreShadow();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        var routineParam = ((Tire.RoutineParam)param_);
        // A null runningPath selects the jumping route; an empty array takes the running branch
        // and just runs to the end point.
        if (routineParam.runningPath == null)
        {
            SetLookDirection(routineParam.endPoint);

            // Random.Range(0, 2) returns 0 or 1, so the stop-over jump happens half the time.
            if (Random.Range(0, 2) == 0)
            {
                PlayJumpMotionAsync(routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;

                // Values 0–49 give Wait, 50–69 give Glad and 70–99 give FarmCare: chances of 50,
                // 20 and 30 percent.
                int random = Random.Range(0, 100);
                if (random < 50)
                {
                    PlayAnimeAsync(CharaAnime.Wait);
                    yield return null;
                }
                else if(random < 70)
                {
                    PlayAnimeAsync(CharaAnime.Glad, 2);
                    yield return null;
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.FarmCare);
                    yield return null;
                }

                PlayJumpMotionAsync(routineParam.endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }
            else
            {
                PlayJumpMotionAsync(routineParam.endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;
            }
        }
        else
        {
            var runningPath = routineParam.runningPath;
            SetLookDirection(routineParam.endPoint);
            for (int runningPointIndex = 0; runningPointIndex < runningPath.Length; runningPointIndex++)
            {
                // Each leg lasts its 3D distance divided by running speed, so the pace stays even
                // on legs of any length.
                var length = (GetPosition() - runningPath[runningPointIndex]).magnitude;
                PlayAnimeAndMoveAsync(CharaAnime.Run, runningPath[runningPointIndex], length / character.RunningSpeed);
                yield return null;
            }

            GotoRunningLinerNoNormalize(routineParam.endPoint);
            yield return null;
        }

        // Both routes reach this line only after the character is at the end point.
        character.ForceTryUseDcopartsFrame = 3;
    }

}
