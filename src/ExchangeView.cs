/*
 * Shows one exchange from the parent dialog and carries it out. Initialize must come first: it
 * stores the parent, exchange ID and close callback and fills the icons, title, price, remaining
 * count and the player's holding of the source item. Button 0 only closes the view. Button 1
 * checks the player's stock of every source item and shows a shortage caution if any falls short;
 * otherwise it sends the exchange request. On success the reply applies the item changes through
 * AddItem, refreshes the parent's money and scroll, saves and shows a completion message.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ExchangeView : MonoBehaviour
{
    [SerializeField]
    private ItemIconSprite m_srcSprite;
    [SerializeField]
    private ItemIconSprite m_dstSprite;
    [SerializeField]
    private TextMeshHelper m_srcPriceText;
    [SerializeField]
    private TextMeshHelper m_itemTitleText;

    [SerializeField]
    private TextMeshHelper m_stockText;

    [SerializeField]
    private GameObject m_currencyRoot;

    [SerializeField]
    private ItemIconSprite m_currencyIcon;

    [SerializeField]
    private TextMeshHelper m_currencyText;

    #region field

    private ExchangeDialog m_parent;

    private int m_exchangeID;

    private Action m_onClose;
    #endregion


    public void Initialize(ExchangeDialog _parent, int _id, Action _onComplete)
    {
        m_parent = _parent;
        m_exchangeID = _id;
        m_onClose = _onComplete;

        // Only the first source item and the first destination item are displayed, even when the
        // lists hold more.
        var exchangeData = m_parent.GetExchangeData(m_exchangeID);

        var item = exchangeData.itemList;
        if (item != null)
        {
            var dstParam = GameController.GetItemParam(item.destinationItem[0].itemID);
            m_srcSprite.SetSprite(item.sourceItems[0].itemID);
            // Same sizing as the scroll shelves: fishing bait is fixed at 125x125, and other items
            // use their icon scale times 100.
            if (dstParam.ShopType == ShopType.FISHINGBAIT)
            {
                m_dstSprite.SetSprite(item.destinationItem[0].itemID, new Vector2(125, 125));
            }
            else
            {
                m_dstSprite.SetSprite(item.destinationItem[0].itemID, new Vector2(dstParam.IconScaleX, dstParam.IconScaleY) * 100);
            }
            m_srcPriceText.text = Util.Number2StringComma(item.sourceItems[0].count);
            m_itemTitleText.SetTextByKeyString(item.destinationItem[0].itemID.ToString());

            // A limitCount above zero shows how many exchanges remain; zero or below hides the
            // stock text.
            if (exchangeData.limitCount > 0)
            {
                m_stockText.gameObject.SetActive(true);
                m_stockText.SetText("あと " + exchangeData.limitCount + "かい こうかん できるよ");
            }
            else {
                m_stockText.gameObject.SetActive(false);
            }

            m_currencyRoot.SetActive(true);
            m_currencyIcon.SetSprite(item.sourceItems[0].itemID);
            m_currencyText.SetText(Util.Number2StringComma(PlayerController.GetItemCount(item.sourceItems[0].itemID)));
        }
    }

    private void OnPressed(ButtonManager _btn)
    {
        // closeDialog stays true for every button, so the view closes and m_onClose runs right
        // after the press, also after button 1 has only sent the request; only the shortage branch
        // returns early and leaves the view open.
        bool closeDialog = true;

        switch (_btn.ButtonNo)
        {
            case 0:
                closeDialog = true;
                break;
            case 1:
                var exchangeData = m_parent.GetExchangeData(m_exchangeID);
                if (exchangeData.itemList != null)
                {
                    List<ExchangeItem.ItemData> source = exchangeData.itemList.sourceItems;
                    List<ExchangeItem.ItemData> destination = exchangeData.itemList.destinationItem;
                    bool hasEnough = true;

                    foreach (var item in source)
                    {
                        if (PlayerController.GetItemCount(item.itemID) < item.count)
                        {
                            hasEnough = false;
                            break;
                        }
                    }

                    if (hasEnough == false)
                    {
                        var dic = new Dictionary<string, int>();

                        foreach (var item in source)
                        {
                            // sub is negative here, so NeedCount carries the shortfall as a
                            // negative number: holding 3 of a required 10 gives -7.
                            var sub = PlayerController.GetItemCount(item.itemID) - item.count;
                            if (sub < 0)
                            {
                                // The keys are fixed, so only the first short source item is
                                // reported this way.
                                dic.Add("ItemId", (int)item.itemID);
                                dic.Add("NeedCount", sub);
                                break;
                            }
                        }

                        UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, dic, null, ()=> null);
                        return;
                    }

                    // Nothing is deducted before the server replies; the error callback only opens
                    // the network error dialog and changes no items.
                    WebRequest.sInstance.ReqExchange(exchangeData.id, source, (_result) =>
                    {
                        // Sources are paid by passing negative counts to AddItem, then
                        // destinations are added; the remaining limit is taken from the server
                        // reply.
                        foreach (var item in source)
                        {
                            AddItem(item.itemID, -item.count);
                        }

                        foreach (var result in destination)
                        {
                            AddItem(result.itemID, result.count);
                        }

                        exchangeData.limitCount = _result.limitCount;


                        m_parent.UpdateMoney();
                        m_parent.GetScrollController().UpdateData(exchangeData.id);

                        SaveDataManager.Save();


                        // The message is built from the server's destination list, not the local
                        // one.
                        OpenExchangeCompleteDialog( _result.destinationItem );
                    } , (error) => {
                        UIController.OpenNetworkErrorDialog();
                    }
                    );
                }

                break;
        }

        if (closeDialog)
        {
            if (m_onClose != null)
            {
                m_onClose();
            }
            gameObject.SetActive(false);
        }
    }

    private void OpenExchangeCompleteDialog(List<ExchangeItem.ItemData> _items)
    {
        // Only the first item is named, and an empty list shows nothing. Puzzle pieces and easels
        // leave out the line asking the player to check their belongings.
        if(_items.Count > 0)
        {
            var item = GameController.GetItemParam(_items[0].itemID);
            if (item.ShopType == ShopType.PUZZLE_PIECE ||
                item.ObjectName == ItemList.PUZZLE_EXCHANGE_PIECE||
                item.ShopType == ShopType.EASEL)
            {
                UIController.OpenCommonTextDialog(GameString.GetString(item.ObjectName.ToString()) + System.Environment.NewLine + "と こうかんした ニャス！", null);
            }
            else {
                UIController.OpenCommonTextDialog(GameString.GetString(item.ObjectName.ToString()) + System.Environment.NewLine + "と こうかんした ニャス！"+System.Environment.NewLine + "もちものを かくにんするニャス！", null);
            }
        }
    }

    /// <summary>
    /// Applies a signed count change by item kind. Cat coins and coins update both the stored and
    /// the displayed amount, and coins also send a money action log. Other items are routed by shop
    /// type.
    /// </summary>
    private void AddItem(ItemList item, int cnt)
    {
        if (item == ItemList.CATCOIN)
        {
            PlayerController.AddCatCoin(cnt, "exchange");
            PlayerController.AddDisplayCatCoin(cnt, true);
        }
        else if (item == ItemList.COIN)
        {
            PlayerController.AddMoney(cnt, false, "exchange");
            PlayerController.AddDummyMoney(cnt, true);
            WebRequest.sInstance.sendGetMoneyActionLog(cnt, "exchange", "none");
        }
        else
        {
            // Decoration and seasonal types go to the box list and the shop level's yet-count. A
            // building the player already has is not added again. Any other type only changes the
            // item count, except the accessory shop, which also goes to the box list and
            // yet-count.
            ShopType shopType = GameController.GetItemParam(item).ShopType;
            switch (shopType)
            {
                case ShopType.DECORATION:
                case ShopType.SEASON:
                case ShopType.NONSEASON:
                {
                    PlayerController.AddBoxItemList(item, cnt);
                    ShopLevelController.AddYetCountItem(item, cnt);
                }
                break;
                case ShopType.UPGRADEEVENT:
                case ShopType.EASEL:
                case ShopType.EVENTBREED:
                {
                    PlayerController.AddBoxItemList(item, cnt);
                    PlayerController.AddItemCount(item, cnt);
                }
                break;
                case ShopType.BUILDING:
                {
                    if(!FacilityUtil.HasFacility(item))
                    {
                        PlayerController.AddBoxItemList(item, cnt);
                        PlayerController.AddItemCount(item, cnt);
                    }
                }
                break;
                default:
                {
                    PlayerController.AddItemCount(item, cnt);
                    if(item == ItemList.ACCESSORYSHOP)
                    {
                        PlayerController.AddBoxItemList(item, cnt);
                        ShopLevelController.AddYetCountItem(item, cnt);
                    }
                }
                break;
            }
        }
    }
}
