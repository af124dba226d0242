/*
 * Shows and hides the fishing-campaign signboard's parts and handles a tap on it, reading and
 * setting the tutorial flags in FishingController's event model. Update hides every part each
 * frame while the campaign flag is off. A tap marks the touch and camera tutorials done, resets
 * the board, sends the event number, floored length and count to the server for the news dialog,
 * and opens that dialog without waiting for the reply.
 */
using System;
using UnityEngine;

public class SignboardController : MonoBehaviour 
{
	
	//================================================================================
	// Singleton
	//================================================================================
	
	public static SignboardController sInstance;
	
	//================================================================================
	// gameObjectControl
	//================================================================================
	
	[SerializeField]
	public GameObject m_Collider;

	[SerializeField]
	public GameObject m_Signboard;

	[SerializeField]
	public GameObject m_Particle;
	
	[SerializeField]
	public GameObject m_Hand;
	
	/// <summary>
	/// Targets for SetSignBoardDefault, which puts the board back at local origin with unit scale.
	/// </summary>
	private Vector3 defaultPosition = new Vector3(0f, 0f, 0f);
	private Vector3 defaultScale = new Vector3(1f, 1f, 1f);
	
	public int NextAim = 20;
	
	

	void Awake()
	{
		sInstance = this;
	}
	
	void Update()
	{
		// Checked every frame, so while the campaign is off anything that enables the parts is
		// undone on the next frame.
		if (EventController.IS_FISHING_CAMPAIGN == false) {
			this.SetEnabledAllChildren(false);
		}
	}

	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void SetEnabledAllChildren(bool enabled = true)
	{
		this.m_Collider.SetActive(enabled);
		this.m_Signboard.SetActive(enabled);
		this.SetEnabledParticle(enabled);
		// SetHand(false) does nothing, so disabling leaves the hand in its current state.
		this.SetHand(enabled);		
	}
	
	public void SetEnableAchievementObject(bool enabled)
	{
		if (enabled)
		{
			SetEnabledParticle(true);
			GetComponent<Animation>().Play("FishingSignboradLoop");
		}
		else
		{
			SetEnabledParticle(false);
			GetComponent<Animation>().Stop("FishingSignboradLoop");
			SetSignBoardDefault();
		}
	}

	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void SetEnabledParticle( bool enabled = true )
	{
		this.m_Particle.SetActive( enabled );
	}
	
	public void SetHand( bool enabled = true )
	{
		if (enabled)
		{
			// The hand shows only until the signboard has been touched.
			this.m_Hand.SetActive (!FishingController.GetFishingEventModel().finishTutorialTouch);
		}
	}
	
	public void TapAction()
	{
		FishingController.FinishEventTouchSignBoard();
		FishingController.FinishEventCameraMove();
		// Touch is marked finished just above, so this call hides the hand.
		SetHand(true);
		
		if (GetComponent<Animation> ().IsPlaying("FishingSignboradLoop")){
			GetComponent<Animation> ().Stop ();
			SetEnabledParticle(false);
		}
		
		SetSignBoardDefault ();
		
		FishingModel.Event FishingEvent = FishingController.GetFishingEventModel();
		
		Debug.Log ("Version:" + FishingEvent.number + ", length:" + FishingEvent.length + ", count:" + FishingEvent.count);
		EventNewsDialog Dialog = UIController.GetDialog<EventNewsDialog> ("DialogEventNews");
		WebRequest.sInstance.setFishingEventParameters (
				Dialog,
				FishingEvent.number,
				Mathf.FloorToInt (FishingEvent.length),
				FishingEvent.count,
				(result) => {
			Dialog.EnableLoadWebPage ();
			Debug.Log ("Success Request");
		},
				() => {
			Debug.Log ("Failed Request");
		}
		);
		
		
		// Opened right away; the success callback later lets the dialog load its web page, while
		// failure is only logged.
		UIController.sInstance.OpenEventNewsDialog ();
	}
	
	public void SetSignBoardDefault()
	{
		this.m_Signboard.transform.localPosition = defaultPosition;
		this.m_Signboard.transform.localScale = defaultScale;
	}
}
