using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A visiting shopper of the second island: a cat (Character) that comes on the cruise ship with an
/// order (OrderShopModel.CustomerData, kept by CustomerManager), queues at the shop, and leaves by
/// the ship when the order is served or cancelled. Its looks come from CustomerCatSetting.
/// How it enters (INITAILIZE_TYPE): GAME_SHIP jumps out of the ship (Customer_CruiseShipGo),
/// GAME_CENTERPARK walks in from the centre park's entrance (Customer_CenterParkGo),
/// EVENT_NEWCUSTOMER waits hidden in the ship for its welcome (WelComeManager), UI is a model shown
/// in a dialog (Customer_UI). Its work states are counted by CustomerManager, not CatController.
/// </summary>
public class Customer : Character
{
	//===================================================================
	// DEFINE
	//===================================================================
	/// <summary>
	/// The customers; the number is the one saved and sent to the server (NONE: no customer).
	/// </summary>
	public enum CUSTOMER_ID
	{
		NONE = -1,
		PATTERN001 = 1,
		PATTERN006 = 6,
		PATTERN012 = 12,
		PATTERN015 = 15,
		PATTERN017 = 17,
		MONO001 = 101,
		CELEB001 = 201,
	}

	public enum INITAILIZE_TYPE
	{
		GAME_SHIP,
		GAME_CENTERPARK,
		EVENT_NEWCUSTOMER,
		UI,
	}

	public enum RARITY
	{
		NONE,
		NORMAL,
		RARE,
		CELEB,
	}

	/// <summary>The coloured parts of a customer's coat (CustomerCatSetting.InnerClass.PartsColor, by this index).</summary>
	public enum COLOR_PARTS
	{
		BASE,
		BODY_2_BASE,
		CHEEKS_RIGHT,
		SABI_LEFT,
		EAR_RIGHT,
		HACHI,
		TORA_HEAD,
	}

	/// <summary>While it moves, a tap on the customer opens its order (GotoCustomer* helpers).</summary>
	public const bool TapEnableFlag = true;
	public const bool TapDisableFlag = false;

	/// <summary>The centre park's cells, where customers walk and queue.</summary>
	private static readonly Vector2Int CENTER_PARK_MIN = new Vector2Int(11, 7);
	private static readonly Vector2Int CENTER_PARK_MAX = new Vector2Int(16, 12);

	//===================================================================
	// MEMBERS
	//===================================================================
	private CUSTOMER_ID m_CustomerId = CUSTOMER_ID.NONE;
	private INITAILIZE_TYPE m_InitializeType = INITAILIZE_TYPE.GAME_SHIP;
	private int m_OrderId = -1;
	private int m_Island2StackInfoIndex = -1;

	/// <summary>The order was given up: the waiting states send the customer home.</summary>
	public bool OrderCancelFlag;
	public bool OrderSuccessFlag;
	/// <summary>A new customer has landed from its jump out of the ship.</summary>
	public bool LandingFlag;
	/// <summary>A new customer has greeted and waits for the welcome to end.</summary>
	public bool GladWait;
	/// <summary>Where a new customer lands in front of the player.</summary>
	public Vector3 NewCustomerPos;
	/// <summary>Its place in the row waiting at the port for the ship (Customer_CruiseShipInWait).</summary>
	public int CruiseShipWaitIndex;
	/// <summary>The facility it eats at after its order (IsFacilityOrder).</summary>
	public ItemList TargetFacility = ItemList.NONE;

	public CUSTOMER_ID CustomerId
	{
		get { return m_CustomerId; }
	}

	public INITAILIZE_TYPE InitializeType
	{
		get { return m_InitializeType; }
	}

	public int OrderId
	{
		get { return m_OrderId; }
	}

	/// <summary>Its place in the shop's queue (GameController.island2StackInfo); -1 for none.</summary>
	public int Island2StackInfoIndex
	{
		get { return m_Island2StackInfoIndex; }
		set { m_Island2StackInfoIndex = value; }
	}

