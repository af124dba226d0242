/*
 * Walks a customer through eating at a donut shop decoration: it runs to a grid cell by the shop,
 * runs to the entry point, sits, eats for a random time, stands, walks and runs back, then returns
 * to the ship. routineParam is kept in a field so that OnFinished can release the seat mask.
 * OnDecopartsMoving leaves at once through QuitAction. Facing and the FacilityFood1 mirroring are
 * set only once the entry point is reached, just before sitting.
 */
using UnityEngine;

/// <summary>
/// ドーナツ屋で飲食するお客用.
/// </summary>
public class CharacterState_Decoparts_Customer_EatDonutShop : CharacterState_DecopartsBase
{
	private DonutShop.RoutineParam	routineParam = null;
	private DonutShop				donutShop = null;

	public CharacterState_Decoparts_Customer_EatDonutShop( Character chara, CharacterAnimeManager anime
		, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Customer_EatDonutShop )
	{
	}

	/// <summary>
	/// The seat mask is released only if DecopartsRoutine has already stored routineParam.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		if ( decoparts != null && routineParam != null ) {
			((DonutShop)decoparts).Finish( routineParam.useMask );
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		QuitAction();
		yield return null;
	}

	/// <summary>
	/// Stops where the character stands, restores the shadow that was hidden for sitting, and sends
	/// the customer back to the ship.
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
		routineParam = (DonutShop.RoutineParam)param_;
		donutShop = (DonutShop)decoparts;

		Vector3	basePosition = decoparts.transform.localPosition;

		Vector3	fromPosition = basePosition + routineParam.entryPoint;
		Vector3	toPosition = basePosition + routineParam.sitPoint;

		Customer customer = character as Customer;

		if (decoparts == null)
		{
			ChangeState(CharacterState.Customer_CruiseShipIn, null);
			yield break;
		}

		if (customer == null)
		{
			ChangeState(CharacterState.Customer_CruiseShipIn, null);
			yield break;
		}

		// Stays (0,0) unless the shop is turned; then, e.g., m_Coord (3,4) becomes (4,5) for both
		// the approach and the return.
		Vector2Int		hosei = Vector2Int.zero;
		if ( decoparts.IsTurned() ) {
			hosei = new Vector2Int( 1, 1 );
		}

		GotoCustomerRunning( objManager.m_Coord + hosei, Customer.TapEnableFlag );

		yield return null;
		GotoCustomerRunningLiner( fromPosition, Customer.TapEnableFlag );

		yield return null;
		HideShadow();

		// For example, entry (0,0,0), seat (2,1,0) and sitStartTiming 0.5 give (1,0.5,0), the
		// point where standing up ends.
		Vector3	middlePosition = Vector3.Lerp( fromPosition, toPosition, routineParam.sitStartTiming );

		// z takes the seat's value first, and x and y reach toPosition through the sit-down move.
		Vector3 temp1 = character.transform.localPosition;
		temp1.z = toPosition.z;
		SetPosition( temp1 );

		Transform trans = this.character.transform.FindChild( "FacilityFood1" );
		Vector3 pos = ( trans != null ) ? trans.localPosition : Vector3.zero;

		// A turned shop mirrors FacilityFood1's x and has the customer face left; otherwise the
		// customer faces right.
		if ( decoparts.IsTurned() ) {
			if ( trans != null ) {
				trans.localPosition = Vector3.Scale( pos, new Vector3( -1, 1, 1 ) );
			}
			character.Direction = Character.DIRECTION.Left;
		} else {
			if ( trans != null ) {
				trans.localPosition = Vector3.Scale( pos, new Vector3( 1, 1, 1 ) );
			}
			character.Direction = Character.DIRECTION.Right;
		}
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, toPosition, 0.4f );

		yield return null;
		SetPosition( toPosition );

		SetLookDirection( decoparts.GetCenter() );
		animeManager.PlayLoop( CharaAnime.CustomerEatMiddle, false );

		// Lasts 5 to 10 seconds of summed frame time and can be cut short by an abort request,
		// after which the customer still stands and leaves.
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
		// A missing character or Customer component falls back to the ship state with null
		// parameters.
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
