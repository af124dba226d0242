/*
 * Drives the number shown at a ball-toss station from that station's state. During WAIT_READY it
 * shows the manager's countdown, during GAMING and RESULTING it shows the value from
 * GetInsertedCount, and in other states it shows nothing. m_CachedCounter stops the text and the
 * Counter animation from restarting every frame.
 */
using UnityEngine;

public class BallTossGameBallCounter : MonoBehaviour
{
	[SerializeField]
	private BallTossGame m_Decoparts;

	[ SerializeField ]
	private TextMesh      m_CounterMesh;   
	[ SerializeField ]
	private TextMeshHelper    m_CounterHelper;  

	private int m_CachedCounter;

	private void Update()
	{
		switch ( this.m_Decoparts.m_State )
		{
		case BallTossGameState.WAIT_READY:
			// GetCountDown floors the manager's seconds, so 2.7 shows as 2; only 1, 2 and 3 are
			// displayed, and any other value clears both the text and the cache so the next digit
			// animates afresh.
			int counter = Singleton<BallTossGameManager>.I.GetCountDown();
			if ( ( counter == 1 ) ||
				( counter == 2 ) ||
				( counter == 3 ) )
			{
				if ( this.m_CachedCounter != counter )
				{
					this.m_CachedCounter     = counter;
					this.m_CounterHelper.text = counter.ToString();
					this.m_CounterMesh.characterSize = 0.2f;
					this.m_CounterHelper.Color = new Color32( 255, 255, 255, 255 );
					this.m_CounterHelper.GetComponent<Animation>().Play( "Counter" );
				}
			}
			else
			{
				this.m_CachedCounter     = 0;
				this.m_CounterHelper.text = string.Empty;
			}
			break;
		case BallTossGameState.GAMING:
			if(this.m_Decoparts.m_SuccessBallPool == null){
				this.m_CounterHelper.text = string.Empty;
			}else{
				int count = this.GetInsertedCount();
				if ( this.m_CachedCounter != count )
				{
					this.m_CachedCounter     = count;
					// Only red and white stations get a new text color here; other stations keep
					// the last color set, such as the countdown's white.
					if(this.m_Decoparts.IsRed()){
						this.m_CounterHelper.Color = new Color32( 230, 35,  35, 255 );
					}
					if(this.m_Decoparts.IsWhite()){
						this.m_CounterHelper.Color = new Color32( 252, 246, 206, 255 );
					}
					this.m_CounterHelper.text = count.ToString();
					this.m_CounterHelper.GetComponent<Animation>().Play( "Counter" );
				}
			}
			break;
		case BallTossGameState.RESULTING:
			if(this.m_Decoparts.m_SuccessBallPool == null){
				this.m_CounterHelper.text = string.Empty;
			}else{
				int count = this.GetInsertedCount();
				if ( this.m_CachedCounter != count )
				{
					this.m_CachedCounter     = count;
					if(this.m_Decoparts.IsRed()){
						this.m_CounterHelper.Color = new Color32( 230, 35,  35, 255 );
					}
					if(this.m_Decoparts.IsWhite()){
						this.m_CounterHelper.Color = new Color32( 252, 246, 206, 255 );
					}
					this.m_CounterHelper.text = count.ToString();
					this.m_CounterHelper.GetComponent<Animation>().Play( "Counter" );
				}
			}
			break;
		case BallTossGameState.NOT_ENTRY:
		case BallTossGameState.COUNTDOWN:
		default:
			this.m_CachedCounter     = 0;
			this.m_CounterHelper.text = string.Empty;
			break;
		}
	}

	private int GetInsertedCount()
	{
		int count = 0;
		return count;
	}
	
}