	/// <summary>The cell at the port's entrance, where the welcoming cats gather.</summary>
	public static Vector2Int PortEntrance
	{
		get { return MapController.sInstance.Position2NearCoord(CustomerManager.sInstance.GetPortEntrancePosition()); }
	}

	//===================================================================
	// SETUP
	//===================================================================
	/// <summary>
	/// Makes this the customer of config with the order, entering the island the type's way
	/// (isUI: a model in a dialog). False when config is missing.
	/// </summary>
	public bool Setup(CustomerCatSetting.InnerClass config, INITAILIZE_TYPE initializeType, int orderId, bool isUI)
	{
		if (config == null)
		{
			return false;
		}
		m_CustomerId = config.CustomerId;
		m_InitializeType = isUI ? INITAILIZE_TYPE.UI : initializeType;
		m_OrderId = orderId;
		m_NId = (int)config.CustomerId;
		m_NName = config.CustomerId.ToString();
		m_Island2StackInfoIndex = -1;
		OrderCancelFlag = false;
		OrderSuccessFlag = false;
		LandingFlag = false;
		GladWait = false;

		Color color;
		if (GetPartsColor(m_CustomerId, COLOR_PARTS.BASE, out color))
		{
			charaColor = color;
			UpdateColor(true);
		}

		switch (m_InitializeType)
		{
		case INITAILIZE_TYPE.GAME_SHIP:
			SetStartState(CharacterState.Customer_CruiseShipGo);
			break;
		case INITAILIZE_TYPE.GAME_CENTERPARK:
			transform.localPosition = CustomerManager.sInstance.GetCenterParkEntrancePosition();
			SetStartState(CharacterState.Customer_CenterParkGo);
			break;
		case INITAILIZE_TYPE.EVENT_NEWCUSTOMER:
			SetStartState(CharacterState.Customer_EventNewCustomerWait);
			break;
		default:
			SetStartState(CharacterState.Customer_UI);
			break;
		}
		return true;
	}

	/// <summary>
	/// A customer's model for a dialog, in its wait pose; hide shows only its shape (a customer not
	/// yet welcomed). Null when the customer has no setting.
	/// </summary>
	public static Customer CreateUI(CUSTOMER_ID customerId, bool hide = false)
	{
		CustomerCatSetting.InnerClass config = GameController.sInstance.CustomerCatSetting.GetParam(customerId);
		GameObject go = Object.Instantiate(CustomerManager.sInstance.characterPrefab);
		go.name = customerId.ToString();
		Customer customer = go.GetComponent<Customer>();
		if (customer == null || !customer.Setup(config, INITAILIZE_TYPE.UI, -1, true))
		{
			Object.Destroy(go);
			return null;
		}
		if (hide)
		{
			customer.charaColor = Color.black;
			customer.UpdateColor(true);
		}
		return customer;
	}

	/// <summary>The colour of a part of the customer's coat; false when the customer has no such part.</summary>
	public static bool GetPartsColor(CUSTOMER_ID customerId, COLOR_PARTS parts, out Color color)
	{
		color = Color.white;
		CustomerCatSetting.InnerClass config = GameController.sInstance.CustomerCatSetting.GetParam(customerId);
		if (config == null || config.PartsColor == null || config.PartsColor.Length <= (int)parts)
		{
			return false;
		}
		color = config.PartsColor[(int)parts];
		// A part the coat does not have is left clear.
		return color.a > 0f;
	}

	/// <summary>Before the customer's object goes: its place in the queue is given back.</summary>
	public void Release()
	{
		if (m_Island2StackInfoIndex != -1)
		{
			GameController.ReleaseIsland2StackInfo(this);
		}
	}

	/// <summary>Shows or hides the customer; shadow: its shadow as well.</summary>
	public void CurrentVisible(bool visible, bool shadow)
	{
		CurrentVisible(visible);
		if (!shadow && animeManager != null && animeManager.shadow != null)
		{
			animeManager.shadow.SetActive(false);
		}
	}

