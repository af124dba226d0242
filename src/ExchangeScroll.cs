/*
 * Fills a recycled scroll of exchange shelves from an ExchangeDataModel. SetData must run first:
 * it stores the data and tap callback, numbers every line that has objects as a shelf, and
 * remembers each group's first shelf. The base scroll then asks IsCreateShelf which numbers exist
 * and calls OnShelfCreated. That call maps a shelf number back to its line and group by walking
 * the same numbering, builds the icons, applies the group border and badges each group's first
 * shelf. UpdateData later refreshes one exchange's collider and sold-out mark on the shelves in
 * place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExchangeScroll : ScrollControllerBase
{
    [SerializeField]
    private GameObject m_badgePrefab;

    /// <summary>
    /// Borders that groups can use, looked up by asset name in GetBorder; a group naming a border
    /// not in this array keeps its shelf border as it is.
    /// </summary>
    [SerializeField]
    private exGUIBorder[] m_borderList;


    #region Field

    // ------------------------------------------
    // Exchange data.

    private ExchangeDataModel m_data;

    // ------------------------------------------
    // Button Event.

    private Action<CommonIcon> m_onTapped;

    // ------------------------------------------
    // The number of shelf that can be generated with the scroll.

    private int m_totalShelfCount;

    // ------------------------------------------
    // The first shelf number of each group.

    private List<int> m_shelfTopNo = new List<int>();

    #endregion


    #region Interface

    /// <summary>
    /// Must run before any shelf is built, because IsCreateShelf and OnShelfCreated read m_data,
    /// m_totalShelfCount and m_shelfTopNo; calling it again clears both counters before recounting.
    /// </summary>
    public void SetData(ExchangeDataModel _data, Action<CommonIcon> _onTapped)
    {
        m_data = _data;
        m_onTapped = _onTapped;

        m_totalShelfCount = 0;
        m_shelfTopNo.Clear();

        for (int i = 0; i < m_data.groupList.Count; i++)
        {
            // Records the index of each group's first shelf; OnShelfCreated matches against it to
            // decide which shelves get a badge. Example: groups with 2 and 3 lines give tops {0,2}
            // and a total of 5. Lines without objects are not counted, and a group with no shelf
            // records -1.
            int lineCount = 0;
            foreach (var line in m_data.groupList[i].lineList)
            {
                if (line.objList != null && line.objList.Count > 0)
                    lineCount++;
            }
            m_shelfTopNo.Add(lineCount > 0 ? m_totalShelfCount : -1);
            m_totalShelfCount += lineCount;
        }
    }

    /// <summary>
    /// Visits every icon on the current shelves with this ID: a limited exchange gets its collider
    /// off and its price marked sold out, an unlimited one the reverse. An unknown ID changes
    /// nothing.
    /// </summary>
    public void UpdateData(int _exchangeID)
    {
        var exchangeData = GetExchangeData(_exchangeID);
        if (exchangeData == null)
            return;
        foreach(var shelf in GetShelfList())
        {
            foreach(var icon in shelf.GetIconList())
            {
                if (icon.GetID() == _exchangeID)
                {
                    icon.EnableCollider(!exchangeData.isLimit);

                    CommonPrice price = icon.GetComponent<CommonPrice>();
                    if (price != null)
                        price.SetSoldout(exchangeData.isLimit);
                }
            }
        }
    }

    /// <summary>
    /// 変更した交換所の対象を取得します
    /// 設計ミスとかしない限りあると思われます。
    /// </summary>
    private ExchangeObject GetExchangeData(int _exchangeID)
    {
        // Returns the first object whose id matches, searching groups, lines and objects in order,
        // or null when none does.
        foreach (var group in m_data.groupList)
        {
            foreach (var line in group.lineList)
            {
                foreach (var obj in line.objList)
                {
                    if (obj.id == _exchangeID)
                        return obj;
                }
            }
        }
        return null;
    }

    #endregion


    #region Receiver

    protected override bool IsCreateShelf(int no)
    {
        // Valid shelf numbers run from 0 to m_totalShelfCount-1. The total counts only the lines
        // that GetLineData numbers.
        if (no < 0 || no > m_totalShelfCount - 1)
        {
            return false;
        }

        return true;
    }

    protected override void OnShelfDeactivate(GameObject obj)
    {
        var shelf = obj.GetComponent<CommonBadgeShelf>();

        shelf.Reset();
    }

    /// <summary>
    /// Builds one ItemData per object on the line, using the layout's showID as the icon and the
    /// first source item's ID and count as the price; further source items are not shown.
    /// </summary>
    protected override void OnShelfCreated(GameObject obj, int no)
    {
        ExchangeLine currentLine = GetLineData(no);
        ExchangeGroup currentGroup = GetGroupData(no);
        if (currentLine == null || currentGroup == null)
        {
            Debug.Log("Group Data or Line Data is not Found.");
            return;
        }
        List<CommonShelf.ItemData> items = new List<CommonShelf.ItemData>();

        for (int i = 0; i < currentLine.objList.Count; i++)
        {
            CommonShelf.ItemData data = new CommonShelf.ItemData();
            var itemParam = GameController.GetItemParam(currentLine.objList[i].layout.showID);

            data.id = currentLine.objList[i].id;
            data.itemIcon = currentLine.objList[i].layout.showID;
            data.priceIcon = currentLine.objList[i].itemList.sourceItems[0].itemID;
            data.price = currentLine.objList[i].itemList.sourceItems[0].count;
            // Fishing bait gets a fixed 125x125 icon; other items scale their parameters by 100,
            // so scales of 1.2 and 0.8 give 120x80.
            if (itemParam.ShopType == ShopType.FISHINGBAIT)
            {
                data.iconScale = new Vector2(125, 125);
            }
            else
            {
                data.iconScale = new Vector2(itemParam.IconScaleX, itemParam.IconScaleY) * 100;
            }
            data.isSoldOut = currentLine.objList[i].isLimit;
            items.Add(data);
        }
        CommonShelf.Layout layout = (CommonShelf.Layout)currentLine.layout.layoutType;

        // Puts every shelf at x = -100 while keeping the y and z the scroll assigned.
        obj.transform.localPosition = new Vector3(-100, obj.transform.localPosition.y, obj.transform.localPosition.z);

        var shelf = obj.GetComponent<CommonBadgeShelf>();

        shelf.Initialize(no, items, layout, m_onTapped);

        // The border is swapped only when the shelf has one and the group's shelfName is found in
        // m_borderList; the group colour is applied and committed with it.
        exSpriteBorder shelfBorder = shelf.GetShelfBorder();
        if (shelfBorder != null)
        {
            exGUIBorder border = GetBorder(currentGroup.layout.shelfName);
            if (border != null)
            {
                shelfBorder.SetBorder(border, shelfBorder.atlas);
                shelfBorder.color = currentGroup.layout.color;
                shelfBorder.Commit();
            }
        }

        // Only a group's first shelf matches an entry here, and that entry's index is the group
        // index, so the badge data comes from that group. Entries of -1 never match a valid shelf
        // number.
        if (m_shelfTopNo.Contains(no))
        {
            for (int i = 0; i < m_shelfTopNo.Count; i++)
            {
                if (m_shelfTopNo[i] == no)
                {
                    ExchangeGroup.Layout badgeLayout = m_data.groupList[i].layout;

                    CommonBadge.InitData data = new CommonBadge.InitData();
                    data.bgName = badgeLayout.badgeName;
                    data.bgColor = badgeLayout.badgeColor;
                    data.iconName = badgeLayout.badgeIconName;
                    data.text = badgeLayout.badgeText;
                    data.textColor = badgeLayout.badgeTextColor;
                    data.labelText = badgeLayout.labelText;
                    data.labelTextColor = badgeLayout.labelTextColor;

                    shelf.SetBadge(data);
                    break;
                }
            }
        }
    }

    #endregion


    #region Common Methods

    /// <summary>
    /// Skips groups without lines and lines without objects, the same lines SetData counted, so
    /// shelf no is the no-th such line overall; with tops {0,2}, shelf 3 is the second group's
    /// second line. Returns null past the end.
    /// </summary>
    private ExchangeLine GetLineData(int no)
    {
        int count = 0;
        foreach (var group in m_data.groupList)
        {
            if (group.lineList == null || group.lineList.Count <= 0)
                continue;

            foreach (var line in group.lineList)
            {
                if (line.objList == null || line.objList.Count <= 0)
                    continue;

                if (count == no)
                    return line;

                count++;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks the same numbering as GetLineData but returns the owning group, so the two calls in
    /// OnShelfCreated refer to the same line.
    /// </summary>
    private ExchangeGroup GetGroupData(int no) {
        int count = 0;
        foreach (var group in m_data.groupList)
        {
            if (group.lineList == null || group.lineList.Count <= 0)
                continue;

            foreach (var line in group.lineList)
            {
                if (line.objList == null || line.objList.Count <= 0)
                    continue;

                if (count == no)
                    return group;

                count++;
            }
        }
        return null;
    }

    private exGUIBorder GetBorder(string name)
    {
        for (int i = 0; i < m_borderList.Length; i++)
        {
            if (m_borderList[i].name == name)
            {
                return m_borderList[i];
            }
        }

        return null;
    }
    #endregion
}
