/*
 * Brings a customer to a white bench and keeps them seated, and tapping the seated character opens
 * the shop. The routine runs to a grid coordinate near the entry point, then sits down while
 * sliding from the middle point to the sit point over sitTime. It then loops the Sit animation and
 * yields forever, so it never ends on its own.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Customer_WaitWhiteBench : CharacterState_DecopartsBase
{
	WhiteBench.RoutineParam			routineParam;

	// 取得直後に呼ばれます。
	public CharacterState_Decoparts_Customer_WaitWhiteBench( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
	: base ( chara, anime, CharacterState.Decoparts_Customer_WaitWhiteBench )
	{
	}

	protected override void TapReaction()
	{
		character.TapOpenShop();
	}

	// StateDataBufにデータのコピーが行われる直前に呼ばれます。
	public override void OnFinished()
	{
		base.OnFinished();
		if ( decoparts != null && routineParam != null ) {
			((WhiteBench)decoparts).Finish( routineParam.useMask );
		}
	}

	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		routineParam			= (WhiteBench.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		Vector3 middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTiming );

		// 指定の座標に向かって移動
		var pos = MapController.sInstance.GetNearCoord( fromPosition, 0.5f, 0.5f );
		GotoCustomerRunning( pos, Customer.TapDisableFlag, true );
		yield return null;

		// 座るときのアニメーションのため、向きを変えておく
		SetDirection( false );
		animeManager.Play( CharaAnime.Sitdown );

		{
			float now = 0.0f;
			float limit = routineParam.sitTime;
			while ( now < limit ) {
				now += Time.deltaTime;
				// now/limit passes 1 on the last frame and Lerp clamps it, so the slide ends on
				// the sit point; SetPosition after the loop also covers a sitTime of zero.
				SetPosition( Vector3.Lerp( middlePosition, toPosition, now / limit ) );
				yield return null;
			}
		}


		SetPosition(toPosition);

		animeManager.PlayLoop( CharaAnime.Sit, false );

		while (true)
		{
		    yield return null;
		}
	}
}
