/*
 * Sets up the extra overlay sprites drawn on a shop item's icon, and supplies per-item icon scale
 * and position offsets. ItemIconOptionCheck maps an ItemList value to one or two OptionIcon
 * requests and passes them to SetIconOptions. SetIconOptions fills the caller's overlay slots in
 * order: it loads each sprite, copies tint and the main icon's scale, and stacks the overlays in
 * depth. A few cases then adjust slot 0 afterwards, so SetIconOptions has to run first or its
 * position and scale would overwrite theirs. GetItemIconScale and GetItemIconOffset are separate
 * lookups, and HasNotItem checks whether the player owns an item.
 */
using UnityEngine;

public static class ShopIconHelper
{
	/// <summary>
	/// One overlay request: a texture name, whether it sits in front of the icon (default true) and
	/// a tint (default white); each constructor overrides at most one of the two defaults.
	/// </summary>
	public class OptionIcon
	{
		public string textureName;
		public bool isFront = true;
		public Color color = Color.white;

		public OptionIcon(string textureName)
		{
			this.textureName = textureName;
		}

		public OptionIcon(string textureName, bool isFront)
		{
			this.textureName = textureName;
			this.isFront = isFront;
		}

		public OptionIcon(string textureName, Color color)
		{
			this.textureName = textureName;
			this.color = color;
		}
	}

	#region OPTION
	/// <summary>
	/// Slot i takes infos[i]; slots past infos.Length are deactivated, and infos entries past the
	/// number of slots are ignored, so a two-overlay item shows only one overlay if the caller
	/// passes one slot.
	/// </summary>
	public static void SetIconOptions(
		exSprite[] itemIconOptions,
		exSprite itemIcon,
		params OptionIcon[] infos)
	{
		int count = 0;
		foreach (exSprite iconOption in itemIconOptions)
		{
			if(count < infos.Length)
			{
				iconOption.gameObject.SetActive(true);
				// The slot may be reused from an earlier item, so any pending load is cancelled
				// before the new sprite name is assigned and a high-priority load is started.
				iconOption.CancelLoad();
				SpriteUtility.SetSpriteFromName(
					iconOption,
					infos[count].textureName,
					ItemMaterialType.Default);
				iconOption.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
				iconOption.color = infos[count].color;
				// Overlays copy the main icon's scale so they line up with it; cases that need
				// another scale overwrite slot 0 after this call.
				iconOption.scale = itemIcon.scale;

				// Depth example, with Vector3.back being (0,0,-1): a front overlay at count 2 gets
				// (0,0,-1) + (0,0,-0.2) = (0,0,-1.2), a back one (0,0,1.2); x and y are always
				// reset to zero.
				if (infos[count].isFront)
				{
					iconOption.transform.localPosition =
						Vector3.back + Vector3.back * (count * 0.1f);
				}
				else
				{
					iconOption.transform.localPosition =
						Vector3.forward + Vector3.forward * (count * 0.1f);
				}
			}
			else
			{
				iconOption.gameObject.SetActive(false);
			}
			// The counter also advances for hidden slots, which keeps slot index and infos index
			// equal.
			++count;
		}
	}

	/// <summary>
	/// Chooses overlays by item; super is read only for CANDLEGHOST, and any item not listed falls
	/// to the default branch, which hides every slot.
	/// </summary>
	public static void ItemIconOptionCheck(
		exSprite[] itemOptions,
		exSprite iconTexture,
		ItemList item,
		Object super)
	{
		switch(item)
		{
			#region TIRE
			case ItemList.TIRERED:
			case ItemList.TIREYELLOW:
			case ItemList.TIREPINK:
			case ItemList.TIREBLUE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("tire"));
				break;
			#endregion TIRE
			#region BALLOONARCH
			case ItemList.BALLOONARCH:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("BaloonArch_02"));
				break;
			#endregion BALLOONARCH

