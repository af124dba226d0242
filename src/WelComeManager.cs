using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The welcome of the second island's new customers (Singleton): a customer's first order is
/// announced (RegistFirstCustomer; the cruise ship shows its new-customer flag) instead of the
/// customer simply coming. When the island is free the welcome runs, one customer at a time: a few
/// of the island's free cats run to the port and cheer (WelCome_* states), the customer jumps out
/// of the ship in front of the player and greets, then goes to the shop (Customer_EventNewCustomer*)
/// and the cats go back to their walk.
/// </summary>
public class WelComeManager : Singleton<WelComeManager>
{
	/// <summary>Free cats that come to cheer at most.</summary>
	private const int WELCOME_CAT_MAX = 4;
	/// <summary>Seconds the cats get to reach the port before the customer comes out.</summary>
	private const float GATHER_TIME = 3.0f;
	/// <summary>Seconds the greeted customer stays before it goes to the shop.</summary>
	private const float GREET_TIME = 2.0f;

	private List<Customer.CUSTOMER_ID> m_CustomerList = new List<Customer.CUSTOMER_ID>();
	private bool m_EffectStart;

	protected override void Initialize()
	{
	}

	/// <summary>No welcome is running: customers may come.</summary>
	public bool IsReady()
	{
		return !m_EffectStart;
	}

	/// <summary>A welcome is running.</summary>
	public bool EffectStart()
	{
		return m_EffectStart;
	}

	/// <summary>The customers waiting for their welcome.</summary>
	public List<Customer.CUSTOMER_ID> GetCustomerList()
	{
		return m_CustomerList;
	}

	public void RegistFirstCustomer(Customer.CUSTOMER_ID customerId)
	{
		if (!m_CustomerList.Contains(customerId))
		{
			m_CustomerList.Add(customerId);
		}
		if (CruiseShipManager.sInstance != null)
		{
			CruiseShipManager.sInstance.CreateNewCustomerEffect();
		}
	}

	private void Update()
	{
		if (m_EffectStart || m_CustomerList.Count == 0 || !TouchController.m_TouchableFlag)
		{
			return;
		}
		if (PlayerController.I == null || PlayerController.I.GetMapType() != MAP_TYPE.SECOND_MAP
			|| CruiseShipManager.sInstance == null || CustomerManager.sInstance == null)
		{
			return;
		}
		StartCoroutine(_Welcome(m_CustomerList[0]));
	}

	private IEnumerator _Welcome(Customer.CUSTOMER_ID customerId)
	{
		m_EffectStart = true;
		TutorialController.OnStartEffect();
		OrderShopModel.CustomerData data = CustomerManager.sInstance.GetCustomerData(customerId);
		Customer customer = (data != null) ? CustomerManager.sInstance.CreateNewCustomer(customerId, data.OrderId, 0, 1) : null;

		List<Character> cats = _GatherCats();
		float wait = GATHER_TIME;
		while (wait > 0f)
		{
			wait -= Time.deltaTime;
			yield return null;
		}

		CruiseShipManager.sInstance.ReleaseNewCustomerEffect();
		if (customer != null)
		{
			customer.CurrentVisible(true, true);
			customer.ChangeState(CharacterState.Customer_EventNewCustomerJump, 0);
			while (customer != null && !customer.GladWait && !customer.OrderCancelFlag)
			{
				yield return null;
			}
			wait = GREET_TIME;
			while (wait > 0f)
			{
				wait -= Time.deltaTime;
				yield return null;
			}
			if (customer != null && !customer.OrderCancelFlag)
			{
				customer.ChangeState(CharacterState.Customer_EventNewCustomerEnd);
			}
		}

		foreach (Character cat in cats)
		{
			if (cat != null)
			{
				cat.ChangeState(CharacterState.WelCome_End);
			}
		}
		if (CustomerBookManager.sInstance != null)
		{
			CustomerBookManager.sInstance.SetWelcomeMessaged(customerId);
		}
		m_CustomerList.Remove(customerId);
		if (m_CustomerList.Count > 0)
		{
			CruiseShipManager.sInstance.CreateNewCustomerEffect();
		}
		m_EffectStart = false;
		TutorialController.OnStopEffect();
	}

	/// <summary>Sends free island cats (not customers) to places along the port, facing the ship.</summary>
	private List<Character> _GatherCats()
	{
		List<Character> cats = new List<Character>();
		Vector3 from = CruiseShipManager.sInstance.GetPortLine1();
		Vector3 to = CruiseShipManager.sInstance.GetPortLine2();
		foreach (Character chara in Character.GetCharaList())
		{
			if (cats.Count >= WELCOME_CAT_MAX)
			{
				break;
			}
			if (chara == null || chara is Customer || chara.State != CharacterState.Walk || !chara.gameObject.activeInHierarchy)
			{
				continue;
			}
			CharacterState_WelCome_GotoBridge.PARAM param = new CharacterState_WelCome_GotoBridge.PARAM();
			param.Pos = Vector3.Lerp(from, to, (cats.Count + 1f) / (WELCOME_CAT_MAX + 1f));
			param.Direction = Character.DIRECTION.Back;
			chara.ChangeState(CharacterState.WelCome_GotoBridge, param);
			cats.Add(chara);
		}
		return cats;
	}
}
