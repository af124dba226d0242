/*
 * Displays shelf slots, each showing one item sprite with a count label. The owner fills slots
 * through Set (slots 0 to 2) or refreshes their counts through UpdateItemCount, and must call
 * UpdateInternal every frame because this component has no Update of its own. Awake forwards to
 * each slot so that it caches its renderer and parent before any Set call. A slot swaps its sprite
 * only when its item changes. Dynamic-atlas sprites stay hidden until the slot's per-frame Update
 * sees the load complete. Count text and colour are cached so unchanged values cause no writes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShutterShelf : MonoBehaviour
{
	[System.Serializable]
	public class Item
	{
		public exSprite sprite;
		public TextMeshHelper counter;
		[System.NonSerialized]
		public GameObject parent;

		private MeshRenderer _renderer;
		/// <summary>
		/// Starts false, so a first count that is not red leaves the label at its existing colour.
		/// </summary>
		private bool _isRedCache;
		[System.NonSerialized]
		public ItemList item = (ItemList)int.MinValue;
		/// <summary>
		/// Starts at a value no count should reach, so the first Set always formats the label.
		/// </summary>
		private int _counterCache = int.MinValue;
		private string _count_text_cache = "-";

		public void Awake()
		{
			_renderer = sprite.GetComponent<MeshRenderer>();
			sprite.loadAsync = true;
			sprite.dynamicAtlasAutoLoad = false;
			// GetItemInfo matches against this object, and Set activates or deactivates it to show
			// or hide the whole slot.
			parent = _renderer.transform.parent.gameObject;

			// 初期状態では表示しない.
			_renderer.enabled = false;
			// ロードは行わない.
			sprite.CancelLoad();
		}
		public void Update()
		{
			var r = _renderer;
			var s = sprite;
			// Only NONE is skipped; a slot still holding the initial value runs the load check
			// below.
			if (item == ItemList.NONE) return;

			// ロード完了していたらBlitComplete通知をして描画してます.
			if (s.IsLoadComplete() && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(s))
			{	// 通知を叩いて成功したら.
				// The sprite is shown only after the load has completed and the blit notification
				// has succeeded; otherwise the branch below hides it again on every frame.
				if (!r.enabled) r.enabled = true;

				// ロードを行わず更新して呼びます.
				s.UpdateDynamicAtlasMesh();
			}
			else
			{
				if (r.enabled) r.enabled = false;
			}
		}

		public void Set(ItemList item, int count, int needCount)
		{
			// The sprite is reloaded only on an item change, while the count and colour below are
			// checked on every call.
			if (item != this.item)
			{
				this.item = item;
				if (item != ItemList.NONE)
				{
					var s = sprite;
					// A previous NONE may have deactivated the slot.
					if (!parent.activeSelf) parent.SetActive(true);

					// キャンセル.
					s.CancelLoad();
					// スプライトをセットする.
					SpriteUtility.SetItemSprite3(s, item, ItemMaterialType.Default);
					// スプライトのスケールを調整する.
					_SetSpriteScaleAndOffset(item);

					// A dynamic-atlas sprite stays hidden until Update confirms the load; any
					// other sprite is shown at once.
					if (s.atlas != null && s.atlas.dynamic)
					{ // かつダイナミックアトラスならば.
						// 一時的に停止させます.
						_renderer.enabled = false;
						// ロードを通知します.
						s.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL);
					}
					else _renderer.enabled = true;
				}
				else parent.SetActive(false);
			}

			// The caches belong to the slot, not the item, so a new item with the same count keeps
			// the current label text.
			if (item == ItemList.NONE) return;

			// For example, count 3 with need 5 is red, count 0 with need 0 is red, and count 5
			// with need 5 is black.
			bool is_red = count < needCount || count <= 0;
			if (is_red != _isRedCache)
			{
				counter.Color = is_red ? Color.red : Color.black;
				_isRedCache = is_red;
			}
			if (count != _counterCache)
			{
				_counterCache = count;

				string s = UIController.GetItemCountText(count);
				// Two different counts can format to the same string, and then the label is not
				// rewritten.
				if (_count_text_cache != s)
				{
					counter.text = s;
					_count_text_cache = s;
				}
			}
		}

		private void _SetSpriteScaleAndOffset(ItemList item)
		{
			var param = GameController.GetItemParam(item);

			var s = sprite;
			// With no param the scale keeps the previous item's value, but the anchor still falls
			// through to the bottom-centre branch below.
			if (param != null)
			{
				switch (param.ObjectName)
				{
				case ItemList.FLORISTPOINSETTIARED:
				case ItemList.FLORISTPOINSETTIAPINK:
				case ItemList.FLORISTPOINSETTIAWHITE:
				case ItemList.FLORISTCATTLEYAWHITE:
				case ItemList.FLORISTCATTLEYAYELLOW:
				case ItemList.FLORISTCATTLEYAORANGE:
				case ItemList.FLORISTCATTLEYAPINK:
				case ItemList.FLORISTCATTLEYAPURPLE:
				case ItemList.FLORISTCOSMOSPINK:
				case ItemList.FLORISTCOSMOSWHITE:
				case ItemList.FLORISTCOSMOSRED:
				case ItemList.FLORISTCOSMOSYELLOW:
				case ItemList.FLORISTCHRISTMASROSEWHITE:
				case ItemList.FLORISTCHRISTMASROSEYELLOW:
				case ItemList.FLORISTCHRISTMASROSEPINK:
				case ItemList.FLORISTCHRISTMASROSERED:
				case ItemList.FLORISTCAMELLIAPINK:
				case ItemList.FLORISTCAMELLIAWHITE:
				case ItemList.FLORISTCAMELLIARED:
				case ItemList.FLORISTDAISYWHITE:
				case ItemList.FLORISTDAISYRED:
				case ItemList.FLORISTDAISYPURPLE:
				case ItemList.FLORISTDAISYBLUE:
				case ItemList.FLORISTTHISTLEPINK:
				case ItemList.FLORISTTHISTLEWHITE:
				case ItemList.FLORISTTHISTLEPURPLE:
				case ItemList.FLORISTCYCLAMENPINK:
				case ItemList.FLORISTCYCLAMENWHITE:
				case ItemList.FLORISTCYCLAMENRED:
				case ItemList.FLORISTCYCLAMENPURPLE:
				case ItemList.FLORISTMUMWHITE:
				case ItemList.FLORISTMUMYELLOW:
				case ItemList.FLORISTMUMORANGE:
				case ItemList.FLORISTMUMPINK:
				case ItemList.FLORISTMUMPURPLE:
				case ItemList.FLORISTSEEDAUTUMNNORMAL:
				case ItemList.FLORISTSEEDAUTUMNGOOD:
				case ItemList.FLORISTSEEDAUTUMNBEST:
					s.scale = new Vector2(1.0f, 1.0f);
					break;
				case ItemList.FLORISTROSEBLUE:
				case ItemList.FLORISTROSERED:
				case ItemList.FLORISTROSEYELLOW:
				case ItemList.FLORISTROSEWHITE:
				case ItemList.FLORISTROSEPINK:
				case ItemList.FLORISTTULIPRED:
				case ItemList.FLORISTTULIPPINK:
				case ItemList.FLORISTTULIPYELLOW:
				case ItemList.FLORISTTULIPORANGE:
				case ItemList.FLORISTTULIPWHITE:
				case ItemList.FLORISTTULIPPURPLE:
				case ItemList.FLORISTPANSYORANGE:
				case ItemList.FLORISTPANSYRED:
				case ItemList.FLORISTPANSYPURPLE:
				case ItemList.FLORISTPANSYYELLOW:
				case ItemList.FLORISTPANSYWHITE:
				case ItemList.FLORISTVIOLETPURPLE:
				case ItemList.FLORISTVIOLETWHITE:
				case ItemList.FLORISTVIOLETYELLOW:
				case ItemList.FLORISTVIOLETBLUE:
				case ItemList.FLORISTSWEETPEARED:
				case ItemList.FLORISTSWEETPEAWHITE:
				case ItemList.FLORISTSWEETPEAPINK:
				case ItemList.FLORISTSWEETPEAPURPLE:
				case ItemList.FLORISTNARCISSUSWHITE:
				case ItemList.FLORISTNARCISSUSYELLOW:
				case ItemList.FLORISTSEEDSPRINGNORMAL:
				case ItemList.FLORISTSEEDSPRINGGOOD:
				case ItemList.FLORISTSEEDSPRINGBEST:
				case ItemList.FLORISTSUNFLOWERRED:
				case ItemList.FLORISTSUNFLOWERYELLOW:
				case ItemList.FLORISTCARNATIONRED:
				case ItemList.FLORISTCARNATIONWHITE:
				case ItemList.FLORISTCARNATIONYELLOW:
				case ItemList.FLORISTHYDRANGEAWHITE:
				case ItemList.FLORISTHYDRANGEAPINK:
				case ItemList.FLORISTHYDRANGEABLUE:
				case ItemList.FLORISTHYDRANGEAPURPLE:
				case ItemList.FLORISTLILYWHITE:
				case ItemList.FLORISTLILYYELLOW:
				case ItemList.FLORISTLILYPINK:
				case ItemList.FLORISTLILYORANGE:
				case ItemList.FLORISTHIBISCUSORANGE:
				case ItemList.FLORISTHIBISCUSRED:
				case ItemList.FLORISTHIBISCUSPINK:
				case ItemList.FLORISTHIBISCUSYELLOW:
				case ItemList.FLORISTHIBISCUSWHITE:
				case ItemList.FLORISTMORNINGGLORYPURPLE:
				case ItemList.FLORISTMORNINGGLORYWHITE:
				case ItemList.FLORISTMORNINGGLORYLIGHTBLUE:
				case ItemList.FLORISTMORNINGGLORYBLUE:
				case ItemList.FLORISTMORNINGGLORYREDPURPLE:
				case ItemList.FLORISTMARUGOLDWHITE:
				case ItemList.FLORISTMARUGOLDYELLOW:
				case ItemList.FLORISTMARUGOLDORANGE:
				case ItemList.FLORISTSEEDSUMMERNORMAL:
				case ItemList.FLORISTSEEDSUMMERGOOD:
				case ItemList.FLORISTSEEDSUMMERBEST:
					s.scale = new Vector2(1.0f, 1.0f);
					break;
				case ItemList.FLORISTCORONAL:
				case ItemList.FLORISTBOUQUET:
				case ItemList.FLORISTFLOWERPICNICHAMPER:
				case ItemList.FLORISTROSEBOUQUET:
				case ItemList.FLORISTRAY:
				case ItemList.FLORISTSUMMERBOUQUET:
				case ItemList.FLORISTWOODENBOX:
				case ItemList.FLORISTSUNFLOWERBOUQUET:
				case ItemList.FLORISTWINTERBOUQUET:
				case ItemList.FLORISTWREATH:
				case ItemList.FLORISTBLESSINGFLOWER:
				case ItemList.FLORISTDRIEDFLOWER:
				case ItemList.FLORISTARRANGEMENT:
				case ItemList.FLORISTAUTUMNBOUQUET:
					s.scale = new Vector2(2.0f, 2.0f);
					break;
				case ItemList.FACILITYBLUEPRINT1:
				case ItemList.FACILITYBLUEPRINT2:
				case ItemList.FACILITYBLUEPRINT3:
					s.scale = new Vector2(1.65f, 1.65f);
					break;
				case ItemList.ALMOND:
					s.scale = new Vector2(1.2f, 1.2f);
					break;
				// Items not listed by name are scaled by shop type, and fish use their own
				// per-fish size.
				default:
					switch (param.ShopType)
					{
					case ShopType.NONE:
					case ShopType.TOOL:
						s.scale = new Vector2(1.2f, 1.2f);
						break;
					case ShopType.FISH:
						s.scale = FishDictionaryDialog.GetFishSize(param.ObjectName);
						break;
					default:
						s.scale = new Vector2(1.8f, 1.8f);
						break;
					}
					break;
				}
			}
			// Fish are centred on their anchor and raised; the clam sits lower, at -107 instead of
			// -70, and every other item is bottom-anchored at -135.
			if (param != null && param.ShopType == ShopType.FISH)
			{
				s.anchor = exPlane.Anchor.MID_CENTER;
				if (item != ItemList.FISHFISHCLAM)
				{
					s.transform.localPosition = new Vector3(0f, -70f, -1f);
				}
				else
				{
					s.transform.localPosition = new Vector3(0f, -107f, -1f);
				}
			}
			else
			{
				s.anchor = exPlane.Anchor.BOT_CENTER;
				s.transform.localPosition = new Vector3(0f, -135f, -1f);
			}
		}

	}

	public ShutterNormalManager parent;
	[SerializeField]
	private Item[] m_items;

	/// <summary>
	/// Needs at least three entries in m_items, or indexing throws.
	/// </summary>
	public void Set(ShutterNormalManager.ShelfInfo info)
	{
		SetItem(0, info.item0);
		SetItem(1, info.item1);
		SetItem(2, info.item2);
	}

	/// <summary>
	/// Linear search by the slot's parent object; returns null when none matches. This only works
	/// after Awake has filled parent.
	/// </summary>
	public Item GetItemInfo(GameObject obj)
	{
		foreach (var it in m_items)
		{
			if (it.parent == obj) return it;
		}
		return null;
	}

	/// <summary>
	/// Skips NONE slots and types missing from the dictionary. Because the item is unchanged, Set
	/// only refreshes the count and colour without reloading the sprite.
	/// </summary>
	public void UpdateItemCount(Dictionary<ItemList, ShutterNormalManager.ItemInfo> itemInfos)
	{
		for (int i = 0; i < m_items.Length; ++i)
		{
			ItemList type = m_items[i].item;
			if (type == ItemList.NONE) continue;
			ShutterNormalManager.ItemInfo info;
			if (!itemInfos.TryGetValue(type, out info)) continue;

			SetItem(i, info.ToShelfItem());
		}

	}

	/// <summary>
	/// Has no bounds check; the index must be within m_items.
	/// </summary>
	private void SetItem(int index, ShutterNormalManager.ShelfItem item)
	{

		m_items[index].Set(
			item.item,
			item.count,
			item.needCount
			);
	}

	/// <summary>
	/// Must run before any Set call, since Item.Set uses the renderer and parent cached here.
	/// </summary>
	private void Awake()
	{
		foreach (var it in m_items)
		{
			it.Awake();
		}
	}

	/// <summary>
	/// The owning manager calls this each frame so each slot can poll its dynamic-atlas load.
	/// </summary>
	public void UpdateInternal()
	{
		foreach (var it in m_items)
		{
			it.Update();
		}
	}

}
