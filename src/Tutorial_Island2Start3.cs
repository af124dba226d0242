/*
 * Tutorial steps that introduce the cruise ship and the island-2 customer order. The camera pans
 * to the ship, and a PATTERN006 customer is spawned with an order carrying one placeholder
 * present. The camera tracks the customer; the player is then asked to tap it and to clear the
 * order. Methods set up each step, while Update advances steps that wait on state: the customer's
 * movement state, the order dialog being forefront, and the customer entering the ship.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_Island2Start3 : TutorialBase2<Tutorial_Island2Start3>
{
	public enum StateList
	{
		FOCUS_CRUISESHIP,
		SPEECH60,
		SUMMON_CUSTOMER,
		TRACK_CUSTOMER,
		WAIT_TAP_CUSTOMER,
		CUSTOMERSPEECH1,
		WAIT_CLEAR_ORDER,
		CUSTOMERSPEECH2,
		SPEECH61
	}

	private static int TUTORIAL_ORDER_ID = 0;
	public static Tutorial_Island2Start3 sInstance = null;

	private static Vector3 m_GameCameraOffset = new Vector3( 0.0f, 3.0f, -1.0f );

	private Customer m_Customer = null;

	private DialogBase m_DialogOrderShopIsland2;

	public void FOCUS_CRUISESHIP()
	{
		SaveProgress();
		// If the locator is missing, the error is logged and the tutorial moves on at once rather
		// than panning.
		Transform target = GameController.sInstance.m_Game.transform.FindChild("CruiseShipLocater");

		if ( target == null )
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return ;
		}

		GameCamera.MoveHighSpeed((Vector2)target.position, -1, null);

		// Advances 1.5 seconds after the pan starts.
		NextTutorial(1.5f);
	}

	public void SPEECH60()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 60, 0, true);
	}
	
	public void SUMMON_CUSTOMER()
	{
		SaveProgress();
		List<OrderShopModel.SpecialPresent> presentList = new List<OrderShopModel.SpecialPresent>()
		{
			new OrderShopModel.SpecialPresent()
			{
				// The order carries a single entry with ItemId -1 and ItemCount 0.
				ItemId = -1 ,
				ItemCount = 0 ,
			}
		};

		var present = presentList;

		// The coin count is drawn for PATTERN006 and order ID 0, then passed into the generated
		// order.
		int nyanCoin = CustomerUtil.LotNyanCoinCount(Customer.CUSTOMER_ID.PATTERN006, TUTORIAL_ORDER_ID);

		var order = CustomerManager.sInstance.TutorialGenerateOrder(TUTORIAL_ORDER_ID, Customer.CUSTOMER_ID.PATTERN006, nyanCoin, present, false, string.Empty);

		m_Customer = CustomerManager.sInstance.TutorialGenerateCustomer(order);

		NextTutorial();
	}

	public void TRACK_CUSTOMER()
	{
		SaveProgress();
		// Touch input stays off while the camera tracks the customer; WAIT_TAP_CUSTOMER turns it
		// back on.
		TouchController.m_TouchableFlag = false;
		List<Customer> customerList = CustomerManager.GetCustomerList();

		if(customerList == null || customerList.Count == 0)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return ;
		}

		// Reads the first customer from the list, so m_Customer is set even when this instance did
		// not run SUMMON_CUSTOMER.
		m_Customer = customerList[0];
		// The cast drops z, so the camera follows at offset (0, 3).
		GameCamera.StartTracking( m_Customer.transform, (Vector2)m_GameCameraOffset);
		
	}

	public void WAIT_TAP_CUSTOMER()
	{
		SaveProgress();
		TouchController.m_TouchableFlag = true;
		// Tracking is stopped before the arrow is placed over the customer at the full offset (0,
		// 3, -1).
		GameCamera.StopTracking();

		List<Customer> customerList = CustomerManager.GetCustomerList();

		if(customerList == null || customerList.Count == 0)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return ;
		}

		m_Customer = customerList[0];

		line.ActiveGameArrow( m_GameCameraOffset , m_Customer.transform);
	}

	public void CUSTOMERSPEECH1()
	{
		// No progress is saved for this speech step.
		Speech(Tutorial.SpeechCatType.CUSTOMER_PATTERN006_NO_IMG, 1, 1f, false);
	}

	public void WAIT_CLEAR_ORDER()
	{
		SaveProgress();
		
		List<Customer> customerList = CustomerManager.GetCustomerList();
		
		if(customerList == null || customerList.Count == 0)
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return ;
		}
		
		// Refetches the customer so that Update can watch its state.
		m_Customer = customerList[0];
	}
	
	public void CUSTOMERSPEECH2()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CUSTOMER_PATTERN006, 2, 0, true);
	}
	
	public void SPEECH61()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 61, 0, true);
	}

	protected override void Update ()
	{
		base.Update ();
		if(Tutorial_Island2Start3.sInstance == null)
		{
			Tutorial_Island2Start3.sInstance = this;
		}

		switch (Progress)
		{
		case (int)StateList.TRACK_CUSTOMER:
			// A missing customer, or one that has left both the cruise-ship-go and wait states,
			// ends tracking.
			if ( m_Customer == null )
			{
				NextTutorial();
			}
			else if (m_Customer.State != CharacterState.Customer_CruiseShipGo &&
			         m_Customer.State != CharacterState.Customer_Wait)
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_TAP_CUSTOMER:
			if(m_DialogOrderShopIsland2 == null)
			{
				// The dialog is looked up until a reference is cached.
				m_DialogOrderShopIsland2 = UIController._GetDialog("DialogShopOrderIsland2").GetComponent<DialogBase>();
			}
			if(m_DialogOrderShopIsland2 != null && Singleton<DialogManager>.I.IsForefront(m_DialogOrderShopIsland2))
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_CLEAR_ORDER:
			// The order counts as cleared once the customer is in the ship.
			if(m_Customer.State == CharacterState.Customer_CruiseShipIn)
			{
				NextTutorial();
			}
			break;
		}
	}
}
