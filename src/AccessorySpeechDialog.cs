using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class AccessorySpeechDialog : DialogBase
{
    [Serializable]
    public class Parts
    {
        public TextMeshHelper nameText;

        //通貨
        public exSprite coinSprite; //値段のコインアイコン
        public TextMeshHelper coinPrice;

        //通貨
        public exSprite rubySprite; //値段のルビーアイコン
        public TextMeshHelper rubyPrice;

        public TextMeshHelper saleEndDateText; //販売終了日
    }
    
    [SerializeField]
    AccessoryMannequin m_AccessoryMannequin;

    [SerializeField]
    CharacterAccessoryManager m_CharacterAccessory;

    [SerializeField]
    CharacterAnimeManager m_CharacterAnime;

    [SerializeField]
    Vector3 m_PurchaseParticleUIPos;

    [SerializeField]
    GameObject m_PurchaseParticleUIPrefab;

    [SerializeField]
    GameObject m_SpecialMotion;

    [SerializeField]
    TextMeshHelper m_CopyRightText; // コピーライト表描用

    /// <summary>
    /// m_Total receives the price icons and amounts, while m_UIParts receives the name and sale end
    /// date.
    /// </summary>
    public Parts         m_Total;
    public Transform     m_EditorTotalTrans;
    public Parts         m_UIParts;
    public List<Transform> m_EditorPartsListTrans;
    private List<WearAccessoryInfo> m_WearAccessoriesList;
    /// <summary>
    /// Position in m_WearAccessoriesList of the outfit on show. SetUp resets it, and it advances
    /// only after a purchase completes.
    /// </summary>
    private int m_CurrentWearAccesoryIndex = 0;
    private Action<WearAccessoryInfo> m_OnAccept;
    private Action m_OnCancel;
    private Action m_OnFinish;
    /// <summary>
    /// Set while a ruby check is outstanding, so no button, including close, can act until one of
    /// the CheckRuby callbacks clears it.
    /// </summary>
    private bool m_IsButtonLock = false;

    public override void ButtonReleased(ButtonManager iButton)
    {
        if (m_IsButtonLock)
        {
            return;
        }
        string name = iButton.name;
        if (name == null)
        {
            return;
        }
        switch (name)
        {
            // Closing and cancelling behave the same: onCancel runs first, then the dialog closes.
            // Outfits bought earlier in the list have already been passed to onAccept.
            case "CloseButton":
                this.m_OnCancel();
                UIController.CloseDialog(base.name, null);
                return;
            case "PurchaseButton":
                this.StartPurchase();
                return;
            case "CancelButton":
                this.m_OnCancel();
                UIController.CloseDialog(base.name, null);
                return;
            default:
                return;
        }
    }
    
    void LateUpdate()
    {
        if (m_AccessoryMannequin != null && m_CharacterAccessory != null)
        {
            bool isNeedExchangeCamera;
            // Keeps the mannequin body hidden while the preview accessories are still loading.
            // ReqVisible is requested only when SetBodyVisible(true) returns true.
            if (m_CharacterAccessory.IsLoadComplete(out isNeedExchangeCamera, AccessoryPart.NONE))
            {
                if (m_AccessoryMannequin.SetBodyVisible(true))
                {
                    m_CharacterAccessory.ReqVisible();
                }
            }
            else
            {
                m_AccessoryMannequin.SetBodyVisible(false);
            }
        }
    }
    
    private void StartPurchase()
    {
        WearAccessoryInfo wearAccessoryInfo = m_WearAccessoriesList[m_CurrentWearAccesoryIndex];
        ItemList itemList = wearAccessoryInfo.ToItemList();
        int coinPrice = GameController.GetCoinPrice(itemList);
        int rubyPrice = GameController.GetRubyPrice(itemList);
        // Example: a coin price of -1 with a ruby price of 50 sends 50 to the ruby path. Any other
        // coin price is charged in coins, and the ruby price is ignored.
        bool isPurchaseRuby = coinPrice == -1;
        if (isPurchaseRuby)
        {
            PurchaseOfRuby(itemList, rubyPrice);
        }
        else
        {
            PurchaseOfCoin(itemList, coinPrice);
        }
    }

    private void PurchaseOfRuby(ItemList item, int price)
    {
        m_IsButtonLock = true;
        // The purchase does not complete here; only OnSuccessCheckRuby goes on to FinishPurchase.
        WebRequest.sInstance.CheckRuby(UseRubyType.buy_accessory.ToString(), price.ToString(), item, false, null);
    }

    public void OnFailedCheckRuby()
    {
        m_IsButtonLock = false;
    }

    public void OnSuccessCheckRuby()
    {
        m_IsButtonLock = false;
        FinishPurchase();
    }

    private void PurchaseOfCoin(ItemList itemList, int price)
    {

        // If AddMoney returns false, the purchase stays unfinished and a shortage caution is shown
        // instead.
        bool result = PlayerController.AddMoney(-1 * price,false,"PurchaseOfCoin");
        if (result)
        {
            PlayerController.AddDummyMoney(-1 * price, true);
            WebRequest.sInstance.sendUseMoneyActionLog(price,itemList.ToString());
            FinishPurchase();
        }
        else
        {
            // Shortfall passed to the caution: with 300 coins held and a price of 1000, cost is
            // -700 and LostMoney is 700.
            int cost = (int)PlayerController.GetMoney() - price;
            Dictionary<string,int> param = new Dictionary<string,int>();
            param.Add("LostMoney", Mathf.Abs(cost));
            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, param, null, null);
        }
    }

    private void FinishPurchase()
    {
        // Grants one of the item before onAccept sees it, and reads the index before it is
        // incremented.
        PlayerController.AddItemCount(m_WearAccessoriesList[m_CurrentWearAccesoryIndex].ToItemList(), 1);
        m_OnAccept(m_WearAccessoriesList[m_CurrentWearAccesoryIndex]);
        m_CurrentWearAccesoryIndex++;
        // The particle plays only between outfits. After the last one, onFinish runs and the
        // dialog closes with no particle.
        if (m_CurrentWearAccesoryIndex < m_WearAccessoriesList.Count)
        {
            PurchaseParticleUI();
            SetUpNextUI(m_WearAccessoriesList[m_CurrentWearAccesoryIndex]);
        }
        else
        {
            m_OnFinish();
            UIController.CloseDialog(name);
        }
    }

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
    }

    protected override void Opened()
    {
        CheckTouch();
    }

    protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return true;
    }

    /// <summary>
    /// The list must hold at least one entry, since entry 0 is shown at once.
    /// </summary>
    public void SetUp(List<WearAccessoryInfo> wearAccessoryInfos, Action<WearAccessoryInfo> onAccept, Action onCancel, Action onFinish)
    {
        m_WearAccessoriesList = wearAccessoryInfos;
        m_CurrentWearAccesoryIndex = 0;
        m_OnAccept = onAccept;
        m_OnCancel = onCancel;
        m_OnFinish = onFinish;
        SetUpNextUI(wearAccessoryInfos[m_CurrentWearAccesoryIndex]);
    }

    private void SetUpNextUI(WearAccessoryInfo wearAccessoryInfo)
    {
        // Exactly one of the two prices keeps its real value and the other is set to -1, which
        // SetUpTotalPrice uses to pick the visible currency.
        int coinPrice = 0;
        int rubyPrice = 0;
        m_UIParts.nameText.SetTextByKeyString(wearAccessoryInfo.name);
        int t_coinPrice = GameController.GetCoinPrice(wearAccessoryInfo.ToItemList());
        int t_rubyPrice = GameController.GetRubyPrice(wearAccessoryInfo.ToItemList());
        bool isPurchaseRuby = t_coinPrice == -1;
        if (isPurchaseRuby)
        {
            rubyPrice = t_rubyPrice;
            coinPrice = -1;
        }
        else
        {
            coinPrice = t_coinPrice;
            rubyPrice = -1;
        }
        if (wearAccessoryInfo.SpecialMotion == SpecialMotionList.None)
        {
            m_SpecialMotion.SetActive(false);
        }
        else
        {
            m_SpecialMotion.SetActive(true);
        }
        ItemList id = wearAccessoryInfo.ToItemList();
        // The date line is shown only when the shop dictionary has this item with a non-empty ed
        // value. Otherwise it is cleared so the previous outfit's date does not stay on screen.
        if ((EventController.SHOP_ACCESSORY_DICTIONARY.ContainsKey((int)id)) && (!string.IsNullOrEmpty(EventController.SHOP_ACCESSORY_DICTIONARY[(int)id].ed)))
        {
            string txt = string.Format(GameString.GetString("ACCESSORY_SALE_END_DATE"), EventController.SHOP_ACCESSORY_DICTIONARY[(int)id].ed);
            m_UIParts.saleEndDateText.SetText(txt);
        }
        else
        {
            m_UIParts.saleEndDateText.SetText(string.Empty);
        }
        ItemListParam itemList = GameController.sInstance.m_ItemList;
        CopyRightType copyRight = itemList.Param[(int)id].CopyRightType;
        if ((int)copyRight == (int)CopyRightType.None)
        {
            m_CopyRightText.gameObject.SetActive(false);
        }
        else
        {
            m_CopyRightText.gameObject.SetActive(true);
            m_CopyRightText.SetTextByKeyString("COPYRIGHT_" + Enum.GetName(typeof(CopyRightType), copyRight));
        }
        // Clears the previous outfit, then puts on each accessory of this one, re-syncing the
        // animation after every piece.
        m_CharacterAccessory.UnSetAccessoryAll();
        wearAccessoryInfo.AccessoryList.ForEach(delegate (Accessory gear)
        {
            m_CharacterAccessory.SetAccessory(gear, false, null);
            m_CharacterAnime.SyncAccessoryAnime(true);
        });
        SetUpTotalPrice(coinPrice, rubyPrice);
    }

    private void SetUpTotalPrice(int totalCoinPrice, int totalRubyPrice)
    {
        bool isPurchaseRuby = totalCoinPrice == -1;
        // Both amounts are written, the unused one as -1, but only the chosen currency's text and
        // icon stay active.
        m_Total.rubyPrice.SetText(Util.Number2StringComma(totalRubyPrice));
        m_Total.rubyPrice.gameObject.SetActive(isPurchaseRuby);
        m_Total.rubySprite.gameObject.SetActive(isPurchaseRuby);
        m_Total.coinPrice.SetText(Util.Number2StringComma(totalCoinPrice));
        m_Total.coinPrice.gameObject.SetActive(!isPurchaseRuby);
        m_Total.coinSprite.gameObject.SetActive(!isPurchaseRuby);
    }

    private void PurchaseParticleUI()
    {
        GameObject particle = Instantiate(m_PurchaseParticleUIPrefab);
        Transform t = particle.transform;
        // The particle is parented to the dialog and placed at m_PurchaseParticleUIPos in its
        // local space; nothing here destroys it.
        t.parent = transform;
        t.localScale = Vector3.one;
        t.localPosition = m_PurchaseParticleUIPos;
    }

}
