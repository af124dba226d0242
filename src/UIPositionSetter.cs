/*
 * Stacks the upgrade-event, score-event and present-box widgets down the screen by writing each
 * one's screen position into its UICameraScreenPlacement and calling Reposition. Awake looks up
 * the widgets by hierarchy path and publishes sInstance. Positions are recomputed in Awake, in
 * Start, and every m_UpdateInterval seconds once the boot scene has been left.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPositionSetter : MonoBehaviour
{
	#region Singleton
	public static UIPositionSetter sInstance;
	#endregion

	#region Private Variables
	private Camera m_UICamera;
	private UICameraScreenPlacement m_CatCoin;
	private UICameraScreenPlacement m_ScoreEvent;
	private GameObject              m_ScoreEventObjects;
    private UICameraScreenPlacement m_PresentBox;
    private UICameraScreenPlacement m_UpgradeEvent;
    private GameObject              m_UpgradeEventObjects;
	#endregion

	#region Serialize Variables
	[SerializeField] private float m_UpdateInterval;
	#endregion

	/// <summary>
	/// 再配置用タイマー
	/// </summary>
	private float m_UpdateTimer;


    /// <summary>
    /// Screen y values: the event widgets start at -260 and step -100 per occupied slot, and the
    /// present box starts at -280 and steps -90.
    /// </summary>
    private static float SCOREEVENT_DEFAULT_Y = -260.0f;
    private static float SCOREEVENT_CLEARANCE = -100.0f;
    private static float PRESENTBOX_DEFAULT_Y = -280.0f;
    private static float PRESENTBOX_CLEARANCE = - 90.0f;


    //-- Methods ------------------------------------------
	void Awake()
	{
		sInstance           = this;
		m_UICamera          = GameObject.Find("UICamera").GetComponent<Camera>();
		m_CatCoin           = GameObject.Find("UI/DefaultUI/CatCoin").GetComponent<UICameraScreenPlacement>();
		m_ScoreEvent        = GameObject.Find("UI/DefaultUI/UIScoreEvent").GetComponent<UICameraScreenPlacement>();
		m_ScoreEventObjects = GameObject.Find("UI/DefaultUI/UIScoreEvent/Objects").gameObject;

        m_PresentBox        = GameObject.Find("UI/DefaultUI/PresentBox").GetComponent<UICameraScreenPlacement>();
        m_UpgradeEvent      = GameObject.Find("UI/DefaultUI/UIUpgradeEvent").GetComponent<UICameraScreenPlacement>();
        m_UpgradeEventObjects=GameObject.Find("UI/DefaultUI/UIUpgradeEvent/Objects").gameObject;
		UpdatePosition();
	}

	void Start()
	{
		UpdatePosition();
	}

	void Update()
	{
		m_UpdateTimer += Time.deltaTime;
		// The timer resets at every interval even while the boot scene is still active, so the
		// first repositioning afterwards waits up to a full interval.
		if (m_UpdateInterval < m_UpdateTimer)
		{
			m_UpdateTimer = 0;
            if (BootController.QuitBootScene)
                UpdatePosition();
		}
	}

    #region getter, setter
	/// <summary>
	/// UIを再配置
	/// </summary>
	public void UpdatePosition()
    {
        // All six lookups must have succeeded; m_CatCoin is only checked here and is never moved.
        if (null != m_CatCoin && null != m_ScoreEvent && null != m_ScoreEventObjects && null != m_PresentBox && null != m_UpgradeEvent && null != m_UpgradeEventObjects)
        {
            // count is the number of slots already taken above the next widget; second-island save
            // data reserves the first slot.
            int count = 0;

            // count initial
            {
                var userData = SaveDataManager.GetSaveData();
                if (userData != null && userData.m_secondIslandData != null)
                {
                    ++count;
                }
            }

            // count active object
            if (m_UpgradeEventObjects.gameObject.activeSelf)
            {
                // Example: with second-island data (count 1), the upgrade event goes to -260 +
                // -100 × 1 = -360 and the score event, if shown, goes to -460, leaving count at 3.
                m_UpgradeEvent.m_ScreenPosition.y = SCOREEVENT_DEFAULT_Y + SCOREEVENT_CLEARANCE * count;
                m_UpgradeEvent.Reposition();
                ++count;
            }
		
		    if (m_ScoreEventObjects.gameObject.activeSelf)
            {
			    m_ScoreEvent.m_ScreenPosition.y = SCOREEVENT_DEFAULT_Y + SCOREEVENT_CLEARANCE * count;
			    m_ScoreEvent.Reposition();
                ++count;
            }		

		    if (m_PresentBox.gameObject.activeSelf)
		    {
				// With three slots taken, the present box moves to a fixed spot at y -588, shifted
				// a further 130 left when every SNS condition holds. Otherwise it follows the
				// stack; for example, count 2 gives -280 + -90 × 2 = -460.
				if (3 <= count)
				{
					bool hasSNS = PlayerController.sInstance != null
						&& PlayerController.GetLevel() >= ScreenShotAction.TWEET_UNLOCK_LEVEL
						&& PrefsAccessor.GetUseSNS()
						&& FunctionController.I.IsFunctionUnlocked(FunctionType.SNS_TWITTER)
						&& Native.CheckTwitterEnable();
					
					m_PresentBox.m_ScreenPosition.x = -80 - (hasSNS ? 130.0f : 0.0f);
					m_PresentBox.m_ScreenPosition.y = -588;
				}
				else
                {
                    m_PresentBox.m_ScreenPosition.x = -80;
                    m_PresentBox.m_ScreenPosition.y = PRESENTBOX_DEFAULT_Y + PRESENTBOX_CLEARANCE * count;
                }
                m_PresentBox.Reposition();
		    }
        }
    }
	#endregion
}
