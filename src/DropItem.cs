/*
 * Shows a dropped item's sprite and, once collected, waits a moment, credits the item to the
 * inventory, the storage box or both depending on its shop type, starts the flower-seed animation
 * toward the UI, and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DropItem : MonoBehaviour {
    public FlowerSeedAnimationManager m_animeManager;
    [UnityEngine.SerializeField]private List<ItemIconSprite> m_itemSprite;
    
    bool isTouched = false;
    ItemList m_itemID = ItemList.NONE;
    int m_count = 0;
    public void SetItem(ItemList item, int count){
        m_itemID = item;
        m_count = count;
        foreach(ItemIconSprite sprite in m_itemSprite){
            sprite.SetSprite(item);
        }
    }

    //セットしたアイテムの個数分、UIようの花(花の種の回転アニメーション)を生成
    public void StartToShutterAnimation(ItemList item, int cnt, ItemList showItem = ItemList.NONE, bool cropParent = true) {
        // The coroutine's finish callback destroys this object after the animation starts.
        StartCoroutine(_DelaySetUICrops(item, cnt, showItem, cropParent, () => {
            Destroy (gameObject);
        }));
        
    }

    IEnumerator _DelaySetUICrops(ItemList item, int cnt, ItemList showItem, bool cropParent, System.Action onFinish){
        yield return new WaitForSeconds (0.6f);
        ShopType type = GameController.GetItemParam(item).ShopType;

        //植える対象
        if(type != ShopType.DECORATION
            && type != ShopType.SEASON
            && type != ShopType.NONSEASON){
            PlayerController.AddItemCount (item, cnt);
        }

        //Boxに格納する対象
        if(type == ShopType.DECORATION ||
            type == ShopType.SEASON ||
            type == ShopType.NONSEASON ||
            type == ShopType.EVENTBREED ||
            type == ShopType.UPGRADEEVENT ||
            type == ShopType.BUILDING
            ){
            PlayerController.AddBoxItemList (item, cnt);
        }
        
        // When showItem is left as NONE, the credited item is shown; the following yield waits one
        // frame before the finish callback runs.
        m_animeManager.SetUICrops (showItem == ItemList.NONE ? item : showItem, cropParent);
        yield return null;
        if(onFinish != null){
            onFinish();
        }
    }
}
