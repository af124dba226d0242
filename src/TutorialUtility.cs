using UnityEngine;

/// <summary>
/// Finds what the tutorials point at on the island and in the shop: facilities by their item name
/// (GameController.GetFacilityTransforms), the tree and rock the ax tutorial has the player cut (the
/// placed ones nearest Tutorial_Ax.TreeCoord / RockCoord), the chicken coop, banana trees, the new cat's
/// balloon, and the shop's item icons.
/// </summary>
public static class TutorialUtility
{
	/// <summary>How near (squared, in world units) a cat stands to the shop's mat when it has arrived.</summary>
	private const float ADJUST_SHOP_DISTANCE_SQR = 1.0f;

	/// <summary>The shop or the order shop is open.</summary>
	public static bool IsOpeningShopDialog()
	{
		if (ShopDialog.sInstance != null && ShopDialog.sInstance.IsShowing())
		{
			return true;
		}
		ShopOrderDialog order = ShopOrderDialog.sInstance;
		return order != null && order.gameObject.activeInHierarchy && order.GetState() != PanelState.NONE;
	}

	/// <summary>The cat stands at the order shop's counter.</summary>
	public static bool IsAdjustShop(Transform cat)
	{
		if (cat == null || OrderShopPositionManager.sInstance == null)
		{
			return false;
		}
		Vector2 standingPos = OrderShopPositionManager.sInstance.m_Mat.transform.position;
		Vector2 catPos = cat.position;
		return (catPos - standingPos).sqrMagnitude < ADJUST_SHOP_DISTANCE_SQR;
	}

	public static bool IsAdjustShop(OrderIsland1CharaManager cat)
	{
		return cat != null && IsAdjustShop(cat.GetCharaTrans());
	}

	public static Transform GetBakery()
	{
		return _GetFacility(ItemList.BAKERY);
	}

	public static Transform GetDonutShop()
	{
		return _GetFacility(ItemList.DONUTSHOP);
	}

	private static Transform _GetFacility(ItemList item)
	{
		string name = item.ToString();
		foreach (Transform facility in GameController.GetFacilityTransforms())
		{
			if (facility.name == name)
			{
				return facility;
			}
		}
		return null;
	}

	public static Transform GetTree()
	{
		return _GetNearest(Tutorial_Ax.TreeCoord, ItemList.TREE1, ItemList.TREE2, ItemList.TREE3);
	}

	public static Transform GetRock()
	{
		return _GetNearest(Tutorial_Ax.RockCoord, ItemList.ROCK);
	}

	/// <summary>The placed object of one of the items nearest the cell, or null when there is none.</summary>
	private static Transform _GetNearest(Vector2Int coord, params ItemList[] items)
	{
		Transform nearest = null;
		float nearestSqr = float.MaxValue;
		foreach (ObjectManager obj in Object.FindObjectsOfType<ObjectManager>())
		{
			if (System.Array.IndexOf(items, obj.m_Item) < 0)
			{
				continue;
			}
			Vector2 diff = obj.transform.position - MapController.sInstance.GetPositionByCoord(coord);
			if (diff.sqrMagnitude < nearestSqr)
			{
				nearestSqr = diff.sqrMagnitude;
				nearest = obj.transform;
			}
		}
		return nearest;
	}

	public static Transform GetChickenCoop()
	{
		foreach (Transform coop in GameController.sInstance.m_ChickenCoopBox.transform)
		{
			return coop;
		}
		return null;
	}

	/// <summary>The chickens (AnimalManager) that live in the first coop.</summary>
	public static Transform[] GetChickensInCoop()
	{
		Transform coop = GetChickenCoop();
		if (coop == null)
		{
			return new Transform[0];
		}
		AnimalManager[] animals = coop.GetComponentsInChildren<AnimalManager>();
		Transform[] chickens = new Transform[animals.Length];
		for (int i = 0; i < animals.Length; i++)
		{
			chickens[i] = animals[i].transform;
		}
		return chickens;
	}

	/// <summary>The banana tree furthest in its growth, or null when there is none.</summary>
	public static TreeManager GetMostGrowthBananaTree()
	{
		TreeManager most = null;
		foreach (TreeManager tree in Object.FindObjectsOfType<TreeManager>())
		{
			ItemList item = tree.m_GrowItem;
			if (item != ItemList.BANANA && item != ItemList.BANANATREE)
			{
				continue;
			}
			if (most == null || (int)tree.m_State > (int)most.m_State)
			{
				most = tree;
			}
		}
		return most;
	}

	/// <summary>The balloon a newly bought cat comes down in.</summary>
	public static Transform GetCatBalloon()
	{
		BalloonAnimationManager balloon = Object.FindObjectOfType<BalloonAnimationManager>();
		return (balloon != null) ? balloon.transform : null;
	}

	/// <summary>The shop's icon of the item (by its ItemList name), on any shelf.</summary>
	public static Transform GetItemOnShop(string itemName)
	{
		return _GetShopItem(itemName, true);
	}

	/// <summary>The item's icon on the shelf the shop shows now (left as it is when not there).</summary>
	public static void GetItemOnShopFromCurrentShelf(string itemName, ref Transform itemTransform)
	{
		Transform found = _GetShopItem(itemName, false);
		if (found != null)
		{
			itemTransform = found;
		}
	}

	private static Transform _GetShopItem(string itemName, bool includeInactive)
	{
		if (ShopDialog.sInstance == null)
		{
			return null;
		}
		foreach (ShopItem item in ShopDialog.sInstance.GetComponentsInChildren<ShopItem>(includeInactive))
		{
			if (((ItemList)item.ItemId).ToString() == itemName)
			{
				return item.transform;
			}
		}
		return null;
	}

	/// <summary>The shop's tab of the player's box ("InBox").</summary>
	public static Transform GetItemBoxTab()
	{
		return (ShopDialog.sInstance != null) ? FindChild(ShopDialog.sInstance.transform, "InBox") : null;
	}

	/// <summary>The first of the player's items in the order dialog.</summary>
	public static Transform GetShopOrderItem()
	{
		return ShopOrderDialog.sInstance.m_ShopItemSprite[0].transform;
	}

	/// <summary>The first object named name below parent, at any depth.</summary>
	public static Transform FindChild(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChild(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
