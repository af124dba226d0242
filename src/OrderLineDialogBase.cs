/*
 * Shows one customer order in the order line: its needed items and a revisit countdown. Update
 * turns the remaining time into a meter fill and timer text, and at zero it switches the row to
 * its moving state. SetUpItem fills one item row from the parallel m_OrderItem and
 * m_OrderItemCount lists. It uses serialized per-row widgets for island 1 and the row's own
 * children otherwise. Subclasses supply order data and button handling through the empty virtual
 * methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderLineDialogBase : MonoBehaviour
{
    /// <summary>
    /// Full countdown length and the denominator of the meter fill: 30 * 10 gives 300.
    /// </summary>
    public long m_RevisitMaxTime = 30 * 10;
    public int m_OrderId;
    public Customer.RARITY m_Rarity;
    /// <summary>
    /// Parallel to m_OrderItemCount: entry i is an item, and the same entry there is how many of it
    /// the order needs.
    /// </summary>
    protected List<ItemList> m_OrderItem = new List<ItemList>();
    protected List<int> m_OrderItemCount = new List<int>();

    [SerializeField]
    protected TextMeshHelper m_TimerTextMesh;
    [SerializeField]
    protected exSpriteBorder m_TimerMeter;
    [SerializeField]
    protected GameObject m_ShortageButton; // 不足時・時間中
    public exSpriteAnimation m_CatAnimation;
    public Transform m_CatOptionList;

    /// <summary>
    /// While true, Update redraws the timer each frame. It turns itself off at zero and sets
    /// m_MovingFlag.
    /// </summary>
    public bool m_IsCountingTime;
    public long m_RevisitTime;
    protected bool m_MovingFlag;
    protected OrderIsland1CatManager m_Island1CharaManager;
    protected OrderShopModel.CustomerData m_Island2CharaManager;

    private bool m_FlashFlag = false;
    public exSpriteAnimation m_FlashAnimation;

    [System.Serializable]
    protected class UIParts
    {
        public Transform SpecialBase;
        public List<Transform> SpecialItems;
    }

    [SerializeField]
    protected UIParts m_UIParts;
    [SerializeField]
    protected bool m_isIsland1;
    [SerializeField]
    protected List<ItemIconSprite> m_needItemIcons;
    [SerializeField]
    protected List<TextMeshHelper> m_itemNeedCounts;
    [SerializeField]
    protected List<TextMeshHelper> m_itemOwnCounts;
    [SerializeField]
    protected List<TextMeshHelper> m_itemNames;
    [SerializeField]
    protected List<GameObject> m_enoughChecks;
    [SerializeField]
    protected GameObject m_selectCheckButton;
    [SerializeField]
    protected GameObject m_selectCheckIcon;
    protected bool m_selectFlag = false;

    protected Color NORMAL_OUTLINE_COLOR = Color.clear;
    protected Color NORMAL_TITLE_COLOR = new Color(0.757f, 0.714f, 0.647f);
    protected Color NORMAL_PAPER_COLOR = Color.white;
    protected Color INCREASE_TEXT_COLOR = new Color(1.0f, 0.267f, 0.447f);
    protected Color DEFAULT_SHOP_LABEL_COLOR_BLUE = new Color(77f / 255f, 196f / 255f, 1f, 1f);
    protected Color DEFAULT_SHOP_LABEL_COLOR_RED = new Color(1f, 98f / 255f, 146f / 255f, 1f);

    protected Color ftv = new Color( 1f, 150f/255f, 72f/255f, 1f );
    protected int m_WaitId = -1;

    public OrderIsland1CatManager Island1CharaManager
    {
        get
        {
            return this.m_Island1CharaManager;
        }
    }

    /// <summary>
    /// selectFlagプロパティ
    /// </summary>
    public bool SelectFlag
    {
        get
        {
            return m_selectFlag;
        }
    }

    public virtual void ButtonReleased(ButtonManager iButton)
    {
        
    }

    protected void Update()
    {
        //! タイマーの計算
        if (m_IsCountingTime)
        {
            // The remaining time is the negated difference that GameController reports for
            // m_RevisitTime.
            long count = GetDiffTime();

            // The meter fills as time runs out. With max 300 and 120 remaining, (300 - 120) / 300
            // = 0.6. A negative remaining time would push the fill past 1, so it is capped.
            float scale = (float)(m_RevisitMaxTime - count) / m_RevisitMaxTime;
            m_TimerMeter.scale = new Vector2((scale >= 1f) ? 1f : scale, 1f);

            m_TimerTextMesh.SetText(GameController.sInstance.ConvertTimer((int)count));

            // At zero the timer text is replaced by the move label and the shortage button is
            // hidden. m_WaitId also returns to -1.
            if (count <= 0)
            {
                m_TimerTextMesh.SetText(GameString.GetString("ORDERLINEMOVE"));
                m_ShortageButton.SetActive(false);

                m_IsCountingTime = false;
                m_MovingFlag = true;
                m_WaitId = -1;
            }
        }
    }

    /// <summary>
    /// After a random delay of 0.5 to 3 seconds, shows the flash object for 0.4 seconds.
    /// m_FlashFlag stays true for the whole run.
    /// </summary>
    IEnumerator FlashAnimation()
    {
        m_FlashFlag = true;

        yield return new WaitForSeconds(Random.Range(0.5f, 3.0f));

        m_FlashAnimation.gameObject.SetActive(true);
        m_FlashAnimation.Play("FlashAnimation");

        yield return new WaitForSeconds(0.4f);

        m_FlashAnimation.gameObject.SetActive(false);

        m_FlashFlag = false;
    }

    public long GetDiffTime()
    {
        return -GameController.GetDiffTime(m_RevisitTime);
    }

    public virtual void SkipTime()
    {

    }

    public virtual void SkipTimeAll()
    {

    }

    public virtual void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
    {

    }

    public virtual void SetOrderLineMenu(OrderIsland1CatManager order)
    {

    }

    public virtual void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime)
    {

    }

    public virtual void SetOrderLineMove()
    {

    }

    protected virtual void ShowTimerUI()
    {

    }

    /// <summary>
    /// True only when the lookup by the item's ToString name succeeds and the item's shop type is
    /// FLOWER. A failed lookup gives false.
    /// </summary>
    private bool IsFlowerBedOrder(ItemList item)
    {
        ItemListParam.InnerClass param;
        // フラワーベッドアイテムかどうか
        if (GameController.TryGetItemByName(item.ToString(), out param) && param.ShopType == ShopType.FLOWER)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 必要アイテムの設定
    /// </summary>
    protected void SetUpItem(Transform child, int i)
    {
        // i must be a valid index into m_OrderItem, m_OrderItemCount and, for island 1, every
        // widget list. The checks below only cover empty lists and null entries.
        if (!m_isIsland1)
        {
            SetUpItemForIsland2(child, i);

            return;
        }

        // 必要なアイテム以上生成していないかのチェック
        if (m_needItemIcons.Count == 0 || m_itemNeedCounts.Count == 0 || m_itemOwnCounts.Count == 0 || m_itemNames.Count == 0 || m_enoughChecks.Count == 0)
        {
            Debug.LogError("Count = 0.");
            return;
        }

        // 各オブジェクトのnullチェック
        foreach (var obj in m_needItemIcons)
        {
            if (obj == null)
            {
                Debug.LogError("obj is null.");
                return;
            }
        }
        foreach (var obj in m_itemNeedCounts)
        {
            if (obj == null)
            {
                Debug.LogError("obj is null.");
                return;
            }
        }
        foreach (var obj in m_itemOwnCounts)
        {
            if (obj == null)
            {
                Debug.LogError("obj is null.");
                return;
            }
        }
        foreach (var obj in m_itemNames)
        {
            if (obj == null)
            {
                Debug.LogError("obj is null.");
                return;
            }
        }
        foreach (var obj in m_enoughChecks)
        {
            if (obj == null)
            {
                Debug.LogError("obj is null.");
                return;
            }
        }

        child.gameObject.SetActive(true);
        var itemList = m_OrderItem[i];

        // 必要アイテムのアイコン
        m_needItemIcons[i].SetSprite(itemList);

        // 必要アイテムの個数
        string itemNeedCount = m_OrderItemCount[i].ToString();
        m_itemNeedCounts[i].SetText(itemNeedCount);

        // 所持アイテムの個数
        string itemOwnCount = GameString.GetString("ItemTotalCount1");
        itemOwnCount += UIController.GetItemCountText(PlayerController.GetItemCount(itemList));
        itemOwnCount += GameString.GetString("ItemTotalCount2");

        m_itemOwnCounts[i].SetText(itemOwnCount);

        // 必要アイテムの名前
        string itemName = ItemFunction.GetItemName(itemList);
        m_itemNames[i].SetText(itemName);

        //個数判定
        bool enough = PlayerController.GetItemCount(itemList) >= m_OrderItemCount[i];
        m_enoughChecks[i].SetActive(enough);

        // Each call shows the select button and resets the selection to unselected, so setting up
        // a row clears any earlier choice.
        m_selectCheckButton.SetActive(true);

        m_selectFlag = false;
        m_selectCheckIcon.SetActive(false);
    }

    /// <summary>
    /// Reads the ItemIconSprite on the row itself and its "Count" and "Check" children, with the
    /// same check-mark rule as island 1.
    /// </summary>
    private void SetUpItemForIsland2(Transform child, int i)
    {
        child.gameObject.SetActive(true);
        child.GetComponent<ItemIconSprite>().SetSprite(m_OrderItem[i]);
        child.FindChild("Count").GetComponent<TextMeshHelper>().SetText(m_OrderItemCount[i].ToString());
        child.FindChild("Check").gameObject.SetActive(PlayerController.GetItemCount(m_OrderItem[i]) >= m_OrderItemCount[i]);
    }
}
