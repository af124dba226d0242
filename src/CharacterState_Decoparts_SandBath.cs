/*
 * Walks the pet from the entry point through the middle point to the action point, all offsets
 * from the sand bath's local position. It sleeps there for a random time between the parameter's
 * bounds while the sand bath plays its begin and end animations, then walks back the same way.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SandBath : CharacterState_DecopartsBase
{
	SandBath sandBath;
	SandBath.RoutineParam param;
	SandBath.SandBathType type;

    public CharacterState_Decoparts_SandBath(
        Character chara,
        CharacterAnimeManager anime,
        object param,
        bool resume
        )
        : base(chara, anime, CharacterState.Decoparts_SandBath)
    {
    }

	/// <summary>
	/// Finish runs only once DecopartsRoutine has stored param.
	/// </summary>
	public override void OnFinished ()
	{
		base.OnFinished ();

		if (decoparts != null && param != null) {
			((SandBath)decoparts).Finish (param.useMask);
		}
	}

	/// <summary>
	/// If the bath is moved mid-visit, its end animation plays first and the base moving routine's
	/// enumerator is returned as is.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		if (decoparts != null && param != null) {
			((SandBath)decoparts).PlayEndAnimation (param.decoAnimation);
		}

		return base.OnDecopartsMoving ();
	}

	protected override IEnumerator DecopartsRoutine (object _param, bool resumed)
	{
		sandBath = decoparts.GetComponent<SandBath> ();
		param = (SandBath.RoutineParam)_param;

		var basePosition = decoparts.transform.localPosition;
		var entryPoint = basePosition + param.entryPoint;
		var middlePoint = basePosition + param.middlePoint;
		var actionPoint = basePosition + param.actionPoint;

		type = param.bathType;

		// Front facing is set before the walk and again on arrival.
		character.SetFront ();
		SetDirection (false);

		GotoWalkLinerNoNormalize (middlePoint);
		yield return null;  

		GotoWalkLinerNoNormalize (actionPoint);
		yield return null;

		character.SetFront ();
		SetDirection (false);

		sandBath.PlayBeginAnimation (param.decoAnimation);
		PlayAnimeAsync (CharaAnime.SleepBegin);
		yield return null;

		animeManager.PlayLoop (CharaAnime.Sleeping);
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (param.minActionTime, param.maxActionTime));
		yield return null;

		PlayAnimeAsync (CharaAnime.SleepEnd);
		yield return null;
		sandBath.PlayEndAnimation (param.decoAnimation);

		GotoWalkLinerNoNormalize (middlePoint);
		yield return null;

		GotoWalkLinerNoNormalize (entryPoint);
		yield return null;
	}
}
