/*
 * Scrolls one content object along one axis, chosen by m_ScrollState, using drag and inertia. Each
 * frame, CheckTouch gets a TouchPhase from DetectTouch, which merges touch and mouse state. A drag
 * that starts on an object tagged "Scroller" moves m_ScrollObj relative to where it was pressed,
 * and release turns the drag into a per-frame velocity. Only in frames with no input phase do the
 * velocity decay and the springing back past the bounds run. SetLimit must be given the content
 * height to set the far bound. Reaching a vertical bound after a manual drag fires a callback,
 * gated by a 5-second timer.
 */
using UnityEngine;


public class JalrizoScrollView : MonoBehaviour {

  //---------------Enum--------------- //
  public enum ScrollState{
    NONE=0,
    WIDTH,
    HEIGHT,
  }

//---------------singleton--------------- //
  public static JalrizoScrollView sInstance;

  //---------------UIRoot---------------
  public Camera m_UICamera;        //the UIcamera is be opened.
  /// <summary>
  /// Velocity is multiplied by this each frame. A velocity of 10 becomes 9, 8.1, …, for a total
  /// travel of about 10/(1−0.9) = 100.
  /// </summary>
  public float m_ReverbRate = 0.9f; //the rebebrate of obj if collider,now it give 0.9f, you can test your want.
  /// <summary>
  /// The Lerp fraction toward the bound each frame: 0.9 removes 90% of the overshoot per frame.
  /// </summary>
  public float m_ReturnRate = 0.9f; //

  //---------------ScrollView---------------- //
  public ScrollState m_ScrollState;
  public GameObject m_ScrollObj;   //is control object, it would move .
  /// <summary>
  /// Visible height; SetLimit subtracts it from the content height.
  /// </summary>
  public float m_ViewHeight = 500;
  public float m_ScrollUpReserveHeight = 50f; // 向上滑時, 有些空白區域
  /// <summary>
  /// Lower y bound in HEIGHT mode; dropping below it springs back and may fire the scroll-down
  /// callback.
  /// </summary>
  public float m_ScrollLimitTop;
  private GameObject m_HitObj;      //
//---------------input---------------//

  private Vector3 m_ScrollTouchBeganPos; // // 滑動開始點擊的位置
  private Vector3 m_ScrollTouchNowPos; // 現在滑動位置的螢幕座標

  private Vector3 m_TouchObjBeganPos;
  private Vector3 m_ScrollTouchOldNowPos; // 上一次滑動位置的螢幕座標
  private Vector3 m_MoveUITouchNowPos; // 滑動位置的UI座標
  private Vector3 m_MoveUIBeganPos;    //when in the moveUI the obj old pos

  /// <summary>
  /// Also the divisor for the release velocity; steps of 1000 mark frames where the finger barely
  /// moved.
  /// </summary>
  private int m_TouchMoveCount; // 是否已滑出window, 若滑出則不顯示UI
  private int m_TouchStayCount; // 在原地click的次數
//---------------reverb---------------//
  private float m_Reverb_X = 0; //the value x about the Reverb obj
  private float m_Reverb_Y = 0; //the value y about the Reverb obj
//---------------limit---------------//
  private float m_Limit;        //the pos about the limit of the min or max of obj
//---------------other---------------//
  private TouchPhase m_inputPhase = TouchPhase.Canceled; //touch them

  [HideInInspector]
  public OnScrollDownOverCB m_OnScrollDownOverCB;
  [HideInInspector]
  public OnScrollUpOverCB m_OnScrollUpOverCB; 
  /// <summary>
  /// While enabled, this timer blocks repeat over-limit callbacks.
  /// </summary>
  CommonFunction.Timer m_ScrOverTimer = new CommonFunction.Timer(5.0f);

  /// <summary>
  /// Set only when a drag on a Scroller is released and cleared by the first over-limit event.
  /// Because of this, ScrollUp, ScrollDown and ScrollDownToEnd never fire the callbacks.
  /// </summary>
  private bool m_IsMenualScroll = false;

  // Use this for initialization
  void Start () {
    if(m_UICamera == null)  {
      Debug.LogError("m_UICamera=null");
    }

    if(this.m_ScrollState == ScrollState.NONE)  {
      Debug.LogError("m_ScrollState not setting" );
    }

    if(this.m_ScrollObj == null)  {
      Debug.LogError("m_ScrollObj=null");
    }
  }
  