			#region STRAWHOUSE
			case ItemList.STRAWHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("StrawHouse_floor"));
				break;
			#endregion STRAWHOUSE
			#region WOODHOUSE
			case ItemList.WOODHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("WoodHouse_door_close"));
				break;
			#endregion WOODHOUSE
			#region BRICKHOUSE
			case ItemList.BRICKHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("house_brick_close"));
				break;
			#endregion BRICKHOUSE
			#region MUSHROOMHOUSE
			case ItemList.MUSHROOMHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("mushHouse_Close"));
				break;
			#endregion MUSHROOMHOUSE
			#region CANDLE
			case ItemList.CANDLEGHOST:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("campfire01"));
				// This replaces the depth SetIconOptions set with an explicit position: y 80
				// inside ShopAkindoDialog and 120 elsewhere, at z -0.01. itemOptions[0] is indexed
				// directly, so at least one slot is required.
				if(super is ShopAkindoDialog)
				{
					itemOptions[0].transform.localPosition =
						new Vector3(-12, 80, -0.01f);
				}
				else
				{
					itemOptions[0].transform.localPosition =
						new Vector3(-12, 120, -0.01f);
				}
				// Scale is reset to one here instead of following the main icon's scale.
				itemOptions[0].scale = Vector2.one;
				break;
			#endregion CANDLE

			#region PINWHEEL
			// Every pinwheel colour shares one overlay placed behind the icon (isFront false), so
			// it sits at positive z.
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
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("pinwheel_00", false));
				break;
			#endregion PINWHEEL

			#region PARKFENCE
			case ItemList.PARKFENCEPINK:
			case ItemList.PARKFENCERED:
			case ItemList.PARKFENCEPURPLE:
			case ItemList.PARKFENCEBLUE:
			case ItemList.PARKFENCEGREEN:
			case ItemList.PARKFENCEWHITE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("parkfence_04"));
				break;
			#endregion PARKFENCE
			#region HALLOWEENGAZEBO
			case ItemList.HALLOWEENGAZEBO:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("gazebo_halloween_02"));
				break;
			#endregion HALLOWEENGAZEBO

			#region HALLOWEENHOUSE
			// Two overlays: the door at z -1.0 and the window at z -1.1, so the window draws
			// nearer the front; a second slot is needed for it to appear.
			case ItemList.HALLOWEENHOUSE2:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("house_pumpkin_door_close"),
					new OptionIcon("house_pumpkin_window_on"));
				break;

			case ItemList.HALLOWEENHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("HALLOWEENHOUSE_Close"));
				break;
			#endregion HALLOWEENHOUSE
			#region EUROPEANHOUSE
			case ItemList.EUROPEANHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("european_house_door_close"));
				break;
			#endregion EUROPEANHOUSE
			#region CASTLE
			case ItemList.CASTLE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("castle_door_close"));
				break;
			#endregion CASTLE
			#region BALLTOSSGAME
			// The four ball toss colours take tints from BALLTOSSGAMECOLOR indices 0 to 3, so that
			// array needs at least four entries.
			case ItemList.BALLTOSSGAMEWHITE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon(
						"tamaire_front",
						GameController.sInstance.BALLTOSSGAMECOLOR[0]));
				break;

			case ItemList.BALLTOSSGAMERED:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon(
						"tamaire_front",
						GameController.sInstance.BALLTOSSGAMECOLOR[1]));
				break;

			case ItemList.BALLTOSSGAMEYELLOW:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon(
						"tamaire_front",
						GameController.sInstance.BALLTOSSGAMECOLOR[2]));
				break;

			case ItemList.BALLTOSSGAMEBLUE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon(
						"tamaire_front",
						GameController.sInstance.BALLTOSSGAMECOLOR[3]));
				break;
			#endregion BALLTOSSGAME
			#region MUSHROOMHOUSEAUTUMN
			case ItemList.MUSHROOMHOUSEAUTUMN:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("mushhouse_autumn_close"));
				break;
			#endregion MUSHROOMHOUSEAUTUMN
			#region REDLEAVESPOND
			case ItemList.REDLEAVESPOND:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("REDLEAVESPOND02"));
				// Shrinks only this overlay to 0.8 after SetIconOptions copied the icon scale;
				// needs at least one slot.
				itemOptions[0].scale =
					new Vector2(0.8f, 0.8f);
				break;
			#endregion REDLEAVESPOND
			#region GRAMOPHONE
			case ItemList.GRAMOPHONE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("gramophone_02"));
				break;
			#endregion GRAMOPHONE

            // ハロウィン馬車
            case ItemList.PUMPKINWAGON:
                SetIconOptions(
                    itemOptions,
                    iconTexture,
                    new OptionIcon("carriage_pumpkin1_doorClo"));
                break;

			#region STUFFEDNYANKO
			// The three colour variants share the front sprite and differ only in the second,
			// ribbon overlay.
			case ItemList.STUFFEDNYANKOPINK:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("drarivanDollFront"),
					new OptionIcon("drarivanDollRibbonPink"));
				break;

			case ItemList.STUFFEDNYANKOBLUE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("drarivanDollFront"),
					new OptionIcon("drarivanDollRibbonBlue"));
				break;

			case ItemList.STUFFEDNYANKOPURPLE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("drarivanDollFront"),
					new OptionIcon("drarivanDollRibbonPurple"));
				break;
			#endregion STUFFEDNYANKO

			#region TORII
			case ItemList.TORII:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("torii1"));
				break;
			#endregion TORII
			#region SPA
			case ItemList.SPA:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("spa_front"));
				break;
			#endregion SPA
			#region HINOKIBATH
			case ItemList.HINOKIBATH:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("hinokibath_front"));
				break;
			#endregion HINOKIBATH
			#region SNOWMAN2
			// Like the pinwheels, this overlay is placed behind the icon.
			case ItemList.SNOWMAN2:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("SNOWMAN2_base", false));
				break;
			#endregion SNOWMAN2
			#region SNOWHARE
			case ItemList.SNOWHARE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("snowwhare_front"));
				break;
			#endregion SNOWHARE
			#region CHRISTMASWREATHARCH
			case ItemList.CHRISTMASWREATHARCH:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("arch_wreath_02"));
				break;
			#endregion CHRISTMASWREATHARCH
			#region NYANKOMODELHOUSE
			case ItemList.NYANKOMODELHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("house_neko_door_close"));
				break;
			#endregion
			#region SWEETSHOUSE
			case ItemList.SWEETSHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("house_sweets2_door_close"));
				break;
			#endregion
			#region SNOOPYSNOWMAN
			case ItemList.SNOOPYSNOWMANBLUE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("SNOOPYSNOWMAN_blue"));
				break;

			case ItemList.SNOOPYSNOWMANPURPLE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("SNOOPYSNOWMAN_PURPLE"));
				break;

			case ItemList.SNOOPYSNOWMANPINK:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("SNOOPYSNOWMAN_pink"));
				break;
			#endregion

			#region EASTEREGG
			case ItemList.EASTEREGGHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("house_egg_door_close"));
				break;
			#endregion EASTEREGGHOUSE
			#region EASTEREGGINTHEBAG
			case ItemList.EASTEREGGINTHEBAG:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("easter_basket_mask"));
				break;
			#endregion EASTEREGGINTHEBAG
			#region EASTEREGGARCH
			case ItemList.EASTEREGGARCH:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("arch_easter_01"));
				break;
			#endregion
			#region FLOWERARCH
			case ItemList.FLOWERARCH:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("arch_handmaid_flower_02"));
				break;
			#region FLOWERHOUSE
			case ItemList.FLOWERHOUSE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("flower_house_door_close"));
				break;
			#endregion
			#region SCHOOLBLACKBOARD
			case ItemList.SCHOOLBLACKBOARD:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("platform"));
				break;
			#region SCHOOLFLAGPOLE
			#endregion SCHOOLBLACKBOARD
			case ItemList.SCHOOLFLAGPOLE:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("flag_top1"));
				break;
			#endregion SCHOOLFLAGPOLE
			#endregion FLOWERARCH
			#region SCHOOLPIPECHAIRBACK
			case ItemList.SCHOOLPIPECHAIRBACK:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("school_pipe_chair_back_01"));
				break;
			#endregion SCHOOLPIPECHAIRBACK
			#region WEDDINGCHAIRBACK
			case ItemList.WEDDINGCHAIRBACK:
				SetIconOptions(
					itemOptions,
					iconTexture,
					new OptionIcon("WEDDINGCHAIRBACK_back01"));
				break;
			#endregion

			// Items with no overlay still need every slot hidden, because slots may still be
			// showing a previous item's overlays.
			default:
				{
					foreach (exSprite iconOption in itemOptions)
					{
						iconOption.gameObject.SetActive(false);
					}
				}
				break;
		}
	}
	#endregion OPTION

	#region ScaleData
	/// <summary>
	/// Reads the icon scale from the item's parameter row, falling back to (2,2) when GetItemParam
	/// returns null.
	/// </summary>
	public static Vector2 GetItemIconScale(ItemList item, exSprite itemIcon)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(item);

		if (null == param)
		{
			return Vector2.one * 2.0f;
		}
		else
		{
			return new Vector2(param.IconScaleX, param.IconScaleY);
		}
	}
	#endregion ScaleData

	#region Position
	/// <summary>
	/// Hard-coded icon nudges in the icon's local units for a few items; every other item gets
	/// zero. POOLSTREAM moves up 15 only while the player owns none of it.
	/// </summary>
	public static Vector2 GetItemIconOffset(ItemList item)
	{
		if(item == ItemList.POOLSTREAM)
		{
			if(
				ShopIconHelper.HasNotItem(item)
				)
			{
				return new Vector2(0, 15);
			}
			else
			{
				return Vector2.zero;
			}
		}
		else if(item == ItemList.DEATHCANDLE2015)
		{
			return new Vector2(0, 30);
		}
		else if(item == ItemList.TRAINLINETILETURN)
		{
			return new Vector2(-20, 0);
		}
		else if (item == ItemList.SOUPSHOP)
		{
			return new Vector2(0, 8);
		}
		else if (item == ItemList.MISSIONBOARD)
		{
			return new Vector2(0, 12);
		}
		
		return Vector2.zero;
	}
	#endregion Position

	/// <summary>
	/// True only when both the held count and the boxed count are below 1; one copy in either place
	/// makes it false.
	/// </summary>
	public static bool HasNotItem(ItemList item)
	{
		return
			PlayerController.GetItemCount(item) < 1 &&
			PlayerController.GetCountInBox(item) < 1;
	}

	/// <summary>
	/// Does the same as the default branch of ItemIconOptionCheck, for callers that only need to
	/// clear overlays.
	/// </summary>
	public static void HideIconOption(exSprite[] itemOptions)
	{
		foreach (exSprite iconOption in itemOptions)
		{
			iconOption.gameObject.SetActive(false);
		}
	}
}
