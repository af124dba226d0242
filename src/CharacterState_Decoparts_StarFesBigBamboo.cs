/*
 * Walks the character from the bamboo decoration to its paint point, paints for a random time
 * between param.minActionTime and maxActionTime, celebrates for 3 s and walks back to the entry
 * point; both points are offsets from the decoration's local position.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_StarFesBigBamboo : CharacterState_DecopartsBase
{
	StarFesBigBamboo.RoutineParam param;

    public CharacterState_Decoparts_StarFesBigBamboo(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StarFesBigBamboo)
    {
    }

    public override void OnFinished()
    {
		base.OnFinished();

        // Finish gets the use mask only when the routine set param, and runs after the base
        // cleanup.
        if (decoparts != null && param != null)
        {
            ((StarFesBigBamboo)decoparts).Finish(param.useMask);
        }
    }

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (StarFesBigBamboo.RoutineParam)_param;

        //位置を計算する
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 paintEndPoint = basePosition + param.paintPoint;

        character.SetFront();
        SetDirection(false);
        GotoWalkLinerNoNormalize(paintEndPoint, null, 1.5f);
        yield return null;

        // The walk used the unreversed direction; isReverse applies only while painting.
        SetDirection(param.isReverse);
        animeManager.PlayLoop(CharaAnime.Paint, false);
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Glad, false);
        WaitForSecondWithRequestingAbort(3.0f);
        yield return null;

        GotoWalkLiner(entryPoint);
        yield return null;
	}
}
