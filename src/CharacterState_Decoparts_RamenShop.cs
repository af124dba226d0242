/*
 * Seats a character at a ramen shop prop. It walks to a point part way to the seat, sits while the
 * shop's facility is cooking, then gets up and walks back to the entry point. OnFinished calls
 * Finish with the mask from the parameters once DecopartsRoutine has stored them.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_RamenShop : CharacterState_DecopartsBase
{
	private RamenShop.RoutineParam routineParam = null;
  private RamenShop ramenShop = null;

	public CharacterState_Decoparts_RamenShop( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_RamenShop )
	{}

	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null && routineParam != null )
		{
			((RamenShop)decoparts).Finish( routineParam.useMask );
		}
	}

	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (RamenShop.RoutineParam)param_;
    ramenShop = (RamenShop)decoparts;

		Vector3 basePosition = decoparts.transform.localPosition;
		var fromPosition = basePosition + routineParam.entryPoint;
		var toPosition = basePosition + routineParam.sitPoint;
		// sitStartTiming is a fraction here: 0.5 puts the stop halfway between entry and seat, and
		// the sit animation moves over the rest.
		var middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTiming );

    // そのまま店に入る
    KeepGotoNoNormalize( middlePosition );
    
    yield return null;
    SetLookDirection( fromPosition );

		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, toPosition, routineParam.sitTime );
		yield return null;

    SetPosition( toPosition );

		// 座ってラーメン作り終わるのを待つ
    SetLookDirection( decoparts.GetCenter() );
    animeManager.PlayLoop( CharaAnime.Sit2 );
		float sit_time = Random.Range( routineParam.minActionTime, routineParam.maxActionTime );
		float delta_time = 0;
		// Leaves on abort, when the facility's cooking start time is 0 or less, when its wait list
		// is empty, or once the random time has passed; a random time of 0 ends the wait before
		// the first frame.
		while( !RequestingAbort() )
		{
		  if( routineParam.facility.m_CookingStartTime <= 0 )
		    break;
		  if( routineParam.facility.GetWaitItemList().Count <= 0 )
		    break;
		  if( !( sit_time > delta_time ) )
		    break;

			delta_time += Time.deltaTime;
			yield return null;
		}
    
		SetLookDirection( fromPosition );

		PlayAnimeAndMoveAsync( CharaAnime.Situp2, middlePosition, routineParam.sitTime );
		yield return null;
    SetPosition( middlePosition );

    // そのまま店から出る
    GotoWalkLinerNoNormalize( fromPosition );

    yield return null;
	}	
}
