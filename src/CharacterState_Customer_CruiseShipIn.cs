using System.Collections;
using UnityEngine;

/// <summary>
/// A customer on its way home: it goes to the port and waits there for the cruise ship (the
/// customer manager moves the waiting ones on, ApplyCruiseShipInWait). A customer whose order
/// failed walks heartbroken; one that has eaten at a facility is glad first.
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
		while (true)
		{
			yield return null;
		}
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
