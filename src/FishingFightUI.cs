/*
 * Drives the fishing screen's overlay. OpenUI fills in level, experience and rank from
 * FishingController, retains the listed materials' textures, and shows the experience panel with
 * the fight gauge hidden; CloseUI releases the textures and hides the object. During a fight,
 * OpenFightGauge and CloseFightGauge toggle the gauge and destroy any children under its CatIcon
 * node, while SetFishGauge scales the gauge bar horizontally. Each frame the close button's
 * visibility follows FishingPoint.IsEnabledQuitButton, and releasing that button calls
 * FishingPoint.Quit.
 */
using UnityEngine;

public class FishingFightUI : MonoBehaviour
{
    [SerializeField] GameObject closeButton;

    public static FishingFightUI _sInstance;
    /// <summary>
    /// Finds the component on first access through the scene object named UI and its child
    /// UIFishingFight. GameObject.Find skips inactive objects, so the UI root must be active at
    /// that moment, or the chained call throws.
    /// </summary>
    public static FishingFightUI sInstance
    {
        get
        {
            if (_sInstance == null)
            {
                _sInstance = GameObject.Find("UI").transform.Find("UIFishingFight").GetComponent<FishingFightUI>();
            }
            return _sInstance;
        }
    }

    public Material[] m_usedMaterial;

    private float m_AttackTimer = 0.0f;

    private exSpriteBorder m_FishGauge;

    [SerializeField] TextMeshHelper levelText;
    [SerializeField] TextMeshHelper expText;
    [SerializeField] TextMeshHelper rankText;
    [SerializeField] exSpriteBorder meterSprite;
   
    void Awake()
    {
        // Cached once here because SetFishGauge and OpenFightGauge use it without another lookup,
        // so this path must exist under this object.
        m_FishGauge = this.transform.Find("FishGauge/MeterInner").GetComponent<exSpriteBorder>();
    }


    void Start()
    {
       
    }

    void Update()
    {
        _SetEnableCloseButton();
    }

    void _SetEnableCloseButton()
    {
        bool enabled = FishingPoint.IsEnabledQuitButton();
        // Comparing first avoids calling SetActive every frame when the state already matches.
        if (closeButton.activeSelf != enabled)
        {
            closeButton.SetActive(enabled);
        }
    }

    public void OpenUI()
    {
        SetUpUI();
        _LoadTexture();
        this.gameObject.SetActive(true);
        this.transform.FindChild("FishingExp").gameObject.SetActive(true);
        this.transform.FindChild("FishGauge").gameObject.SetActive(false);
    }
    public void CloseUI()
    {
        // Together with the m_LoadedTexture flag, this check keeps a second CloseUI on a hidden UI
        // from releasing the materials again.
        if (this.gameObject.activeSelf)
        {
            _UnloadTexture();
            this.gameObject.SetActive(false);
        }
    }

    public void OpenFightGauge()
    {
        this.transform.FindChild("FishGauge").gameObject.SetActive(true);
        m_FishGauge.color = Color.yellow;

        Transform CatIconObjects = this.transform.Find("FishGauge/CatIcon");
        if (CatIconObjects != null)
        {
            // Only the children of CatIcon are destroyed, not CatIcon itself. Destroy is deferred
            // to the end of the frame, so the loop over the transform's children is not disturbed.
            foreach (Transform obj in this.transform.Find("FishGauge/CatIcon"))
            {
                Destroy(obj.gameObject);
            }
        }
    }
    public void CloseFightGauge()
    {
        Transform CatIconObjects = this.transform.Find("FishGauge/CatIcon");
        if (CatIconObjects != null)
        {
            foreach (Transform obj in this.transform.Find("FishGauge/CatIcon"))
            {
                Destroy(obj.gameObject);
            }
        }
        this.transform.FindChild("FishGauge").gameObject.SetActive(false);
    }
    public void SetFishGauge(float rate)
    {
        // rate is the bar's horizontal scale, so 1 is full and 0.5 is half. It is not clamped
        // here.
        m_FishGauge.scale = new Vector2(rate, 1.0f);
    }

    float m_AllAttackPointBefore = 1.0f;
    float m_AllAttackPointAfter = 1.0f;
    private float m_AttackPointBase = 0.05f;

    private bool m_LoadedTexture = false;

    /// <summary>
    /// The flag keeps retain and release balanced, so repeated OpenUI calls retain each material
    /// only once until the matching unload.
    /// </summary>
    protected void _LoadTexture()
    {
        if (m_LoadedTexture)
            return;

        m_LoadedTexture = true;

        foreach (Material mat in m_usedMaterial)
        {
            TextureManager.Retain(mat);
        }
    }

    protected void _UnloadTexture()
    {
        if (!m_LoadedTexture)
            return;

        m_LoadedTexture = false;

        foreach (Material mat in m_usedMaterial)
        {
            TextureManager.Release(mat);
        }
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        // Buttons are told apart by GameObject name. Only CloseButton is handled, and other names
        // do nothing.
        switch (iButton.name)
        {
            case "CloseButton":
                {
                    FishingPoint.Quit();
                }
                break;
        }
    }

    //レイアウト
    public void SetUpUI()
    {
        int lv = FishingController.GetLevel();
        int exp = FishingController.GetExp();
        int nextLvExp = FishingController.GetFishingLevelParam(lv).Exp;
        string rank = FishingController.GetFishingLevelParam(lv).Rank;

       
        levelText.SetText(lv.ToString());

        // Once the counter stops, the text shows Max; otherwise it shows current over next, such
        // as 120/300.
        if (FishingController.IsExpCounterStop())
        {
            string maxExp = "<color='#7cff66'>Max</color>";
            expText.SetText(maxExp);
        }
        else
        {
            string beanExp = "<color='#7cff66'>" + exp + "</color>" + "/" + nextLvExp;
            expText.SetText(beanExp);
        }

        // Meter fill is exp over the next level's requirement, so 120/300 gives a scale of 0.4. It
        // is set even when Max is shown.
        meterSprite.scale = new Vector2(((float)exp/(float)nextLvExp), 1.0f);

        // The rank key is looked up in GameString, and the rank text is left unchanged when no
        // string comes back.
        string ParamRank = GameString.GetString(rank);
        if (ParamRank != null)
        {
            rankText.SetText(ParamRank);
        }
    }    
}
