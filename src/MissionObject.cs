/*
 * Displays one mission entry. SetUI copies a MissionModel into the icon, the description, the
 * progress counter and meter, the reward slots and the timer, styles the entry as complete or in
 * progress, and then calls Init to start loading sprites. Update drives loading through m_State:
 * INIT_WAIT requests the sprites, LOADING waits until every icon has loaded and its atlas blit is
 * done, VISIBLE turns the renderers on, and READY idles. Update also refreshes the countdown each
 * frame once a mission is set. OnTapped requests the reward for a reached mission and then has the
 * owning MissionDialog renew its list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionObject : MonoBehaviour
{
    /// <summary>
    /// Loading phases in the order they run. WAIT idles until Init moves the state to INIT_WAIT,
    /// and READY idles after the icons are shown.
    /// </summary>
    public enum STATE
    {
        WAIT,
        INIT_WAIT,
        LOADING,
        VISIBLE,
        READY,

        NUM,
    };

    // 報酬アイコン間の距離
    private readonly float DISTANCE_REWARDS = 65f;
    
    [SerializeField]
    private exSprite targetIcon;
    [SerializeField]
    private TextMeshHelper timerText;
    [SerializeField]
    private TextMeshHelper targetText;
    [SerializeField]
    private TextMeshHelper targetMoreText;
    [SerializeField]
    private exSpriteBorder meter;
    [SerializeField]
    private TextMeshHelper targetCountText;
    [SerializeField]
    private Transform targetMoreCountTransform;
    /// <summary>
    /// Length that SetIcon scales the longer side of the target sprite to.
    /// </summary>
    [SerializeField]
    private float targetIconSize = 96f;
    /// <summary>
    /// Reward slots, paired by index with rewardTexts. Their count caps how many rewards are shown,
    /// so rewardTexts needs an entry for each slot that is used.
    /// </summary>
    [SerializeField]
    private List<exSprite> rewardIcons;
    [SerializeField]
    private List<TextMeshHelper> rewardTexts;
    [SerializeField]
    private TextMeshHelper pointText;
    [SerializeField]
    private float rewardIconSize = 32f;
    [SerializeField]
    private exSpriteBorder background;
    /// <summary>
    /// Background tint that SetUI applies once count reaches targetCount; otherwise the background
    /// is white.
    /// </summary>
    [SerializeField]
    private Color completeColor;
    [SerializeField]
    private GameObject completeLabel;
    [SerializeField]
    private ParticleEmitter completeParticle;

    [SerializeField]
    private GameObject newLabel;
    [SerializeField]
    private GameObject challengeObjects;
    [SerializeField]
    private GameObject completedObjects;
    /// <summary>
    /// Shown in place of the reward slots for daily missions and for missions flagged in SetReward.
    /// </summary>
    [SerializeField]
    private GameObject hideReward;

    /// <summary>
    /// Its renderer is enabled only for daily or event missions that are still in progress.
    /// </summary>
    [SerializeField]
    private exSpriteBorder missionBorder;

    /// <summary>
    /// Cleared by SetAchieved and never set back anywhere in this class. While it is false,
    /// OnTapped requests nothing and SetVisible keeps the reward renderers off.
    /// </summary>
    private bool isChallenge = true;

    #region Variable
    // GameObject's Transform
    private Transform m_Transform = null;
    /// <summary>
    /// Caches the Transform on first read, so later reads skip GetComponent.
    /// </summary>
    public Transform cTransform
    {
        get
        {
            if (m_Transform == null)
            {
                m_Transform = this.gameObject.GetComponent<Transform>();
            }
            return m_Transform;
        }
    }

    // Loading's State
    protected STATE m_State = STATE.WAIT;

    /// <summary>
    /// Dialog that is asked to renew its list after a reward request calls back. SetUI replaces it
    /// on every call, even when the model is null.
    /// </summary>
    private MissionDialog callBackClass = null;
    /// <summary>
    /// Null until SetUI receives a non-null model. Update skips the timer while it is null.
    /// </summary>
    public MissionModel mission = null;

    #endregion Variable


    #region MonoBehaviour's Function

    /// <summary>
    /// SetTimer runs every frame in every state once mission has been set.
    /// </summary>
    private void Update()
    {
        // Each case runs at most one phase per frame. INIT_WAIT requests the sprites and moves on
        // at once, while LOADING can last many frames until StateLoading advances it.
        switch (m_State)
        {
            case STATE.WAIT:
                break;

            case STATE.INIT_WAIT:
                this.SpriteLoad();
                m_State = STATE.LOADING;
                break;

            case STATE.LOADING:
                this.StateLoading();
                break;

            case STATE.VISIBLE:
                this.StateVisible();
                break;

            case STATE.READY:
                break;
        }

        if (mission != null)
            SetTimer();
    }

    #endregion MonoBehaviour's Function

    /// <summary>
    /// Only a mission whose count has reached targetCount and which has not been marked achieved
    /// requests its reward. CloseThisObject runs when the request calls back.
    /// </summary>
    public void OnTapped()
    {
        if (mission.count >= mission.targetCount && isChallenge)
        {
            WebRequest.sInstance.getMissionReward(mission, CloseThisObject);
        }
    }

    /// <summary>
    /// Callback for the reward request. It does nothing when SetUI was given no dialog.
    /// </summary>
    public void CloseThisObject()
    {
        if (callBackClass != null)
            callBackClass.RenewList();
    }

    /// <summary>
    /// ミッションオブジェクトのUI設定
    /// </summary>
    /// <param name="model"></param>
    public void SetUI(MissionDialog callBackClass, MissionModel model)
    {
        // The object is activated before the null check, so a null model still shows the entry
        // with its previous content.
        this.gameObject.SetActive(true);

        this.callBackClass = callBackClass;

        if (model == null)
        {
            return;
        }
        mission = model;

        // These steps all read mission. Init comes after them so that loading starts only once
        // SetIcon and SetReward have assigned the sprites.
        SetIcon();
        SetText();
        SetCount();
        SetReward();
        this.SetTimer();

        // count can exceed targetCount (see SetCount), so >= is used and an overshoot still counts
        // as complete.
        if (mission.count >= mission.targetCount)
        {
            completeLabel.SetActive(true);
            background.color = completeColor;
            completeParticle.emit = true;
            newLabel.SetActive(false);
            missionBorder.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            missionBorder.GetComponent<Renderer>().enabled = (mission.isEvent || mission.isDaily);
            completeLabel.SetActive(false);
            background.color = Color.white;
            completeParticle.emit = false;
            newLabel.SetActive(mission.isNew);
        }

        // Cancels pending loads and hides the renderers; the state machine then reloads the
        // sprites assigned above.
        Init();

        // With the debug flag on, the mission's log text is attached as a label 40 units below
        // this object.
        if (DebugFunction.m_LogClothBuildingID)
        {
            string addMsg = mission.GetLog();
            EventFunction.AddLogLabel(this.gameObject, addMsg, new Vector3(0f, -40f, 0f));
        }
    }

    /// <summary>
    /// Switches the entry to its achieved layout: reward sprites and texts are emptied, the
    /// challenge group is hidden and the completed group is shown. Because isChallenge becomes
    /// false, a later SetVisible(true) keeps the reward renderers off.
    /// </summary>
    public void SetAchieved()
    {
        isChallenge = false;

        // Disables the exSprite components themselves, not only their renderers.
        foreach (var reward in rewardIcons)
        {
            reward.enabled = false;
        }

        foreach (var i in rewardTexts)
        {
            i.SetText(string.Empty);
        }

        challengeObjects.SetActive(false);

        completedObjects.SetActive(true);

        // 報酬がないと、位置が変わる。
        targetText.transform.localPosition = new Vector3(targetText.transform.localPosition.x, 0f, targetText.transform.localPosition.z);
    }

    /// <summary>
    /// 目標となる画像の設定
    /// </summary>
    private void SetIcon()
    {
        // An empty iconName keeps whatever sprite targetIcon already had, and that sprite is still
        // rescaled below.
        if (!string.IsNullOrEmpty(mission.iconName))
        {
            SpriteUtility.SetSpriteFromName(targetIcon, mission.iconName, ItemMaterialType.Default);
        }

        targetIcon.offset = Vector2.zero;
        targetIcon.useTextureOffset = true;

        //scale
        float xy = 0f;
        float scale = 0f;

        // Picks the longer side, and a tie uses width. Example: a 192×128 sprite gives xy 192 and
        // scale 96/192 = 0.5, so it is shown at 96×64.
        if (targetIcon.width - targetIcon.height < 0f)
        {
            xy = targetIcon.height;
        }
        else
        {
            xy = targetIcon.width;
        }

        // A zero-sized sprite would divide by zero. Using 1 instead makes the scale equal to
        // targetIconSize.
        if (xy == 0f)
        {
            xy = 1;
        }

        scale = targetIconSize / xy;

        targetIcon.scale = new Vector2(scale, scale);
    }

    /// <summary>
    /// 目標となるテキストの設定
    /// </summary>
    private void SetText()
    {
        var text = mission.description;
        // Replace returns a new string, which is assigned back to text.
        text = text.Replace("¥n", "\n");  //改行表記の追加置換

        // Both text fields must exist; if either is missing, neither is touched. A multi-line
        // description goes to targetMoreText and blanks targetText, and a single-line one does the
        // reverse, so only one of them shows content.
        if (targetText != null &&
            targetMoreText != null)
        {
            targetMoreText.gameObject.SetActive(true);
            targetText.gameObject.SetActive(true);

            if (0 <= text.IndexOf("\n"))
            {
                targetMoreText.SetText(text);
                targetText.SetText(string.Empty);
            }
            else
            {
                targetMoreText.SetText(string.Empty);
                targetText.SetText(text);
            }
        }
    }

    /// <summary>
    /// 残り時間の設定
    /// </summary>
    private void SetTimer()
    {
        // mission.remaining is counted in seconds. The time that MissionController reports since
        // receipt is subtracted from it, and the result is floored at 0.
        if ((mission.isDaily || mission.isEvent) && mission.count < mission.targetCount) // クリア済みは要らない
        {
            timerText.transform.parent.gameObject.SetActive(true);
            float diff = MissionController.I.GetDiffTimeFromReceived();
            float remaining = Mathf.Max(0, mission.remaining - diff);

            // Example: 3725 seconds gives 1 h, 2 min and 5 s, shown as 01:02:05. 90061 seconds
            // gives day 1, so only the day text is shown, at the smaller character size.
            var sec = (int)Mathf.Floor(remaining % 60f);
            var min = (int)Mathf.Floor((remaining / 60f) % 60f);
            var hour = (int)Mathf.Floor((remaining / 60f / 60f) % 24f);
            var day = (int)Mathf.Floor(remaining / 60f / 60f / 24f);

            if (day > 0)
            {
                timerText.SetText("還有" + day.ToString() + "天");
                timerText.SetCharacterSize(6f);
            }
            else
            {
                timerText.SetText(hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2"));
                timerText.SetCharacterSize(7.5f);
            }
        }
        else
        {
            timerText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// count, targetCountの部分
    /// </summary>
    private void SetCount()
    {
        var loginBonusDisplayCount = Mathf.Min(mission.count, mission.targetCount); // time限定ミッションは、未ログインの間に達成していると、count > targetCountとなることがあるので、countがtargetCountを越えないようにする

        // Both numbers are formatted before the length check, so the layout choice depends on the
        // formatted target string, separators included.
        string originalCount = Util.Number2StringComma(loginBonusDisplayCount);
        string originalTarget = Util.Number2StringComma(mission.targetCount);

        // If thousands are comma-grouped, a target up to 9,999 (five characters) uses the single
        // formatted text. From 10,000 (six characters) upward, the split layout is used.
        int LENGTH_COUNTER_LIMIT = 6;
		targetCountText.gameObject.SetActive(originalTarget.Length < LENGTH_COUNTER_LIMIT);
		targetMoreCountTransform.gameObject.SetActive(originalTarget.Length >= LENGTH_COUNTER_LIMIT);
        
        if(originalTarget.Length < LENGTH_COUNTER_LIMIT)
        {
            // The MISSION_COUNTER format string receives the count as argument 0 and the target as
            // argument 1.
            string target = string.Format(GameString.GetString("MISSION_COUNTER", false, true), originalCount, originalTarget);
            targetCountText.SetText(target);
        }
        else
        {
            // The children are found by name. If either child or its TextMeshHelper is missing,
            // the split texts are left unchanged.
            Transform tfCount = targetMoreCountTransform.FindChild("Count");
            Transform tfTarget = targetMoreCountTransform.FindChild("Target");

            if(tfCount != null && tfTarget != null)
            {
				var count = tfCount.GetComponent<TextMeshHelper>(); 
				var target = tfTarget.GetComponent<TextMeshHelper>();

                if(count != null && target != null)
                {
                    count.SetText(originalCount);
					target.SetText(originalTarget);
                }
            }
        }

        // The raw count is used here, not the clamped one, so the ratio is capped instead.
        // Example: 7 of 5 gives 1.4, shown as a full meter; 3 of 5 scales x to 0.6.
        float ratio = (float)mission.count / (float)mission.targetCount;
        if (ratio > 1f)
            ratio = 1f;

        meter.scale = new Vector2(ratio, 1f);
    }

    /// <summary>
    /// 報酬の設定
    /// </summary>
    private void SetReward()
    {
        // ログインボーナスの場合は、表示を変える
        bool isLoginBonus = false;

        // The normal reward layout is used only when the mission is not daily and every reward's
        // id is 400, or there are no rewards.
        foreach (var i in mission.rewards)
        {
            if (i.id != 400)
            {
                isLoginBonus = true;
                break;
            }
        }

        if (mission.isDaily || isLoginBonus)
        {
            // Daily and flagged missions show hideReward and hide every reward slot and the point
            // display.
            hideReward.SetActive(true);

            foreach (var i in rewardIcons)
            {
                i.transform.parent.gameObject.SetActive(false);
            }

            pointText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            hideReward.SetActive(false);

            //報酬の数
            int countObject = 0;

            //rewards
            if (mission.rewards != null)
                countObject += (int)Mathf.Clamp(mission.rewards.Count, 0f, rewardIcons.Count);
            //point
            if (mission.point > 0)
                countObject++;


            // Slots are centered on zero along local y. countObject includes the point slot and
            // uses integer halving. Even example, two rewards and no point: y = 65 − 32.5 − 65i
            // gives 32.5 and −32.5. Odd example, three items: y = 65 − 65i gives 65, 0 and −65.
            // Slots beyond the reward count are hidden.
            for (int i = 0; i < rewardIcons.Count; i++)
            {
                if (i >= mission.rewards.Count)
                {
                    rewardIcons[i].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    rewardIcons[i].transform.parent.gameObject.SetActive(true);
                    Vector3 vec = rewardIcons[i].transform.parent.localPosition;

                    if (countObject % 2 == 0)
                    {
                        float x = DISTANCE_REWARDS * (countObject / 2) - (DISTANCE_REWARDS / 2) - (i) * DISTANCE_REWARDS;
                        rewardIcons[i].transform.parent.localPosition = new Vector3(vec.x, x, vec.z);
                    }
                    else
                    {
                        float x = DISTANCE_REWARDS * (countObject / 2) - (i) * DISTANCE_REWARDS;
                        rewardIcons[i].transform.parent.localPosition = new Vector3(vec.x, x, vec.z);
                    }
                }
            }

            // ポイントの位置
            if (countObject % 2 == 0)
            {
                // The point takes the last slot, index countObject − 1. With one reward plus
                // points (countObject 2), it lands at −32.5, just below the reward at 32.5.
                Vector3 vec = pointText.transform.parent.localPosition;
                float x = DISTANCE_REWARDS * (countObject / 2) - (DISTANCE_REWARDS / 2f) - (countObject - 1) * DISTANCE_REWARDS;
                pointText.transform.parent.localPosition = new Vector3(vec.x, x, vec.z);
            }
            else
            {
                Vector3 vec = pointText.transform.parent.localPosition;
                float x = DISTANCE_REWARDS * (countObject / 2) - (countObject - 1) * DISTANCE_REWARDS;
                pointText.transform.parent.localPosition = new Vector3(vec.x, x, vec.z);
            }


            //reward
            if (mission.rewards != null)
            {
                // Only as many rewards as there are slots get sprites; any extra rewards are not
                // shown.
                for (int i = 0; i < Mathf.Min(mission.rewards.Count, rewardIcons.Count); i++)
                {
                    exSprite icon = rewardIcons[i];

                    // The reward id is treated as an object id. It is mapped to its item's
                    // ObjectName, cast to ItemList, and used to fetch the item whose ObjectName
                    // names the sprite.
                    int objectId = (int)GameController.GetItemParamByObjectId(mission.rewards[i].id).ObjectName;

                    var param = GameController.GetItemParam((ItemList)objectId);
					SpriteUtility.SetItemSprite3(icon, param.ObjectName, ItemMaterialType.Default);

                    icon.offset = Vector2.zero;
                    icon.useTextureOffset = true;

                    //scale
                    float xy = 0f;
                    float scale = 0f;
                    // Same longest-side fit as in SetIcon, but to rewardIconSize.
                    if (icon.width - icon.height < 0f)
                    {
                        xy = icon.height;
                    }
                    else
                    {
                        xy = icon.width;
                    }

                    if (xy == 0f)
                    {
                        xy = 1;
                    }

                    scale = rewardIconSize / xy;
                    icon.scale = new Vector2(scale, scale);

                    // A count of 0 hides the quantity text instead of showing 0.
                    if (mission.rewards[i].c == 0)
                    {
                        rewardTexts[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        rewardTexts[i].gameObject.SetActive(true);
                        rewardTexts[i].SetText(mission.rewards[i].c.ToString());
                    }
                }
            }

            // The point text is shown for any non-zero point value.
            if (mission.point == 0)
            {
                pointText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                pointText.transform.parent.gameObject.SetActive(true);
                pointText.SetText(mission.point.ToString());
            }
        }
    }

    #region Loading

    /// <summary>
    /// Must run after the sprites are assigned. The next Update then requests them.
    /// </summary>
    private void Init()
    {
        Clear();
        m_State = STATE.INIT_WAIT;
    }

    /// <summary>
    /// Cancels pending loads and hides the renderers without changing m_State.
    /// </summary>
    public void Clear()
    {
        CancelLoad();
        SetVisible(false);
    }

    private void CancelLoad()
    {
        if (targetIcon != null)
        {
            targetIcon.CancelLoad();
        }

        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                i.CancelLoad();
            }
        }
    }

    /// <summary>
    /// Sets every icon to asynchronous loading with dynamic-atlas auto-load off, so sprites load
    /// when SpriteLoad requests them.
    /// </summary>
    public void InitSprite()
    {
        if (targetIcon != null)
        {
            targetIcon.loadAsync = true;
            targetIcon.dynamicAtlasAutoLoad = false;
        }

        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                i.loadAsync = true;
                i.dynamicAtlasAutoLoad = false;
            }
        }
    }

    /// <summary>
    /// Requests every icon at medium priority. IsLoading later raises any icon still loading to
    /// high priority.
    /// </summary>
    private void SpriteLoad()
    {
        if (targetIcon != null)
        {
            targetIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MEDIUM);
        }
        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                i.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MEDIUM);
            }
        }
    }

    /// <summary>
    /// Runs once every blit reports completion and refreshes each icon's mesh from the dynamic
    /// atlas.
    /// </summary>
    private void ApplyBlitComplete()
    {
        if (targetIcon != null)
        {
            targetIcon.UpdateDynamicAtlasMesh();
        }

        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                i.UpdateDynamicAtlasMesh();
            }
        }
    }

    /// <summary>
    /// Reward renderers also require isChallenge, so an achieved entry never shows them.
    /// </summary>
    private void SetVisible(bool visible)
    {
        if (targetIcon != null)
        {
            targetIcon.GetComponent<Renderer>().enabled = visible;
        }

        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                i.GetComponent<Renderer>().enabled = visible && isChallenge;
            }
        }
    }

    /// <summary>
    /// Returns true only once every icon has finished loading, so true means the wait is over. Each
    /// unfinished icon is raised to high priority on every check; the loop does not stop early, so
    /// no icon is left at medium.
    /// </summary>
    private bool IsLoading()
    {
        bool ret = true;

        if (targetIcon != null)
        {
            if (!targetIcon.IsLoadComplete())
            {
                targetIcon.SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
                ret = false;
            }
        }

        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                if (!i.IsLoadComplete())
                {
                    i.SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
                    ret = false;
                }
            }
        }


        return ret;
    }

    /// <summary>
    /// Stops at the first icon whose blit is not done, so icons after it are not notified on that
    /// frame. Returns true when all of them report completion or when no icons are set.
    /// </summary>
    private bool CheckBlitComplete()
    {
        if (targetIcon != null)
        {
            if (!DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(targetIcon))
            {
                return false;
            }
        }

        if (rewardIcons != null)
        {
            foreach (var i in rewardIcons)
            {
                if (!DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(i))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Blits are checked only after every load is complete. The meshes are updated before the state
    /// moves to VISIBLE, so the icons appear with their atlas data.
    /// </summary>
    private void StateLoading()
    {
        if (!this.IsLoading())
        {
            return;
        }

        if (!this.CheckBlitComplete())
        {
            return;
        }

        this.ApplyBlitComplete();

        m_State = STATE.VISIBLE;
    }

    /// <summary>
    /// Shows the renderers one frame after loading finishes, then idles in READY until the next
    /// Init.
    /// </summary>
    private void StateVisible()
    {
        SetVisible(true);
        m_State = STATE.READY;
    }

    #endregion Loading
}
