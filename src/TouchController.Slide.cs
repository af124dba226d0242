/*
 * Moves an orthographic game camera by a one-finger drag or the left mouse button, then keeps it
 * gliding for a while after release. CheckSlide turns input into a Began, Moved or Ended phase.
 * Began stores the world-space start point and the camera's start position. Moved places the
 * camera at its start position plus the drag offset and clamps it into the map's allowed region.
 * Ended turns the drag into a per-call velocity in m_Reverb_X/Y. UpdateReverb applies that
 * velocity with the same clamping and multiplies it by m_ReverbRate, sharing the slide-start and
 * reverb fields with CheckSlide.
 */
using UnityEngine;

public partial class TouchController : MonoBehaviour
{
    /// <summary>
    /// m_state decides whether the current input continues a slide or starts a new one. Nothing in
    /// this file moves m_state away from Slide, so after the first slide every frame is read by its
    /// real touch phase or mouse button.
    /// </summary>
    public void CheckSlide()
    {
		//マルチタッチ中はスルー
		if (Input.touchCount > 1) return;

        //タッチ座標取得------------
        Vector3 touchPos = Vector3.zero;
		Vector3 secondTouchPos = Vector3.zero;
        // Canceled is the "nothing to do" default: if no branch below chooses another phase, none
        // of the three handlers runs.
        TouchPhase phase = TouchPhase.Canceled;

        //モバイル----
        if (Input.touchCount > 0)
		{
			// The first frame seen while not sliding is forced to Began, whatever the touch's real
			// phase. Later frames use the reported phase, so Stationary frames fall through every
			// handler.
			phase = (m_state == TouchState.Slide)?Input.GetTouch(0).phase:TouchPhase.Began;
			Touch t = Input.GetTouch(0);
			touchPos = t.position;
			if(Input.touchCount == 2)
			{
				secondTouchPos = Input.GetTouch(1).position;
			}
		}
        //pc--------
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
				phase = TouchPhase.Began;
            }
			else if (m_state != TouchState.Slide){
				// With no button event, a call made while not sliding still starts a slide at the
				// current mouse position.
				phase = TouchPhase.Began;
			}
	        else if (Input.GetMouseButton(0))
            {
                phase = TouchPhase.Moved;
                touchPos = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // The button-up check is reached only when the button isn't held. With no button
                // activity the phase stays Canceled.
                phase = TouchPhase.Ended;
            }
        }

		// On the mouse path touchPos is still zero for Began, so the start point is read from
		// mousePosition instead.
		if (phase == TouchPhase.Began) {
			if (Input.touchCount > 0) {
				m_PrevInputPosition = touchPos;
			} else {
				m_PrevInputPosition = Input.mousePosition;
			}
		}

        // Start positions are kept in the assist camera's world units, so later drags are compared
        // in world space rather than pixels. The game camera's start position is the base the drag
        // offset is added to.
        if (phase == TouchPhase.Began)
        {
			//スライド位置の初期設定
			m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);//タッチ補助用のカメラから突いている場所の情報を取る
            m_CameraTouchBeganPos = m_GameCamera.transform.position;

			// Only for touches that didn't land on UI: popups close, and the hit object's "Focus"
			// child is hidden unless an object is being moved.
			if ( m_UITouchFlag == false)
			{
				UIController.AllPopUpClose();
				if( m_HitObj != null)
				{
					var obj = m_HitObj.transform.FindChild("Focus");
					if ( obj != null &&
					     m_MovingModeFlag == false)
					{
						obj.gameObject.SetActive(false);
					}
				}
			}
			// m_OthersTouchFlag stays true until some Moved frame travels more than 1 world unit;
			// if it is still true at Ended, the glide is cancelled.
			m_OthersTouchFlag = true;
            m_TouchMoveCount = 0;
            m_TouchStayCount = 0;
			
			
			//リバーブ用データの初期化---------------
			m_Reverb_X = 0;
			m_Reverb_Y = 0;
			
			
            m_state = TouchState.Slide;         
        }
		//移動中
        else if (phase == TouchPhase.Moved)
        {

			// diff is start minus now, so dragging right by 2 units moves the camera left by 2 and
			// the content follows the finger.
			m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint(touchPos);//タッチ補助用カメラから突いている場所の情報を取る

			//スライド位置調整-----
			Vector2 diff = m_SlideTouchBeganPos - m_SlideTouchNowPos;

			// Example: camera started at x 3 and the finger moved from world x 1 to x 4, so diff.x
			// is -3 and posX is 0 before clamping.
			float posX = diff.x + m_CameraTouchBeganPos.x;
			float posY = diff.y + m_CameraTouchBeganPos.y;

			float xBorderSize = 0f;
			float yBorderSize = 0f;
			
			// This is the half-extent of the allowed region. With a limit of 10 and an
			// orthographicSize of 5 it is 2; x is later clamped to ±2 around the centre, and y to
			// ± half of its own value.
			xBorderSize = (GetCameraLimitX()-1.6f * m_GameCamera.orthographicSize);
			yBorderSize = (GetCameraLimitY()-1.6f * m_GameCamera.orthographicSize);

			// The branches split on the sign of the unclamped position relative to world origin,
			// not m_CameraCenterPos. This first branch catches every posX > 0 on SECOND_MAP.
			if(posX > 0f && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
			{
				float originalPosX = posX;

				// yBorderSize becomes a line in posX, and xBorderSize is then solved from posY on
				// that line. Both coordinates are pulled back onto it.
				yBorderSize = (yBorderSize / (xBorderSize + GetCameraOffsetX()) + START_LIFTUP_TIME_SEC)*posX -yBorderSize;

				xBorderSize = ((xBorderSize + GetCameraOffsetX())/yBorderSize) * (posY + yBorderSize);

				if(posX > xBorderSize + m_CameraCenterPos)
				{
		    		posX = 	xBorderSize + m_CameraCenterPos;
				
				}
				if(posY < yBorderSize/2f)
				{
					posY = yBorderSize/2f;
				}
				
				
				// When the clamped y is at or above 0, the sloped result is dropped. The borders
				// are recomputed and the original posX is clamped into the rectangle shifted by
				// the camera offsets.
				if(posY >= 0f)
				{
					xBorderSize = (GetCameraLimitX()-1.6f * m_GameCamera.orthographicSize);
					yBorderSize = (GetCameraLimitY()-1.6f * m_GameCamera.orthographicSize);
					posX =	
						 Mathf.Clamp(originalPosX, -xBorderSize + GetCameraOffsetX()+(m_CameraCenterPos), xBorderSize + GetCameraOffsetX()+ m_CameraCenterPos);
					
					// y is clamped only when it is above the y offset, so values between 0 and the
					// offset keep their value.
					if(posY > GetCameraOffsetY())
					{
						posY = Mathf.Clamp(posY, -yBorderSize/2f + GetCameraOffsetY(), yBorderSize/2f + GetCameraOffsetY());
					}
					
					// Upper-right corner cut. With m_camLimitRightUp (2, 1) the slope is -0.5 and
					// the cut starts 2 units left of the right edge at the top. The top limit
					// drops by 1 at the right edge, giving a diagonal from (right−2, top) to
					// (right, top−1).
					if(posX >= xBorderSize + GetCameraOffsetX() - m_camLimitRightUp.x && 
						posY >= yBorderSize/2f + GetCameraOffsetY() - m_camLimitRightUp.y)
					{
						
						float slope = -m_camLimitRightUp.y/m_camLimitRightUp.x;
						float cornerOffsetX = posX - (xBorderSize + GetCameraOffsetX() - m_camLimitRightUp.x);
						float cornerY = yBorderSize/2f + GetCameraOffsetY();
						
						posY = Mathf.Clamp(posY, -yBorderSize/2f + GetCameraOffsetY(), slope * cornerOffsetX + cornerY)	;
						posX = Mathf.Clamp(posX, -xBorderSize + m_CameraCenterPos + GetCameraOffsetX(), xBorderSize + m_CameraCenterPos+ GetCameraOffsetX());
					}
					
				}
			
			    // Depth comes from the slide start, so only x and y change.
			    m_GameCamera.transform.position = new Vector3(posX, posY, m_CameraTouchBeganPos.z);
			}
			else if(posX > 0f && posY < 0f)//可動範囲
			{
				
				// Lower-right sloped border for other maps. If y ends at 0 or above after
				// clamping, the method returns before assigning. The camera stays where the
				// previous frame put it, and the glide counters below are skipped.
				yBorderSize = (yBorderSize / (xBorderSize + GetCameraOffsetX()))* posX - yBorderSize;
				xBorderSize = ((xBorderSize + GetCameraOffsetX())/yBorderSize) * (posY + yBorderSize);

				if(posX > xBorderSize   + m_CameraCenterPos)
				{
					posX = 	xBorderSize + m_CameraCenterPos;
				
				}
				if(posY < yBorderSize/2f)
				{
					posY = yBorderSize/2f;
				}
				
				
				if(posY >= 0f)
				{
					return;
				}
		
				m_GameCamera.transform.position = new Vector3(posX, posY, m_CameraTouchBeganPos.z);
			}
			else if(posX < 0f && posY > 0f)//可動範囲
			{
				
				// Upper-left sloped border: the y limit follows posX linearly, and the x limit is
				// solved from how far posY lies along it.
				yBorderSize = (yBorderSize + GetCameraOffsetY()) * posX / xBorderSize + (yBorderSize + GetCameraOffsetY());
				
				// Once posY plus the offset reaches the sloped y limit, the ratio is at least 1
				// and the divisor below would be zero or negative. The plain left border is used
				// instead.
				if(1f - (posY+GetCameraOffsetY())/(yBorderSize+GetCameraOffsetY()) <= 0f)
				{
					 xBorderSize = -(GetCameraLimitX()-1.6f * m_GameCamera.orthographicSize);
				}
				else{

					xBorderSize = posX / (1f - (posY+GetCameraOffsetY())/(yBorderSize+GetCameraOffsetY()));
				}
		

				if(posX < xBorderSize + m_CameraCenterPos)
				{
					posX = 	xBorderSize + m_CameraCenterPos;
				
				}
				if(posY > (yBorderSize+GetCameraOffsetY())/2f)
				{
					posY = (yBorderSize + GetCameraOffsetY())/2f;
				}
				
				
				// Same early return as the lower-right case, here when y ends at or below 0.
				if(posY <= 0f)
				{
					return;
				}
		
				m_GameCamera.transform.position = new Vector3(posX, posY, m_CameraTouchBeganPos.z);
			}
			else if(posX > 0f && posY > 0f)
			{
				// Upper-right quadrant on other maps: a plain rectangle clamp shifted by the
				// camera offsets.
				posX = Mathf.Clamp(posX, -xBorderSize + GetCameraOffsetX()+(m_CameraCenterPos), xBorderSize + GetCameraOffsetX() + m_CameraCenterPos);
				
				if(posY > GetCameraOffsetY())
				{
					posY = Mathf.Clamp(posY, -yBorderSize/2f + GetCameraOffsetY(), yBorderSize/2f  + GetCameraOffsetY());
				}
				
				if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP &&
					posX >= xBorderSize + GetCameraOffsetX() - m_camLimitRightUp.x && 
					posY >= yBorderSize/2f + GetCameraOffsetY() - m_camLimitRightUp.y)
				{
					
					float slope = -m_camLimitRightUp.y/m_camLimitRightUp.x;
					float cornerOffsetX = posX - (xBorderSize + GetCameraOffsetX() - m_camLimitRightUp.x);
					float cornerY = yBorderSize/2f + GetCameraOffsetY();
					
					posY = Mathf.Clamp(posY, -yBorderSize/2f + GetCameraOffsetY(), slope * cornerOffsetX + cornerY)	;
					posX = Mathf.Clamp(posX, -xBorderSize + m_CameraCenterPos + GetCameraOffsetX(), xBorderSize + m_CameraCenterPos+ GetCameraOffsetX());
				}
			
			    m_GameCamera.transform.position = new Vector3(posX, posY, m_CameraTouchBeganPos.z);
			}
			else{
				// Remaining positions (x ≤ 0 with y ≤ 0, or a zero coordinate) are clamped to a
				// rectangle around m_CameraCenterPos. On SECOND_MAP the lower-left corner is cut.
				if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
				{
					if(posX < -xBorderSize + m_camLimitLeftDown.x && posY < -yBorderSize/2f + m_camLimitLeftDown.y)
					{
						// Mirror of the upper-right cut. With m_camLimitLeftDown (2, 1) the slope
						// is -0.5 and cornerOffsetX is negative, so the bottom limit rises to
						// bottom+1 at the left edge: a diagonal from (left+2, bottom) to (left,
						// bottom+1).
						float slope = m_camLimitLeftDown.y/-m_camLimitLeftDown.x;
						float cornerOffsetX = posX - (-xBorderSize + m_camLimitLeftDown.x);
						float cornerY = -yBorderSize/2f;
						
						posY = Mathf.Clamp(posY, slope * cornerOffsetX + cornerY, yBorderSize/2f)	;
						posX = Mathf.Clamp(posX, -xBorderSize + m_CameraCenterPos, xBorderSize + m_CameraCenterPos);
					}
					else{
						posX = Mathf.Clamp(posX, -xBorderSize + m_CameraCenterPos , xBorderSize + m_CameraCenterPos);
		
						posY = Mathf.Clamp(posY, -yBorderSize/2f, yBorderSize/2f);
					}

				}
				else
				{
					posX = Mathf.Clamp(posX, -xBorderSize + m_CameraCenterPos , xBorderSize + m_CameraCenterPos);
	
					posY = Mathf.Clamp(posY, -yBorderSize/2f, yBorderSize/2f);
				}
				
				
				m_GameCamera.transform.position = new Vector3(posX, posY, m_CameraTouchBeganPos.z);
			}

			// The moving object's assist buttons are re-placed from its position after each camera
			// move.
			if(m_MovingObjInfo != null)
			{
				UIController.MoveObjectMoveAssistButtons(m_MovingObjInfo.transform.position);
			}


			//リバーブ用データ取得-------	 -----
            m_TouchMoveCount++;
			
			//動いてない場合
			if ( Vector2.Distance(m_SlideTouchOldNowPos, m_SlideTouchNowPos) < 0.3f)
			{
				//停止
				m_TouchMoveCount+=1000;
				// A nearly still frame (under 0.3 units since the last frame) adds 1000 to the
				// move count. The glide computed at Ended then becomes close to zero if the finger
				// paused. m_TouchStayCount counts those frames.
				m_TouchStayCount++;
			}
			
			// A frame moving more than 1 unit marks a real slide and undoes the pause penalty.
			// Example: three still frames leave the count at 3003; a fast frame raises it to 3004,
			// then resets it to 3.
			if ( Vector2.Distance(m_SlideTouchOldNowPos, m_SlideTouchNowPos) > 1f)
			{
				m_OthersTouchFlag = false;
				//動いた
				if ( m_TouchMoveCount > 1000 )
					m_TouchMoveCount = m_TouchStayCount;
			}

			//リバーブ用-----
			m_SlideTouchOldNowPos = m_SlideTouchNowPos;
			
		}
		//スライド操作終了時
        else if (phase == TouchPhase.Ended)
        {
			//リバーブ用データ取得-------	 -----
			if ( m_TouchMoveCount!=0){
				// Glide speed is the total drag distance divided by the move count: a 6-unit drag
				// over 12 frames gives 0.5 per call. m_SlideTouchNowPos comes from the last Moved
				// frame, because Ended does not read the release position.
				m_Reverb_X = (m_SlideTouchBeganPos.x - m_SlideTouchNowPos.x)/m_TouchMoveCount;
				m_Reverb_Y = (m_SlideTouchBeganPos.y - m_SlideTouchNowPos.y)/m_TouchMoveCount;
			}
			// The flags record the sign of each axis of the drag; zero counts as false.
			if((m_SlideTouchBeganPos.x - m_SlideTouchNowPos.x) > 0){
				m_ReverbPositiveFlag_X = true;

			}else{
				m_ReverbPositiveFlag_X = false;
			}
			
			if((m_SlideTouchBeganPos.y - m_SlideTouchNowPos.y) > 0){
				m_ReverbPositiveFlag_Y = true;
			}else{
				m_ReverbPositiveFlag_Y = false;
			}
			// A drag that never moved more than 1 unit in one frame gets no glide.
			if ( m_OthersTouchFlag == true)
			{
				m_Reverb_X = 0;
				m_Reverb_Y = 0;
			}
        }
    }

	/// <summary>
	/// Each call applies one glide step: it adds m_Reverb_X/Y to the camera position, runs the same
	/// quadrant clamping as the Moved case, then decays the velocity.
	/// </summary>
	public void UpdateReverb()
	{
		float reverbX = 0;
		float reverbY = 0;
		float xBorderSize = 0;
		float yBorderSize = 0;

		reverbX = m_GameCamera.transform.localPosition.x + m_Reverb_X ;
		reverbY = m_GameCamera.transform.localPosition.y + m_Reverb_Y ;

		xBorderSize = (GetCameraLimitX()-1.6f * m_GameCamera.orthographicSize);
		yBorderSize = (GetCameraLimitY()-1.6f * m_GameCamera.orthographicSize);


		// The branches and early returns match CheckSlide's Moved case. An early return here also
		// skips the decay at the end, so the velocity is unchanged on the next call.
		if(reverbX > 0 && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			float originalPosX = reverbX;
			yBorderSize = (yBorderSize / (xBorderSize + GetCameraOffsetX()) + START_LIFTUP_TIME_SEC)* reverbX - yBorderSize;
			xBorderSize = ((xBorderSize + GetCameraOffsetX())/yBorderSize) * (reverbY + yBorderSize);
			
			if(reverbX > xBorderSize + m_CameraCenterPos)
			{
	    		reverbX = 	xBorderSize + m_CameraCenterPos;
			}
			if(reverbY < yBorderSize/2f)
			{
				reverbY = yBorderSize/2f;
			}
			if(reverbY >= 0f)
			{
				xBorderSize = (GetCameraLimitX()-1.6f * m_GameCamera.orthographicSize);
				yBorderSize = (GetCameraLimitY()-1.6f * m_GameCamera.orthographicSize);
				
				reverbX =
					
					Mathf.Clamp(originalPosX, -xBorderSize + GetCameraOffsetX()+ (m_CameraCenterPos), xBorderSize + GetCameraOffsetX()+ m_CameraCenterPos);
				
				if(reverbY > GetCameraOffsetY())
				{
					reverbY = 	Mathf.Clamp(reverbY, -yBorderSize/2f + GetCameraOffsetY(), yBorderSize/2f  + GetCameraOffsetY());
				}
				
				
				if(reverbX >= xBorderSize + GetCameraOffsetX()- m_camLimitRightUp.x && 
							reverbY >= yBorderSize/2f + GetCameraOffsetY() - m_camLimitRightUp.y)
				{
					
					float slope = -m_camLimitRightUp.y/m_camLimitRightUp.x;
					float cornerOffsetX = reverbX - (xBorderSize + GetCameraOffsetX() - m_camLimitRightUp.x);
					float cornerY = yBorderSize/2f + GetCameraOffsetY();
					
					reverbY = Mathf.Clamp(reverbY, -yBorderSize/2f + GetCameraOffsetY(), slope * cornerOffsetX + cornerY)	;
					reverbX = Mathf.Clamp(reverbX, -xBorderSize + m_CameraCenterPos + GetCameraOffsetX() , xBorderSize + m_CameraCenterPos+ GetCameraOffsetX() );
					

				}
				
			}
			
			m_GameCamera.transform.position = new Vector3(reverbX, reverbY, m_CameraTouchBeganPos.z);
		}
		else if(reverbX > 0 && reverbY < 0)//可動範囲
		{
			yBorderSize = (yBorderSize / (xBorderSize + GetCameraOffsetX()))* reverbX - yBorderSize;
			xBorderSize = ((xBorderSize + GetCameraOffsetX())/yBorderSize) * (reverbY + yBorderSize);
			
			if(reverbX > xBorderSize   + m_CameraCenterPos)
			{
				reverbX = 	xBorderSize + m_CameraCenterPos;
				
			}
			if(reverbY < yBorderSize/2f)
			{
				reverbY = yBorderSize/2f;
			}
			
			if(reverbY >= 0f)
			{
				return;
			}
			
			m_GameCamera.transform.position = new Vector3(reverbX, reverbY, m_CameraTouchBeganPos.z);
		}
		else if(reverbX < 0 && reverbY > 0)//可動範囲
		{
			
			// This is the left-upper sloped border. The y-limit shrinks linearly as reverbX goes
			// more negative.
			yBorderSize = ((yBorderSize + GetCameraOffsetY()) / xBorderSize) * reverbX + (yBorderSize + GetCameraOffsetY());
			// Guards the same zero or negative divisor as in CheckSlide.
			if(1f - (reverbY+GetCameraOffsetY())/(yBorderSize+GetCameraOffsetY()) <= 0f)
			{
				xBorderSize = -(GetCameraLimitX()-1.6f * m_GameCamera.orthographicSize);
			}
			else{
				xBorderSize = reverbX / (1f - (reverbY+GetCameraOffsetY())/(yBorderSize+GetCameraOffsetY()));
			}
			
			
			if(reverbX < xBorderSize + m_CameraCenterPos)
			{
				reverbX = 	xBorderSize + m_CameraCenterPos;
				
			}
			if(reverbY > (yBorderSize+GetCameraOffsetY())/2f)
			{
				reverbY = (yBorderSize + GetCameraOffsetY())/2f;
			}
			
			
			if(reverbY <= 0f)
			{
				return;
			}
			
			m_GameCamera.transform.position = new Vector3(reverbX, reverbY, m_CameraTouchBeganPos.z);
		}
		else if(reverbX > 0 && reverbY > 0)
		{
			reverbX = Mathf.Clamp(reverbX, -xBorderSize + GetCameraOffsetX()+(m_CameraCenterPos), 
				xBorderSize + GetCameraOffsetX()+ m_CameraCenterPos);
			
			if(reverbY > GetCameraOffsetY())
			{
				reverbY = Mathf.Clamp(reverbY, -yBorderSize/2f + GetCameraOffsetY(), yBorderSize/2f + GetCameraOffsetY());
			}
			
			if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP &&
							reverbX >= xBorderSize + GetCameraOffsetX() - m_camLimitRightUp.x && 
							reverbY >= yBorderSize/2f + GetCameraOffsetY() - m_camLimitRightUp.y)
			{
				
				float slope = -m_camLimitRightUp.y/m_camLimitRightUp.x;
				float cornerOffsetX = reverbX - (xBorderSize + GetCameraOffsetX()- m_camLimitRightUp.x);
				float cornerY = yBorderSize/2f + GetCameraOffsetY();
				
				reverbY = Mathf.Clamp(reverbY, -yBorderSize/2f + GetCameraOffsetY(), slope * cornerOffsetX + cornerY)	;
				reverbX = Mathf.Clamp(reverbX, -xBorderSize + m_CameraCenterPos + GetCameraOffsetX(), xBorderSize + m_CameraCenterPos+ GetCameraOffsetX());
			}
			
			m_GameCamera.transform.position = new Vector3(reverbX, reverbY, m_CameraTouchBeganPos.z);
		}
		else{
    		
			if(PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
			{
				if(reverbX < -xBorderSize + m_camLimitLeftDown.x && reverbY < -yBorderSize/2f + m_camLimitLeftDown.y)
				{
					float slope = m_camLimitLeftDown.y/-m_camLimitLeftDown.x;
					float cornerOffsetX = reverbX - (-xBorderSize + m_camLimitLeftDown.x);
					float cornerY = -yBorderSize/2f;
					reverbY = Mathf.Clamp(reverbY, slope * cornerOffsetX + cornerY, yBorderSize/2f);
					reverbX = Mathf.Clamp(reverbX, -xBorderSize + m_CameraCenterPos, xBorderSize + m_CameraCenterPos);
				}
				else{
					reverbX = Mathf.Clamp(reverbX, -xBorderSize + m_CameraCenterPos , xBorderSize + m_CameraCenterPos);
		
					reverbY = Mathf.Clamp(reverbY, -yBorderSize/2f, yBorderSize/2f);
				}
				
			}else{
				reverbX = Mathf.Clamp(reverbX, -xBorderSize + m_CameraCenterPos , xBorderSize + m_CameraCenterPos);
	
				reverbY = Mathf.Clamp(reverbY, -yBorderSize/2f, yBorderSize/2f);
			}
			
			m_GameCamera.transform.position = new Vector3(reverbX, reverbY, m_CameraTouchBeganPos.z);
		}
		
		if(m_MovingObjInfo != null)
		{
			UIController.MoveObjectMoveAssistButtons(m_MovingObjInfo.transform.position);
		}
		
		// Geometric decay: with a rate of 0.9 and a speed of 0.5, the steps are 0.5, 0.45, 0.405
		// and so on. Only a rate below 1 makes the glide shrink.
		m_Reverb_X = m_Reverb_X * m_ReverbRate;
		m_Reverb_Y = m_Reverb_Y * m_ReverbRate;
	}
}
