using System.Collections;
using UnityEngine;

/// <summary>
/// A customer on its way home: it goes to the port and boards the cruise ship
/// (Customer_CruiseShipInJump); while the ship is being replaced the customer manager moves the
/// ones at the port to the row that waits for the new one (ApplyCruiseShipInWait). A customer whose
/// order failed walks heartbroken; one that has eaten at a facility is glad first.
/// </summary>
public class CharacterState_Customer_CruiseShipIn : CharacterStateBase
{
	public class PARAM
	{
		public enum KIND
		{
			NORMAL,
			ORDER_FAILED,
			FACILITY_EAT_FOOD,
		}

		public KIND Kind = KIND.NORMAL;
		/// <summary>Where the customer stands when it leaves (the road by the facility it ate at).</summary>
		public Vector3? Position;
	}

	private PARAM m_Param;

	public CharacterState_Customer_CruiseShipIn(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Customer_CruiseShipIn, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		m_Param = param as PARAM;
		if (m_Param == null)
		{
			m_Param = new PARAM();
		}

		if (m_Param.Position.HasValue)
		{
			SetPosition(m_Param.Position.Value);
		}

		if (m_Param.Kind == PARAM.KIND.FACILITY_EAT_FOOD)
		{
			PlayAnimeAsync(CharaAnime.Glad, 2);
			yield return null;
		}

		if (m_Param.Kind == PARAM.KIND.ORDER_FAILED)
		{
			GotoCustomerWalkLiner(CustomerManager.sInstance.GetPortEntrancePosition(), Customer.TapDisableFlag);
			yield return null;
			GotoCustomerWalkLiner(CruiseShipManager.sInstance.GetPortInGo(), Customer.TapDisableFlag);
			yield return null;
		}
		else
		{
			GotoCustomerRunningLiner(CustomerManager.sInstance.GetPortEntrancePosition(), Customer.TapDisableFlag, true);
			yield return null;
			GotoCustomerRunningLiner(CruiseShipManager.sInstance.GetPortInGo(), Customer.TapDisableFlag, false);
			yield return null;
		}

		PlayLoop(CharaAnime.Wait);
		while (GameController.sInstance.ExtendCruiseShipFlag || CruiseShipManager.sInstance.CurrentCruiseShip() == null)
		{
			yield return null;
		}
		ChangeState(CharacterState.Customer_CruiseShipInJump);
	}

	public override CharaAnime _GetMoveAnime(float speed)
	{
		if (m_Param != null && m_Param.Kind == PARAM.KIND.ORDER_FAILED)
		{
			return CharaAnime.HeartbrokenWalk;
		}
		return base._GetMoveAnime(speed);
	}
}
