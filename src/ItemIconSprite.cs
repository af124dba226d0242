/*
 * Shows an item's icon on an exSprite, plus a second overlay sprite for some items, and fits it
 * into an IconWidth × IconHeight box. Each setter picks the image by item, variant, plain colour
 * or sprite name. It then starts a dynamic-atlas load, hides the renderer and queues the sprite in
 * spriteLoad. Update shows each queued sprite once its load has been blitted. Scaling runs after
 * the image is chosen, and SetOption runs after scaling because the overlay copies the main
 * sprite's scale. Every public setter calls SetupSprite first so the sprite exists before it is
 * touched.
 */
using System;
using System.Collections.Generic;
using DynamicAtlas;
using UnityEngine;

public class ItemIconSprite : MonoBehaviour
{
	[SerializeField]
	private ItemList Type;

	public exSprite sprite;

	public exSprite option;

	[SerializeField]
	private float IconWidth = 100f;

	[SerializeField]
	private float IconHeight = 100f;

	[SerializeField]
	private bool m_autoNormalize = true;

	/// <summary>
	/// When true, Start leaves the icon unset so a caller can choose it.
	/// </summary>
	public bool changeFlag;

	public bool ClamSizeIgnore;

	/// <summary>
	/// Cached enabled state, so SetupSprite can apply it to a sprite that is found later.
	/// </summary>
	private bool visibility = true;

	/// <summary>
	/// Sprites whose renderer stays hidden until their load finishes; Update drains it. It can hold
	/// the main sprite and the overlay at once.
	/// </summary>
	private List<exSprite> spriteLoad = new List<exSprite>();

	public void SetupSprite()
	{
		// The component is looked up only once. Auto-load is turned off and async loading on,
		// because the setters start their loads explicitly.
		if (sprite == null)
		{
			sprite = GetComponent<exSprite>();
			sprite.enabled = visibility;
			sprite.dynamicAtlasAutoLoad = false;
			sprite.loadAsync = true;
		}
	}

	private void Start()
	{
		SetupSprite();
		if (!changeFlag)
		{
			// Applies the serialized Type with the stored box.
			SetSprite(Type, null);
		}
		// The flags are set again because a sprite assigned in the inspector skips SetupSprite's
		// branch, and option is not set up anywhere else.
		if (sprite != null)
		{
			sprite.dynamicAtlasAutoLoad = false;
			sprite.loadAsync = true;
		}
		if (option != null)
		{
			option.dynamicAtlasAutoLoad = false;
			option.loadAsync = true;
		}
	}

	private void Update()
	{
		// An index loop is used because entries are removed during the scan; i-- after each
		// RemoveAt keeps the next entry from being skipped. Null entries are skipped and stay in
		// the list.
		for (int i = 0; i < spriteLoad.Count; i++)
		{
			if (null == spriteLoad[i])
			{
				continue;
			}
			// Non-dynamic sprites have no blit to wait for and are shown at once.
			if (!spriteLoad[i].IsDynamic)
			{
				spriteLoad[i].GetComponent<Renderer>().enabled = true;
				spriteLoad.RemoveAt(i);
				i--;
			}
			else if (DynamicSpriteManager.NotifyBlitComplete(spriteLoad[i]))
			{
				spriteLoad[i].GetComponent<Renderer>().enabled = true;
				spriteLoad[i].UpdateDynamicAtlasMesh();
				// Must run before RemoveAt because it reads spriteLoad[i].
				SetNonScaleSprite(i);
				spriteLoad.RemoveAt(i);
				i--;
			}
		}
	}

	public void SetScaleNoNormalize()
	{
		// Example: a 100×100 box and a 200×50 sprite give scale (0.5, 2), which stretches the
		// icon.
		sprite.scale = new Vector2(IconWidth / (float)sprite.width, IconHeight / (float)sprite.height);
		// The clam item is drawn at 55% size unless ClamSizeIgnore is set.
		if (Type == ItemList.FISHFISHCLAM && !ClamSizeIgnore)
		{
			sprite.scale *= 0.55f;
		}
	}

	private void _SetSpriteScale(Vector2? iconScale)
	{
		if (iconScale.HasValue)
		{
			IconWidth = iconScale.Value.x;
			IconHeight = iconScale.Value.y;
		}
		if (m_autoNormalize)
		{
			// The smaller ratio wins so the whole sprite fits: 200×50 in 100×100 gives min(0.5, 2)
			// = 0.5, so the sprite shows at 100×25.
			float fitScale = Mathf.Min(IconWidth / (float)sprite.width, IconHeight / (float)sprite.height);
			sprite.scale = new Vector2(fitScale, fitScale);
			if (Type == ItemList.FISHFISHCLAM && !ClamSizeIgnore)
			{
				sprite.scale *= 0.55f;
			}
		}
		else
		{
			SetScaleNoNormalize();
		}
	}

