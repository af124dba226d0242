/*
 * Walks a customer through eating at a crepe shop decoration: it runs to a grid cell by the shop,
 * runs to the entry point, sits, eats for a random time, stands, walks and runs back, then returns
 * to the ship. DecopartsRoutine stores routineParam in a field so that OnFinished can release the
 * seat mask with Finish. OnDecopartsMoving ends the visit at once through QuitAction. Both that
 * path and the normal path finish in ShipGo.
 */
using UnityEngine;

public class CharacterState_Decoparts_Customer_EatCrepeShop : CharacterState_DecopartsBase
{
	private CrepeShop.RoutineParam	routineParam = null;
	private CrepeShop				shop = null;

	public CharacterState_Decoparts_Customer_EatCrepeShop( Character chara, CharacterAnimeManager anime
		, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Customer_EatCrepeShop )
	{
	}

	/// <summary>
	/// Finish runs only after DecopartsRoutine has stored routineParam, so ending the state earlier
	/// frees nothing.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && routineParam != null ) {
			((CrepeShop)decoparts).Finish( routineParam.useMask );
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		QuitAction();
		yield return null;
	}

	private void QuitAction()
	{
		SetPosition( GetPosition() );

		if ( RequestingAbort() ) {
			Exit();
		}
		else {
			Exit();
		}

		RestoreShadow();

		ShipGo();
	}


	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (CrepeShop.RoutineParam)param_;
		shop = (CrepeShop)decoparts;

		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	fromPosition = basePosition + routineParam.entryPoint;
		Vector3	toPosition = basePosition + routineParam.sitPoint;

		Customer customer = character as Customer;

		if ( decoparts == null ) {
			ChangeState( CharacterState.Customer_CruiseShipIn, null );
			yield break;
		}

		if ( customer == null ) {
			ChangeState( CharacterState.Customer_CruiseShipIn, null );
			yield break;
		}

		// A turned shop approaches from one cell further on both axes, e.g. m_Coord (3,4) becomes
		// (4,5).
		Vector2Int hosei = Vector2Int.zero;
		Transform trans = this.character.transform.FindChild( "FacilityFood1" );
		Vector3 pos = ( trans != null ) ? trans.localPosition : Vector3.zero;

		// When the shop is turned, FacilityFood1's x is mirrored, e.g. (0.2,0.5,0) becomes
		// (-0.2,0.5,0).
		if ( decoparts.IsTurned() ) {
			if ( trans != null ) {
				trans.localPosition = Vector3.Scale( pos, new Vector3( -1, 1, 1 ) );
			}
			hosei = new Vector2Int( 1, 1 );
		} else {
			if ( trans != null ) {
				trans.localPosition = Vector3.Scale( pos, new Vector3( 1, 1, 1 ) );
			}
			hosei = new Vector2Int( 0, 0 );
		}



		GotoCustomerRunning( objManager.m_Coord + hosei, Customer.TapEnableFlag );

		yield return null;
		GotoCustomerRunningLiner( fromPosition, Customer.TapEnableFlag );

		yield return null;
		HideShadow();

		// For example, entry (0,0,0), seat (2,1,0) and sitStartTiming 0.5 give (1,0.5,0), which is
		// where standing up ends.
		Vector3	middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTiming );

		// Only z is snapped to the seat first, and the sit-down move carries x and y to
		// toPosition.
		Vector3 temp1 = character.transform.localPosition;
		temp1.z = toPosition.z;
		SetPosition( temp1 );
		if ( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, toPosition, 0.4f );

		yield return null;
		SetPosition( toPosition );

		SetLookDirection( decoparts.GetCenter() );
		animeManager.PlayLoop( CharaAnime.CustomerEatMiddle, false );

		// Eats for 5 to 10 seconds of summed frame time; an abort ends the wait early, but the
		// customer still stands and leaves.
		float	t = UnityEngine.Random.Range( 5.0f, 10.0f );
		float	deltaTime = 0.0f;

		while ( !RequestingAbort() && t > deltaTime ) {
			deltaTime += Time.deltaTime;
			yield return null;
		}

		SetLookDirection( fromPosition );

		PlayAnimeAndMoveAsync( CharaAnime.Situp2, middlePosition, 0.4f );

		yield return null;
		SetPosition( middlePosition );

		RestoreShadow();

		GotoWalkLinerNoNormalize( fromPosition );

		yield return null;
		// Reusing hosei sends the customer back to the cell it arrived at.
		GotoCustomerRunning( objManager.m_Coord + hosei, Customer.TapEnableFlag );

		yield return null;
		ShipGo();
		yield return null;
	}

	/// <summary>
	/// キャラを船に帰らせる
	/// </summary>
	private void ShipGo()
	{
		// Without a character or a Customer component, the ship state starts with null parameters;
		// otherwise it gets the eat-food kind and the road position from GetIsland2NearRoad.
		if (character == null)
		{
			ChangeState(CharacterState.Customer_CruiseShipIn, null);
			return;
		}

		Customer customer = character.GetComponent<Customer>();
		if (customer == null)
		{
			ChangeState(CharacterState.Customer_CruiseShipIn, null);
			return;
		}
		CharacterState_Customer_CruiseShipIn.PARAM param = new CharacterState_Customer_CruiseShipIn.PARAM();
		param.Kind = CharacterState_Customer_CruiseShipIn.PARAM.KIND.FACILITY_EAT_FOOD;
		param.Position = customer.GetIsland2NearRoad();
		ChangeState(CharacterState.Customer_CruiseShipIn, param);
	}

}
