/*
 * Drives the special item box shown on a pickup: it keeps its materials retained while enabled,
 * loads the item icon dynamically and shows it once loaded, sizes and fills the count label, and
 * plays box, lid and item animations picked by item kind. Event items are handed to EventFunction;
 * coins store their amount so PlaySound adds it to the player's money once, while other items play
 * a sound there.
 */
using UnityEngine;
using DynamicAtlas;

/// <summary>
/// 特殊アイテム獲得時のアニメーション制御
/// </summary>
public class UISpecialItemManager : MonoBehaviour
{
    [SerializeField]
    private Material[] m_UseMaterials;

    [SerializeField]
    private exSprite[] m_LoadSprites;

    /// <summary>
    /// アイテムアイコン
    /// </summary>
    public exSprite m_GetItem;
    /// <summary>
    /// カウンタ外枠
    /// </summary>
    public exSpriteBorder m_CounterBase;
    /// <summary>
    /// 獲得数文字
    /// </summary>
    public TextMeshHelper m_ItemCountText;

    /// <summary>
    /// 獲得したお金
    /// 降りるタイミングでプレイヤーのデータに反映させたい
    /// </summary>
    public int m_MoneyCount = -1;

    /// <summary>
    /// お金の足し込みチェック用
    /// 何回も処理されないように
    /// </summary>
    public bool m_AddDummyMoneyFlag = false;

    void OnEnable()
    {
        // Paired with Releases in OnDisable, so each enable retains the materials once.
        TextureManager.Retains(m_UseMaterials);
        for (var i = 0; i < m_LoadSprites.Length; i++)
        {
            m_LoadSprites[i].CreateMeshIfNeeded();
        }
    }

    void OnDisable()
    {
        TextureManager.Releases(m_UseMaterials);
    }

    void Update()
    {
        // Runs every frame while the load is complete, repeating the notification and the
        // enabling.
        if (m_GetItem != null && m_GetItem.IsLoadComplete() == true)
        {
            DynamicSpriteManager.NotifyBlitComplete(m_GetItem);
            m_GetItem.GetComponent<Renderer>().enabled = true;
        }
    }

    public void SetItem(ItemList item, int itemCount, int animationType, int order_id)
    {
        // Cancels a pending load so a previous item's icon cannot replace this one.
        m_GetItem.CancelLoad();

        SpriteUtility.SetItemSprite3(m_GetItem, item, ItemMaterialType.Default);
        m_GetItem.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL);

        // A non-dynamic atlas needs a mesh to draw into, so an empty one is created if absent.
        if (m_GetItem.atlas != null && (m_GetItem.atlas.dynamic == false) && m_GetItem.meshFilter.mesh == null)
        {
            m_GetItem.meshFilter.mesh = new Mesh();
        }

        // Hidden until Update sees the load complete.
        m_GetItem.GetComponent<Renderer>().enabled = false;

        ItemListParam.InnerClass item_param = GameController.sInstance.m_ItemList.Param[(int)item];
        int eventId = item_param.EventId;

        if (itemCount > 1)
        {
            m_CounterBase.gameObject.SetActive(true);
            // Digits beyond three add 20 each: 12345 has five, giving 120 + 40 = 160; 999 stays
            // 120.
            int extraDigits = (itemCount.ToString().Length) - 3;
            int extraWidth = (extraDigits <= 0) ? 0 : extraDigits * 20;
            m_CounterBase.width = 120 + extraWidth;
            m_ItemCountText.SetText(itemCount.ToString());
        }
        else
        {
            m_CounterBase.gameObject.SetActive(false);
        }
        // animationType selects numbered clip variants for the box, lid and item.
        GetComponent<Animation>().Play("GetSpecialItemBox_" + animationType);
        transform.FindChild("PresentFuta").GetComponent<Animation>().Play("GetSpecialItemFuta_" + animationType);

        if (eventId > 0)
        {
            // Event items leave all further item animation to EventFunction, which receives this
            // manager.
            EventFunction.PlusEventCurrency(eventId, this, item, itemCount, animationType, order_id);
        }
        else if (item == ItemList.CATCOIN)
        {
            transform.FindChild("Item").GetComponent<Animation>().Play("GetCatCoin");
        }
        else if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(item))
        {
            m_CounterBase.gameObject.SetActive(false);
            transform.FindChild("Item").GetComponent<Animation>().Play("GetSpecialItem_" + animationType);
        }
        else
        {
            bool isUpgradeEvent = false;
            var upgradeEventItems = EventController.sInstance.GetUpgradeEventItems();
            if (upgradeEventItems != null)
            { // アップグレードイベントアイテムかどうかを確認
                foreach (var eventItem in upgradeEventItems)
                {
                    if (item == eventItem)
                    {
                        isUpgradeEvent = true;
                        break;
                    }
                }
            }

            if (isUpgradeEvent)
            {
                m_CounterBase.gameObject.SetActive(false);
                // The Second clip variant plays when the save data has second island data.
                if (SaveDataManager.GetSaveData() != null && SaveDataManager.GetSaveData().m_secondIslandData != null)
                {
                    transform.FindChild("Item").GetComponent<Animation>().Play("GetEventCurrencySecond_" + animationType);
                }
                else
                {
                    transform.FindChild("Item").GetComponent<Animation>().Play("GetEventCurrency_" + animationType);
                }

            }
            else
            {
                transform.FindChild("Item").GetComponent<Animation>().Play("GetSpecialItem_" + animationType);
            }
        }

        if (item == ItemList.COIN)
        { // コイン獲得演出
            // Checked apart from the branches above; only coins set m_MoneyCount.
            m_MoneyCount = itemCount;
        }
    }

    public void PlaySound()
    {
        // m_MoneyCount stays -1 for non-coin items, which play the sound; the flag limits the
        // money addition to one.
        if (m_MoneyCount > 0)
        {
            if (m_AddDummyMoneyFlag == false)
            {
                m_AddDummyMoneyFlag = true;
                PlayerController.AddDummyMoney(m_MoneyCount, true);
            }
        }
        else
        {
            // お金以外の特殊アイテム獲得音
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter);
        }
    }

    //親オブジェクトごと破棄するための関数
    public void DestroyThis()
    {
        // Child objects are destroyed with this one.
        Destroy(this.gameObject);
    }
}
