/*
 * Moves a character to a Winter17SnowMan deco part. DecopartsRoutine stores the RoutineParam and
 * the component and handles only ActionType.IN; every other type ends without doing anything.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Winter17SnowMan : CharacterState_DecopartsBase
{
	private Winter17SnowMan m_Decoparts;
	private Winter17SnowMan.RoutineParam routineParam;
	private Winter17SnowMan.RouteParam routeParam;
	/// <summary>
	/// Starts at NUM and is never assigned in this class.
	/// </summary>
	private Winter17SnowMan.ActionType actionType = Winter17SnowMan.ActionType.NUM;

	public CharacterState_Decoparts_Winter17SnowMan(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_Winter17SnowMan)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		// routineParam stays null if the state ends before DecopartsRoutine runs, and Finish is
		// skipped in that case.
		if (decoparts != null && routineParam != null) 
		{
			((Winter17SnowMan)decoparts).Finish (routineParam.useFlag, this.character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if( decoparts != null )
		{
			// Resets the part's scale and rotation to identity before the base moving routine
			// runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Winter17SnowMan.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<Winter17SnowMan> ();

		Winter17SnowMan.ActionType type = routineParam.actionType;

		switch (type)
		{
		case  Winter17SnowMan.ActionType.IN:
			{
				RunAsyncAndBlockedResume( InRoutine(routineParam, resumed) );
				yield return null;
			}
			break;

		}
	}


	private IEnumerator InRoutine(Winter17SnowMan.RoutineParam param, bool resumed)
	{
		GotoRunningLiner (param.entryPoint);
		yield return null;


		// The facing depends on whether the part is turned: BackRight when it is not, Back when it
		// is.
		if (m_Decoparts.IsTurned () == false) 
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		} 
		else 
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		animeManager.PlayLoop (CharaAnime.Wait, false);


		yield return null;

		// しばし待機
		float time = 1.0f;
		// Counts down about one second of frames; the loop ends on the first frame that takes the
		// total to zero or below.
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// The int Range excludes 3, so the value passed is 1 or 2.
		PlayAnimeAsync (CharaAnime.GladMute2, Random.Range(1, 3));
		yield return null;

		animeManager.PlayLoop (CharaAnime.Wait, false);
		yield return null;

		time = 0.5f;
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

	}
}