	//===================================================================
	// ORDER
	//===================================================================
	/// <summary>The customer has reached the shop's park and its order can be taken.</summary>
	public bool CheckOrder()
	{
		switch (State)
		{
		case CharacterState.Customer_Walk:
		case CharacterState.Customer_Wait:
		case CharacterState.Customer_WaitStand:
		case CharacterState.Customer_WaitLine:
			return true;
		}
		return false;
	}

	/// <summary>The order is given up: a queued or landing customer sees the flag, any other goes home now.</summary>
	public void OrderCancel()
	{
		OrderCancelFlag = true;
		switch (State)
		{
		case CharacterState.Customer_WaitLine:
		case CharacterState.Customer_WaitStand:
		case CharacterState.Customer_EventNewCustomerJump:
		case CharacterState.Customer_OrderCancel:
			break;
		default:
			ChangeState(CharacterState.Customer_OrderCancel);
			break;
		}
	}

	/// <summary>
	/// After a served order: when a placed facility makes one of the ordered items and has a seat
	/// for the customer, it goes to eat there (facilityItem, its use param and state).
	/// </summary>
	public bool IsFacilityOrder(ref ItemList facilityItem, ref DecopartsManager.Param decoParam, ref CharacterState state)
	{
		if (m_OrderId < 0 || GameController.sInstance.OrderListIsland2 == null)
		{
			return false;
		}
		OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.GetParam(m_OrderId);
		if (order == null)
		{
			return false;
		}
		List<int> facilityIds = new List<int>();
		for (int i = 0; i < order.GetItemCount(); i++)
		{
			ItemListParam.InnerClass item = GameController.GetItemParam(order.GetOrderItem(i));
			if (item != null && item.FacilityId != -1)
			{
				facilityIds.Add(item.FacilityId);
			}
		}
		foreach (Transform facilityTransform in GameController.GetFacilityTransforms())
		{
			ProcessingFacilityManager facility = facilityTransform.GetComponent<ProcessingFacilityManager>();
			DecopartsManager deco = facilityTransform.GetComponent<DecopartsManager>();
			if (facility == null || deco == null || !facilityIds.Contains(facility.m_ProcessingFacilityId))
			{
				continue;
			}
			DecopartsManager.Param param = deco.TryUse(this);
			if (param == null)
			{
				continue;
			}
			ObjectManager obj = facilityTransform.GetComponent<ObjectManager>();
			facilityItem = (obj != null) ? obj.m_Item : ItemList.NONE;
			decoParam = param;
			state = param.state;
			return true;
		}
		return false;
	}

	/// <summary>The nearest place of the centre park's paths, where a customer leaving a facility goes first.</summary>
	public Vector3 GetIsland2NearRoad()
	{
		Vector2Int coord = MapController.sInstance.Position2NearCoord(transform.localPosition);
		coord.x = Mathf.Clamp(coord.x, CENTER_PARK_MIN.x, CENTER_PARK_MAX.x);
		coord.y = Mathf.Clamp(coord.y, CENTER_PARK_MIN.y, CENTER_PARK_MAX.y);
		return MapController.sInstance.GetPositionByCoord(coord);
	}

	/// <summary>A tap on a customer that has reached the shop opens its order.</summary>
	public override void TapOpenShop()
	{
		if (!CheckOrder() || CustomerManager.sInstance == null)
		{
			return;
		}
		OrderShopModel.CustomerData data = CustomerManager.sInstance.GetCustomerData(m_CustomerId);
		if (data != null)
		{
			UIController.OpenShopOrderDialog(data);
			TutorialController.OnTapOrderChara();
		}
	}

	//===================================================================
	// WORK
	//===================================================================
	protected override void BeginWork(CharacterState state, object param, bool resumed)
	{
		CustomerManager.BeginWork(this, state, param, resumed);
	}

	protected override void EndWork(CharacterState state)
	{
		CustomerManager.EndWork(this, state);
	}
}
