/*
 * Shows an event currency count in a TextMesh, either set at once or counted up over about one
 * second toward a target. Awake publishes the instance as sInstance. While the Jalrizo coin event
 * is enabled, every frame also writes the value from CynolorEventCurrency.GetCurrency into the
 * text. Animated updates interpolate from m_LastCurrencyCount to m_TargetCurrencyCount, so the
 * start value comes from SetLastCurrencyCount or an earlier non-animated set.
 */
using UnityEngine;

public class EventCurrencyCounterManager : MonoBehaviour {

    public static EventCurrencyCounterManager sInstance;

    public enum EventId {
        NONE = 0
        , SNOOPYCOIN = 1
        , PEARFUNASSYI = 2
        , PKIDSCOIN = 3
    };

    private TextMeshHelper m_CurrencyCount;

    private bool m_AnimationFlag = false;
    private int m_LastCurrencyCount;
    private int m_TargetCurrencyCount;
    private float m_Timer = 0.0f;

    // Use this for initialization	
    void Awake() {
        sInstance = this;
    }

    // Use this for initialization	
    void Start() {
        m_CurrencyCount = GetComponent<TextMeshHelper> ();
    }

    // Update is called once per frame
    void Update() {

        if (m_AnimationFlag) {
            Animate ();
        }

        if (EventCurrencyCounterManager.sInstance != null) {
            // The text is refreshed from CynolorEventCurrency only when the event is enabled and
            // GetCurrency succeeds; otherwise it keeps its last value.
            UpdateCynolorEventCurrencyUI();
        }
    }

    private void Animate()
    {
        m_Timer += Time.deltaTime;

        // Linear count-up: with last 100, target 200 and a timer of 0.5, the text shows 150. The
        // int cast truncates the step toward zero.
        m_CurrencyCount.SetText ((m_LastCurrencyCount + (int)((m_TargetCurrencyCount-m_LastCurrencyCount)*m_Timer)).ToString ());

        // The timer can pass 1.0 by up to a frame, which would overshoot (1.02 gives 202 in the
        // example above). The final set snaps the text to the exact target and makes it the new
        // start value.
        if (m_Timer > 1.0f) {
            SetEventCurrencyText (m_TargetCurrencyCount);
            m_LastCurrencyCount = m_TargetCurrencyCount;
            m_Timer = 0.0f;
            m_AnimationFlag = false;
        }

    }

    // 通貨を設定
    // id=通貨コード, isAnimate = アニメーション適用
    public void SetEventCurrency(int id, bool isAnimate = false)
    {
        SetCynolorEventCurrency (id, isAnimate);
    }

    // 通貨を設定
    // id=通貨コード
    public void SetLastCurrencyCount(int id)
    {
        SetJalrizoLastCurrencyCount (id);
    }

    // カウンター更新
    private void UpdateCynolorEventCurrencyUI()
    {
        if (EventController.IsJalrizoCoinEventEnable ()) {
            int currency = 0;
            if (!CynolorEventCurrency.GetCurrency (out currency)) {
                return;
            }
            SetEventCurrencyText (currency);
        }
    }

    // 通貨を設定
    // id=通貨コード, isAnimate = アニメーション適用
    private void SetCynolorEventCurrency(int id, bool isAnimate = false)
    {
        // The animation flag is set before the id is validated, so an invalid id with isAnimate
        // true still runs the animation toward the previous target.
        m_AnimationFlag = isAnimate;
        EventArgument.EEventType eventId = (EventArgument.EEventType)id;

        if (CynolorEventCurrency.IsJalrizoCoin (eventId)) {

            // An animated call only sets the target and leaves m_LastCurrencyCount as the starting
            // point; a direct call updates both the start value and the text at once.
            if (m_AnimationFlag == true) {
                m_TargetCurrencyCount = EventController.GetEventCurrency (id);
            } else {
                m_LastCurrencyCount = EventController.GetEventCurrency (id);
                SetEventCurrencyText (m_LastCurrencyCount);
            }
        } else {
            Debug.LogError ("id out of range, id=" + id);
        }
    }

    // 通貨を設定
    // id=通貨コード
    public void SetJalrizoLastCurrencyCount(int id)
    {
        EventArgument.EEventType eventId = (EventArgument.EEventType)id;

        // Only ids that CynolorEventCurrency.IsJalrizoCoin accepts are read; any other id just
        // logs an error.
        if (CynolorEventCurrency.IsJalrizoCoin (eventId)) {
            m_LastCurrencyCount = EventController.GetEventCurrency (id);
        } else {
            Debug.LogError ("id out of range, id=" + id);
        }
    }

    /**
     * @brief カウンタを設定
     **/
    public void SetEventCurrencyText(int count)
    {
        if (m_CurrencyCount != null)
        {
            var countString = CommonFunction.ToCommaString(count);
            var countCharacterSize = 10;
            // A formatted string longer than six characters switches to the smaller character size
            // 8 so wide counts fit; shorter strings use 10.
            if (countString.Length > 6) {
                countCharacterSize = 8;
            }
            m_CurrencyCount.GetComponent<TextMesh>().characterSize = countCharacterSize;
            m_CurrencyCount.SetText(countString);
        }
    }

    // カウンタを設定
    public void SetEventCurrencyText(string count)
    {
    }
}
