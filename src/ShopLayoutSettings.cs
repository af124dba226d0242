/*
 * Keeps one lazily created instance that turns store category models into the shop's layout lists.
 * The parameterless overload loads the default categories from a Resources asset once and caches
 * them. It then passes them to the list overload. That overload sorts each category into the
 * first-island or second-island list and then adds the box item category.
 */
using System.Collections.Generic;
using Drarivan.Models;
using UnityEngine;

public class ShopLayoutSettings
{
	public static ShopLayoutSettings I
	{
		get
		{
			ShopLayoutSettings instance = sInstance ?? new ShopLayoutSettings();
			sInstance = instance;
			return instance;
		}
	}

	public ShopLayoutData ShopLayoutData
	{
		get
		{
			return this.m_shopLayoutData;
		}
	}

	public void SetServerShopLayoutParameters()
	{
		if (this._default == null)
		{
			ShopLayoutParam shopLayoutParam = Resources.Load("Parameter/ShopLayoutParam.param") as ShopLayoutParam;
			this._default = new List<StoreBuildingCategoryModel>();
			foreach (ShopLayoutParam.InnerClass innerClass in shopLayoutParam.Param)
			{
				this._default.Add(new StoreBuildingCategoryModel(innerClass));
			}
		}
		this.SetServerShopLayoutParameters(this._default);
	}

	public void SetServerShopLayoutParameters(List<StoreBuildingCategoryModel> categories)
	{
		this._tmp = new ShopLayoutData();
		this._tmp.ShopLayoutList = new List<ShopLayoutModel>();
		this._tmp.secondLayout = new List<ShopLayoutModel>();
		foreach (StoreBuildingCategoryModel storeBuildingCategoryModel in categories)
		{
			// The model's deploy flag is the inverse of the category's partial flag.
			ShopLayoutModel shopLayoutModel = new ShopLayoutModel(storeBuildingCategoryModel.id, !storeBuildingCategoryModel.partial, storeBuildingCategoryModel.badge, storeBuildingCategoryModel.badgeType, storeBuildingCategoryModel.label, storeBuildingCategoryModel.labelType, storeBuildingCategoryModel.categoryType, storeBuildingCategoryModel.fileName, storeBuildingCategoryModel.items);
			// A category can match both islands, and the same model object then appears in both
			// lists.
			if (storeBuildingCategoryModel.hasByIslandId(1))
			{
				this._tmp.ShopLayoutList.Add(shopLayoutModel);
			}
			if (storeBuildingCategoryModel.hasByIslandId(2))
			{
				this._tmp.secondLayout.Add(shopLayoutModel);
			}
		}
		this._tmp.AddBoxItemCategory();
		if (this._tmp != null)
		{
			if (this._tmp.ShopLayoutList != null)
			{
				// Only the two lists are replaced on the long-lived m_shopLayoutData, so the
				// ShopLayoutData property returns the same object before and after a call.
				this.m_shopLayoutData.ShopLayoutList = this._tmp.ShopLayoutList;
			}
			if (this._tmp.secondLayout != null)
			{
				this.m_shopLayoutData.secondLayout = this._tmp.secondLayout;
			}
		}
	}

	private static ShopLayoutSettings sInstance;

	private ShopLayoutData m_shopLayoutData = new ShopLayoutData();

	private List<StoreBuildingCategoryModel> _default;

	private ShopLayoutData _tmp;
}