  // Update is called once per frame
  void Update () {
    CheckTouch();
    // Canceled means no input this frame. Held-button and release frames skip the inertia and the
    // clamping, so the content can be dragged past a bound and springs back only after release.
    if(m_inputPhase == TouchPhase.Canceled) {
      UpdateReverb();
      OverLimitCheck();
      TickScrollOverTimer();
    }
  }

  // the screen and ray aboout
  public static bool DetectTouch( Camera UICamera,  ref RaycastHit hitObj, ref TouchPhase inputPhase, ref Vector3 inputPosition, ref Vector3 prevInputPosition) {
    // The ray always uses the mouse position, even on touch devices.
    Ray ray = UICamera.ScreenPointToRay(Input.mousePosition) ;

    // Both branches produce the same phase; the return value only tells whether the ray hit a
    // collider.
    if(Physics.Raycast(ray, out hitObj)) // get the hit obj
    {
      inputPhase = TouchPhase.Canceled;
      inputPosition = Vector3.zero;

      if(Input.touchCount > 0) {
        inputPhase = Input.GetTouch(0).phase;
        inputPosition = Input.GetTouch(0).position;
      }
      else  {
        // For the mouse, prevInputPosition is stored only on the press frame, so "Moved" means
        // away from the press point, not moved since the last frame. Began and Ended leave
        // inputPosition at zero.
        if(Input.GetMouseButtonDown(0))
        {
          inputPhase = TouchPhase.Began;
          prevInputPosition =  Input.mousePosition;
        }
        else if(prevInputPosition == Input.mousePosition &&  Input.GetMouseButton(0)) {
          inputPhase = TouchPhase.Stationary;
          inputPosition = Input.mousePosition;
        }
        else if(prevInputPosition != Input.mousePosition &&  Input.GetMouseButton(0)) {
          inputPhase = TouchPhase.Moved;
          inputPosition = Input.mousePosition;
        }
        else if(Input.GetMouseButtonUp(0)) {
          inputPhase = TouchPhase.Ended;
        }
      }
      return true;
    }

    inputPhase = TouchPhase.Canceled;
    inputPosition = Vector3.zero;

    if(Input.touchCount > 0) {
      inputPhase = Input.GetTouch(0).phase;
      inputPosition = Input.GetTouch(0).position;
    }
    else  {
      if(Input.GetMouseButtonDown(0))
      {
        inputPhase = TouchPhase.Began;
        prevInputPosition =  Input.mousePosition;
      }
      else if(prevInputPosition == Input.mousePosition &&  Input.GetMouseButton(0)) {
        inputPhase = TouchPhase.Stationary;
        inputPosition = Input.mousePosition;
      }
      else if(prevInputPosition != Input.mousePosition &&  Input.GetMouseButton(0)) {
        inputPhase = TouchPhase.Moved;
        inputPosition = Input.mousePosition;
      }
      else if(Input.GetMouseButtonUp(0)) {
        inputPhase = TouchPhase.Ended;
      }
    }

    return false;
  }

  /// <summary>
  /// Screen position of the press, kept across frames and compared by DetectTouch.
  /// </summary>
  Vector3 m_PrevInputPosition;

  void CheckTouch()  {
    // 檢查touch input
    RaycastHit hitObj = new RaycastHit();
    // Reset each frame so that a frame with no hit leaves the phase as Canceled.
    m_inputPhase = TouchPhase.Canceled;
    Vector3 inputPos = Vector3.zero;

    Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition) ;
    if(DetectTouch(m_UICamera, ref hitObj, ref m_inputPhase, ref inputPos, ref m_PrevInputPosition ))
    {
      // BEGIN
      if(m_inputPhase == TouchPhase.Began)//input down true 
      {
        // A drag is only tracked if the press landed on a collider; m_HitObj is what later Moved
        // frames check.
        m_HitObj = hitObj.transform.gameObject;
        ButtonManager btnMgr = hitObj.transform.GetComponent<ButtonManager>();
        if(Input.touchCount > 0)
        {
          // DetectTouch records the press position only for the mouse, so for touch it is copied
          // here.
          m_PrevInputPosition = inputPos;
        }
        m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);
        m_TouchObjBeganPos= m_ScrollObj.transform.localPosition;
        m_MoveUIBeganPos = m_HitObj.transform.localPosition;
        m_TouchMoveCount = 0;
        m_TouchStayCount = 0;
        m_Reverb_X = 0;
        m_Reverb_Y = 0;
      }

