/*
 * Shows an item's sprite on a set of sprites and, on request, waits 0.6 s, hands the seed's item
 * to the flower seed animation manager, then destroys itself. Awake stores the latest instance in
 * sInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplorerTimber : MonoBehaviour
{
    public static ExplorerTimber sInstance;

    [SerializeField]
    List<exSprite> m_Sprites;

    public FlowerSeedAnimationManager m_AnimeManager;

    bool isTouched;
    int m_Count;
    ItemList m_Item = ItemList.NONE;

    void Awake()
    {
        sInstance = this;
    }

    public void SetItem(ItemList item, int count)
    {
        m_Item = item;
        m_Count = count;

        foreach (var sp in m_Sprites)
        {
            // The ObjectId is padded to four digits, for example 12 becomes "0012". Both
            // "Item0012_single" and "item0012_single" are then applied in that order to every
            // sprite.
            var id = GameController.GetItemParam(item).ObjectId;
            var id2 = string.Format("{0:D4}", id);

            var tmpList = new List<string>();
            tmpList.Add("Item" + id2);
            tmpList.Add("item" + id2);

            foreach (var t in tmpList)
            {
                SpriteUtility.SetSpriteFromName(sp, t + "_single", ItemMaterialType.Default);
            }
        }
    }

    public void StartToShutterAnimation(Pair<ItemList, int> seed)
    {
        StartCoroutine(_DelaySetUICrops(seed, () =>
        {
            Destroy(this.gameObject);
        }));
    }

    private IEnumerator _DelaySetUICrops(Pair<ItemList, int> seed, System.Action onFinish)
    {
        yield return new WaitForSeconds(0.6f);
        m_AnimeManager.SetUICrops(seed.Key, true);
        // After SetUICrops, one frame passes before onFinish destroys this GameObject.
        yield return null;

        onFinish();
    }
}
