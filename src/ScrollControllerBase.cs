/*
 * Recycles a fixed pool of shelf objects in a vertical scroll view. Initialize fills the pool with
 * SHELF_COUNT + 4 inactive shelves. UpdatePosY moves the content, puts shelves outside the visible
 * band back into the cache, then lets SetShelf activate cached shelves for new rows. Subclasses
 * decide which rows get a shelf and fill or clear each one through the abstract callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ScrollControllerBase : MonoBehaviour
{
    [SerializeField]
    protected UnityEngine.Object m_shelfPrefab;

    [SerializeField]
    protected Transform m_scrollTrans;

    [SerializeField]
    Transform m_rootShelfTrans;

    protected abstract bool IsCreateShelf(int no);

    protected abstract void OnShelfDeactivate(GameObject obj);
    protected abstract void OnShelfCreated(GameObject obj, int no);

    //表示範囲（以下）
    [SerializeField]
    float SCROLL_SCREEN_TOP = -200f;
    //表示範囲（以上）
    [SerializeField]
    float SCROLL_SCREEN_BOTTOM = 600f;
    //任意棚表示（仕様よくわからない）
    [SerializeField]
    int SHELF_UP_COUNT = 1;
    //棚の大きさ
    [SerializeField]
    protected float SHELF_HEIGHT = 200f;
    //一列の数
    [SerializeField]
    protected int SHELF_COUNT = 6;

    /// <summary>
    /// The row shown at the top of the view; -1 means nothing has been placed yet, which makes
    /// SetShelf fill a whole screen.
    /// </summary>
    int m_baseNo = -1;

    List<Transform> m_shelfList = new List<Transform>();
    /// <summary>
    /// Holds the inactive shelves that are ready for reuse; every entry is also in m_shelfList,
    /// which holds the whole pool.
    /// </summary>
    List<Transform> m_cacheShelfList = new List<Transform>();

    public virtual void Initialize()
    {
        m_baseNo = -1;
        if (m_shelfList.Count > 0)
        {
            Reset();
        }
        for (int i = 0; i < SHELF_COUNT + 4; i++)
        {
            var shelf = CreateShelf();
            m_shelfList.Add(shelf.transform);
            m_cacheShelfList.Add(shelf.transform);
        }

        UpdatePosY(m_scrollTrans.localPosition.y);
    }

    public virtual void Reset()
    {
        m_baseNo = -1;
        for (var i = 0; i < m_shelfList.Count; i++)
        {
            GameObject.Destroy(m_shelfList[i].gameObject);
        }
        m_shelfList.Clear();
        m_cacheShelfList.Clear();
    }

    private GameObject CreateShelf()
    {
        var shelfObj = (GameObject)GameObject.Instantiate(m_shelfPrefab);
        var shelfTrans = shelfObj.transform;
        shelfTrans.parent = m_rootShelfTrans;
        shelfTrans.localPosition = Vector3.zero;
        shelfTrans.localScale = Vector3.one;
        shelfObj.GetComponent<CommonShelf>().SetParent(this.gameObject);
        shelfObj.SetActive(false);
        return shelfObj;
    }

    /// <summary>
    /// Y値によるスクロール処理
    /// </summary>
    public void UpdatePosY(float y)
    {
        // The row comes from the scroll offset: with SHELF_HEIGHT 200, y 450 gives row 2. A y of
        // -150 truncates to row 0, while -250 gives row -1, which is skipped.
        var no = (int)(y / SHELF_HEIGHT);

        m_scrollTrans.transform.localPosition = new Vector3(m_scrollTrans.transform.localPosition.x, y, m_scrollTrans.transform.localPosition.z);

        //同じ値だったら処理をしない
        if (no == m_baseNo || no < 0)
        {
            return;
        }

        //非表示
        for (var i = 0; i < m_shelfList.Count; i++)
        {
            if (m_cacheShelfList.Contains(m_shelfList[i]))
            {
                continue;
            }
            var pos = m_shelfList[i].localPosition;
            // Shelves sit at negative y, so -pos.y is their depth in the content. A shelf stays
            // active while that depth lies between y + SCROLL_SCREEN_TOP and y +
            // SCROLL_SCREEN_BOTTOM, which is 200 to 1000 at y 400 with the defaults.
            if (-pos.y <= y + SCROLL_SCREEN_BOTTOM && -m_shelfList[i].localPosition.y >= y + SCROLL_SCREEN_TOP)
            {
                continue;
            }
            OnShelfDeactivate(m_shelfList[i].gameObject);

            m_cacheShelfList.Add(m_shelfList[i]);
            m_shelfList[i].gameObject.SetActive(false);
        }

        SetShelf(no);
        m_baseNo = no;
    }

    private void SetShelf(int nextNo)
    {
        var no_gap = nextNo - m_baseNo;
        if (no_gap == 0)
        {
            return;
        }

        Debug.Log("Next Shelf : " + m_baseNo + "->" + nextNo);

        if (m_baseNo < 0)
        {
            no_gap = SHELF_COUNT;
        }

        // Scrolling down adds rows past the last row shown, and scrolling up adds rows above it.
        // With SHELF_COUNT 6, moving from row 2 to row 3 tries row 8; with SHELF_UP_COUNT 1,
        // moving from row 3 to row 2 tries row 1.
        int draw_base_no = no_gap >= 0 ? m_baseNo + (SHELF_COUNT - 1) : m_baseNo - SHELF_UP_COUNT;
        if (m_baseNo < 0)
        {
            // On the first fill with SHELF_COUNT 6 and nextNo 0, draw_base_no is -1 and no_gap is
            // 7, so rows 6 down to 0 are tried; with nextNo 5 the rows tried are 10 down to 4.
            draw_base_no = Mathf.Max(-1, nextNo - 2);
            no_gap += 1;
        }

        while (no_gap != 0)
        {
            // When the pool runs out, the loop stops and the remaining rows in this gap are
            // skipped.
            if (m_cacheShelfList.Count <= 0)
            {
                Debug.LogError("Cached Shelf is Empty...");
                break;
            }
            if (IsCreateShelf(draw_base_no + no_gap))
            {
                Debug.Log("Create Shelf : " + (draw_base_no + no_gap));
                var shelf = m_cacheShelfList[0];
                shelf.gameObject.SetActive(true);
                // Rows stack downward, so row 3 sits at local y -600 with the default height.
                shelf.localPosition = new Vector3(0f, (draw_base_no + no_gap) * -SHELF_HEIGHT, -1f);
                OnShelfCreated(shelf.gameObject, draw_base_no + no_gap);
                m_cacheShelfList.Remove(shelf);
            }
            no_gap = no_gap >= 0 ? no_gap - 1 : no_gap + 1;
        }

    }

    /// <summary>
    /// Returns only the active shelves, meaning those not in the cache, in pool order.
    /// </summary>
    protected List<CommonShelf> GetShelfList()
    {
        var shelfList = new List<CommonShelf>();
        foreach (var shelfTrans in m_shelfList)
        {
            if (m_cacheShelfList.Contains(shelfTrans))
            {
                continue;
            }
            var shelf = shelfTrans.GetComponent<CommonShelf>();
            shelfList.Add(shelf);
        }

        return shelfList;
    }

}