      // MOVED
      else if(m_inputPhase == TouchPhase.Moved)//input down moveing true
      {

        if(m_HitObj != null)
        {
          ButtonManager btnMgr = m_HitObj.transform.GetComponent<ButtonManager>();
          m_ScrollTouchNowPos = m_UICamera.ScreenToWorldPoint(inputPos);

          // The offset is measured from the press, not accumulated. For example, start y 0 plus a
          // 0.5 offset gives y 0.5, whatever happened in between.
          Vector2 moveDistance = m_ScrollTouchNowPos - m_ScrollTouchBeganPos;

          m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(inputPos);

          Vector3 moveUIDistance = (m_MoveUITouchNowPos - m_ScrollTouchBeganPos) ;
          
          float newXPos = moveUIDistance.x + m_MoveUIBeganPos.x;
          float newYPos = moveUIDistance.y + m_MoveUIBeganPos.y;

          // 捲動是向上 
          if(m_HitObj.transform.tag == "Scroller")
          {
            if(this.m_ScrollState == ScrollState.WIDTH)
            {
              newXPos = moveDistance.x + m_TouchObjBeganPos.x;

              m_ScrollObj.transform.localPosition = new Vector3(newXPos, m_ScrollObj.transform.localPosition.y, m_ScrollObj.transform.localPosition.z);
            }
            else if(this.m_ScrollState == ScrollState.HEIGHT)
            {
              newYPos = moveDistance.y + m_TouchObjBeganPos.y;

              m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, newYPos, m_ScrollObj.transform.localPosition.z);  
            }
          }

          //------------------------forCount------------------------//
          m_TouchMoveCount ++ ;

          if(Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) < 0.3f)
          {
            m_TouchMoveCount += 1000;
            m_TouchStayCount ++; // on origin click numb
          }

