/*
 * Runs a tutorial sequence on the second island around the customer with ID CELEB001. It waits for
 * that customer to visit, follows it with the camera, points an arrow at it until its order dialog
 * is in front, plays two speeches, and then points at the first extend-area bush until it is
 * tapped. Each public method shares its name with a StateList member and calls SaveProgress.
 * Update checks the current Progress about once a second and calls NextTutorial when that state's
 * condition holds. The static tap flag links the static OnTapExtendArea hook to the instance's
 * polling.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2Start5 : TutorialBase2<Tutorial_Island2Start5>
{
	/// <summary>
	/// Members are compared to Progress through int casts, so their order sets the Progress values
	/// 0 to 5, and reordering them changes which check runs.
	/// </summary>
	public enum StateList
	{
		WAIT_CELEB01,
		TRACK_CUSTOMER,
		WAIT_TAP_CUSTOMER,
		CELEBSPEECH1,
		AKINDOSPEECH51,
		WAIT_TAP_EXTENDAREA,
	}

	public static Tutorial_Island2Start5 sInstance = null;
	/// <summary>
	/// The same offset is used for camera tracking and for placing the guide arrow.
	/// </summary>
	private static Vector3 m_GameCameraOffset = new Vector3( 0.0f, 3.0f, -1.0f );

	private ShopOrderIsland2Dialog	m_DialogOrderShopIsland2;

	private Customer m_Customer;
	/// <summary>
	/// The flag is static so that the static OnTapExtendArea can set it without an instance.
	/// </summary>
	private static bool m_HasTappedExtendArea = false;

    /// <summary>
    /// Collects Time.deltaTime so that the state checks in Update run about once per second, not
    /// every frame.
    /// </summary>
    private float m_OnSecTimer = 0;

    public void WAIT_CELEB01()
	{
		SaveProgress();
	}

    public void TRACK_CUSTOMER()
    {
        SaveProgress();
        // Touch stays off while the camera follows the customer. WAIT_TAP_CUSTOMER turns it back
        // on.
        TouchController.m_TouchableFlag = false;

        var customerList = CustomerManager.GetCustomerList();

        // With no customers, the state is logged as invalid and skipped.
        if(customerList == null || customerList.Count == 0 )
        {
            Debug.LogError( "Invalid Tutorial" );
            NextTutorial( 0.0f );
            return;
        }

        foreach(Customer c in customerList)
        {
            if ( c.CustomerId == Customer.CUSTOMER_ID.CELEB001 )
            {
               m_Customer = c;
               GameCamera.StartTracking( m_Customer.transform, m_GameCameraOffset );
               break;
            }
        }

        // If no CELEB001 customer is in the list, nothing is tracked and the step advances at
        // once.
        if( m_Customer == null ) NextTutorial( 0.0f );
    }

    public void WAIT_TAP_CUSTOMER()
    {
        SaveProgress();
        TouchController.m_TouchableFlag = true;

        // Ends the tracking that TRACK_CUSTOMER started.
        GameCamera.StopTracking();

        var customerList = CustomerManager.GetCustomerList();

        if(customerList == null || customerList.Count == 0 )
        {
            Debug.LogError( "Invalid Tutorial" );
            NextTutorial( 0.0f );
            return;
        }

        foreach(Customer c in customerList)
        {
            if ( c.CustomerId == Customer.CUSTOMER_ID.CELEB001 )
            {
                m_Customer = c;

                line.ActiveGameArrow( m_GameCameraOffset, m_Customer.transform );

                break;
            }
        }
        if( m_Customer == null ) NextTutorial( 0.0f );

    }

	public void CELEBSPEECH1() {
		SaveProgress();
		Speech( Tutorial.SpeechCatType.CUSTOMER_CELEB001, 1, 1.0f );
	}

	public void AKINDOSPEECH51()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.AKINDO, 51 );
	}

	public void WAIT_TAP_EXTENDAREA()
	{
		SaveProgress();
		// Cleared on entry so that a tap made before this state does not count.
		m_HasTappedExtendArea	= false;

		// 現在3つの拡張エリアがあるが最初にアクティブなのは全てID=0
		ExtendAreaObject obj = ExtendAreaManager.GetInstance().GetBushObj( 0 );
		// If there is no bush object with ID 0, this state is skipped.
		if( obj == null ){

			NextTutorial( 0.0f );

		}else{

			line.ActiveGameArrow( m_GameCameraOffset, obj.transform );
		}
	}

	protected override void Update()
	{
		base.Update();
		if ( sInstance == null )
		{
			sInstance = this;
		}

        m_OnSecTimer += Time.deltaTime;

        // At 60 fps the timer passes 1.0 after about 61 frames. The leftover fraction is dropped
        // when the timer resets to 0.
        if(m_OnSecTimer > 1.0f)
        {
            m_OnSecTimer = 0;
            switch( Progress ) {
            case (int)StateList.WAIT_CELEB01:
                if( CustomerManager.sInstance.HasVisited( Customer.CUSTOMER_ID.CELEB001 ) ) NextTutorial( 0.0f );
                break;

            case (int)StateList.TRACK_CUSTOMER:
                // Tracking ends as soon as the customer leaves both the CruiseShipGo and Wait
                // states, or if no customer was found.
                if( m_Customer == null ) NextTutorial( 0.0f );
                else if( m_Customer.State != CharacterState.Customer_CruiseShipGo && m_Customer.State != CharacterState.Customer_Wait )
                    NextTutorial( 0.0f );
                break;

            case (int)StateList.WAIT_TAP_CUSTOMER:
                // The dialog is looked up until found and then reused.
                if( m_DialogOrderShopIsland2 == null ) m_DialogOrderShopIsland2 = UIController._GetDialog( "DialogShopOrderIsland2" ).GetComponent<ShopOrderIsland2Dialog>();

                // Advances only when the order dialog is in front and its last set order cat is
                // CELEB001, so a dialog opened for another customer does not count.
                if ( m_DialogOrderShopIsland2 != null && Singleton<DialogManager>.I.IsForefront( m_DialogOrderShopIsland2 ) &&
                                                         m_DialogOrderShopIsland2.m_LastSetOrderCat != null && 
                         m_DialogOrderShopIsland2.m_LastSetOrderCat.CustomerId == Customer.CUSTOMER_ID.CELEB001 )
                        NextTutorial( 0.0f );

                break;

            case ( int )StateList.WAIT_TAP_EXTENDAREA:
            if( m_HasTappedExtendArea ) NextTutorial( 0.0f );

            break;
            default:

                break;
            }
        }

	}

	// 拡張エリアをタップしたフック
	// Stateとの兼ね合い的にこっちの方がわかりやすい
	public static void OnTapExtendArea( int _id ) {
		// The area ID is ignored, so a tap on any extend area sets the flag.
		m_HasTappedExtendArea = true;
	}

}