	private void _SetSpriteImage(ItemList type, bool readFlag = false)
	{
		// The normal path cancels only this sprite's pending load. The clear path empties the
		// whole pending queue, overlay included, resets the read name and loads at HIGH priority.
		if (!readFlag)
		{
			sprite.CancelLoad();
		}
		else
		{
			spriteLoad.Clear();
			sprite.ReadNameClear();
		}
		SpriteUtility.SetItemSprite(sprite, type);
		GameController.ColorVariationDeco(type, sprite);
		if (!readFlag)
		{
			sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
		}
		else
		{
			sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.HIGH);
		}
		// Stays hidden until Update sees the load finish.
		spriteLoad.Add(sprite);
		sprite.GetComponent<Renderer>().enabled = false;
	}

	private void _SetSpriteImage2(ItemList type)
	{
		sprite.CancelLoad();
		// Same flow as the normal path of _SetSpriteImage, with SetItemSprite2 choosing the image.
		SpriteUtility.SetItemSprite2(sprite, type);
		GameController.ColorVariationDeco(type, sprite);
		sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
		spriteLoad.Add(sprite);
		sprite.GetComponent<Renderer>().enabled = false;
	}

	private void _SetSpriteImageSimpleColor(ItemList type)
	{
		sprite.CancelLoad();
		// Same flow, with the SimpleColor material type.
		SpriteUtility.SetItemSprite(sprite, type, ItemMaterialType.SimpleColor);
		GameController.ColorVariationDeco(type, sprite);
		sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
		spriteLoad.Add(sprite);
		sprite.GetComponent<Renderer>().enabled = false;
	}

	private void _SetSpriteImageByName(string name)
	{
		sprite.CancelLoad();
		// Picks the image by name; no colour variation is applied.
		SpriteUtility.SetSpriteFromName(sprite, name);
		sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
		spriteLoad.Add(sprite);
		sprite.GetComponent<Renderer>().enabled = false;
	}

	public void SetScale(Vector2 scale)
	{
		// The overlay is rebuilt so that it copies the new main scale.
		_SetSpriteScale(scale);
		if (option != null)
		{
			SetOption(Type);
		}
	}

	public void SetSprite(ItemList type, Vector2? iconScale = null)
	{
		SetupSprite();
		// Type is set before scaling because the clam shrink reads it. NONE keeps the current
		// image but still rescales.
		Type = type;
		if (Type != ItemList.NONE)
		{
			_SetSpriteImage(type);
		}
		_SetSpriteScale(iconScale);
		if (option != null)
		{
			// Runs after scaling so the overlay copies the final sprite.scale.
			SetOption(type);
		}
	}

	public void SetSprite(ItemList type, bool clearFlag, Vector2? iconScale = null)
	{
		SetupSprite();
		Type = type;
		if (Type != ItemList.NONE)
		{
			// clearFlag selects the queue-clearing load at high priority.
			_SetSpriteImage(type, clearFlag);
		}
		_SetSpriteScale(iconScale);
		if (option != null)
		{
			SetOption(type);
		}
	}

	public void SetSprite2(ItemList type, Vector2? iconScale = null)
	{
		SetupSprite();
		Type = type;
		if (Type != ItemList.NONE)
		{
			_SetSpriteImage2(type);
		}
		_SetSpriteScale(iconScale);
		if (option != null)
		{
			SetOption(type);
		}
	}

	public void SetSpriteSimpleColor(ItemList type, Vector2? iconScale = null)
	{
		SetupSprite();
		Type = type;
		if (Type != ItemList.NONE)
		{
			_SetSpriteImageSimpleColor(type);
		}
		_SetSpriteScale(iconScale);
		if (option != null)
		{
			SetOption(type);
		}
	}

	public void SetImage(string name, Vector2? iconScale = null)
	{
		SetupSprite();
		// NONE turns off the clam shrink; the overlay is left as it is.
		Type = ItemList.NONE;
		_SetSpriteImageByName(name);
		_SetSpriteScale(iconScale);
	}

	public void SetImage2(string name, Vector2? iconScale = null)
	{
		SetupSprite();
		Type = ItemList.NONE;
		// Same steps as SetImage.
		_SetSpriteImageByName(name);
		_SetSpriteScale(iconScale);
	}

	public void SetOption(ItemList item)
	{
		switch (item)
		{
		// Pinwheels take pinwheel_00 from the overlay's own atlas and are placed with isFront
		// false (z 0.1).
		case ItemList.PINWHEELYELLOW:
		case ItemList.PINWHEELORANGE:
		case ItemList.PINWHEELRED:
		case ItemList.PINWHEELPINK:
		case ItemList.PINWHEELLIGHTPINK:
		case ItemList.PINWHEELPURPLE:
		case ItemList.PINWHEELBLUE:
		case ItemList.PINWHEELLIGHTBLUE:
		case ItemList.PINWHEELGREEN:
		case ItemList.PINWHEELWHITE:
			// Each shown overlay is queued hidden like the main sprite and takes the main sprite's
			// current scale.
			option.gameObject.SetActive(true);
			option.CancelLoad();
			option.SetSprite(option.atlas, option.atlas.GetIndexByName("pinwheel_00"));
			option.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
			spriteLoad.Add(option);
			option.GetComponent<Renderer>().enabled = false;
			option.scale = sprite.scale;
			SetOptionTransform(false);
			break;
		default:
		{
			exAtlas atlas;
			switch (item)
			{
			case ItemList.HINOKIBATH:
				option.gameObject.SetActive(true);
				// The hinoki bath uses the atlas of the exSprite on this GameObject, not the
				// overlay's atlas.
				atlas = base.gameObject.GetComponent<exSprite>().atlas;
				option.CancelLoad();
				option.SetSprite(atlas, atlas.GetIndexByName("hinokibath_front"));
				option.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
				spriteLoad.Add(option);
				option.GetComponent<Renderer>().enabled = false;
				option.scale = sprite.scale;
				SetOptionTransform();
				break;
			case ItemList.MUSHROOMHOUSE:
				// The three house items use the overlay's atlas and isFront true (z -0.1).
				option.gameObject.SetActive(true);
				option.CancelLoad();
				option.SetSprite(option.atlas, option.atlas.GetIndexByName("mushHouse_Close"));
				option.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
				spriteLoad.Add(option);
				option.GetComponent<Renderer>().enabled = false;
				option.scale = sprite.scale;
				SetOptionTransform();
				break;
			case ItemList.HALLOWEENHOUSE:
				option.gameObject.SetActive(true);
				option.CancelLoad();
				option.SetSprite(option.atlas, option.atlas.GetIndexByName("HALLOWEENHOUSE_Close"));
				option.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
				spriteLoad.Add(option);
				option.GetComponent<Renderer>().enabled = false;
				option.scale = sprite.scale;
				SetOptionTransform();
				break;
			case ItemList.BRICKHOUSE:
				option.gameObject.SetActive(true);
				option.CancelLoad();
				option.SetSprite(option.atlas, option.atlas.GetIndexByName("house_brick_close"));
				option.LoadDynamicSprite(ResourceLoader.PRIORITY.DEFAULT);
				spriteLoad.Add(option);
				option.GetComponent<Renderer>().enabled = false;
				option.scale = sprite.scale;
				SetOptionTransform();
				break;
			default:
				// Any other item hides the overlay.
				option.gameObject.SetActive(false);
				break;
			}
			break;
		}
		}
	}

	public void SetEnabled(bool enabled)
	{
		visibility = enabled;
		if (sprite != null)
		{
			sprite.enabled = visibility;
		}
	}

	public void SetColor(Color c)
	{
		if (sprite != null)
		{
			sprite.color = c;
		}
	}

	public void SetOffset(Vector2 offset)
	{
		if (sprite != null)
		{
			sprite.offset = offset;
		}
	}

	private void SetOptionTransform(bool isFront = true)
	{
		Vector3 localPosition = option.transform.localPosition;
		// Only z changes: -0.1 when isFront is true, 0.1 otherwise. x and y are kept.
		option.transform.localPosition = new Vector3(localPosition.x, localPosition.y, (!isFront) ? 0.1f : (-0.1f));
	}

	public void InitColor()
	{
		// Sets up the sprite here so the colour can be reset before any image is set.
		if (sprite == null)
		{
			SetupSprite();
		}
		if (sprite != null)
		{
			sprite.color = Color.white;
		}
	}

	private void SetNonScaleSprite(int idx)
	{
		// An out-of-range index is logged and ignored rather than thrown.
		if (idx < 0 || idx >= spriteLoad.Count)
		{
			Debug.LogError("out of range. idx=" + idx);
			return;
		}
		exSprite loadedSprite = spriteLoad[idx];
		// Uses the current Type, so the latest setter call decides the rule even for an older
		// load. Listed items drop the fitted scale for (1, 1).
		if (UIAdjustFunction.IsNonScaleItem(Type))
		{
			loadedSprite.scale = Vector2.one;
		}
	}
}
