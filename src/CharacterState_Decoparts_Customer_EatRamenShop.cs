/*
 * Walks a customer through eating at a ramen shop decoration: it runs to a grid cell by the shop,
 * runs to the entry point, sits, eats for a random time, stands, walks back to the entry point and
 * returns to the ship. The exit goes straight from the entry point to ShipGo without running back
 * to the grid cell. routineParam is kept so that OnFinished can release the seat mask.
 * OnDecopartsMoving leaves at once through QuitAction.
 */
using UnityEngine;

public class CharacterState_Decoparts_Customer_EatRamenShop : CharacterState_DecopartsBase
{
	private RamenShop.RoutineParam	routineParam = null;
	private RamenShop				shop = null;

	public CharacterState_Decoparts_Customer_EatRamenShop( Character chara, CharacterAnimeManager anime
		, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Customer_EatRamenShop )
	{
	}

	/// <summary>
	/// Nothing is released if the state ends before DecopartsRoutine stores routineParam.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && routineParam != null ) {
			((RamenShop)decoparts).Finish( routineParam.useMask );
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		QuitAction();
		yield return null;
	}

	/// <summary>
	/// Pins the current position, restores the shadow and heads for the ship.
	/// </summary>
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
		routineParam = (RamenShop.RoutineParam)param_;
		shop = (RamenShop)decoparts;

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

		// A turned shop approaches from one cell further on both axes, e.g. m_Coord (3,4) gives
		// (4,5), and it also mirrors FacilityFood1's x.
		Vector2Int hosei = Vector2Int.zero;
		Transform trans = this.character.transform.FindChild( "FacilityFood1" );
		Vector3 pos = ( trans != null ) ? trans.localPosition : Vector3.zero;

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

		Vector3 temp1 = character.transform.localPosition;
		temp1.z = toPosition.z;
		SetPosition( temp1 );

		// A turned shop seats the customer facing right, and an unturned one facing left.
		if ( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Right;
		} else {
			character.Direction = Character.DIRECTION.Left;
		}
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, toPosition, 0.4f );

		yield return null;
		SetPosition( toPosition );

		SetLookDirection( decoparts.GetCenter() );
		animeManager.PlayLoop( CharaAnime.EatBackMiddle, false );

		// Eats for 5 to 10 seconds of summed frame time; an abort request only shortens this wait.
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

		ShipGo();
		yield return null;
	}

	/// <summary>
	/// キャラを船に帰らせる
	/// </summary>
	private void ShipGo()
	{
		// Falls back to the ship state with null parameters when there is no character or Customer
		// component; otherwise it passes the eat-food kind and the near-road position.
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
