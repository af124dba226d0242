/*
 * Tutorial steps for the customer book. The camera pans to the book and an arrow points at it. The
 * tutorial waits for the book dialog to open and then for all dialogs to close. The last step
 * unlocks the second order line and shows its button. Update drives the two wait states by
 * checking dialogs each frame.
 */
using UnityEngine;

public class Tutorial_Island2Start4 : TutorialBase2<Tutorial_Island2Start4>
{
	public enum StateList
	{
		SPEECH62,
		FOCUS_CUSTOMERBOOK,
		WAIT_TAP_CUSTOMERBOOK,
		SPEECH63,
		WAIT_CLOSE_CUSTOMERBOOK,
		SPEECH64,
		UNLOCK_ORDER
	}

	/// <summary>
	/// Offset (0.25, -1, -1) places the arrow relative to the book.
	/// </summary>
	private static Vector3 m_GameCameraOffset = new Vector3( 0.25f, -1.0f, -1.0f );

	private DialogBase m_DialogCustomerBook;

	public void SPEECH62()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 62, 0, true);
	}
	
	public void FOCUS_CUSTOMERBOOK()
	{
		SaveProgress();
		// The book is found by its instantiated object name; if it is missing, the tutorial moves
		// on at once.
		Transform target = GameController.sInstance.m_Game.transform.FindChild("CustomerBook(Clone)");
		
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
	
	public void WAIT_TAP_CUSTOMERBOOK()
	{
		SaveProgress();

		// The book is looked up again here rather than kept from the focus step.
		Transform target = GameController.sInstance.m_Game.transform.FindChild("CustomerBook(Clone)");

		if ( target == null )
		{
			Debug.LogError("Invalid Tutorial");
			NextTutorial();
			return ;
		}
		
		line.ActiveGameArrow( m_GameCameraOffset , target);
	}
	
	public void SPEECH63()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 63, 1f, false);
	}
	
	/// <summary>
	/// Nothing is set up here; Update advances once no dialog is showing.
	/// </summary>
	public void WAIT_CLOSE_CUSTOMERBOOK()
	{

	}
	
	public void SPEECH64()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 64, 0, true);
	}

	public void UNLOCK_ORDER()
	{
		// Unlocks the second order line, lifts the button lock and shows the button, then advances
		// at once.
		CustomerManager.sInstance.m_IsSecondOrderLineUnlocked = true;
		TutorialController.IsOrderLineButtonLock = false;
		TutorialController.sInstance.m_OrderLineButton.SetActive(true);
		NextTutorial();
	}

	protected override void Update ()
	{
		base.Update ();
		switch (Progress)
		{
		case (int)StateList.WAIT_TAP_CUSTOMERBOOK:
			if(m_DialogCustomerBook == null)
			{
				m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<DialogBase>();
			}
			// Advances only when the customer book dialog is the forefront dialog.
			if(m_DialogCustomerBook != null && Singleton<DialogManager>.I.IsForefront(m_DialogCustomerBook))
			{
				NextTutorial();
			}
			break;
		case (int)StateList.WAIT_CLOSE_CUSTOMERBOOK:
			if(m_DialogCustomerBook == null)
			{
				m_DialogCustomerBook = UIController._GetDialog("DialogCustomerBook").GetComponent<DialogBase>();
			}
			// Any dialog still showing, not only the book, keeps this step waiting.
			if(m_DialogCustomerBook != null && !Singleton<DialogManager>.I.IsShowingDialog())
			{
				NextTutorial();
			}
			break;
		}
	}
}
