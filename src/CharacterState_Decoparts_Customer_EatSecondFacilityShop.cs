/*
 * Walks a customer through eating at a secondary facility: it runs to a grid cell by it, runs to
 * the entry point, sits facing lookPoint, eats for a random time, stands, walks and runs back,
 * then returns to the ship. The approach cell comes from GetHosei, which reads m_Shop and
 * m_RoutineParam, so DecopartsRoutine must have set both first. OnFinished releases the seat mask
 * once m_RoutineParam is set. OnDecopartsMoving leaves at once through QuitAction.
 */
using UnityEngine;

/// <summary>
/// セカンダリ施設での飲食をするお客用.
/// </summary>
public class CharacterState_Decoparts_Customer_EatSecondFacilityShop : CharacterState_DecopartsBase
{
	private SecondFacilityShop.RoutineParam	m_RoutineParam = null;
	private SecondFacilityShop				m_Shop = null;

	public CharacterState_Decoparts_Customer_EatSecondFacilityShop( Character chara, CharacterAnimeManager anime
		, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Customer_EatSecondFacilityShop )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && m_RoutineParam != null ) {
			((SecondFacilityShop)decoparts).Finish( m_RoutineParam.useMask );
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
		m_RoutineParam = (SecondFacilityShop.RoutineParam)param_;
		m_Shop = (SecondFacilityShop)decoparts;

		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	fromPosition = basePosition + m_RoutineParam.entryPoint;
		Vector3	toPosition = basePosition + m_RoutineParam.sitPoint;
		Vector3	lookPosition = basePosition + m_RoutineParam.lookPoint;

		Customer customer = character as Customer;

		if ( decoparts == null ) {
			ChangeState( CharacterState.Customer_CruiseShipIn, null );
			yield break;
		}

		if ( customer == null ) {
			ChangeState( CharacterState.Customer_CruiseShipIn, null );
			yield break;
		}

		GotoCustomerRunning( objManager.m_Coord + GetHosei(), Customer.TapEnableFlag );

		yield return null;
		GotoCustomerRunningLiner( fromPosition, Customer.TapEnableFlag );

		yield return null;
		HideShadow();

		// For example, entry (0,0,0), seat (2,1,0) and sitStartTiming 0.5 give (1,0.5,0), the
		// point that standing up returns to.
		Vector3	middlePosition = Vector3.Lerp( fromPosition, toPosition, m_RoutineParam.sitStartTiming );

		SetLookDirection( lookPosition );

		// FacilityFood1's x is flipped when the character's Direction, read after the look call,
		// is left, e.g. (0.2,0.5,0) becomes (-0.2,0.5,0).
		Transform trans = this.character.transform.FindChild( "FacilityFood1" );
		trans.localPosition = Vector3.Scale( trans.localPosition, new Vector3( Character.IsLeft( character.Direction ) ? -1 : 1, 1, 1 ) );

		// Only z goes to the seat now, and the sit-down move brings x and y.
		Vector3 temp1 = character.transform.localPosition;
		temp1.z = toPosition.z;
		SetPosition( temp1 );

		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, toPosition, 0.4f );

		yield return null;
		SetPosition( toPosition );

		SetLookDirection( lookPosition );
		animeManager.PlayLoop( CharaAnime.CustomerEatMiddle, false );

		// Lasts 5 to 10 seconds of summed frame time; an abort ends the wait early, but the
		// stand-up and exit still run.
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
		GotoCustomerRunning( objManager.m_Coord + GetHosei(), Customer.TapEnableFlag );

		yield return null;

		ShipGo();
		yield return null;
	}

	/// <summary>
	/// キャラを船に帰らせる
	/// </summary>
	private void ShipGo()
	{
		// With no character or Customer component, the ship state starts with null parameters.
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

	/// <summary>
	/// The extra cell offset is (1,1) when the shop's turn state matches isSitPositionLeft and
	/// (0,0) otherwise; e.g. a turned shop with a left seat adds one cell to each axis.
	/// </summary>
	private Vector2Int GetHosei()
	{
		if ( m_Shop.IsTurned() != m_RoutineParam.isSitPositionLeft ) {
			return new Vector2Int( 0, 0 );
		} else {
			return new Vector2Int( 1, 1 );
		}
	}
}
