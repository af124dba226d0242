/*
 * Bait-selection popup. Open builds the item list, places the popup at a world point, stores the
 * tap and close callbacks, and raises the static IsOpening flag. GetUnlockedItemList, overriding
 * the base popup, supplies the baits whose function is unlocked and whose unlock level the player
 * has reached, ordered by SortId. Tapping a bait maps the button name to an item and closes the
 * popup only if the tap callback returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FishingPopup : BeanPopupBase
{
    public delegate bool OnTapBaitDelegate(ItemList bait);

    /// <summary>
    /// Static, so the flag is shared by all instances rather than tracked per popup.
    /// </summary>
    public static bool m_IsOpening = false;
    public static bool IsOpening { get { return m_IsOpening; } }

    OnTapBaitDelegate m_OnTapBait = null;
    Action m_OnClose = null;

    /// <summary>
    /// Nulls sort first; otherwise the order is ascending SortId. Ties compare equal, and since
    /// List.Sort is not stable, tied baits may come out in any order.
    /// </summary>
    private class FishingBaitParamComparer : IComparer<FishingBaitParam.Param>
    {
        public int Compare(FishingBaitParam.Param x, FishingBaitParam.Param y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null && y != null)
            {
                return -1;
            }
            if (x != null && y == null)
            {
                return 1;
            }

            if (x.SortId < y.SortId)
            {
                return -1;
            }
            if (x.SortId > y.SortId)
            {
                return 1;
            }

            return 0;
        }
    }

    private FishingBaitParam.Param[] m_Param
    {
        get
        {
            return FishingController.sInstance.fishBaitParam.Params;
        }
    }

    void TapStart(ButtonManager button)
    {
		EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.PopUpTap);

        //チュートリアルのためにここで呼び出し
        Tutorial_LetsFishing.OnTapBait();
    }

    void TapEnd(ButtonManager button)
    {
        // The button's GameObject name is taken as the bait's item name.
        ItemList item = GameController.GetItemNameByName(button.name);

        // A null callback or a false return leaves the popup open.
        if (m_OnTapBait != null && m_OnTapBait(item))
        {
            Close();
        }
    }

    public void Open(
        Vector3 worldPosition,
        OnTapBaitDelegate onTapBait,
        System.Action onClose,
        bool isMoveEnable = true
        )
    {
        SetUpItem();
        OpenByWorldPosition(worldPosition, isMoveEnable);

        m_OnClose = onClose;
        m_OnTapBait = onTapBait;
        m_IsOpening = true;
    }

    public override void Close()
    {
        // The callback is copied and cleared before it runs, so a Close reached again from inside
        // it finds m_OnClose null and does not call it twice.
        Action onClose = m_OnClose;

        m_OnClose = null;
        m_IsOpening = false;

        if (onClose != null)
        {
            onClose();
        }

        m_OnTapBait = null;
        base.Close();
    }

    protected override List<ItemList> GetUnlockedItemList()
    {
        List<FishingBaitParam.Param> list = new List<FishingBaitParam.Param>();

        for (int i = 0; i < m_Param.Length; i++)
        {
            FunctionType type = GameController.GetItemParam(m_Param[i].ObjectName).FunctionType;
            
            if (!FunctionController.I.IsFunctionUnlocked(type))
            {
                continue;
            }

            FishingBaitParam.Param param = FishingController.GetFishingBaitParam(m_Param[i].ObjectName);
            // A bait stays hidden until the fishing level reaches its UnlockLevel, so UnlockLevel
            // 5 first appears at level 5.
            if (param.UnlockLevel > FishingController.GetLevel())
            {
                continue;
            }

            list.Add(param);
        }

        list.Sort(new FishingBaitParamComparer());

        List<ItemList> itemList = new List<ItemList>();

        for (int i = 0; i < list.Count; i++)
        {
            itemList.Add(list[i].ObjectName);
        }

        return itemList;
    }
}
