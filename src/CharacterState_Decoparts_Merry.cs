/*
 * Sits a character on a merry deco part. The character walks to the sit point and starts the
 * part's BGM and animation. It then either plays a glad animation or sleeps, and walks back to the
 * entry point. OnFinished and OnDecopartsMoving call Finish with the param's useMask once the
 * routine has stored the part and param.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Merry : CharacterState_DecopartsBase
{
	private Merry merry = null;
	private Merry.RoutineParam param = null;

	public CharacterState_Decoparts_Merry(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Merry){

	}

	public override void OnFinished(){
        base.OnFinished();

        if( decoparts != null && param != null )
        {
            merry.Finish(param.useMask);
        }
	}

    protected override IEnumerator OnDecopartsMoving()
    {
        if( decoparts != null && merry != null && param != null )
        {
            merry.Finish(param.useMask);
        }

        return base.OnDecopartsMoving();
    }

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		merry = decoparts as Merry;
        param = _param as Merry.RoutineParam;

        var basePosition = decoparts.transform.localPosition;
        var entryPoint = basePosition + param.entryPoint;
        var sitEndPoint = basePosition + param.sitPoint;

		character.SetFront();
        SetDirection(false);

        GotoWalkLinerNoNormalize(sitEndPoint);
        yield return null;

		merry.RequestPlayBGM(); yield return null;
		merry.PlayMerryAnimation(param.animName); yield return null;

        int random = param.sleepPro;

        // Faces LEFT when the entry point lies left of the sit point.
        character.Direction = ((entryPoint.x < sitEndPoint.x) ? Character.DIRECTION.LEFT : 0);

        // The integer roll runs 0 to 99: with sleepPro 30, rolls 31 to 99 play GladMute three
        // times and rolls 0 to 30 lead to sleeping.
        if( UnityEngine.Random.Range(0, 100) > random )
        {
            animeManager.Play(CharaAnime.GladMute, 3, null);
            WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(param.minActionTime, param.maxActionTime) );
            yield return null;
        }
        else
        {
            SetLookDirectionLR(decoparts.transform.localPosition);

            PlayAnimeAsync(CharaAnime.SleepBegin);
            yield return null;

            animeManager.PlayLoop(CharaAnime.Sleeping);

            WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(param.minActionTime, param.maxActionTime) );
            yield return null;
        }

        // GotoWalkLinerNoNormalize じゃなくていい.
        GotoWalkLiner(entryPoint);

        yield return null;
	}
}
