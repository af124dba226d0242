/*
 * Waits until the dressmaker function is unlocked and the dressmaker facility is no longer broken.
 * It then plays speech 60, gives cotton and advances. Update runs these checks only while the
 * player is on the second map.
 */
using UnityEngine;
using ExTables;

public class Tutorial_Island2_DressMaker : TutorialBase2<Tutorial_Island2_DressMaker>
{
	public enum StateList
	{
		WAIT_UNLOCK_FUNCTION,		//ミシン機能が解禁されたら次へ
		WAIT_START_REPAIR,			//ミシンを修理したらFOCUSへ
		AKINDOSPEECH60,				//「はい　手術して着せたい服をミシンの～」……
		PRESENT_COTTON,				//コットンを２つプレゼント
	}

	public static Tutorial_Island2_DressMaker sInstance;

	/// <summary>
	/// The static cache keeps the facility once it is found, so the transform lookup does not
	/// repeat.
	/// </summary>
	private static ProcessingFacilityManager	m_DressMaker;

	private TramController	m_TramController;		//路面電車
//----------
	public void WAIT_UNLOCK_FUNCTION()
	{
		SaveProgress();
	}
//----------
	public void WAIT_START_REPAIR()
	{
		SaveProgress();
	}
//----------
	public void AKINDOSPEECH60()
	{
		SaveProgress();
		Speech( Tutorial.SpeechCatType.AKINDO, 60 );
	}
//----------
	public void PRESENT_COTTON()
	{
		SaveProgress();
		// Adds four cotton and then advances at once, with no wait for input.
		PlayerController.AddItemCount( ItemList.COTTON, 4 );	//コットンちょっとだけ付与
		NextTutorial();
	}

	protected override void Update()
	{
		base.Update();
		if ( sInstance == null ) {
			sInstance = this;
		}

		// On any other map, no state check runs and the tutorial holds its place.
		if( PlayerController.sInstance.IsSecondMap() )
		{
			switch ( (StateList)Progress )
			{
			case StateList.WAIT_UNLOCK_FUNCTION:
				if( FunctionController.I.IsFunctionUnlocked( FunctionType.DRESSMAKER )) NextTutorial();
				break;

			case StateList.WAIT_START_REPAIR:
				// The lookup repeats each frame until the facility transform exists.
				if( m_DressMaker == null )
				{
					Transform t = GameController.GetFacilityTransform( ItemList.DRESSMAKER.ToString() );
					if( t != null ) m_DressMaker = t.GetComponent<ProcessingFacilityManager>();
				}
				// Repair counts as done once m_HadBroken is false on the found facility.
				if( m_DressMaker != null && m_DressMaker.m_HadBroken == false )
					NextTutorial();
				break;

			default:
				break;
			}
		}
	}

}
