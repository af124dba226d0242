/*
 * Tracks which dialog is in front and keeps the dialogs it covered on a stack. It then sets the z
 * depths of dialogs, the shared background and the currency icons so each layer sits in the right
 * order. Calls are expected in this order: Open (or ReplaceOpen) makes a panel the forefront,
 * StartOpenDialog places it, StartCloseDialog runs while it closes, and FinishCloseDialog brings
 * back the top stacked dialog. The currency icon transforms are looked up by path in Update under
 * the object named UI, and icon moves are skipped while the ruby, coin or cat coin transform is
 * still null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogManager : Singleton<DialogManager>
{
    /// <summary>
    /// Currency and event icon transforms, filled in lazily by Update; every method that moves them
    /// first checks that the ruby, coin and cat coin ones are set.
    /// </summary>
    private Transform m_RubyPrefab;
    private Transform m_CoinPrefab;
    private Transform m_CatCoinPrefab;
    private Transform m_EventCurrencyPrefab;
    private Transform m_upgradeEventTrans;
    /// <summary>
    /// Z depths: the DEFAULT values are where icons rest when no dialog shows money, and the WEIGHT
    /// values are offsets added to the owning dialog's local z; dialogs start at -600 and each
    /// stacked dialog adds a further -40.
    /// </summary>
    private int MONEY_DEFAULT_Z_ORDER = 490;
    private int MONEY_WEIGHT_Z_ORDER = -35;
    private int EVENT_CURRENCY_DEFAULT_Z_ORDER = 455;
    private int EVENT_CURRENCY_Z_ORDER = -35;
    private int DIALOG_DEFAULT_Z_ORDER = -600;
    private int DIALOG_WEIGHT_Z_ORDER = -40;
    private int UPGRADE_EVENT_DEFAULT_Z = 490;
    private int UPGRADE_EVENT_WEIGHT_Z = -155;
    /// <summary>
    /// Dialogs covered by a newer one, with the top being the dialog directly under the forefront;
    /// the forefront itself is not on the stack while it is in front.
    /// </summary>
    private Stack<DialogBase> m_StackPanelManager = new Stack<DialogBase>();

    DialogBase m_ForefrontPanel;
    public DialogBase ForefrontPanel{
        get{return m_ForefrontPanel;}
        set{m_ForefrontPanel = value;}
    }

    protected override void Initialize()
    {
    }

    void Awake(){
    }

    /// <summary>
    /// True only for the exact instance currently in front.
    /// </summary>
    public bool IsForefront(DialogBase manager){
        return manager == m_ForefrontPanel;
    }

    /// <summary>
    /// Compares against the GameObject name, so two dialogs with the same name cannot be told apart
    /// here.
    /// </summary>
    public bool IsForefront(string dialogName){
        if(m_ForefrontPanel == null){
            return false;
        }else{
            return dialogName == m_ForefrontPanel.name;
        }
    }

    public bool IsShowingDialog(){
        return m_ForefrontPanel != null;
    }

    /// <summary>
    /// True if the dialog is in front or waiting under it on the stack.
    /// </summary>
    public bool IsDialogShowingForeAndStack(DialogBase manager){
        return (IsForefront(manager) || HasOpenedDialog(manager));
    }

    public bool IsDialogShowingForeAndStack(string manager){
        return (IsForefront(manager) || HasOpenedDialog(manager));
    }

    public bool HasOpenedDialog(DialogBase manager){
        return m_StackPanelManager.Contains(manager);
    }

    /// <summary>
    /// Empties the stack but keeps the forefront, so a later FinishCloseDialog has nothing to
    /// return to.
    /// </summary>
    public void ClearStack(){
        m_StackPanelManager.Clear();
    }

    /// <summary>
    /// Unlike ClearStack, this also drops the forefront, so IsShowingDialog turns false.
    /// </summary>
    public void ResetStaticValues(){
        m_StackPanelManager.Clear();
        m_ForefrontPanel = null;
    }


    /// <summary>
    /// Linear scan by GameObject name over the stack, top first.
    /// </summary>
    public bool HasOpenedDialog(string name){
        foreach(var panel in m_StackPanelManager){
            if(panel.name == name){
                return true;
            }
        }
        return false;
    }

    public bool IsDialogShowingForefrontAndStack(string name){
        return IsForefront(name) || HasOpenedDialog(name);
    }

    /// <summary>
    /// Only stackable panels are kept to return to. A non-stackable forefront is dropped from
    /// tracking and its local z rises by 40, since subtracting forward times -40 adds 40. The
    /// Contains check stops a reopened panel from being pushed twice.
    /// </summary>
    public void Open(DialogBase nextOpenPanel){
        if(m_ForefrontPanel != null){
            if(m_ForefrontPanel.IsPanelStackEnable){
                if(!m_StackPanelManager.Contains(m_ForefrontPanel)){
                    m_StackPanelManager.Push(m_ForefrontPanel);
                }
            }else{
                m_ForefrontPanel.transform.localPosition -= Vector3.forward*DIALOG_WEIGHT_Z_ORDER;
            }
        }
        m_ForefrontPanel = nextOpenPanel;
    }

    /// <summary>
    /// Swaps the forefront without pushing the old one, so the replaced dialog is not restored on
    /// close.
    /// </summary>
    public void ReplaceOpen(DialogBase nextOpenPanel){
        m_ForefrontPanel = nextOpenPanel;
    }

    /// <summary>
    /// Background flag from the last StartOpenDialog; StartCloseDialog reads it to decide whether
    /// to move or hide the background.
    /// </summary>
    bool m_isShowBack;

    /// <summary>
    /// Needs ForefrontPanel set, because it is read without a null check. Tutorial panels keep
    /// their position, and nothing else is moved for them.
    /// </summary>
    public void StartOpenDialog(bool isPriceVisible, bool isBackgroundVisible, bool isShowBack){
        if(!m_ForefrontPanel.m_TutorialFlag){
            // World z comes from stack depth: with two dialogs stacked beneath, z = -600 + 2 * -40
            // = -680, so each newer dialog gets a lower z than the ones it covers.
            m_ForefrontPanel.transform.position = new Vector3(m_ForefrontPanel.transform.position.x, m_ForefrontPanel.transform.position.y,
                (DIALOG_DEFAULT_Z_ORDER + m_StackPanelManager.Count * DIALOG_WEIGHT_Z_ORDER));
            if(isBackgroundVisible){
                BackGroundAnimation.sInstance.Reposition(Singleton<DialogManager>.I.ForefrontPanel);
                BackGroundAnimation.sInstance.ClearColor();
                BackGroundAnimation.sInstance.SetBg(isBackgroundVisible, true);
            }
            m_isShowBack = isBackgroundVisible;
            // Icons go 35 below the dialog's local z, so a dialog at local z -680 puts them at
            // -715.
            if(isPriceVisible && m_RubyPrefab != null && m_CoinPrefab != null && m_CatCoinPrefab != null){
                m_RubyPrefab.localPosition = new Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y,
                m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
                m_CoinPrefab.localPosition = new Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y,
                m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
                m_CatCoinPrefab.localPosition = new Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y,
                m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);

                if(EventController.IsPKidsCoinTradeEnable()){
                    m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y,
                        m_ForefrontPanel.transform.localPosition.z + EVENT_CURRENCY_Z_ORDER);
                }

                // The upgrade event transform gets the fixed -155 rather than an offset from the
                // dialog.
                if(EventController.sInstance.IsUpgradeEvent()){
                    m_upgradeEventTrans.localPosition = new Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y,
                        UPGRADE_EVENT_WEIGHT_Z);
                }
            }
        }
    }

    /// <summary>
    /// Call while the forefront is still set and before FinishCloseDialog pops the stack, because
    /// this peeks at the dialog about to return to the front.
    /// </summary>
    public void StartCloseDialog(){
        if(!m_ForefrontPanel.m_TutorialFlag){
            if(m_StackPanelManager.Count > 0){
                DialogBase topStackPanel = m_StackPanelManager.Peek();
                // The background follows the returning dialog only if the closing sequence showed
                // it.
                if(m_isShowBack){
                    BackGroundAnimation.sInstance.Reposition(topStackPanel);
                }
                if(m_RubyPrefab != null && m_CoinPrefab != null && m_CatCoinPrefab != null){
                    // Start from the resting depths; these stay if no stacked dialog shows money.
                    Vector3 RubyPrefab = m_RubyPrefab.localPosition;
                    RubyPrefab = new Vector3(RubyPrefab.x, m_RubyPrefab.localPosition.y,
                        MONEY_DEFAULT_Z_ORDER);
                    Vector3 CoinPrefab = m_CoinPrefab.localPosition;
                    CoinPrefab = new Vector3(CoinPrefab.x, m_CoinPrefab.localPosition.y,
                        MONEY_DEFAULT_Z_ORDER);
                    Vector3 CatCoinPrefab = m_CatCoinPrefab.localPosition;
                    CatCoinPrefab = new Vector3(CatCoinPrefab.x, m_CatCoinPrefab.localPosition.y,
                        MONEY_DEFAULT_Z_ORDER);
                    Vector3 localPosition = m_EventCurrencyPrefab.localPosition;
                    Vector3 eventCurrencyPrefabPos = new Vector3(localPosition.x, m_EventCurrencyPrefab.localPosition.y,
                        EVENT_CURRENCY_DEFAULT_Z_ORDER);
                    Vector3 upgradeEventPrefabPos = new Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y,
                        UPGRADE_EVENT_DEFAULT_Z);

                    // Stack enumeration runs top first, so the icons follow the nearest covered
                    // dialog that shows money, and the break stops at it.
                    foreach(DialogBase dialog in m_StackPanelManager){
                        if(dialog.IsMoneyEnable()){
                            RubyPrefab = new Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y,
                                     dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
                            CoinPrefab = new Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y,
                                     dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
                            CatCoinPrefab = new Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y,
                                     dialog.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);

                            if(EventController.IsPKidsCoinTradeEnable()){
                                eventCurrencyPrefabPos = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y,
                                        dialog.transform.localPosition.z + EVENT_CURRENCY_Z_ORDER);
                            }
                            if(EventController.sInstance.IsUpgradeEvent()){
                                upgradeEventPrefabPos = new Vector3(
                                    m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y, UPGRADE_EVENT_WEIGHT_Z
                                );
                            }
                            break;
                        }
                    }

                    // Positions are written only after the search, so a single write puts each
                    // icon at either its resting depth or its dialog-relative depth.
                    m_RubyPrefab.localPosition = RubyPrefab;
                    m_CoinPrefab.localPosition = CoinPrefab;
                    m_CatCoinPrefab.localPosition = CatCoinPrefab;
                    if(EventController.IsPKidsCoinTradeEnable()){
                        m_EventCurrencyPrefab.localPosition = eventCurrencyPrefabPos;
                    }
                    if(EventController.sInstance.IsUpgradeEvent()){
                        m_upgradeEventTrans.localPosition = upgradeEventPrefabPos;
                    }
                }
            }else{
                // With nothing stacked, the background is hidden and all icons return to their
                // resting depths.
                if(m_isShowBack){
                    BackGroundAnimation.sInstance.ResetPosition();
                    BackGroundAnimation.sInstance.SetBg(false, true);
                }
                if(m_RubyPrefab != null && m_CoinPrefab != null && m_CatCoinPrefab != null){
                    m_RubyPrefab.localPosition = new Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y,
                        MONEY_DEFAULT_Z_ORDER);
                    m_CoinPrefab.localPosition = new Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y,
                        MONEY_DEFAULT_Z_ORDER);
                    m_CatCoinPrefab.localPosition = new Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y,
                        MONEY_DEFAULT_Z_ORDER);

                    if(EventController.IsPKidsCoinTradeEnable()){
                        m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y,
                            EVENT_CURRENCY_DEFAULT_Z_ORDER);
                    }

                    if(EventController.sInstance.IsUpgradeEvent()){
                        m_upgradeEventTrans.localPosition = new Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y,
                            UPGRADE_EVENT_DEFAULT_Z);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pops the most recently covered dialog back to the front; with an empty stack the forefront
    /// stays null and IsShowingDialog turns false. Touch is switched off through TouchController's
    /// flag whenever a dialog returns.
    /// </summary>
    public void FinishCloseDialog(){
        m_ForefrontPanel = null;
        if(m_StackPanelManager.Count > 0){
            TouchController.m_TouchableFlag = false;
            m_ForefrontPanel = m_StackPanelManager.Pop();
            // The dialog named DialogLoginBonus is put straight into the OPENED state when it
            // returns.
            if(m_ForefrontPanel.name == "DialogLoginBonus"){
                m_ForefrontPanel.SetState(PanelState.OPENED);
            }
        }
    }

    /// <summary>
    /// Lets the front dialog show or hide the currency icons: true moves them to 35 below the
    /// forefront's local z, and false sends them back to resting depth. ForefrontPanel must be set
    /// when passing true.
    /// </summary>
    public void RepositionMoneyUI(bool isVisible){
        if(m_RubyPrefab == null || m_CoinPrefab == null || m_CatCoinPrefab == null){
            return;
        }
        if(isVisible){
            m_RubyPrefab.localPosition = new Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y,
                m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
            m_CoinPrefab.localPosition = new Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y,
                m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
            m_CatCoinPrefab.localPosition = new Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y,
                m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);

            // The event currency uses the money offset here; both offsets are -35, so the result
            // matches StartOpenDialog.
            if(EventController.IsPKidsCoinTradeEnable()){
                m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y,
                    m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
            }

            if(EventController.sInstance.IsUpgradeEvent()){
                m_upgradeEventTrans.localPosition = new Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y,
                    UPGRADE_EVENT_WEIGHT_Z);
            }
        }else{
            m_RubyPrefab.localPosition = new Vector3(m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y,
                MONEY_DEFAULT_Z_ORDER);
            m_CoinPrefab.localPosition = new Vector3(m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y,
                MONEY_DEFAULT_Z_ORDER);
            m_CatCoinPrefab.localPosition = new Vector3(m_CatCoinPrefab.localPosition.x, m_CatCoinPrefab.localPosition.y,
                MONEY_DEFAULT_Z_ORDER);

            if(EventController.IsPKidsCoinTradeEnable()){
                m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y,
                    EVENT_CURRENCY_DEFAULT_Z_ORDER);
            }

            if(EventController.sInstance.IsUpgradeEvent()){
                m_upgradeEventTrans.localPosition = new Vector3(m_upgradeEventTrans.localPosition.x, m_upgradeEventTrans.localPosition.y,
                        UPGRADE_EVENT_DEFAULT_Z);
            }
        }
    }

    /// <summary>
    /// Array copy of the stack, top first, refreshed only when the count changes; a swap that keeps
    /// the count leaves it as it was.
    /// </summary>
    int ___StackCount;
    DialogBase[] ___Stack;

    void Update(){
        if(___StackCount != m_StackPanelManager.Count){
            ___StackCount = m_StackPanelManager.Count;
            ___Stack = m_StackPanelManager.ToArray();
        }

        // The lookup runs every frame until the four checked transforms are found; the upgrade
        // event transform is set in the same pass but is not part of the check.
        if(m_RubyPrefab == null || m_CoinPrefab == null || m_CatCoinPrefab == null || m_EventCurrencyPrefab == null){
            var ui = GameObject.Find("UI");
            if(ui != null){
                m_RubyPrefab = ui.transform.Find("DefaultUI/Ruby").transform;
                m_CoinPrefab = ui.transform.Find("DefaultUI/Money").transform;
                m_CatCoinPrefab = ui.transform.Find("DefaultUI/CatCoin").transform;
                m_EventCurrencyPrefab = ui.transform.Find("DefaultUI/EventCurrency").transform;
                m_upgradeEventTrans = ui.transform.Find("DefaultUI/UIUpgradeEvent").transform;
            }
        }
    }
}
