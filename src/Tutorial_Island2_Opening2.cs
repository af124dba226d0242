/*
 * Closes the second-island opening. The camera follows the first customer in the list until it is
 * in CruiseShipInJump while playing the Glad animation. Touch then comes back on, tracking stops,
 * and the customer's speech and a red apron speech follow. Update checks only the waiting state,
 * every frame.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2_Opening2 : TutorialBase2<Tutorial_Island2_Opening2>
{
	public enum StateList
	{
		WAIT_BEFORE_BYEBYE,		//お客を追跡し、喜んだら次へ
		CUSTOMERSPEECH2,		//お客の発言
		SPEECH61,		//レッドエプロン発言の吹き出し
	}

	public static Tutorial_Island2_Opening2 sInstance = null;
	private static Vector3 m_GameCameraOffset = new Vector3( 0.0f, 3.0f, -1.0f );

	private Customer				m_Customer;

	public void WAIT_BEFORE_BYEBYE()
	{
		SaveProgress();

		TouchController.m_TouchableFlag = false;

		// リストの最初を指定
		// 複数キャラ想定の書き方でアレやが
		var cdWrapper				   = CustomerManager.GetCustomerList();

		// With no customers, the state is logged as invalid and skipped.
		if(cdWrapper == null || cdWrapper.Count == 0 )
		{
			Debug.LogError( "Invalid Tutorial" );
			NextTutorial( 0.0f );
			return;
		}

		m_Customer = cdWrapper[0];
		// Touch stays off while the camera follows the customer. It comes back on when the jump
		// condition is met or in CUSTOMERSPEECH2.
		GameCamera.StartTracking( m_Customer.transform, m_GameCameraOffset );
	}

	// 相手のスピーチ
	public void CUSTOMERSPEECH2()
	{
		SaveProgress();
		TouchController.m_TouchableFlag = true;
		GameCamera.StopTracking();
		Speech( Tutorial.SpeechCatType.CUSTOMER_PATTERN006, 2 );	
	}

	public void SPEECH61()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.RED_EPRON_CAT, 61 );

	}

	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}

		switch ( (StateList)Progress )
		{

			// 相手が消えたら
		case StateList.WAIT_BEFORE_BYEBYE:

				
				// Also advances if the customer list has emptied, so the tutorial does not stall
				// after the customer leaves.
				if( m_Customer == null || CustomerManager.GetCustomerList().Count == 0 )
				{
					NextTutorial( 0.0f );
				}
				else {

					// Both conditions must hold in the same frame: the jump state and the Glad
					// animation.
					if( m_Customer.State == CharacterState.Customer_CruiseShipInJump &&
					    m_Customer.animeManager.CurrentAnime == CharaAnime.Glad )
					{
						TouchController.m_TouchableFlag = true;
						// お客さん追跡停止
						GameCamera.StopTracking();
						NextTutorial( 0.0f );
					}
				}
				break;
				

		default:

			break;
		}
	}

}