          if(Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) > 1.0f && m_TouchMoveCount > 1000)
          {
            m_TouchMoveCount = m_TouchStayCount;
          }

          m_ScrollTouchOldNowPos = m_ScrollTouchNowPos;
        }
      }
      // END
      else if(m_inputPhase == TouchPhase.Ended)//input up
      {
        if(m_TouchMoveCount != 0 &&
          m_HitObj != null &&
          m_HitObj.tag == "Scroller")
        {
          // Velocity = total displacement / count. For example, 3 units over 6 frames gives 0.5
          // per frame, which then decays by m_ReverbRate.
          m_Reverb_X = (m_ScrollTouchNowPos.x - m_ScrollTouchBeganPos.x)/m_TouchMoveCount ;
          m_Reverb_Y = (m_ScrollTouchNowPos.y - m_ScrollTouchBeganPos.y)/m_TouchMoveCount ;
          m_IsMenualScroll = true;
        }
        
        m_HitObj = null;
      }
    }
  }

  public void ScrollDownToEnd()
  {
    // One tenth of the remaining distance as velocity: with a rate of 0.9, the total coast is
    // 0.1·d/(1−0.9) = d, so the content stops right at the limit.
    float distancePixel = m_Limit - m_ScrollObj.transform.localPosition.y;

    // 乘以0.1代表, 在滑到最後時, 會自動滑到最底但不追逐, 迅速煞車
    this.m_Reverb_Y = distancePixel * 0.1f;
  }

  public void ScrollUp(float value)
  {
    // A negative velocity lowers y; ScrollDown raises it. Neither one marks the scroll as manual.
    this.m_Reverb_Y = -1.0f * value;
  }

  public void ScrollDown(float value)
  {
    this.m_Reverb_Y = value;
  }

  protected void UpdateReverb(){
    float newXPos = 0;
    float newYPos = 0;

    // Only the active axis's velocity is applied and decayed; the other axis's velocity stays as
    // it was.
    if(this.m_ScrollState == ScrollState.WIDTH)  {
      newXPos = m_ScrollObj.transform.localPosition.x + m_Reverb_X;

      m_ScrollObj.transform.localPosition = new Vector3(newXPos, m_ScrollObj.transform.localPosition.y, m_ScrollObj.transform.localPosition.z);
      m_Reverb_X *= m_ReverbRate;
    }
    else if(this.m_ScrollState == ScrollState.HEIGHT)  {
      newYPos = m_ScrollObj.transform.localPosition.y + m_Reverb_Y;

      m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, newYPos, m_ScrollObj.transform.localPosition.z);  
      m_Reverb_Y *= m_ReverbRate; 
    }
  }

  public void SetLimit(float slotTotalHieght)
  {
    // For example, 1200 − 500 + 50 = 750. Content shorter than the view yields 0, so nothing can
    // scroll.
    this.m_Limit = Mathf.Max(slotTotalHieght - this.m_ViewHeight + this.m_ScrollUpReserveHeight, 0.0f);
  }

  // 最高 <== 0 ==>
  protected void OverLimitCheck(){
    Vector3 currentPos = this.m_ScrollObj.transform.localPosition;
    Vector3 objVolume = Vector3.zero;
    float objLimitMin = 0f;
    float objLimitMax = 0f;

    // WIDTH keeps x between −m_Limit and 0 (with 0.1 of slack); HEIGHT keeps y between
    // m_ScrollLimitTop and m_Limit.
    if(this.m_ScrollState == ScrollState.WIDTH)  {
      objLimitMax = -this.m_Limit;

      // 捲動到左限
      if(m_ScrollObj.transform.localPosition.x > 0.1f) {
        objVolume = new Vector3(0, currentPos.y, currentPos.z);

        // 快到極限時才有煞車效果
        this.m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos, objVolume, currentPos.x >= 0.1f ? m_ReturnRate : 1);
      }
      
      // 捲動到右限
      else if(m_ScrollObj.transform.localPosition.x < objLimitMax) {
        objVolume = new Vector3(objLimitMax, currentPos.y, currentPos.z);

        // 快到極限時才有煞車效果
        m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos, objVolume, currentPos.x <= objLimitMax ? m_ReturnRate : 1);
      }
    }
    else if(m_ScrollState == ScrollState.HEIGHT)  {
      objLimitMax = m_Limit;

      if (m_ScrollObj.transform.localPosition.y < m_ScrollLimitTop)
      {
        objVolume = new Vector3(currentPos.x, this.m_ScrollLimitTop, currentPos.z);

        // 快到極限時才有煞車效果
        m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos, objVolume, currentPos.y <= m_ScrollLimitTop ? m_ReturnRate : 1);
        // This runs on every frame the content sits below the bound; OnScrollDownOver filters the
        // repeats.
        OnScrollDownOver();
      }
      else if(m_ScrollObj.transform.localPosition.y > objLimitMax)  {
        
        objVolume = new Vector3(currentPos.x, objLimitMax, currentPos.z);

        // 快到極限時才有煞車效果
        m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos, objVolume, currentPos.y >= objLimitMax ? m_ReturnRate : 1);
        OnScrollUpOver();
      }
    }
  }
  
//------logic event------
  
  private void TickScrollOverTimer()
  {
    if (this.m_ScrOverTimer.TimerFinish() == true)
    {
    }

  }

  // 連離向下滑到最下面
  private void OnScrollDownOver()
  {
    if (this.m_IsMenualScroll == false)
    {
      return;
    }
    // The manual flag is consumed even when the timer then blocks, so a drag during the cooldown
    // never fires later.
    m_IsMenualScroll = false;
    if (this.m_ScrOverTimer.IsEnalbe == true)
    {
      return;
    }

    // The timer is enabled before the callback, so a callback that triggers another scroll cannot
    // fire again inside the window.
    m_ScrOverTimer.Enable();

    // call back
    if(this.m_OnScrollDownOverCB != null)
    {
      this.m_OnScrollDownOverCB();
    } 
  }

  // 到連離向上滑到最上面
  private void OnScrollUpOver()
  {
    if (this.m_IsMenualScroll == false)
    {
      return;
    }
    // Same gating as OnScrollDownOver; both directions share one timer, so either callback blocks
    // the other for the window.
    m_IsMenualScroll = false;
    
    if (this.m_ScrOverTimer.IsEnalbe == true)
    {
      return;
    }
    
    m_ScrOverTimer.Enable();

    // call back
    if(this.m_OnScrollUpOverCB != null)
    {
      this.m_OnScrollUpOverCB(); 
    } 

  }


}
