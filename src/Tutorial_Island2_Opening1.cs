/*
 * Opens the second island. A speech plays, then the camera moves to the cruise ship and the ship
 * makes its first move. Next, a PATTERN006 tutorial customer is generated if none exists, the
 * camera follows it, and its order items are added to the player's items. An arrow then points at
 * the customer until the order dialog is in front, the customer speaks, and the tutorial waits for
 * the order to be cleared. The camera and ship states advance from completion callbacks. Tracking,
 * tapping and clearing advance from checks in Update, which run every frame.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2_Opening1 : TutorialBase2<Tutorial_Island2_Opening1>
{
	public enum StateList
	{
		SPEECH60,		//レッドエプロン発言
		FOCUS_CRUISE_SHIP,	//船への移動完了でFOCUSへ
		WAIT_CRUISE_SHIP,		//船のReady完了で次へ
		SUMMON_CUSTOMER,		//お客を途中から出現させる
		TRACK_CUSTOMER,		//お客を追跡し、カメラが到着したら次へ
		GAVE_ORDER_ITEM,	//オーダーアイテムを所持品に加える
		WAIT_TAP_CUSTOMER,		//タップ待ち
		CUSTOMERSPEECH1,		//お客の発言
		WAIT_CLEAR_ORDER,		//オーダークリアで次へ
	}

	/// <summary>
	/// Order 0 is used both to generate the tutorial order and to read the items given in
	/// GAVE_ORDER_ITEM.
	/// </summary>
	private static int TUTORIAL_ORDER_ID = 0;		// オーダーNo
	private static Vector3 m_GameCameraOffset = new Vector3( 0.0f, 3.0f, -1.0f );
	private static float FOCUS_GAME_CAMERA_SIZE = 8.0f;

	public static Tutorial_Island2_Opening1 sInstance = null;

	private Customer				m_Customer;

	private DialogBase				m_DialogOrderShopIsland2;

	private bool					m_isStartCameraTrack;


    public bool IsCruiseShipUnlocked()
	{
		// Progress 3 is SUMMON_CUSTOMER, so the ship counts as unlocked once it has finished its
		// first move.
		if( 3 <= Progress )return true;
		return false;
	}
//----------
	// レッドのスピーチ
	public void SPEECH60()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.RED_EPRON_CAT, 60 );	
	}
//----------
	// 船へ遷移
	public void FOCUS_CRUISE_SHIP()
	{
		SaveProgress();
		// Touch stays off through the camera move and the ship's first move. The WAIT_CRUISE_SHIP
		// callback turns it back on.
		TouchController.m_TouchableFlag = false;
        // This state does not advance until the camera move calls back.
        GameCamera.MoveHighSpeed(CruiseShipManager.sInstance.GetCruiseEndPosition(), -1, () =>
        {
            NextTutorial();
        });
	}

	public void WAIT_CRUISE_SHIP()
	{
		CustomerManager.sInstance.IsCruiseShipUnlocked = true;
        // The callback turns touch back on and advances only after the ship's first move finishes.
        CruiseShipManager.sInstance.FirstCruiseShipMove(() => {

            TouchController.m_TouchableFlag = true;	//解除

            NextTutorial();
        }, 8.0f);
    }

	public void SUMMON_CUSTOMER()
	{
		SaveProgress();

		var customers = CustomerManager.GetCustomerList();
		CustomerManager.sInstance.IsCruiseShipUnlocked = true;

		// If the customer list is null or already has customers, nothing is generated and the step
		// advances.
		if( customers == null || 0 < customers.Count )	//お客がいるならすでに発生してるので終了
		{
			NextTutorial();
			return;
		}


		// The order carries a single present entry, with ItemId -1 and count 0.
		var guys = new System.Collections.Generic.List<OrderShopModel.SpecialPresent>();
		guys.Add( new OrderShopModel.SpecialPresent{ ItemId = -1, ItemCount = 0 } );

		// The coin count and caption are both drawn for PATTERN006 and order 0, the same keys
		// passed to TutorialGenerateOrder.
		int count        = CustomerUtil.LotNyanCoinCount( Customer.CUSTOMER_ID.PATTERN006, TUTORIAL_ORDER_ID );
		var present      = guys;
		var captionString = CustomerUtil.GetRandomSerif( Customer.CUSTOMER_ID.PATTERN006, TUTORIAL_ORDER_ID );

		OrderShopModel.CustomerData customerData = CustomerManager.sInstance.TutorialGenerateOrder( TUTORIAL_ORDER_ID, Customer.CUSTOMER_ID.PATTERN006, count, present, false, captionString );
		m_Customer = CustomerManager.sInstance.TutorialGenerateCustomer( customerData );

		NextTutorial();
	}
//----------
	public void TRACK_CUSTOMER()
	{
		SaveProgress();

		CustomerManager.sInstance.IsCruiseShipUnlocked = true;

		TouchController.m_TouchableFlag = false;

		var customerList = CustomerManager.GetCustomerList();

		if(customerList == null || customerList.Count == 0 )
		{
			Debug.LogError( "Invalid Tutorial" );
			NextTutorial( 0.0f );
			return;
		}
		
		// Takes the first customer in the list as the one to track, replacing any customer stored
		// by SUMMON_CUSTOMER.
		m_Customer = customerList[0];

	}

	public void GAVE_ORDER_ITEM()
	{
		CustomerManager.sInstance.IsCruiseShipUnlocked = true;
		
		OrderListIsland2.InnerClass param = GameController.sInstance.OrderListIsland2.GetParam( TUTORIAL_ORDER_ID );
		// Adds each order item other than NONE to the player's items, with its order count.
		for( int i = 0; i < param.GetItemCount(); i++ )
		{
			//NONEは処理しない
			if ( param.GetOrderItem( i ) == ItemList.NONE )
			{
				continue;
			}
			PlayerController.AddItemCount( param.GetOrderItem( i ), param.GetOrderItemCount(i) );
		}

		NextTutorial();	//プレゼントしたら次のチュートリアル(チュートリアルによってはアタッチしてないので終わる)

	}
//----------
	public void WAIT_TAP_CUSTOMER()
	{
		SaveProgress();

		CustomerManager.sInstance.IsCruiseShipUnlocked = true;

		TouchController.m_TouchableFlag = true;

		GameCamera.StopTracking();


		var customerList = CustomerManager.GetCustomerList();

		if(customerList == null || customerList.Count == 0 )
		{
			Debug.LogError( "Invalid Tutorial" );
			NextTutorial( 0.0f );
			return;
		}

		m_Customer = customerList[0];
		// The arrow uses the same offset as the camera tracking.
		line.ActiveGameArrow( m_GameCameraOffset, m_Customer.transform );

	}
//----------
	// 相手のスピーチ
	public void CUSTOMERSPEECH1()
	{
		Speech( Tutorial.SpeechCatType.CUSTOMER_PATTERN006_NO_IMG, 1, 1.0f );	
	}

	public void WAIT_CLEAR_ORDER()
	{
		SaveProgress();

		// リストの最初を指定
		var cdWrapper	= CustomerManager.GetCustomerList();

		if(cdWrapper == null || cdWrapper.Count == 0 )
		{
			Debug.LogError( "Invalid Tutorial" );
			NextTutorial( 0.0f );
			return;
		}

		m_Customer = cdWrapper[0];
	}

	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}

		switch ( (StateList)Progress )
		{

			// お客を追う
		case StateList.TRACK_CUSTOMER:
			if( m_Customer == null ) NextTutorial( 0.0f );
			else {
				// Tracking starts once, when the customer first enters CruiseShipGo.
				// m_isStartCameraTrack is never reset, so later visits to this state do not start
				// tracking again.
				if( m_Customer.State == CharacterState.Customer_CruiseShipGo &&
				    !m_isStartCameraTrack )
				{
					GameCamera.StartTrackingWithDetail( m_Customer.transform, m_GameCameraOffset, GameCamera.TrackingCameraHighSpeed, FOCUS_GAME_CAMERA_SIZE );
					m_isStartCameraTrack	= true;	//一度だけ通るようにする
				}
				// Advances once the customer is in none of the five listed moving or waiting
				// states, for example after it has settled at its spot.
				if( m_Customer.State != CharacterState.Hide &&
				    m_Customer.State != CharacterState.Customer_CruiseShipGo &&
				    m_Customer.State != CharacterState.Customer_CenterParkGo &&
				    m_Customer.State != CharacterState.Customer_WaitStand &&
				    m_Customer.State != CharacterState.Customer_Wait)
					NextTutorial( 0.0f );
			}

			break;

		case StateList.WAIT_TAP_CUSTOMER:
			// Looks up the dialog until it is found. Any time the order dialog is in front counts
			// as the tap.
			if( m_DialogOrderShopIsland2 == null ) m_DialogOrderShopIsland2 = UIController._GetDialog( "DialogShopOrderIsland2" ).GetComponent<DialogBase>();

			if ( m_DialogOrderShopIsland2 != null && Singleton<DialogManager>.I.IsForefront(m_DialogOrderShopIsland2) )
				NextTutorial( 0.0f );
			break;

		case StateList.WAIT_CLEAR_ORDER:
			// The order counts as cleared once the customer leaves the Hide, WaitLine and
			// WaitStand states, or if no customer was stored.
			if( m_Customer == null ) NextTutorial( 0.0f );
			else if( m_Customer.State != CharacterState.Hide &&
			    m_Customer.State != CharacterState.Customer_WaitLine &&
			    m_Customer.State != CharacterState.Customer_WaitStand)
				NextTutorial( 0.0f );

			break;

		default:

			break;
		}
	}

}
