/*
 * Finds which atlas and index hold an item sprite and assigns that sprite to an exSprite, choosing
 * a material as it does so. Lookups go by sprite name or by ItemList, whose object id becomes a
 * name such as "Item0042". Hits are memoised in two static dictionaries, one keyed by name and one
 * by item, and misses are never stored. SetItemSprite hides each sprite from a dynamic atlas and
 * hands it to one shared coroutine, started on GameController's instance when first needed. That
 * coroutine polls the sprites every frame until load and blit are both complete. The
 * RendererEnabledIfLoadCompleted overloads and CommitDynamicSprite offer the same readiness check
 * to callers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DynamicAtlas;



public static class SpriteUtility
{
    /// <summary>
    /// アトラス内のスプライト情報
    /// </summary>
    public class SpriteInfo
    {
        /// <summary>
        /// アトラス
        /// </summary>
        public exAtlas atlas;

        /// <summary>
        /// インデックス
        /// </summary>
        public int index;
    }

    /// <summary>
    /// スプライト情報
    /// </summary>
    static Dictionary<ItemList, SpriteInfo> spriteInfoCache = new Dictionary<ItemList, SpriteInfo>();

    /// <summary>
    /// スプライト情報
    /// </summary>
    static Dictionary<string, SpriteInfo> spriteInfoCacheFromName = new Dictionary<string, SpriteInfo>();


    /// <summary>
    /// Atlas中から、スプライト名を検索します
    /// </summary>
    /// <param name="_sprite"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static SpriteInfo SearchAtlas(exSprite _sprite, string name)
    {
        SpriteInfo info = null;

        // Only names missing from the name cache are searched; a cache hit skips both searches and
        // returns the stored entry.
        if (!spriteInfoCacheFromName.TryGetValue(name, out info))
        {
            if (_sprite != null)
            {
                // The sprite's own atlas is tried first; a hit there returns at once and has
                // already been cached by SearchAtlasInfo.
                info = SearchAtlasInfo(_sprite.atlas, name);
                if (info != null)
                    return info;
            }

            // Otherwise every configured item atlas is scanned in list order and the first match
            // wins; if none match, info ends as null and nothing is cached, so the next call for
            // that name scans again.
            foreach (var atlas in GameController.sInstance.itemAtlasList)
            {
                if (atlas == null)
                {
                    // A null atlas entry is logged and skipped rather than ending the scan.
                    Debug.LogError("GameController.itemAtlasList has null!!");
                    continue;
                }

                info = SearchAtlasInfo(atlas, name);
                if (info != null)
                {
                    break;
                }
            }
        }

        return info;
    }

    /// <summary>
    /// アトラスの検索
    /// </summary>
    /// <param name="_atlas"></param>
    /// <param name="_name"></param>
    /// <returns></returns>
    public static SpriteInfo SearchAtlasInfo(exAtlas _atlas, string _name)
    {
        // A null atlas yields null without touching the cache.
        if (_atlas != null)
        {
            int index = _atlas.GetIndexByName(_name);
            // An index of -1 is treated as "name not in this atlas".
            if (index == -1)
                return null;

            SpriteInfo info = new SpriteInfo();
            info.atlas = _atlas;
            info.index = index;
            // Every hit is added to the name cache; Dictionary.Add throws if the name is already
            // present, so this should be reached only on a cache miss, as SearchAtlas ensures.
            spriteInfoCacheFromName.Add(_name, info);
            return info;
        }

        return null;
    }

	/// <summary>
	/// スプライト名からItemListを取得します
	/// </summary>
    /// <param name="name"></param>
	/// <returns></returns>
    public static ItemList GetItemFromSpriteName(string name)
    {
        // Null or empty names, names without "Item", non-numeric suffixes and unknown ids all map
        // to ItemList.NONE.
        if (string.IsNullOrEmpty(name))
        {
            return ItemList.NONE;
        }

        // Everything after the first "Item" is parsed as the numeric object id, e.g. "Item0042"
        // gives 42. A suffix that is not all digits gives NONE.
        int index = name.IndexOf("Item");
        // The search is case-sensitive, so "item0042" returns NONE here even though the item
        // sprite lookups also accept that lowercase spelling.
        if (index == -1)
        {
            return ItemList.NONE;
        }

        int itemId;
        if (!int.TryParse(name.Substring(index + 4), out itemId))
        {
            return ItemList.NONE;
        }

        ItemListParam.InnerClass param = GameController.GetItemParamByObjectId(itemId);
        // A null parameter means no item has the parsed object id.
        if (param == null)
        {
            return ItemList.NONE;
        }

	    return param.ObjectName;
    }

	/// <summary>
	/// アイテムなどのスプライトを設定する
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="name"></param>
    /// <param name="materialType"></param>
	public static void SetSpriteFromName(exSprite sprite, string name, ItemMaterialType materialType = ItemMaterialType.Default)
    {
        // Names found in an atlas are set by GUID after the material is chosen; a name found in no
        // atlas falls back to SetSpriteFromName2, which acts only when the sprite's current atlas
        // is dynamic.
        SpriteInfo info = SearchAtlas(sprite, name);
        if (info != null)
        {
            MeshRenderer renderer = sprite.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                Material simpleColorMaterial = null;
                // Only SimpleColor changes the choice: it looks for a material named after the
                // atlas plus "_SimpleColor", e.g. atlas "Items01" needs "Items01_SimpleColor";
                // every other type, or a missing material, gives the atlas material.
                switch (materialType)
                {
                    case (ItemMaterialType.SimpleColor):
                        {
                            simpleColorMaterial = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == info.atlas.name + "_SimpleColor");
                        }
                        break;
                }

                renderer.material = (simpleColorMaterial != null) ? simpleColorMaterial : info.atlas.material;
            }

            sprite.SetSprite(info.atlas, info.atlas.GetGUIDByName(name), false);
        }
        else
        {
            SetSpriteFromName2(sprite, name);
        }
    }


	/// <summary>
	/// アイテムなどのダイナミックスプライトを設定する
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="name"></param>
	public static void SetSpriteFromName2(exSprite sprite, string name)
	{
        // Null sprites, sprites without an atlas and sprites on a non-dynamic atlas are left
        // untouched.
        if(sprite == null || sprite.atlas == null || !sprite.atlas.dynamic) {
			return;
		}

		// The sprite is set by index in its current atlas; the mesh is rebuilt only when
		// NotifyBlitComplete returns true.
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(name), false);
        if(DynamicSpriteManager.NotifyBlitComplete(sprite, sprite.textureName)) {
            sprite.UpdateDynamicAtlasMesh();
        }
    }




    /// <summary>
    /// アイテムなどのスプライトを設定する
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="name"></param>
    public static void SetSpriteFromName3(exSprite sprite, string name, ItemMaterialType materialType = ItemMaterialType.Default)
    {
        // Unlike SetSpriteFromName there is no search, cache or material change; the name is
        // looked up only in the sprite's current atlas.
        sprite.SetSprite(sprite.atlas, sprite.atlas.GetGUIDByName(name), false);
    }


    /// <summary>
    /// アイテムなどのスプライトを設定する
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="item"></param>
    public static void SetItemSprite2(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
    {
        if (item == ItemList.NONE)
        {
            return;
        }

        // The object id is padded to four digits, e.g. 42 gives "Item0042"; longer ids are not
        // truncated, so 12345 gives "Item12345".
        int itemId = GameController.GetItemParam(item).ObjectId;

        string itemIdCache = string.Format("{0:D4}", itemId);
        // Only the sprite's current atlas is searched, "Item" before "item"; if neither name
        // exists the sprite is left unchanged, and nothing is cached.
        int index = sprite.atlas.GetIndexByName("Item" + itemIdCache);
        if (index != -1)
        {
            sprite.SetSprite(sprite.atlas, index, false);
        }
        else
        {
            index = sprite.atlas.GetIndexByName("item" + itemIdCache);
            if (index != -1)
            {
                sprite.SetSprite(sprite.atlas, index, false);
            }
        }
    }

    /// <summary>
    /// アイテム専用のスプライトを設定する
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="item"></param>
    /// <param name="materialType"></param>
    public static void SetItemSprite3(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
    {
        if (item == ItemList.NONE)
        {
            return;
        }

        // Unlike SetItemSprite, no pending load is cancelled and no dynamic handling is done; the
        // material is chosen as in SetSpriteFromName.
        SpriteInfo info = GetSpriteInfoWithCache(item);

        if (info != null)
        {
            sprite.SetSprite(info.atlas, info.index, false);


            MeshRenderer renderer = sprite.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                Material simpleColorMaterial = null;
                switch (materialType)
                {
                    case (ItemMaterialType.SimpleColor):
                        {
                            simpleColorMaterial = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == info.atlas.name + "_SimpleColor");
                        }
                        break;
                }

                renderer.material = (simpleColorMaterial != null) ? simpleColorMaterial : info.atlas.material;
            }
        }
    }

    /// <summary>
    /// アイテム専用のスプライトを設定する
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="item"></param>
    /// <param name="materialType"></param>
	public static void SetItemSprite(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
	{
        if (item == ItemList.NONE)
        {
            return;
        }

        SpriteInfo info = GetSpriteInfoWithCache(item);
        if (info != null)
        {
            // Any pending load on the sprite is cancelled before the new sprite is set.
            sprite.CancelLoad();
            sprite.SetSprite(info.atlas, info.index, false);

            MeshRenderer renderer = sprite.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                // SimpleColor is applied only to non-dynamic atlases and only when the material
                // exists; otherwise the renderer's material is not changed here, whereas
                // SetItemSprite3 would reset it to the atlas material.
                switch (materialType)
                {
                    case (ItemMaterialType.SimpleColor):
                        {
                            if (!info.atlas.dynamic)
                            {
                                Material simpleColorMaterial = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == info.atlas.name + "_SimpleColor");
                                if (simpleColorMaterial != null)
                                {
                                    renderer.material = simpleColorMaterial;
                                }
                            }
                        }
                        break;
                }
            }

            if (info.atlas.dynamic)
            {
                // One coroutine serves all dynamic sprites; its handle is kept in m_Routine so it
                // is started only once.
                if (m_Routine == null)
                {
                    m_Routine = GameController.sInstance.StartCoroutine(_Routine());
                }

                // The renderer stays hidden until the coroutine sees both the load and the blit
                // complete. The HashSet keeps a sprite from being queued twice.
                if (!m_RoutineSprite.Contains(sprite))
                {
                    m_RoutineSprite.Add(sprite);
                }
                renderer.enabled = false;
                sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.HIGH);
            }
        }
	}


    /// <summary>
    /// ダイナミックスプライト管理用のコルーチン関数
    /// </summary>
    /// <returns></returns>
    static private IEnumerator _Routine()
    {
        // The loop never exits, checking every registered sprite once per frame.
        while (true)
        {
            foreach (var sprite in m_RoutineSprite)
            {
                // Destroyed sprites compare equal to null under Unity's object equality and are
                // skipped.
                if (sprite == null || sprite.gameObject == null)
                {
                    continue;
                }

                // A sprite is shown only when its load is complete and NotifyBlitComplete returns
                // true; in every other case its renderer is forced off and it stays registered for
                // the next frame.
                if (sprite.IsLoadComplete())
                {
                    if (DynamicSpriteManager.NotifyBlitComplete(sprite))
                    {
                        sprite.GetComponent<MeshRenderer>().enabled = true;
                        // Finished sprites go into a second set and are removed after the loop,
                        // because removing from a HashSet while enumerating it throws.
                        m_RoutineSpriteDust.Add(sprite);
                    }
                    else
                    {
                        sprite.GetComponent<MeshRenderer>().enabled = false;
                    }
                }
                else
                {
                    sprite.GetComponent<MeshRenderer>().enabled = false;
                }
            }

            foreach (var sprite in m_RoutineSpriteDust)
            {
                m_RoutineSprite.Remove(sprite);
            }
            m_RoutineSpriteDust.Clear();

            yield return null;
        }
    }


    /// <summary>
    /// アトラス内のスプライト情報を取得する
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static SpriteInfo GetSpriteInfoWithCache(ItemList item)
    {
        SpriteInfo info = null;
        // Only non-null results are stored, so an item with no sprite is searched again on every
        // call.
        if (spriteInfoCache.TryGetValue(item, out info))
        {
            return info;
        }

        info = GetSpriteInfo(item);
        if (info != null)
        {
            spriteInfoCache.Add(item, info);
        }

        return info;
    }

    /// <summary>
    /// キャッシュしてない
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    static private SpriteInfo GetSpriteInfo(ItemList item)
    {
        int itemId = GameController.GetItemParam(item).ObjectId;

        string[] itemStr = new string[] {
            "Item"+ string.Format("{0:D4}", itemId),
            "item"+ string.Format("{0:D4}", itemId),
        };
        // Each prefix is tried across all atlases before the next, so "Item0042" in the last atlas
        // wins over "item0042" in the first.
        foreach(var name in itemStr)
        {
            foreach (var tmpatlas in GameController.sInstance.itemAtlasList)
            {
                if (tmpatlas == null)
                {
                    continue;
                }

                int index = tmpatlas.GetIndexByName(name);
                if (index == -1)
                {
                    continue;
                }

                // The entry is returned uncached; GetSpriteInfoWithCache does the caching.
                SpriteInfo info = new SpriteInfo();
                info.atlas = tmpatlas;
                info.index = index;

                return info;
            }
        }

        return null;
    }


    /// <summary>
    /// ダイナミックなアイテム用のスプライトを設定する
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="item"></param>
    /// <param name="priority"></param>
    public static void SetItemDynamicSprite(exSprite sprite, ItemList item, ResourceLoader.PRIORITY priority = ResourceLoader.PRIORITY.LOW)
    {
        // Delegates to SetItemSprite with the default material type.
        SetItemSprite(sprite, item);
    }


    public static void RendererEnabledIfLoadCompleted(IList<exSprite> sprites)
    {
        for (int i = 0; i < sprites.Count; ++i)
        {
            var sprite = sprites[i];
            if (RendererEnabledIfLoadCompleted(sprite))
            {
                sprites.RemoveAt(i);
                // Stepping i back makes the loop check the element that slid into the removed
                // slot; e.g. for [a, b, c], if a is shown, i goes to -1 then 0, which now holds b.
                --i;
            }
        }
    }


	public static bool RendererEnabledIfLoadCompleted(exSprite sprite)
	{
		GameObject gobj = sprite.gameObject;

		// Returns true and activates both GameObject and renderer once a static sprite has loaded,
		// or once a dynamic one has also been blitted, after rebuilding its mesh; otherwise the
		// renderer is disabled, the GameObject's active state is left alone, and false is
		// returned.
		if (sprite.IsLoadComplete())
		{
			if ( sprite.IsDynamic )
			{
				if ( DynamicSpriteManager.NotifyBlitComplete( sprite ) )
				{
					sprite.UpdateDynamicAtlasMesh();
					sprite.gameObject.SetActive( true );
					sprite.GetComponent<Renderer>().enabled = true;
					return true;
				}
				else
				{
					sprite.GetComponent<Renderer>().enabled = false;
				}
			}
			else
			{
				sprite.gameObject.SetActive( true );
				sprite.GetComponent<Renderer>().enabled = true;
				return true;

			}
		}
		else
		{
			sprite.GetComponent<Renderer>().enabled = false;
		}

		return false;
	}


    /// <summary>
    /// 描画が完了すると不具合が起きるためLoadDynamicSpriteが完了しています
    /// というコールバックの後に呼ぶ
    /// </summary>
    /// <param name="sprite"></param>
    public static void CommitDynamicSprite(exSprite sprite)
    {
        // A null sprite is ignored.
        if (sprite == null)
        {
            return;
        }

        // This only enables the renderer; a sprite that is not ready yet is left as it is, not
        // hidden, so the caller must check again later.
        if (sprite.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete(sprite))
        {
            sprite.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Sprites waiting for the coroutine, the ones it finished this frame, and the coroutine
    /// handle, shared by SetItemSprite and _Routine.
    /// </summary>
    private static HashSet<exSprite> m_RoutineSprite = new HashSet<exSprite>();
    private static HashSet<exSprite> m_RoutineSpriteDust = new HashSet<exSprite>();
    private static Coroutine m_Routine = null;
}
