/*
 * Seats a customer on a bench decoration and keeps it there: it runs to the grid cell near the
 * entry point, sits down over actionTime seconds, then idles forever. Leaving therefore depends on
 * the state being ended elsewhere, at which point OnFinished calls Finish with useFlag.
 * TapReaction calls TapOpenShop.
 */
using UnityEngine;

/// <summary>
/// 船着いたときに使用するベンチに座って休憩するお客用.
/// </summary>
public class CharacterState_Decoparts_Customer_WaitBench : CharacterState_DecopartsBase
{
	private Bench.RoutineParam	routineParam = null;

	public CharacterState_Decoparts_Customer_WaitBench( Character chara, CharacterAnimeManager anime
		, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Customer_WaitBench )
	{
	}

	protected override void TapReaction()
	{
		character.TapOpenShop();
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && routineParam != null ) {
			((Bench)decoparts).Finish( routineParam.useFlag );
		}
	}

	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (Bench.RoutineParam)param_;

		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	fromPosition = basePosition + routineParam.entryPoint;
		Vector3	toPosition = basePosition + routineParam.actionPoint;

		Vector3	middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.actionStartTiming );



		Vector2Int	pos = MapController.sInstance.GetNearCoord( fromPosition, 0.5f, 0.5f );
		GotoCustomerRunning( pos, Customer.TapDisableFlag );

		yield return null;

		// Faces right when the seat lies to the right of the entry point, e.g. entry x 1 and seat
		// x 2.
		Character.DIRECTION	sitDirection = ( fromPosition.x < toPosition.x ) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		character.Direction = sitDirection;

		animeManager.Play( CharaAnime.Sitdown );

		float	t = 0.0f;
		float	time = routineParam.actionTime;

		// For example, actionTime 0.5 at t 0.25 places the customer halfway from middlePosition to
		// the seat; an actionTime of 0 skips the loop and snaps to the seat.
		while ( t < time ) {
			t += Time.deltaTime;

			SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
			yield return null;
		}

		animeManager.PlayLoop( CharaAnime.Sit, false );
		SetPosition( toPosition );

		while ( true ) {
			yield return null;
		}
	}
}
