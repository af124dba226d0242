/*
 * Walks a customer through eating at a soup shop decoration: it runs to a grid cell by the shop,
 * runs to the entry point, sits, eats for a random time, stands, walks back to the entry point and
 * returns to the ship. There is no run back to the grid cell. routineParam is kept so that
 * OnFinished can release the seat mask. OnDecopartsMoving leaves at once through QuitAction.
 */
using UnityEngine;

public class CharacterState_Decoparts_Customer_EatSoupShop : CharacterState_DecopartsBase
{
	private SoupShop.RoutineParam	routineParam = null;
	private SoupShop				shop = null;

	public CharacterState_Decoparts_Customer_EatSoupShop( Character chara, CharacterAnimeManager anime
		, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Customer_EatSoupShop )
	{
	}

	/// <summary>
	/// There is nothing to release when the state ends before DecopartsRoutine stores routineParam.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && routineParam != null ) {
			((SoupShop)decoparts).Finish( routineParam.useMask );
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
		routineParam = (SoupShop.RoutineParam)param_;
		shop = (SoupShop)decoparts;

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

		// Here the extra cell goes to the unturned shop: unturned m_Coord (3,4) gives (4,5), while
		// turned keeps (3,4). Only the turned shop mirrors FacilityFood1's x.
		Vector2Int hosei = Vector2Int.zero;
		Transform trans = this.character.transform.FindChild( "FacilityFood1" );
		Vector3 pos = ( trans != null ) ? trans.localPosition : Vector3.zero;

		if ( decoparts.IsTurned() ) {
			if ( trans != null ) {
				trans.localPosition = Vector3.Scale( pos, new Vector3( -1, 1, 1 ) );
			}
			hosei = new Vector2Int( 0, 0 );
		} else {
			if ( trans != null ) {
				trans.localPosition = Vector3.Scale( pos, new Vector3( 1, 1, 1 ) );
			}
			hosei = new Vector2Int( 1, 1 );
		}

		GotoCustomerRunning( objManager.m_Coord + hosei, Customer.TapEnableFlag );

		yield return null;
		GotoCustomerRunningLiner( fromPosition, Customer.TapEnableFlag );

		yield return null;
		HideShadow();

		// For example, entry (0,0,0), seat (2,1,0) and sitStartTiming 0.5 give (1,0.5,0), which is
		// where standing up ends.
		Vector3	middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTiming );

		// z is set to the seat's value first, so only x and y change in the sit-down move.
		Vector3 temp1 = character.transform.localPosition;
		temp1.z = toPosition.z;
		SetPosition( temp1 );
		// Turned shops seat the customer facing left, and unturned ones facing right.
		if ( decoparts.IsTurned() ) {
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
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
		// With no character or Customer component, the ship state starts without parameters;
		// otherwise it gets the eat-food kind and GetIsland2NearRoad's position.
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
