/*
 * Drives one rock on the map, which is a small obstacle, a big obstacle or a star meteor. For a
 * star, SetItem draws a weighted item when the rock is set up, DestroyReserve marks it broken, and
 * GetRockStarItem later grants an item, logs it, opens the item dialog and removes the rock.
 * SetDestroy marks the rock as being destroyed and disables its collider. DestroyStart then plays
 * effects and, for obstacles, frees their map cells. One second after a removal, a flag lets
 * Update fade the sprite out, re-enable touch and destroy the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RockManager : MonoBehaviour
{
    public int m_NecessaryPickAxCount = 1;
    public ObjectManager m_ObjectManager;
    public exSprite m_ThisSprite;
    /// <summary>
    /// Replaced by the weighted draw in ChooseItem, or by a random tile in GetRockStarItem.
    /// </summary>
    public ItemList m_RockStarItem = ItemList.YELLOWTILE;

    public GameObject m_Particle;
    public GameObject m_NetworkPresent;
    public GameObject m_LocalPresent;
    public ItemIconSprite m_LocalItem;

    public RockType m_RockType;
    public GameObject m_RockStarGetItem;

    RockState m_RockState;
    /// <summary>
    /// Set by DestroyFlagSet one second after removal starts; while true, Update fades the sprite
    /// out.
    /// </summary>
    bool m_DestroyFlag;

    public int m_RockStarId;
    public bool m_IsBroken = false;
    public bool m_IsNetworkPresent = false;
    public int m_RockStarItemCount;

    public GameObject m_GetUIItem;
    public GameObject m_GetUICoin;

    public ItemList m_PresentItem;
    public int m_PresentItemCount;

    private PresentItemType m_PresentType;

    private Dictionary<PresentItemType, float> m_PresentRate = new Dictionary<PresentItemType, float>
    {
        { PresentItemType.SPECIALPRESENT, 0 },
        { PresentItemType.PRODUCT, 0f },
        { PresentItemType.DECOPART, 1f },
    };

    void Update()
    {
        // Alpha moves 10% of the way to zero each frame (1, 0.9, 0.81, and so on), so from full
        // opacity it drops below 0.01 after about 44 frames, depending on frame rate.
        if (m_DestroyFlag)
        {
            m_ThisSprite.color = new Color(
                m_ThisSprite.color.r,
                m_ThisSprite.color.g,
                m_ThisSprite.color.b,
                Mathf.Lerp(m_ThisSprite.color.a, 0, 0.1f)
                );

            if (m_ThisSprite.color.a < 0.01f)
            {
                // Touch input is enabled again only once the faded rock is destroyed.
                TouchController.m_TouchableFlag = true;
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Restores the look of a star that is already broken: the broken sprite, plus either the
    /// network present or the local present with the drawn item's icon.
    /// </summary>
    public void SettingRockStar()
    {
        if (m_IsBroken)
        {
            SpriteUtility.SetSpriteFromName(m_ThisSprite, "field_starInseki01");
            m_NetworkPresent.SetActive(m_IsNetworkPresent);
            m_LocalPresent.SetActive( !m_IsNetworkPresent );

            if (!m_IsNetworkPresent)
            {
                m_LocalItem.GetComponent<exSprite>().color = Color.white;
                m_LocalItem.SetSprite(m_RockStarItem);
                m_LocalItem.SetEnabled(false);
            }
        }
    }

    public void SetItem(RockstarMasterModel result, int uniqueId)
    {
        m_RockStarId = uniqueId;

        ChooseItem(result.itemList);

        // The icon is only updated when the draw yielded an item.
        if (m_RockStarItem != ItemList.NONE)
        {
            m_LocalItem.GetComponent<exSprite>().color = Color.white;
            m_LocalItem.SetSprite(m_RockStarItem);
            m_LocalItem.SetEnabled(false);
        }
    }

    /// <summary>
    /// 隕石から出現するアイテムを抽選する
    /// </summary>
    /// <param name="itemList"></param>
    private void ChooseItem(List<RockstarItemModel> itemList)
    {
        // Makes a weighted draw. For example, with weights 3 and 1 the draw is 0 to 3; values 0 to
        // 2 pick the first entry, because the running total is 3, and 3 picks the second. If every
        // weight is zero, no running total exceeds the draw, so the item and count stay as they
        // were.
        int weightSum = 0;
        foreach(RockstarItemModel item in itemList)
        {
            weightSum += item.weight;
        }

        int weightRandom = UnityEngine.Random.Range(0, weightSum);

        int tmp = 0;
        foreach(RockstarItemModel rockstarItem in itemList)
        {
            tmp += rockstarItem.weight;

            if (weightRandom < tmp)
            {
                int itemId = rockstarItem.id;
                // Maps the master id to an item through the item table. If several rows share the
                // id, the last one wins; if none does, the item is unchanged but the count is
                // still taken.
                foreach (ItemList objectName in GameController.sInstance.m_ItemList.Param.Where(c => c.ObjectId == itemId).Select(c => c.ObjectName))
                {
                    Debug.Log(objectName);
                    m_RockStarItem = objectName;
                }
                m_RockStarItemCount = rockstarItem.count;
                break;
            }
        }
    }

    public void DestroyReserve()
    {
        if (m_RockType == RockType.STAR)
        {
            m_IsBroken = true;
            AchievementController.sInstance.CountUp("TOTAL_DESTORY_STAR_METEO", 1);
        }
        else
        {
            // Non-star rocks pass their cell and this manager to SetObjectType with the value
            // -1004.
            MapController.sInstance.SetObjectType(m_ObjectManager.m_Coord, 1, -1004, m_ObjectManager);
        }
    }

    public void DestroyStart()
    {
        StartCoroutine(CreateExpStar());
        ChangeDestroySprite();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RockRemove);

        // Only obstacle rocks remove themselves here; a star stays on the map until its item is
        // collected.
        switch (m_RockType)
        {
            case RockType.OBSTRACLE:
                RemoveRock();   
                break;

            case RockType.OBSTRACLE_BIG:
                RemoveBigRock();
                break;
        }
    }


    public void SetDestroy()
    {
        // Disabling the mesh collider keeps the rock from being hit again while it breaks.
        SetState(RockState.DESTROING);
        MeshCollider myMeshCollider = this.transform.GetComponent<MeshCollider>();
        if (myMeshCollider != null)
        {
            myMeshCollider.enabled = false;
        }
        if (m_RockType == RockType.STAR)
        {
            // Breaking a star records the current time with the game controller.
            GameController.SetStarRockTime(GameController.GetNowTime());
        }
    }

    void RemoveRock()
    {
        Vector2Int coord = m_ObjectManager.m_Coord;
        // The two removal methods differ only in the second argument, 1 here and 2 for the big
        // rock; both start the fade one second later.
        MapController.sInstance.SetObjectType(coord, 1, -1, m_ObjectManager);
        StartCoroutine(DestroyFlagSet());
    }

    void RemoveBigRock()
    {
        Vector2Int coord = m_ObjectManager.m_Coord;
        MapController.sInstance.SetObjectType(coord, 2, -1, m_ObjectManager);

        StartCoroutine(DestroyFlagSet());
    }

    void SetState(RockState state)
    {
        m_RockState = state;
    }

    public RockState GetState()
    {
        return m_RockState;
    }

    public void ChangeDestroySprite()
    {
        switch (m_RockType)
        {
            case RockType.OBSTRACLE:
            {
                SpriteUtility.SetSpriteFromName(m_ThisSprite, "bg_rock_break02");
                break;
            }
            case RockType.OBSTRACLE_BIG:
            {
                SpriteUtility.SetSpriteFromName(m_ThisSprite, "rockbig5_break");
                break;
            }
            case RockType.STAR:
            {
                SpriteUtility.SetSpriteFromName(m_ThisSprite, "field_starInseki01");
                m_NetworkPresent.SetActive(m_IsNetworkPresent);
                m_LocalPresent.SetActive( !m_IsNetworkPresent );
                break;
            }
        }
    }

    public void CreateParticle()
    {
        GameObject particleObject = Instantiate(m_Particle);
        particleObject.transform.parent = m_ThisSprite.transform;
        particleObject.transform.localPosition = new Vector3(0, 1, -1);
    }
    

    IEnumerator DestroyFlagSet()
    {
        // The wait leaves the break sprite visible before the fade begins.
        yield return new WaitForSeconds(1.0f);
        m_DestroyFlag = true;
    }
    IEnumerator CreateExpStar()
    {
        // Spawns five stars 0.1 seconds apart, about half a second in total; stars get the
        // star-meteor kind, obstacles the rock kind.
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForSeconds(0.1f);
            switch (m_RockType)
            {
                case RockType.OBSTRACLE:
                    GameController.CreateExpStar(gameObject, ItemList.ROCK);
                    break;
                case RockType.OBSTRACLE_BIG:
                    GameController.CreateExpStar(gameObject, ItemList.ROCK);
                    break;
                case RockType.STAR:
                    GameController.CreateExpStar(gameObject, ItemList.ROCKSTAR);
                    break;
            }
        }
    }

    public void GetRockStarItem()
    {
        // The item table is indexed by the item enum's value, so enum order must match the table
        // rows.
        ItemListParam itemList = GameController.sInstance.m_ItemList;
        //前設定アイテムが「存在しない」場合は、再度抽選を行う。
        if (m_RockStarItem == ItemList.NONE)
        {
            // Fallback draw: below 0.3 gives a yellow tile (30%), below 0.6 a gray tile (30%), and
            // otherwise a blue tile (40%), always with a count of 1.
            float getItemRandom = UnityEngine.Random.value;
            m_RockStarItem = getItemRandom < 0.3f ? ItemList.YELLOWTILE : getItemRandom < 0.6f ? ItemList.GRAYTILE : ItemList.BLUETILE;
            m_RockStarItemCount = 1;
            PlayerController.AddBoxItemList(m_RockStarItem, m_RockStarItemCount);
        }
        else if (
            m_RockStarItemCount != 0
            && (itemList.Param[(int)m_RockStarItem].ShopType == ShopType.DECORATION
            || itemList.Param[(int)m_RockStarItem].ShopType == ShopType.NONSEASON
            || itemList.Param[(int)m_RockStarItem].ShopType == ShopType.SEASON))
        {
            // The preset item is granted only with a nonzero count and a decoration, non-season or
            // season shop type; anything else falls back to a random tile.
            PlayerController.AddBoxItemList(m_RockStarItem, m_RockStarItemCount);
        }
        else
        {
            float getItemRandom = UnityEngine.Random.value;
            m_RockStarItem = getItemRandom < 0.3f ? ItemList.YELLOWTILE : getItemRandom < 0.6f ? ItemList.GRAYTILE : ItemList.BLUETILE;
            m_RockStarItemCount = 1;
            PlayerController.AddBoxItemList(m_RockStarItem, m_RockStarItemCount);
        }

        var itemParam = GameController.GetItemParam(m_RockStarItem);
        // Logs the granted item's object id and count to the server.
        WebRequest.sInstance.sendRockStarActionLog(itemParam.ObjectId,m_RockStarItemCount);

        // 先に設定しておいたアイテムをセットする
        GetRockStarSpecialItem(m_RockStarItem, 1);
    }

    public PresentItemType GetPresentType()
    {
        return m_PresentType;
    }

    /// <summary>
    /// Stores the item for the dialog, which receives this rock, then removes the rock as a
    /// one-cell removal so the fade follows one second later.
    /// </summary>
    public void GetRockStarSpecialItem(ItemList getItem, int getCount)
    {
        m_NetworkPresent.gameObject.SetActive(false);

        m_PresentItem = getItem;
        m_PresentItemCount = getCount;
 
        UIController.OpenRockStarItemDialog(this);
        RemoveRock();
        m_LocalPresent.gameObject.SetActive(false);
        m_NetworkPresent.gameObject.SetActive(false);
        
    }

    public bool IsObstracleBig()
    {
        return m_RockType == RockType.OBSTRACLE_BIG;
    }

    public enum RockType
    {
        OBSTRACLE,
        STAR,
        OBSTRACLE_BIG,
    }

    public enum RockState
    {
        NONE,
        DESTROING,
    }
}
