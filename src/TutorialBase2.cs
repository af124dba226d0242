/*
 * Runs a step-by-step tutorial whose steps are public methods of the TutorialParts type, found by
 * reflection from the names of its nested StateList enum and called by index. Setup builds this
 * method table and picks the first step from saved progress. Each step arms one or more wait
 * fields (popup, button, shop item, build, purchase, speech, dialog), and the matching game
 * callback moves forward with NextTutorial, back with PrevTutorial, or re-runs the step. Every
 * move goes through _SetTutorial, which clears all waits, arrows and dialogs before calling the
 * step, and stepping past the last step quits, saving progress and destroying the object. Update
 * does per-frame work while running: it follows a moved object, keeps the shop-item arrow placed,
 * checks for abort and pulses the scale of the highlighted target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class TutorialBase2<TutorialParts> : TutorialBase
{
    /// <summary>
    /// Step methods indexed by the numeric value of each StateList member, filled by
    /// _SetupMethodList.
    /// </summary>
    MethodInfo[] tutorials;
    /// <summary>
    /// Set by QuitTutorial; after that MoveTutorial ignores every request, so late callbacks cannot
    /// restart a finished tutorial.
    /// </summary>
    bool quit;
    /// <summary>
    /// True while a delayed step change is waiting in the _MoveTutorial coroutine, and set back to
    /// false just before that change runs.
    /// </summary>
    bool ___delay;
    string waitPopupTypeTarget;
    bool m_IsNextTutorialByOpenShopDialog;
    bool activeShopButton;
    Transform m_ShopItemTransform;
    /// <summary>
    /// When true, closing the shop dialog while a shop-item wait is armed advances instead of going
    /// back (see OnCloseShopDialog).
    /// </summary>
    bool m_NextWhenCloseDialog;
    bool m_isShelfItem;
    /// <summary>
    /// Set once the target shop item has been tapped and the buy dialog is up; while set,
    /// _UpdateShopItemArrow stops moving the arrow.
    /// </summary>
    bool opendShopAkindo;
    bool waitTapToShop;
    bool arrowOnCatShop;
    bool openedDialog;
    GameObject dialogObject;
    /// <summary>
    /// True only while _WaitCloseDialog waits for the lock, and OnFinishBGOpen does nothing during
    /// that time.
    /// </summary>
    bool lockingDialog;
    /// <summary>
    /// null means nothing should happen when the background finishes opening; an empty string shows
    /// the close button; any other value is played as an animation on dialogObject.
    /// </summary>
    string playAnimeOnFinishBGOpen;
    Tutorial.BuildingType waitBuildingType;
    Tutorial.ButtonType waitButtonType;
    /// <summary>
    /// Transform whose scale is pulsed to draw attention; null when no pulse is active.
    /// </summary>
    Transform adverticeScaleTarget;
    /// <summary>
    /// Arrow parented to the pulsing target; it gets the inverse scale so it keeps its visible size
    /// and distance.
    /// </summary>
    Transform adverticeTutorialArrow;
    float advertiseTimer;
    bool waitOrderShopOpened;
    bool waitClearOrder;
    bool cameraTracking;

    [SerializeField]
    int m_progress = -1;

    Tutorial.PopupType waitPopupType = Tutorial.PopupType.NONE;

    /// <summary>
    /// How many steps PrevTutorial goes back; _Clear resets it to 1 before each step, so a step can
    /// set a larger value to rewind further.
    /// </summary>
    protected int PrevTutorialOffset = 1;

    string m_nextTabName     = string.Empty;
    string m_NextByShopItem  = string.Empty;
    bool   m_ShopItemPurchase = true;
    string m_shopItemName    = string.Empty;
 

    string waitDecideButton = string.Empty;
    /// <summary>
    /// Keys of speeches already shown by this instance; _Reset and _Clear leave it alone, so going
    /// back to a speech step skips the speech.
    /// </summary>
    HashSet<string> alreadySpeech = new HashSet<string>();
    Vector3 beforeObjectPosition = Vector3.zero;
    /// <summary>
    /// Title+text keys of dialogs already shown; like alreadySpeech, it lasts as long as this
    /// component does.
    /// </summary>
    HashSet<string> alreadyDialog = new HashSet<string>();
    string waitTapPopupItem = string.Empty;
    /// <summary>
    /// -1 means no extend field is awaited.
    /// </summary>
    int waitExtendFieldId = -1;
    ItemList waitGetItem = ItemList.NONE;
    string waitFinishOpenDialog = string.Empty;
    string waitPurchaseObject = string.Empty;
    Vector3 advertiseBeginScale = Vector3.one;
    Vector3 advertiseTutorialArrowOffset = Vector3.zero;
    float adverticeScale = 1.0f;
    float maxAdvertiseScale = 1.0f;

    public int Progress
    {
        get { return m_progress; }
        private set { m_progress = value; }
    }

    /// <summary>
    /// Brings every wait and pointer field back to its initial value and destroys any open dialog.
    /// Unlike _Clear it does not touch the arrow counters shared through TutorialBase and does not
    /// hide the arrows, and it ends with Progress at 0.
    /// </summary>
    void _Reset()
    {
        m_IsNextTutorialByOpenShopDialog = false;
        m_NextWhenCloseDialog = false;

        m_NextByShopItem = string.Empty;
        m_nextTabName = string.Empty;
        openedDialog = false;
        playAnimeOnFinishBGOpen = null;

        waitTapPopupItem = string.Empty;
        waitClearOrder = false;
        waitPopupType = Tutorial.PopupType.NONE;
        waitBuildingType = Tutorial.BuildingType.NONE;
        waitButtonType = Tutorial.ButtonType.NONE;
        m_ShopItemTransform = null;
        m_shopItemName = string.Empty;
        m_isShelfItem = false;
        waitOrderShopOpened = false;
        opendShopAkindo = false;
        waitDecideButton = string.Empty;
        waitExtendFieldId = -1;
        activeShopButton = false;
        waitFinishOpenDialog = string.Empty;
        waitGetItem = ItemList.NONE;
        waitPurchaseObject = string.Empty;
        m_ShopItemPurchase = true;

        ResetAdvertise();
        waitPopupTypeTarget = null;
        PrevTutorialOffset = 1;

        _DestroyDialog();

        Progress = 0;
    }



    /// <summary>
    /// Builds the assembly-qualified name of TutorialParts' nested StateList type by inserting
    /// "+StateList" right after the type name. This only gives a valid name when
    /// AssemblyQualifiedName starts with the plain type name, which is the case for a top-level
    /// type in the global namespace; for Parts in assembly A, "Parts, A, ..." becomes
    /// "Parts+StateList, A, ...".
    /// </summary>
    static System.Type _GetStateListType()
    {
        System.Type type = typeof(TutorialParts);
        string assemblyName = type.AssemblyQualifiedName;
        assemblyName = assemblyName.Insert(type.Name.Length, "+StateList");
        return System.Type.GetType(assemblyName);
    }
    /// <summary>
    /// Each StateList member's name must match a public method of TutorialParts, and the member
    /// values must run from 0 to Length-1 without gaps, because each value is used directly as an
    /// array index. Since the methods are later invoked on this, the concrete object must be a
    /// TutorialParts.
    /// </summary>
    void _SetupMethodList()
    {
        System.Type parts_type = typeof(TutorialParts);
        System.Type stateListType = _GetStateListType();
        System.Array states = System.Enum.GetValues(stateListType);

        tutorials = new MethodInfo[states.Length];
        foreach (int state in states)
        {
            string stateName = System.Enum.GetName(stateListType, state);
            MethodInfo mi = parts_type.GetMethod(stateName);
            tutorials[state] = mi;
        }
    }

	/// <summary>
	/// The method table must exist before the progress checks, since they compare against
	/// tutorials.Length.
	/// </summary>
	public override void Setup(int progress) {
        _Reset();
        _SetupMethodList();

        CurrentState = State.RUNNING;

		// A skip recorded for this user and tutorial ends it right away; QuitTutorial still saves
		// progress and completes the line.
		if (TutorialSkipController.I.IsTutorialSkip(Name, PlayerController.GetUserId())) {
			OnTutorialSkipFromServer();
			QuitTutorial();
			return;
		}

		// Progress is set one below the step to run, because NextTutorial adds one. With 10 steps:
		// progress 0 runs step 0, progress 4 sets 3 and runs step 4, and progress 12 sets 9 and
		// asks for step 10, which _SetTutorial turns into a quit.
		if (progress <= 0) {
            OnTutorialStart();
            Progress = -1;
		} else if (progress < tutorials.Length) {
            OnTutorialResume(progress);
            Progress = (progress - 1);
        } else {
            Progress = tutorials.Length - 1;
		}

        NextTutorial();
	}

    protected void SaveProgress()
    {
        // Stores the current step index under the line's name so Setup can resume from it.
        TutorialSaveManager.SetCurrentTutorialSubState(line.GetLineName(), Progress);
    }

	/// <summary>
	/// The component destroys itself as soon as it is disabled, so a disabled tutorial cannot be
	/// enabled again and resumed.
	/// </summary>
	void OnDisable() {
		Destroy(this);
	}

	/// <summary>
	/// Runs the given step directly. Every pending wait from the previous step is cleared first, so a
	/// step only reacts to waits it sets itself.
	/// </summary>
	void _SetTutorial(int step) {
        // Steps are ignored once the tutorial has left the RUNNING state.
        if ( !Running() ) {
            return;
        }

        // Clearing comes before setting Progress and invoking the step, so waits armed by the
        // previous step cannot fire into the new one.
        _Clear();

        Progress = step;

		if (Progress >= tutorials.Length) {
			QuitTutorial();
			return;
		}

        // AkindoShopOpen below 0 means no step enables the shop button; otherwise every step from
        // that index on enables it again, including steps reached by PrevTutorial or resume.
        if ( Progress >= AkindoShopOpen && AkindoShopOpen >= 0 ) {
            line.Controller.ActiveShopButton();
        }

		tutorials[Progress].Invoke (this, null);
	}


    /// <summary>
    /// Disarms every wait of the current step, releases the dialog lock through _IfUnlock, stops
    /// the pulse and hides arrows and the UI box. The shop-button and cat-shop arrow state in
    /// TutorialBase is shared between tutorials, so it is only given back when this instance took
    /// it.
    /// </summary>
    void _Clear()
    {
        _IfUnlock();

        openedDialog = false;
        playAnimeOnFinishBGOpen = null;

        waitTapPopupItem = string.Empty;
        waitClearOrder = false;
        waitPopupType = Tutorial.PopupType.NONE;
        m_ShopItemTransform = null;
        m_shopItemName = string.Empty;
        m_isShelfItem = false;
        waitBuildingType = Tutorial.BuildingType.NONE;
        waitButtonType = Tutorial.ButtonType.NONE;
        waitOrderShopOpened = false;
        opendShopAkindo = false;
        waitDecideButton = string.Empty;
        waitExtendFieldId = -1;
        waitFinishOpenDialog = string.Empty;
        waitGetItem = ItemList.NONE;
        waitPurchaseObject = string.Empty;
        m_ShopItemPurchase = true;
        ResetAdvertise();
        waitPopupTypeTarget = null;

        waitTapToShop = false;
        m_nextTabName = string.Empty;
        if (arrowOnCatShop)
        {
            activeArrowOnCatShop = false;
            arrowOnCatShop = false;
        }
        if (activeShopButton)
        {
            // Gives back the reference taken in SetArrowOnShopButtonAndWait; the shared counter is
            // what lets a single arrow serve several tutorials.
            arrowCountOnShopButton--;
            activeShopButton = false;
        }

        PrevTutorialOffset = 1;

        _DestroyDialog();
        line.DeactiveUIArrow();
        line.DeactiveGameArrow();
        line.DeactiveUIBox();
	}


	/// <summary>
	/// A delay of 0 or less moves on without waiting a frame. QuitTutorial's StopAllCoroutines
	/// cancels a move still waiting here.
	/// </summary>
	IEnumerator _MoveTutorial(int step, float delay) {
        if (delay > 0) {
			yield return new WaitForSeconds (delay);
        }

		___delay = false;
		_SetTutorial (step);
	}

	/// <summary>
	/// Both branches update the controller's resources for this tutorial before the move, the
	/// delayed one before the wait starts rather than after it.
	/// </summary>
	protected void MoveTutorial(int step, float nextTutorialDelay = 0.0f) {
        if (quit) {
            return;
        }
		if (nextTutorialDelay <= 0.0f) {
            TutorialController.sInstance.UpdateResource(Name);
			_SetTutorial(step);
        } else {
            TutorialController.sInstance.UpdateResource(Name);
			___delay = true;
			StartCoroutine(_MoveTutorial(step, nextTutorialDelay));
        }
	}

	protected void NextTutorial(float nextTutorialDelay = 0.0f) {
		// Progress is raised before the move and _SetTutorial assigns the same value again, so
		// Progress already names the new step during a delay.
		MoveTutorial(Progress = Progress + 1, nextTutorialDelay);
	}

	protected void PrevTutorial(float nextTutorialDelay = 0.0f) {
        // With the default offset of 1, going back from step 5 reruns step 4; a step that set
        // PrevTutorialOffset to 2 sends it to step 3.
        Progress -= PrevTutorialOffset;
		MoveTutorial(Progress, nextTutorialDelay);
	}

	/// <summary>
	/// Coroutines are stopped first so no delayed move or speech callback runs after the quit. quit
	/// is set last, so calls made during the quit sequence itself are not yet blocked.
	/// </summary>
	protected void QuitTutorial() {
        StopAllCoroutines();
        _Clear();
        _QuitTutorialInternal();
        quit = true;
	}

    /// <summary>
    /// Saves the final Progress, hands completion to the line and destroys the whole GameObject,
    /// which ends this component too.
    /// </summary>
    void _QuitTutorialInternal()
    {
        if (AkindoShopOpen >= 0)
        {
            line.Controller.ActiveShopButton();
        }
        OnTutorialQuit();
        SaveProgress();
        line.CompleteTutorial(this);
        Destroy(gameObject);
    }


	public void ActiveArrowOnField(Transform trans) {
        ActiveArrowOnField(trans, Vector3.zero);
	}
    /// <summary>
    /// Every arrow helper also makes its target the pulse target; a null parent only clears the
    /// previous pulse.
    /// </summary>
    public void ActiveArrowOnField(Transform trans, Vector3 offset) {
        line.ActiveArrowOnField(trans, offset);
        SetAdvertiseTarget(trans);
    }

	public void ActiveGameArrow(Vector3 position)
	{
		line.ActiveGameArrow(position, Quaternion.identity, null);
	}

    public void ActiveGameArrow(Transform trans, Vector3 offset)
    {
        line.ActiveGameArrow(trans.position + offset, Quaternion.identity, null);
        SetAdvertiseTarget(trans);
    }

    public void ActiveUIArrow(Vector3 position, Transform parent = null) {
        line.ActiveUIArrow(position, Quaternion.identity, parent);
        SetAdvertiseTarget(parent);
    }
    public void ActiveUIArrow(Vector3 position, Quaternion rotate, Transform parent = null) {
        line.ActiveUIArrow(position, rotate, parent);
        SetAdvertiseTarget(parent);
    }

    public void DeactiveUIArrow() {
        line.DeactiveUIArrow();
    }

	public void DeactiveGameArrow()
	{
		line.DeactiveGameArrow();
	}

    public void DeactiveUIBox() {
        line.DeactiveUIBox();
    }

    public void ActiveGhostHand(Vector3 pos, string animation_name)
    {
        line.Controller.ActiveGhostHand(pos, animation_name);
    }

    public void DeactiveGhostHand()
    {
        line.Controller.DeactiveGhostHand();
    }

    public void ActiveArrowAndWaitPopupOpen(Tutorial.PopupType type, Transform target) {
        ActiveArrowAndWaitPopupOpen(type, target, Vector3.zero, null);
    }
    /// <summary>
    /// Subtracting (0,0,-0.5) adds 0.5 to z, so a zero offset places the arrow at (0,0,0.5) from
    /// the target. ANIMAL popups get the arrow but no pulse. A null targetName lets any popup of
    /// the type advance; otherwise OnPopUpOpen also requires the popup's name to match.
    /// </summary>
    public void ActiveArrowAndWaitPopupOpen(Tutorial.PopupType type, Transform target, Vector3 offset, string targetName = null) {
        line.ActiveArrowOnField(target, offset - new Vector3(0.0f, 0.0f, -0.5f));
        if ( type != Tutorial.PopupType.ANIMAL )
        {
            SetAdvertiseTarget(target);
        }
        waitPopupType = type;
        waitPopupTypeTarget = targetName;
    }

    /// <summary>
    /// Advances once when a step armed by SetArrowOnShopButtonAndWait sees the shop open, then
    /// disarms.
    /// </summary>
    public override void OnOpenShopDialog() {
        if (m_IsNextTutorialByOpenShopDialog) {
            NextTutorial(0.0f);
            m_IsNextTutorialByOpenShopDialog = false;
        }
    }

    protected void SetArrowOnShopButtonAndWait(ShopType openTab) {
		SetArrowOnShopButtonAndWait(openTab.ToString());
    }
    /// <summary>
    /// If the shop is already showing, the step counts as done at once. Otherwise the shop-button
    /// arrow is shown only when no tutorial holds it yet (counter at 0 or less), and the counter
    /// records this tutorial as one more holder.
    /// </summary>
    protected void SetArrowOnShopButtonAndWait(string openCategory) {
        if (ShopDialog.sInstance != null && ShopDialog.sInstance.IsShowing()) {
            m_IsNextTutorialByOpenShopDialog = false;
            NextTutorial(0.0f);
        } else {
            m_IsNextTutorialByOpenShopDialog = true;
            if (TutorialBase.arrowCountOnShopButton <= 0) {
                Transform t = line.ActiveArrowOnShopButton();
                SetAdvertiseTarget(t);
            }
            TutorialBase.arrowCountOnShopButton++;
            activeShopButton = true;
        }
    }

    /// <summary>
    /// Arms a wait on the item-box tab: any tab release while m_nextTabName is non-empty advances,
    /// and the non-empty name also lifts the item arrow 60 units.
    /// </summary>
    protected void SetArrowOnShopTab()
    {
        m_ShopItemTransform = TutorialUtility.GetItemBoxTab();
        SetAdvertiseTarget(m_ShopItemTransform);
        m_nextTabName = "InBox";
    }

    /// <summary>
    /// Finds the item either among the current shelf or across the shop; the name is stored so
    /// _UpdateShopItemArrow can find it again each frame. purchaseItem decides whether a tap on the
    /// item is enough or the buy button must also be used.
    /// </summary>
    protected void SetArrowOnShopItemAndWait(string itemName, bool purchaseItem = true, bool closeDialog = false, bool isAutoFocusEnable = false, bool isShelf = false)
    {
        if (isShelf)
        {
            TutorialUtility.GetItemOnShopFromCurrentShelf(itemName, ref m_ShopItemTransform);
        }
        else
        {
            m_ShopItemTransform = TutorialUtility.GetItemOnShop(itemName);
        }
        m_shopItemName = itemName;
        m_isShelfItem = isShelf;
        SetAdvertiseTarget(m_ShopItemTransform);

        if (m_ShopItemTransform != null)
        {
            // The shop only scrolls to the item when it was found.
            _SetShopScrollPositionOnItem(GameController.GetItemNameByName(itemName), isAutoFocusEnable);
        }
        m_NextByShopItem = itemName;
        m_ShopItemPurchase = purchaseItem;
        m_NextWhenCloseDialog = closeDialog;
    }

    /// <summary>
    /// Auto-scroll is skipped once the player's level goes above m_ShopScrollLvMax, unless isForce
    /// is set; for example, with a maximum of 5 a level-6 player only scrolls when forced.
    /// </summary>
    void _SetShopScrollPositionOnItem(ItemList item, bool isForce = false)
    {
        if (!isForce && TutorialController.sInstance.m_ShopScrollLvMax < PlayerController.GetDummyLevel()) return;
        ShopDialog.sInstance.AutoScrollToItem((int)item);
    }

    /// <summary>
    /// Runs each frame while a shop-item wait is armed and the buy dialog is not open. It looks up
    /// the item again by name, retargeting arrow and pulse when the transform changed, then places
    /// the arrow either above the item when it lies in the visible band, or at the viewport edge
    /// pointing toward it.
    /// </summary>
    void _UpdateShopItemArrow()
    {
        if (m_ShopItemTransform == null && string.IsNullOrEmpty(m_shopItemName) || opendShopAkindo)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_shopItemName))
        {
            Transform tmp = null;
            if (m_isShelfItem)
            {
                TutorialUtility.GetItemOnShopFromCurrentShelf(m_shopItemName, ref tmp);
                if (tmp == null)
                {
                    // On a shelf the item may be absent from the current shelf, in which case the
                    // arrow is hidden; the previously found transform is still used below.
                    line.DeactiveUIArrow();
                }
            }
            else
            {
                tmp = TutorialUtility.GetItemOnShop(m_shopItemName);
            }
            if (tmp != null)
            {
                if (tmp != m_ShopItemTransform)
                {
                    m_ShopItemTransform = tmp;
                    SetAdvertiseTarget(m_ShopItemTransform);
                }
            }
        }
        if (m_ShopItemTransform == null) return;

        var viewport = ShopDialog.sInstance.m_ScrollObj.transform;
        var scrollPos = viewport.transform.localPosition;
        var relativePos = m_ShopItemTransform.position - viewport.position;
        // Adds the viewport's local scroll offset to the item's world offset from the viewport,
        // giving the item's y in the frame used for the band test.
        var itemPos = relativePos + scrollPos;

        var cam = UICamera.Get();
        // The band depends on the UI camera size: with orthographicSize 320, y must lie between
        // -420 and 100 for the arrow to sit on the item.
        float yMax = cam.orthographicSize - 220;
        float yMin = -100 - cam.orthographicSize;
        float y = itemPos.y;
        if (yMin <= y && y <= yMax)
        {
            float itemSize = 0;
            var item = m_ShopItemTransform.GetComponent<ShopItem>();
            if (item)
            {
                var collider = item.ItemCollider.bounds;
                var size = collider.max - m_ShopItemTransform.transform.position;
                itemSize = size.y;
            }

            // The item height is divided by the current pulse scale because the arrow is parented
            // to the pulsing item; an item 80 high pulsed to 1.25 gives 80/1.25 + 40 = 104 units
            // above it.
            var offset = new Vector3(0, itemSize / adverticeScale + 40, -5);
            if (!string.IsNullOrEmpty(m_nextTabName))
            {
                offset += new Vector3(0, 60, 0.5f);
            }
            var arrow = line.ActiveUIArrow(offset, m_ShopItemTransform);
            // Only when the item is also the pulse target is this arrow counter-scaled by
            // _UpdateAdvertise.
            if (adverticeScaleTarget == m_ShopItemTransform)
            {
                adverticeTutorialArrow = arrow.transform;
                advertiseTutorialArrowOffset = offset;
            }
        }
        else
        {
            var rot = Quaternion.identity;
            // An item above the band gets the arrow rotated 180 degrees and placed near the top
            // edge; an item below gets it near the bottom edge, and x follows the item.
            if (y > 0)
            {
                rot = Quaternion.Euler(0, 0, 180);
                scrollPos -= new Vector3(0, yMax + 160, -7);
            }
            else
            {
                scrollPos -= new Vector3(0, yMin + 150, -7);
            }
            scrollPos.x = -relativePos.x;
            if (!string.IsNullOrEmpty(m_nextTabName))
            {
                scrollPos += new Vector3(0, 60, 0.5f);
            }
            line.ActiveUIArrow(-scrollPos, rot, viewport);
            // An arrow on the viewport must not be counter-scaled, since the viewport is not the
            // pulsing object.
            adverticeTutorialArrow = null;
        }
    }

    void SetArrowShopAkindBuyButton()
    {
        var dlg = UIController.GetDialog<ShopAkindoDialog>("DialogSHOPAkindo");
        // Puts the arrow 100 units below the buy button, turned 180 degrees, and pulses the
        // button.
        line.ActiveUIArrow(new Vector3(0, -100, 0), Quaternion.Euler(0, 0, 180), dlg.m_BuyButton.transform);
        SetAdvertiseTarget(dlg.m_BuyButton.transform);
    }

    /// <summary>
    /// Does nothing unless a shop-item wait is armed. After the buy dialog opened, a
    /// "NonPurchaseButton" release reruns the current step, which clears everything and points at
    /// the item again. A tap on the awaited item advances when no purchase is needed, or else opens
    /// the buy-button stage. A purchase, or a "PurchaseButton" release when no purchase is needed,
    /// advances.
    /// </summary>
    public override void OnShopButtonReleased(string buttonName, string name, bool purchase)
    {
        if (string.IsNullOrEmpty(m_NextByShopItem))
        {
            return;
        }
        if (opendShopAkindo && buttonName == "NonPurchaseButton")
        {
            _SetTutorial(Progress);
        }
        else if (name == m_NextByShopItem)
        {
            if (buttonName == "ShopItem" || buttonName == "ShopItemIcon" || buttonName == "ExtendShopIcon" || buttonName == "ExtendCruiseShipIcon(Clone)")
            {
                if (!m_ShopItemPurchase)
                {
                    m_NextByShopItem = string.Empty;
                    NextTutorial(0.0f);
                }
                else
                {
                    opendShopAkindo = true;
                    SetArrowShopAkindBuyButton();
                }
            }
            else if (purchase || !m_ShopItemPurchase && buttonName == "PurchaseButton")
            {
                m_NextByShopItem = string.Empty;
                NextTutorial(0.0f);
            }
        }
    }

    public override void OnShopTabButtonReleased(string name)
    {
        if (string.IsNullOrEmpty(m_nextTabName))
        {
            return;
        }
        NextTutorial(0.0f);
    }

    /// <summary>
    /// The shop-item wait is copied before the fields are cleared because NextTutorial and
    /// PrevTutorial run a step that may arm new waits. A close that was asked for advances; a close
    /// while still waiting for an item goes back one step so the step that opens the shop runs
    /// again.
    /// </summary>
    public override void OnCloseShopDialog() {
        var name = m_NextByShopItem;
        var wcd = m_NextWhenCloseDialog;

        m_NextByShopItem = string.Empty;
        m_IsNextTutorialByOpenShopDialog = false;
        m_NextWhenCloseDialog = false;
        m_ShopItemTransform = null;
        m_shopItemName = string.Empty;
        m_isShelfItem = false;

        if (wcd && name != string.Empty) {
            NextTutorial(0.0f);
        } else if (name != string.Empty) {
            PrevTutorial(0.0f);
        }
    }


    public void ActiveArrowOnAssistButtonDecide() {
        line.ActiveArrowOnAssistButtonDecide();
    }

    public void WaitDecideButton(string name) {
        waitDecideButton = name;
    }

    /// <summary>
    /// Only a target whose name matches the armed name advances; other targets leave the wait in
    /// place.
    /// </summary>
    public override void OnAssistButtonDecide(ObjectManager target) {
        if (waitDecideButton == target.name) {
            waitDecideButton = string.Empty;
            NextTutorial(0.0f);
        }
    }

    /// <summary>
    /// Cancelling any object while a decide wait is armed goes back one step.
    /// </summary>
    public override void OnAssistButtonCancel(ObjectManager target) {
        if (waitDecideButton != string.Empty) {
            waitDecideButton = string.Empty;
            PrevTutorial(0.0f);
        }
    }


    /// <summary>
    /// The cat-shop arrow flag is shared through TutorialBase, so only the first tutorial to ask
    /// places the arrow at map cell (12,5) plus the offset, and only that instance clears the flag
    /// in _Clear. The tap wait is armed either way.
    /// </summary>
    protected void SetArrowOnShop() {
        if ( !TutorialBase.activeArrowOnCatShop ) {
            ActiveGameArrow(MapController.sInstance.GetPositionByCoord(new Vector2Int(12, 5))
                + new Vector3(-1.5f, 5, -10));
            arrowOnCatShop = true;
            TutorialBase.activeArrowOnCatShop = true;
        }
        waitTapToShop = true;
    }

    /// <summary>
    /// Each key is shown once per instance; a repeated key or a missing prefab advances at once.
    /// For the three prefab names listed, no dark background is opened or closed. Otherwise the
    /// callback closes the background, destroys the speech object and advances.
    /// </summary>
    void _Speech(GameObject catPprefab, string key, float delay, bool waitAnotherDialogClose) {
        if (alreadySpeech.Contains(key)) {
            NextTutorial(0.0f);
        } else {
            alreadySpeech.Add(key);
            if (catPprefab == null) {
                NextTutorial(0.0f);
            } else {
                var name = catPprefab.name;

                bool enableBg = !(name == "SpeechNoBgCat" || name == "SpeechVisitorCat" || name == "SpeechSailorCatNoImg");

                TutorialController.SpeechCallBack callback = delegate(GameObject obj) {
                    if (enableBg) { line.Controller.m_BgBlack.SetCloseAnima(); }
                    Destroy(obj);
                    NextTutorial(0.0f);
                };
                StartCoroutine(_SpeechInternal(catPprefab, callback, key, delay, enableBg, waitAnotherDialogClose));

            }
        }
    }

    /// <summary>
    /// The key is built from speaker type and id, so AKINDO with id 3 gives "AKINDOSPEECH3". Types
    /// sharing a prefix share keys: after SAILOR_CAT id 1, SAILOR_CAT_NO_IMG id 1 is skipped as
    /// already spoken.
    /// </summary>
    protected void Speech(Tutorial.SpeechCatType type, string id, float delay = 0.0f, bool waitAnotherDialogClose = true) {
        _Speech(GetSpeakerObject(type), GetSpeakerKey(type, id), delay, waitAnotherDialogClose);
    }
    protected void Speech(Tutorial.SpeechCatType type, int id, float delay = 0.0f, bool waitAnotherDialogClose = true) {
        Speech(type, id.ToString(), delay, waitAnotherDialogClose);
    }

    /// <summary>
    /// An unknown type logs an error and returns null, and _Speech then advances without showing
    /// anything.
    /// </summary>
    GameObject GetSpeakerObject(Tutorial.SpeechCatType type)
    {
        switch (type)
        {
            case Tutorial.SpeechCatType.CAT:
                return TutorialController.GetSpeechCat();
            case Tutorial.SpeechCatType.RED_EPRON_CAT:
                return TutorialController.GetSpeechRedEpronCat();
            case Tutorial.SpeechCatType.WORKER:
                return TutorialController.GetSpeechWorker();
            case Tutorial.SpeechCatType.NOBG_CAT:
                return TutorialController.GetSpeechNoBgCat();
            case Tutorial.SpeechCatType.AKINDO:
                return TutorialController.GetSpeechAkindoCat();
            case Tutorial.SpeechCatType.VISITOR_CAT:
            case Tutorial.SpeechCatType.CUSTOMER_PATTERN006_NO_IMG:
            case Tutorial.SpeechCatType.CUSTOMER_CELEB001_NO_IMG:
                return TutorialController.GetSpeechVisitorCat();
            case Tutorial.SpeechCatType.SAILOR_CAT:
                return TutorialController.GetSpeechSailorCat();
            case Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG:
                return TutorialController.GetSpeechSailorCatNoImg();
            case Tutorial.SpeechCatType.FUNASSYI:
                return TutorialController.GetSpeechFunassyi();
            case Tutorial.SpeechCatType.TAILOR:
                return TutorialController.GetSpeechTailor();
            case Tutorial.SpeechCatType.GACHAPIN:
                return TutorialController.GetSpeechGachapin();
            case Tutorial.SpeechCatType.MUKKU:
                return TutorialController.GetSpeechMukku();
            case Tutorial.SpeechCatType.CUSTOMER_PATTERN006:
                return TutorialController.GetSpeechCustomerPattern006();
            case Tutorial.SpeechCatType.GATENYAN:
                return TutorialController.GetSpeechGatenyan();
            case Tutorial.SpeechCatType.TRAVELER:
                return TutorialController.GetSpeechTraveler();
            case Tutorial.SpeechCatType.NAMEKO:
                return TutorialController.GetSpeechNameko();
            default:
                Debug.LogError("Tutorial unknown cat type.");
                return null;
        }
    }

    /// <summary>
    /// An unknown type returns an empty string, so all unknown speakers share one key.
    /// </summary>
    string GetSpeakerKey(Tutorial.SpeechCatType type, string id)
    {
        switch (type)
        {
            case Tutorial.SpeechCatType.CAT:
            case Tutorial.SpeechCatType.NOBG_CAT:
            case Tutorial.SpeechCatType.VISITOR_CAT:
            case Tutorial.SpeechCatType.RED_EPRON_CAT:
            case Tutorial.SpeechCatType.WORKER:
            case Tutorial.SpeechCatType.GATENYAN:
            case Tutorial.SpeechCatType.TRAVELER:
                return "SPEECH" + id;
            case Tutorial.SpeechCatType.AKINDO:
                return "AKINDOSPEECH" + id;
            case Tutorial.SpeechCatType.SAILOR_CAT:
                return "CAPTAINSPEECH" + id;
            case Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG:
                return "CAPTAINSPEECH" + id;
            case Tutorial.SpeechCatType.FUNASSYI:
                return "FUNASSYISPEECH" + id;
            case Tutorial.SpeechCatType.TAILOR:
                return "TAILORSPEECH" + id;
            case Tutorial.SpeechCatType.GACHAPIN:
                return "GACHAPINSPEECH" + id;
            case Tutorial.SpeechCatType.MUKKU:
                return "MUKKUSPEECH" + id;
            case Tutorial.SpeechCatType.CUSTOMER_PATTERN006:
                return "PATTERN006SPEECH" + id;
            case Tutorial.SpeechCatType.CUSTOMER_PATTERN006_NO_IMG:
                return "PATTERN006SPEECH" + id;
            case Tutorial.SpeechCatType.CUSTOMER_CELEB001_NO_IMG:
                return "CELEB001SPEECH" + id;
            case Tutorial.SpeechCatType.NAMEKO:
                return "NAMEKOSPEECH" + id;
            default:
                Debug.Log("Unknown speaker type.");
                return string.Empty;
        }
    }


    /// <summary>
    /// With waitAnotherDialogClose set, the speech waits until the screen has been quiet for a
    /// short time (see _WaitCloseDialog) before the background opens and the controller shows the
    /// speech.
    /// </summary>
    protected IEnumerator _SpeechInternal(GameObject prefab, TutorialController.SpeechCallBack onCompleted, string key, float delay, bool enableBg, bool waitAnotherDialogClose) {
        if ( waitAnotherDialogClose ) {
            yield return StartCoroutine(_WaitCloseDialog());
        }

        if (enableBg) { line.Controller.m_BgBlack.SetOpenAnima(); }

        line.Controller.SetSpeech(prefab, onCompleted, key, delay);
        yield break;
    }


    /// <summary>
    /// Calls OnMoveTargetObject on each frame where the assist buttons' target has moved since the
    /// previous frame. The last position is stored even when nothing moved, so one move raises one
    /// call per frame of movement.
    /// </summary>
    void _UpdateMoveObject() {
        var assist = ObjectMoveAssistButtons.sInstance;
        if ( assist == null ) {
            return;
        }
        var target = assist.TargetObject;
        if ( target == null ) {
            return;
        }
        var pos = target.transform.position;
        if ( pos != beforeObjectPosition ) {
            OnMoveTargetObject(target);
        }
        beforeObjectPosition = pos;
    }

    void _UpdateAbortCheck() {
        if ( IsAbort() ) {
            StopAllCoroutines();
            QuitTutorial();
        }
    }


    protected bool Running() {
        return (CurrentState == State.RUNNING);
    }
    /// <summary>
    /// The per-frame work runs only while RUNNING, in this order: object move, shop-item arrow,
    /// abort check, then the pulse, so the pulse sees the arrow placed this frame.
    /// </summary>
    protected virtual void Update() {
        if ( !Running() ) {
            return;
        }
        _UpdateMoveObject();
        _UpdateShopItemArrow();
        _UpdateAbortCheck();
        _UpdateAdvertise();
    }



    /// <summary>
    /// Safe to call when no dialog exists; the reference is cleared so OnFinishBGOpen cannot reach
    /// a destroyed object.
    /// </summary>
    void _DestroyDialog() {
        if ( dialogObject == null ) {
            return;
        }

        Destroy(dialogObject);
        dialogObject = null;
    }

    // this function override by child class
    public override void OnCloseButtonOnPanel() {
        // Advances half a second after the panel is closed, and only when this tutorial opened the
        // dialog.
        _DestroyDialog();
        if ( openedDialog ) {
            openedDialog = false;
            NextTutorial(0.50f);
        }
    }
    /// <summary>
    /// The key is title and text joined together, so the same pair opens only once per instance and
    /// is skipped forward afterward. Resources.Load gives null for a missing prefab, in which case
    /// only the title and text are shown.
    /// </summary>
    protected void OpenDialog(string title, string text, string prefabName, string anime = "", bool waitAnotherDialog = true) {
        var keyString = title + text;
        if ( alreadyDialog.Contains(keyString) ) {
            NextTutorial(0.0f);
            return;
        }
        alreadyDialog.Add(keyString);

        var prefab = Resources.Load<GameObject>(prefabName);

        StartCoroutine(_OpenDialogInternal(title, text, prefab, anime, waitAnotherDialog));
    }

    /// <summary>
    /// First waits until no other caller holds the dialog lock, then takes it. It then needs 0.10
    /// seconds in a row during which no dialog, speech, particle, camera move, popup, held touch or
    /// news pause is active. For example, three quiet frames of 0.04 s add up to 0.12 and end the
    /// wait, but one busy frame in between starts the count again from 0.
    /// </summary>
    IEnumerator _WaitCloseDialog() {
        float unvisible = 0;
        float limit = 0.10f;
        lockingDialog = true;
        while ( _IsLocked()) {
            yield return new WaitForSeconds(0);
        }
        lockingDialog = false;
        _Lock();
        while ( unvisible < limit ) {
            if ( Singleton<DialogManager>.I.IsShowingDialog() ||
                SpeechManager.m_SpeechingFlag ||
                UIController.IsParticleEmitting() ||
                GameCamera.IsMoved() ||
                UIController.IsPopupOpened() ||
                TouchController.sInstance.Holds ||
                TutorialLine.StopTutorialByNews ) {
                unvisible = 0;
            } else {
                unvisible += Time.deltaTime;
            }
            yield return new WaitForSeconds(0);
        }
    }

    IEnumerator _OpenDialogInternal(string title, string text, GameObject prefab, string anime, bool waitAnotherDialog) {

        if ( waitAnotherDialog ) {
            // close dialog.
            yield return StartCoroutine(_WaitCloseDialog());
        }

        // create dialog.
        line.Controller.SetDialog(title, text);

        openedDialog = true;

        if ( prefab != null ) {
            Transform parent = line.Controller.m_BgPaper.transform;
            dialogObject = Instantiate(prefab);
            // The prefab is put under the paper background at local z -1 with unit scale, placing
            // it in front of the paper.
            dialogObject.transform.parent = parent;
            dialogObject.transform.localPosition = new Vector3(0, 0, -1);
            dialogObject.transform.localScale = Vector3.one;
        }

        // Stored rather than played here: OnFinishBGOpen acts on it once the background has
        // finished opening.
        playAnimeOnFinishBGOpen = anime;
        yield break;
    }

    // this function override by child class
    public override void OnFinishBGOpen() {
        // Ignored while a dialog is still waiting for the lock, so a background finishing for
        // someone else does not start this dialog's animation.
        if ( lockingDialog ) { return; }

        if ( playAnimeOnFinishBGOpen == null ) {
            return;
        }

        if (playAnimeOnFinishBGOpen != string.Empty) {
            dialogObject.transform.localScale = Vector3.one;
            TutorialAnimeBase anime = dialogObject.GetComponent<TutorialAnimeBase>();
            anime.Play(this, playAnimeOnFinishBGOpen);
        } else {
            TutorialController.ActiveCloseButton();
        }

    }




    /// <summary>
    /// The arrow and pulse go on the popup item, and OnTapPopupItem advances when that exact item
    /// name is tapped.
    /// </summary>
    protected void ActiveArrowOnPopupItemAndWait(Tutorial.PopupType type, string itemName) {
        var trans = line.ActiveArrowOnPopupItem(type, itemName);
        waitTapPopupItem = itemName;
        SetAdvertiseTarget(trans);
    }
    protected void ActiveArrowOnPlayerShopItemAndWait(string itemName) {
        // The arrow points at the parent of the order item, 60 units above it; itemName is only
        // the name the tap wait compares against.
        var trans = TutorialUtility.GetShopOrderItem().parent;
        var offset = new Vector3(0, 60, -2);
        line.ActiveUIArrow(offset, trans);
        SetAdvertiseTarget(trans);
        waitTapPopupItem = itemName;
    }
    /// <summary>
    /// Closing a popup while an item tap or a button tap is still awaited goes back a step; both
    /// checks are independent, so each armed wait causes its own PrevTutorial.
    /// </summary>
    public override void OnPopUpClose(Tutorial.PopupType type) {
        if ( waitTapPopupItem != string.Empty ) {
            waitTapPopupItem = string.Empty;
            PrevTutorial(0.0f);
        }
        if ( waitButtonType != Tutorial.ButtonType.NONE ) {
            waitButtonType = Tutorial.ButtonType.NONE;
            PrevTutorial(0.0f);
        }
    }

    public override void OnPopUpOpen(Tutorial.PopupType type, string name) {
        if ( waitPopupType == type ) {
            if (waitPopupTypeTarget == null || waitPopupTypeTarget == name) {
                waitPopupType = Tutorial.PopupType.NONE;
                NextTutorial(0.0f);
            }
        }
    }
    public override void OnTapPopupItem(string itemName) {
        if ( waitTapPopupItem == itemName ) {
            waitTapPopupItem = string.Empty;
            NextTutorial(0.0f);
        }
    }

    public override void OnTapOrderChara() {
        if (waitTapToShop) {
            waitTapToShop = false;
            NextTutorial(0.0f);
        }
    }
    /// <summary>
    /// The awaited type stays set after a match until _Clear runs in the next step.
    /// </summary>
    protected void WaitBuildCompletion(Tutorial.BuildingType type) {
        waitBuildingType = type;
    }
    public override void OnBuildCompletion(Tutorial.BuildingType type) {
        if (type == waitBuildingType) {
            NextTutorial(0.0f);
        }
    }

    /// <summary>
    /// Tapping the awaited button advances; tapping another button while a button wait is armed
    /// goes back a step.
    /// </summary>
    public override void OnTapButton(Tutorial.ButtonType type) {
        if (waitButtonType == type) {
            waitButtonType = Tutorial.ButtonType.NONE;
            NextTutorial(0.0f);
        } else if (waitButtonType != Tutorial.ButtonType.NONE) {
            PrevTutorial(0.0f);
        }
    }

    /// <summary>
    /// Only FACILITY_COOK gets an arrow here; other types just arm the wait.
    /// </summary>
    protected void ActiveArrowAndWaitTapButton(Tutorial.ButtonType type) {
        waitButtonType = type;
        if ( type == Tutorial.ButtonType.FACILITY_COOK ) {
            line.ActiveArrowOnFacilityPopupCookButton();
        }
    }

    protected void WaitTapExtend(int id) {
        waitExtendFieldId = id;
    }
    public override void OnTapExtendField(ExtendFieldManager extends) {
        if (waitExtendFieldId == extends.m_SignboardId) {
            NextTutorial(0.0f);
        }
    }

    protected void WaitGetItem(ItemList item) {
        waitGetItem = item;
    }
    public override void OnGetItem(ItemList type, int count) {
        if ( type == waitGetItem ) {
            NextTutorial(0.0f);
        }
    }

    public void WaitFinishOpenDialog(string name) {
        waitFinishOpenDialog = name;
    }
    public override void OnFinishOpenDialog(string name) {
        if ( name == waitFinishOpenDialog ) {
            NextTutorial(0.0f);
        }
    }

    protected void WaitPurchaseObject(string name) {
        waitPurchaseObject = name;
    }

    /// <summary>
    /// While the forced placement has not ended, the purchase is not awaited and the tutorial moves
    /// straight to the next step.
    /// </summary>
    protected void WaitPurchaseObjectIfEndForceDisposition(string name)
    {
        if (ForceDispositionManager.IsEnded)
        {
            WaitPurchaseObject(name);
        }
        else
        {
            NextTutorial();
        }
    }

    public override void OnPurchaseObject(ObjectManager obj) {
        if ( obj.name == waitPurchaseObject ) {
            NextTutorial(0.0f);
        }
    }

    /// <summary>
    /// Starts the attention pulse on a target. Setting the same target again keeps the running
    /// pulse; any other target first restores the old one. No pulse starts when the player level is
    /// at or above m_AdvertiseLimitLevel, when target is null, or on a friend's island.
    /// </summary>
    protected void SetAdvertiseTarget(Transform target) {
        if ( adverticeScaleTarget == target ) {
            return;
        }

        ResetAdvertise();
        if ( line.Controller.m_AdvertiseLimitLevel <= PlayerController.GetDummyLevel() || target == null ) {
            return;
        }
        if ( FriendIslandController.In() ) {
            return;
        }

        adverticeScaleTarget = target;

        // If a tutorial arrow hangs under the target, it is remembered so its scale and offset can
        // be counter-adjusted during the pulse.
        if(target == line.GetUIArrow().arrow.transform.parent)
        {
          adverticeTutorialArrow = line.GetUIArrow().arrow.transform;
        }
        else if (target == line.GetGameArrow().arrow.transform.parent)
        {
          adverticeTutorialArrow = line.GetGameArrow().arrow.transform;
        }
        if ( adverticeTutorialArrow != null ) {
            advertiseTutorialArrowOffset = adverticeTutorialArrow.localPosition;
        }

        float maxSize = 1.0f;
        foreach (var sp in target.GetComponentsInChildren<exSprite>(true)) {
            maxSize = Mathf.Max(Mathf.Max(sp.width, sp.height), maxSize);
        }
        // The pulse grows the target by m_AdvertiseZoomPixel relative to its largest sprite side,
        // with a floor of 1; a 200-wide sprite and a 20-pixel zoom give (200+20)/200 = 1.1.
        maxAdvertiseScale = (maxSize + line.Controller.m_AdvertiseZoomPixel) / maxSize;
        advertiseBeginScale = target.localScale;
        advertiseTimer = 0;
    }

    /// <summary>
    /// Puts the target back to the scale it had when the pulse started and gives the arrow unit
    /// scale again; its local position is left as it is.
    /// </summary>
    protected void ResetAdvertise() {
        if ( adverticeScaleTarget == null ) {
            return;
        }

        adverticeScaleTarget.localScale = advertiseBeginScale;
        if ( adverticeTutorialArrow != null ) {
            adverticeTutorialArrow.localScale = Vector3.one;
        }
        adverticeScaleTarget = null;
        adverticeTutorialArrow = null;

        adverticeScale = 1;
        maxAdvertiseScale = 1.0f;
    }

    /// <summary>
    /// While an effect plays, arrows are hidden through the shared Show flag, and _UpdateAdvertise
    /// holds the target at its base scale.
    /// </summary>
    public override void OnStartEffect() {
        base.OnStartEffect();
        TutorialArrowObject.Show = false;
    }
    public override void OnStopEffect() {
        base.OnStopEffect();
        TutorialArrowObject.Show = true;
    }

    /// <summary>
    /// Each cycle lasts interval + time seconds: scale 1 during the interval, then two pulses over
    /// the zoom time. The limit of 0 is checked before the modulo. With interval 1 and time 1, a
    /// timer of 1.25 gives t = 0.25, doubled 0.5, folded to 1, so the scale peaks at
    /// maxAdvertiseScale; at 1.5 t folds to 0 and the scale is back to 1.
    /// </summary>
    void _UpdateAdvertise() {
        if ( adverticeScaleTarget == null ) {
            return;
        }
        if(TutorialArrowObject.Show)
        {
            float interval = line.Controller.m_AdvertiseZoomInterval;
            float time = line.Controller.m_AdvertiseZoomTime;
            float limit = interval + time;

            if (limit == 0) return;

            advertiseTimer = (advertiseTimer + Time.deltaTime) % limit;
            if ( advertiseTimer < interval ) {
                adverticeScale = 1;
            } else {
                float t = ((advertiseTimer - interval) / time);
                t = (t * 2) % 1;
                if ( t < 0.5f ) {
                    t = t + t;
                } else {
                    t = 2.0f - t - t;
                }
                adverticeScale = Tween.easeOutCubic(1, maxAdvertiseScale, t);
            }
            adverticeScaleTarget.localScale = adverticeScale * advertiseBeginScale;
            if ( adverticeTutorialArrow != null ) {
                _SetAdvertiseInverse(adverticeTutorialArrow, advertiseTutorialArrowOffset);
            }
        } else {
            adverticeScaleTarget.localScale = advertiseBeginScale;
            if ( adverticeTutorialArrow != null ) {
                adverticeTutorialArrow.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Divides scale and offset by the pulse scale so the child arrow keeps its look; at scale 1.1
    /// an offset of (0,100,0) becomes local (0,90.9,0), which the parent scales back to 100.
    /// </summary>
    void _SetAdvertiseInverse(Transform trans, Vector3 offset) {
        trans.localScale = Vector3.one / adverticeScale;
        trans.localPosition = offset / adverticeScale;
    }

    public override void OnOrderShopFinishOpen(OrderIsland1CharaManager cat) {
        if (waitOrderShopOpened) {
            waitOrderShopOpened = false;
            NextTutorial(0.5f);
        }
    }

    protected void WaitOrderShopOpened() {
        waitOrderShopOpened = true;
    }

    /// <summary>
    /// The one-second delay leaves time for the clear animation. Clearing an order while an item
    /// tap is still awaited goes back a step.
    /// </summary>
    public override void OnClearOrder(OrderIsland1CharaManager cat) {
        if (waitClearOrder) {
            waitClearOrder = false;
            NextTutorial(1.0f); // wait several second to display animation.
        }

        if (waitTapPopupItem != string.Empty) {
            waitTapPopupItem = string.Empty;
            PrevTutorial(0.0f);
        }
    }

    public override void OnCancelOrder(OrderIsland1CharaManager cat) {
        // Do nohting.
    }

    protected void WaitClearOrder() {
        waitClearOrder = true;
    }

    /// <summary>
    /// Closing the order dialog before the order is cleared, or before the awaited item is tapped,
    /// goes back a step.
    /// </summary>
    public override void OnCloseShopOrderDialog() {
        if ( waitClearOrder ) {
            waitClearOrder = false;
            PrevTutorial(0);
        }

        if (waitTapPopupItem != string.Empty) {
            waitTapPopupItem = string.Empty;
            PrevTutorial(0.0f);
        }
    }

    /// <summary>
    /// Called from _QuitTutorialInternal, so a camera still tracking is released before the object
    /// is destroyed.
    /// </summary>
    public override void OnTutorialQuit() {
        if (cameraTracking) {
            StopCameraTracking();
        }
    }

    protected void StartCameraTracking(Transform target, Vector2 offset, bool highSpeed = false) {
        cameraTracking = true;
        StartCoroutine(_StartCameraTracking(target, offset, highSpeed));
    }

    /// <summary>
    /// The flag is checked again after waiting for particles, because StopCameraTracking may run in
    /// the meantime and tracking must not start after that.
    /// </summary>
    IEnumerator _StartCameraTracking(Transform target, Vector2 offset, bool highSpeed = false) {

        if ( !cameraTracking ) {
            yield break;
        }

        while ( UIController.IsParticleEmitting() ) {
            yield return null;
        }

        if ( !cameraTracking ) {
            yield break;
        }

        if (highSpeed) {
            GameCamera.StartTrackingHighSpeed(target, offset);
        } else {
            GameCamera.StartTracking(target, offset);
        }
    }

    protected void StopCameraTracking() {
        if (cameraTracking) {
            cameraTracking = false;
            GameCamera.StopTracking();
        }
    }

    protected void MoveCamera(Vector3 pos, float cameraSize = -1) {
        StartCoroutine(_MoveCamera(pos, cameraSize));
    }

    /// <summary>
    /// Waits for particles to stop and closes all popups before the controller moves the camera;
    /// cameraSize is passed on unchanged.
    /// </summary>
    protected IEnumerator _MoveCamera(Vector3 pos, float cameraSize) {
        while ( UIController.IsParticleEmitting() ) {
            yield return null;
        }
        UIController.AllPopUpClose();
        line.Controller.SetMoveCamera(pos, cameraSize);
    }

    public void MoveCameraOnCatHouse() {
        // Only on the second map and only when the cat house object exists: the camera goes 3.5
        // units above it with size 8.
        if ( PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP ) {
            GameObject catHouse = GameObject.Find("Game/CATHOUSE");
            if ( catHouse != null ) {
                Vector3 pos = catHouse.transform.position;
                MoveCamera(pos + new Vector3(0,3.5f,0.0f),8.0f);
            }
        }
    }

    public void MoveCameraOnField(Vector2Int coord, float cameraSize = -1) {
        // Targets the cell's map point raised by one unit along Vector3.up.
        Vector3 position = MapController.sInstance.GetMapGrid(coord).m_MapPoint + Vector3.up;
        MoveCamera(position, cameraSize);
    }

    protected bool IsShopOpend()
    {
        // A shop level of 0 or more counts as opened.
        return ShopLevelController.GetShopLevel() >= 0;
    }
}
