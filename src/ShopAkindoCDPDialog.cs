/*
 * Runs a shop dialog where the player picks one part per genre for the selected item, either to
 * buy it new (no object passed in) or to change an object already placed (edit). SetUI must be
 * called first: it works out which parts can be picked, fills the per-genre selection lists and
 * builds a preview in the result box by instantiating part prefabs, caching them by name and
 * toggling them. Tab and part taps update the selection, preview, price labels and frame
 * highlight. The main Yes button then places or regenerates the item, or switches to a result view
 * that lists missing parts with their ruby costs. From the edit flow, a use-ruby view sends a
 * purchase request and regenerates the object on success, while Update reveals each icon only once
 * its dynamic sprite has loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DynamicAtlas;
using Drarivan.Models.Apis;
using Drarivan.Models;

public class ShopAkindoCDPDialog : DialogBase {

	/// <summary>
	/// Inspector-bound parts of one genre tab; index i in m_TabButtonList matches genre i, and the
	/// stamp marks a genre once a part has been picked in it.
	/// </summary>
	[Serializable]
	public class TabButtonParts
	{
		public Transform parent;
		public TextMeshHelper text;
		public ButtonManager button;
		public exSpriteBorder color;
		public Animation stamp;
	}
		
	/// <summary>
	/// Parts of one part button; m_ItemButtonList index i belongs to part index i within the
	/// current genre, and SetUICustomParts never shows the now marker and the count badge together.
	/// </summary>
	[Serializable]
	public class ItemButtonParts
	{
		public Transform parent;
		public exSprite item;
		public exSpriteBorder frame;
		public exSprite countSprite;
		public TextMeshHelper countText;
		public exSprite now;
	}

	[Serializable]
	public class SelectModeParts
	{
		public TextMeshHelper name;
		public TextMeshHelper price;
		public exSpriteBorder priceLabel;
		public exSprite priceIcon;
		public GameObject selected;
		public TextMeshHelper totalPrice;
	}

	/// <summary>
	/// One row of the result view; m_ResultPriceList is indexed in step with m_ResultItemList, so
	/// it needs at least as many rows.
	/// </summary>
	[Serializable]
	public class PriceParts
	{
		public Transform parent;
		public TextMeshHelper name;
		public TextMeshHelper price;
	}

	[Serializable]
	public class ResultModeParts
	{
		public TextMeshHelper totalPrice;
	}

	[Serializable]
	public class UseRubyModeParts
	{
		public TextMeshHelper totalPrice;
	}



	//機器に付ける部品の位置
	//List<PositionParts>では表示できなかった
	[Serializable]
	public struct PositionParts
	{
		/// <summary>
		/// Positions for one layout: entry k of m_ItemButtonPosition holds the positions used when
		/// a genre has k+1 selectable parts. Wrapping the list in a struct lets Unity serialize
		/// what is really a list of lists.
		/// </summary>
		public List<Vector3> position;
	}

	//部品UIの位置調整
	[SerializeField]
	private List<PositionParts> m_ItemButtonPosition    = new List<PositionParts>();
	[SerializeField]
	private GameObject          m_NyasuRightPrefab;
	[SerializeField]
	private Color				m_ItemFrameDefaultColor;
	[SerializeField]
	private Color				m_ItemFrameSelectedColor;

	/// <summary>
	/// Chosen part per genre, indexed by genre; holds ItemList.NONE where no part applies.
	/// </summary>
	private List<ItemList>     m_SelectedParts     = new List<ItemList>();
	/// <summary>
	/// Parallel to m_SelectedParts: true once the genre counts as chosen. The Yes button refuses a
	/// new purchase while any entry is false, and only true entries get a highlighted frame.
	/// </summary>
	private List<bool>		   m_HasSelectedInGenre = new List<bool>();
	/// <summary>
	/// Per genre, every part of that genre in list order with a flag saying whether it can be
	/// picked; rebuilt on each SetUI call.
	/// </summary>
	private List<EnableGenreItem> m_EnableGenreItem = new List<EnableGenreItem>();
	[SerializeField]
	private List<TabButtonParts>	m_TabButtonList;
	[SerializeField]
	private List<ItemButtonParts>   m_ItemButtonList;

	[SerializeField]
	private List<ItemButtonParts>	m_ResultItemList;
	[SerializeField]
	private SelectModeParts 		m_SelectModeParts;
	[SerializeField]
	private List<PriceParts>		m_ResultPriceList;
	[SerializeField]
	private ResultModeParts			m_ResultModeParts;
	[SerializeField]
	private UseRubyModeParts		m_UseRubyModeParts;
	[SerializeField]
	private Transform				m_ResultBox;

	[SerializeField]
	private GameObject				m_SelectMode;
	[SerializeField]
	private GameObject				m_ResultMode;
	[SerializeField]
	private GameObject				m_UseRubyMode;
		
	/// <summary>
	/// Genre whose tab is currently shown, taken from the tab button's name.
	/// </summary>
	private int					m_GenreInex;

	private ItemList			m_SelectItem; //Shopで選択した機器

	/// <summary>
	/// Null selects the new-purchase flow in every handler below, and a value selects the edit
	/// flow.
	/// </summary>
	private CustomDecoPartsObject m_SelectCDP; //編集モードで選択した機器

	private CustomDecoPartsInfo m_ObjectInfo;

	/// <summary>
	/// Created once in the edit flow, then hidden or shown by scaling it to zero or one.
	/// </summary>
	private GameObject m_NyasuRight;

	/// <summary>
	/// Preview objects under m_ResultBox keyed by prefab name, so each prefab is instantiated once
	/// and afterwards only toggled.
	/// </summary>
	private Dictionary<string, GameObject>	m_ResultBoxParts = new Dictionary<string, GameObject>();

	/// <summary>
	/// Resets all selection state for the given item and picks the opening state. If any genre has
	/// no selectable part, every genre gets NONE and the preview stays empty. Otherwise the base
	/// prefab and the first selectable part of each genre are shown, and one of the new or edit
	/// branches below adjusts them.
	/// </summary>
	public void SetUI(ItemList selectItem, CustomDecoPartsObject selectCDP)
	{
		m_SelectItem = selectItem;
		m_SelectCDP = selectCDP;
		// m_ObjectInfo supplies the genre list that sizes every per-genre list below; m_SelectItem
		// must be assigned first because GetEnableGenreItem reads it.
		m_ObjectInfo = GameController.sInstance.GetItemPrefab(m_SelectItem.ToString()).GetComponent<CustomDecoPartsInfo>();

		m_SelectedParts = new List<ItemList>();
		m_HasSelectedInGenre.Clear();
		// Hides every preview child, including the ones cached in m_ResultBoxParts, which stay in
		// the dictionary for reuse.
		foreach(Transform parts in m_ResultBox) 
		{
			parts.gameObject.SetActive(false);
		}
		ModeChange(true, false, false);

		m_EnableGenreItem = GetEnableGenreItem(m_ObjectInfo);
		if(IsEnableItemNothing(m_EnableGenreItem))//すべていりません
		{
			SetResultAllObjectHide();
			for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
			{
				m_SelectedParts.Add(ItemList.NONE);
				m_HasSelectedInGenre.Add(false);

				m_TabButtonList[i].text.SetText(GameString.GetString(m_ObjectInfo.GetGenre(i).name));
				m_TabButtonList[i].stamp.Stop();
				m_TabButtonList[i].stamp.gameObject.SetActive(false);
			}
			m_GenreInex = 0;

			ClearItemFrameColor();
			SetUICustomParts(m_ObjectInfo, 0);
			UpdatePartsNameAndPrice(0, ItemList.WHEAT);
			UpdateTotalPrice();

			return;	
		}
		else//いりませんになっていない
		{
			// The base prefab is looked up under the item name with _BASE appended and is shown
			// before the parts are layered on.
			SetResultObject(m_SelectItem.ToString() + "_BASE", true);

			for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
			{
				ItemList firstEnableItem = m_EnableGenreItem[i].GetFirstEnable();	
				m_SelectedParts.Add(firstEnableItem);
				m_HasSelectedInGenre.Add(false);

				m_TabButtonList[i].text.SetText(GameString.GetString(m_ObjectInfo.GetGenre(i).name));
				m_TabButtonList[i].stamp.Stop();
				m_TabButtonList[i].stamp.gameObject.SetActive(false);

				SetResultObject(firstEnableItem.ToStringCache(), true);
			}

			// This count for the selected item chooses between the two new-purchase paths; any
			// value above zero takes the owned-parts path.
			int mode = CustomDecoPartsUtil.GetShopItemCount(m_SelectItem);

			//新規で選択した機器が2台目以降の部品を持っていない場合は未選択で開く
			if(IsNewMode() && mode == 0)
			{
				m_GenreInex = 0;

				// In this path no genre counts as chosen, so frames stay at the default colour and
				// stamps stay hidden until the player taps a part in each tab.
				ClearItemFrameColor();
				UpdatePartsNameAndPrice(0, m_EnableGenreItem[0].GetFirstEnable());
				UpdateTotalPrice();
				SetUICustomParts(m_ObjectInfo, 0);

				SetTabButtonScale(0);

				if(m_NyasuRight != null)
				{
					// Hides the shared object by scale without destroying it, so a later edit
					// opening can show it again.
					m_NyasuRight.transform.localScale = Vector3.zero;
				}

				return;
			}
			//新規で選択した機器が2台目以降の部品を持っている場合持っている最小のIconを選択した状態にして開く
			else if(IsNewMode() && mode > 0)
			{
				for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
				{
					ItemList currentSelectedParts = m_SelectedParts[i];
					// Swaps the first selectable part for the first part the player owns; hiding
					// the old preview before showing the new one keeps one part per genre visible.
					m_SelectedParts[i] = GetFirstHavePartIndex(m_ObjectInfo, i);
					ItemList nowSelectedParts = m_SelectedParts[i];
					// Every genre is marked chosen here, so the Yes button goes straight to the
					// ownership check.
					m_HasSelectedInGenre[i] = true;

					SetResultObject(currentSelectedParts.ToStringCache(), false);
					SetResultObject(nowSelectedParts.ToStringCache(), true);
					m_TabButtonList[i].stamp.gameObject.SetActive(true);
				}

				m_GenreInex = 0;

				SetItemFrameColor(0, m_SelectedParts[0]);
				UpdatePartsNameAndPrice(0, m_SelectedParts[0]);
				UpdateTotalPrice();
				SetUICustomParts(m_ObjectInfo, 0);

				SetTabButtonScale(0);

				if(m_NyasuRight != null)
				{
					m_NyasuRight.transform.localScale = Vector3.zero;
				}

				return;
			}
			else//編集モードで選択した機器は付いている部品を選択した状態で開く
			{
				for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
				{
					ItemList currentSelectedParts = m_SelectedParts[i];
					// Starts from the part currently attached to the object at the same genre
					// index.
					m_SelectedParts[i] = (m_SelectCDP.GetSubObjectsID(i));
					ItemList nowSelectedParts = m_SelectedParts[i];
					m_HasSelectedInGenre[i] = true;

					SetResultObject(currentSelectedParts.ToStringCache(), false);
					SetResultObject(nowSelectedParts.ToStringCache(), true);
					m_TabButtonList[i].stamp.gameObject.SetActive(true);
				}
				if(m_NyasuRight == null)
				{
					// Instantiated only on the first edit opening and reused afterwards; it is
					// parented to the dialog with x and y kept and local z set to -10.
					m_NyasuRight = GameObject.Instantiate(m_NyasuRightPrefab);
					m_NyasuRight.transform.parent = this.transform;
					Vector3 localPosition = m_NyasuRight.transform.localPosition;
					m_NyasuRight.transform.localPosition = new Vector3( localPosition.x, localPosition.y, -10f); 
				}

				m_GenreInex = 0;

				SetItemFrameColor(0, m_SelectedParts[0]);
				UpdatePartsNameAndPrice(0, m_SelectedParts[0]);
				UpdateTotalPrice();
				SetUICustomParts(m_ObjectInfo, 0);

				SetTabButtonScale(0);

				// Only this edit path shows the object at full scale.
				m_NyasuRight.transform.localScale = Vector3.one;
			}
		}
	}

	//Tabのボタンが押されたら
	public void OnGenreButtonTapped(ButtonManager button)
	{
		// The tab button's name must be the genre index written as a number, or int.Parse throws.
		// The part buttons are laid out again, then the frame, labels and total follow that
		// genre's current choice.
		m_GenreInex = int.Parse(button.name);
		SetUICustomParts(m_ObjectInfo, m_GenreInex);
		SetItemFrameColor(m_GenreInex,m_SelectedParts[m_GenreInex]);
		UpdatePartsNameAndPrice(m_GenreInex, m_SelectedParts[m_GenreInex]);
		UpdateTotalPrice();

		//タブのボタンの大きさを変更
		SetTabButtonScale(m_GenreInex);
	}

	//部品のボタンが押されたら
	public void OnPartsButtonTapped(ButtonManager button)
	{
		// The button name is the part index within the current genre, the same index used by
		// m_EnableGenreItem and m_ItemButtonList.
		ItemList beforeParts = m_SelectedParts[m_GenreInex];
		ItemList nowParts = m_EnableGenreItem[m_GenreInex].parts[int.Parse(button.name)].item;

		// The stamp plays only on the first pick in a genre; later picks only move the selection.
		if(m_HasSelectedInGenre[m_GenreInex] == false)
		{
			m_TabButtonList[m_GenreInex].stamp.gameObject.SetActive(true);
			m_TabButtonList[m_GenreInex].stamp.Play("StampNormal");
		}
		// Must be set before SetItemFrameColor, which highlights a frame only for genres already
		// marked chosen.
		m_HasSelectedInGenre[m_GenreInex] = true;

		// The previous preview is hidden before the new one is shown, so tapping the part that is
		// already chosen leaves it visible.
		SetResultObject(beforeParts.ToStringCache(), false);
		SetResultObject(nowParts.ToStringCache(), true);

		UpdatePartsNameAndPrice(m_GenreInex, nowParts);
		SetItemFrameColor(m_GenreInex, nowParts);
		// Stored after the labels are updated but before UpdateTotalPrice, which reads
		// m_SelectedParts.
		m_SelectedParts[m_GenreInex] = nowParts;
		UpdateTotalPrice();
	}


	/// <summary>
	/// Handles Yes and No in the select view. For a new purchase every genre must be chosen; parts
	/// with a count of zero or less are collected, the item is placed directly when there are none,
	/// and otherwise the result view lists them. In edit mode only parts not already attached are
	/// checked, and they are split into owned and unowned ones.
	/// </summary>
	public void OnMainButtonTapped(ButtonManager button)
	{
		//機器買いますボタンが押されたら
		if(IsNewMode())
		{
			if("YesButton" == button.name)
			{
				//未選択のカテゴリがある
				if(m_HasSelectedInGenre.Any(c => c == false))
				{
					UIController.OpenCommonTextDialog(GameString.GetString("CDPCAUTION1"));
				}
				else
				{
					List<ItemList> subObjects = new List<ItemList>();
					List<ItemList> notEnough = new List<ItemList>();

					for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
					{
						subObjects.Add(m_SelectedParts[i]);
						if(PlayerController.GetItemCount(m_SelectedParts[i]) <= 0)
							notEnough.Add(m_SelectedParts[i]);
					}

					//全部持っている場合はそのまま生成
					if(notEnough.Count == 0)
					{
						StartMoveMode(subObjects, notEnough);
					}
					//一つでも持っていない場合ルビーの使用を表示
					else
					{
						SetUpResultMode(notEnough);
					} 
				}
			}
			else//機器買いませんボタンが押されたら
			{
				UIController.CloseShopAkindoCDPDialog();
			}
		}
		//編集画面でカスタマイズ量が増えたら
		else
		{
			if("YesButton" == button.name)
			{
				List<ItemList> subObjects = new List<ItemList>();
				List<ItemList> overloadParts_1 = new List<ItemList>();
				List<ItemList> overloadParts_2 = new List<ItemList>();

				// Example: attached parts A and B, chosen parts A, C and D, with C owned and D
				// not; A is skipped, C goes to overloadParts_2, D goes to overloadParts_1, and the
				// result view then lists D.
				for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
				{
					subObjects.Add(m_SelectedParts[i]);
					//もともとそのカテゴリのパーツを持っていない場合重量を足りていないカテゴリに含むかチェック
					if(!m_SelectCDP.IsSubObjectsContain(m_SelectedParts[i]))
					{
						if(0 < PlayerController.GetItemCount(m_SelectedParts[i]))//アイテムを持つならオーバーロードするアイテム2
						{
							overloadParts_2.Add(m_SelectedParts[i]);
						}
						else//アイテムを持たないならオーバーロードするアイテム1
						{
							overloadParts_1.Add(m_SelectedParts[i]);
						}
					}
				}

				// With no unowned new part, the object is regenerated only when an owned part was
				// swapped in; if every choice is already attached, nothing is rebuilt and the
				// dialog just confirms and closes.
				if(0 == overloadParts_1.Count)//重量オーバーが無ければ
				{
					//重量オーバーにならないが足りていないカテゴリがあったらentityを作る
					if(0 < overloadParts_2.Count)
					{
						GameController.sInstance.RegenerateCDPSub(m_SelectCDP, m_SelectItem, subObjects);	
					} 

					TouchController.sInstance.OnPushDecideButton();
					UIController.CloseShopAkindoCDPDialog();
					return;
				}
				else
				{
					SetUpResultMode(overloadParts_1);
				}

			}
			else//機器買いませんボタンが押されたかbackボタンが押されたら
			{
				if(IsEditMode())
				{
					// Tells TouchController the edit was cancelled before the dialog closes.
					TouchController.sInstance.OnPushCancelButton();
				}
				UIController.CloseShopAkindoCDPDialog();
			}

			return;
		}
	}



	/// <summary>
	/// Handles the result view. For a new purchase, Buy rebuilds the missing list from current
	/// counts and places the item, passing that list on to GenerateCDP. In edit mode, Buy moves on
	/// to the use-ruby view, the only place that view is switched on, and any other button goes
	/// back to the select view.
	/// </summary>
	public void OnResultButtonTapped(ButtonManager button)
	{
		if(IsNewMode())
		{
			if("BuyButton" == button.name)
			{
				List<ItemList> subObjects = new List<ItemList>();
				List<ItemList> notEnough = new List<ItemList>();

				for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
				{
					subObjects.Add(m_SelectedParts[i]);
					if(PlayerController.GetItemCount(m_SelectedParts[i]) <= 0)
						notEnough.Add(m_SelectedParts[i]);
				}

				StartMoveMode(subObjects, notEnough);
			}
			else//機器買いませんボタンが押されたかbackボタンが押されたら
			{
				ModeChange(true, false, false);
				return;
			}
		}
		else
		{
			if("BuyButton" == button.name)
			{
				ModeChange(false, false, true);
			}
			else
			{
				ModeChange(true, false, false);
			}
		}
	}

	/// <summary>
	/// Buys the missing parts for the edited object: each chosen part that is neither attached nor
	/// owned is sent with quantity one, together with the item itself, in one BuyBuilding request.
	/// m_SelectCDP is used without a null check here, which holds because the use-ruby view is
	/// reached only from the edit branch of OnResultButtonTapped.
	/// </summary>
	public void OnUseRubyButtonTapped(ButtonManager button)
	{
		//追加で購入するアイテムを持っているかを再確認
		//サーバーと通信
		if ("BuyButton" == button.name)
		{
			List<ItemList> subObject = new List<ItemList>();
			List<ItemList> notEnough = new List<ItemList>();
			List<ItemList> currentlySelectedParts = new List<ItemList>();
			List<ItemList> currentlyHaveParts = new List<ItemList>();
			for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
			{
				subObject.Add(m_SelectedParts[i]);

				if(m_SelectCDP.IsSubObjectsContain(m_SelectedParts[i]))
				{
					currentlySelectedParts.Add(m_SelectedParts[i]);
				}
				else if(0 < PlayerController.GetItemCount(m_SelectedParts[i]))
				{
					currentlyHaveParts.Add(m_SelectedParts[i]);
				}
				else
				{
					notEnough.Add(m_SelectedParts[i]);
				}
			}

			BuyItemModel baseModel = new BuyItemModel(m_SelectItem, 1);
			List<ItemList>	itemTypeListNotEnough = notEnough;
			List<BuyItemModel> 	partsModel 	= new List<BuyItemModel>();
			for (int i = 0; i < itemTypeListNotEnough.Count; i++)
			{
				partsModel.Add (new BuyItemModel (itemTypeListNotEnough[i], 1));
			}

			BuyBuilding request 		= new BuyBuilding (baseModel, partsModel, false);

			// On an error nothing local changes: a network error dialog opens, the UseRubyDialog
			// double-touch guard is reset and TouchController is told the purchase failed.
			request.Request (
				(error, result) => {
					//不正などならリロード表示
					if (error.hasError) {
						UIController.OpenErrorDialogByNetwork (error, null);
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
						TouchController.sInstance.PurchaseRubyFailure();
					}
					else
					{
						// On success each missing part is added to the local count once, matching
						// the quantity sent; a save is queued for the next frame and the object is
						// then regenerated with all chosen parts.
						for (int i = 0; i < itemTypeListNotEnough.Count; i++)
						{
							PlayerController.AddItemCount(itemTypeListNotEnough[i], 1);
						}

						AutoSave.SaveWhenNextFrame(true);

						Native.TrackPageView("/USERUBY/" + baseModel.item.ToStringCache());

						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RubyEnter);
							
						GameController.sInstance.RegenerateCDPSub(m_SelectCDP, m_SelectItem, subObject);	
						TouchController.sInstance.OnPushDecideButton();
						UIController.CloseShopAkindoCDPDialog();

						// A second request with the same models and the last constructor argument
						// set to true is sent only after the first succeeds and the dialog has
						// closed; both of its outcomes only reset the double-touch guard.
						BuyBuilding requestUse 		= new BuyBuilding (baseModel, partsModel, true);
						requestUse.Request((errorUse,resultUse) => {
							if(errorUse.hasError)
							{
								UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
								return;
							}
							else
							{
								UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
							}
						});
					}

				});
		}
		else//機器買わないかbackボタンが押されたら
		{
			// Going back shows the result view again, whose totals SetUpResultMode already filled.
			ModeChange(false, true, false);
			return;
		}
	}

	void Update()
	{
		base.Update();

		// Each frame, an icon's renderer is enabled only while its sprite reports loading complete
		// and DynamicSpriteManager reports the blit done. The setup methods disable the renderer
		// and start the load, so icons stay hidden until they are ready.
		for (int i = 0; i < m_ItemButtonList.Count; ++i)
		{
			if (m_ItemButtonList[i].item.IsLoadComplete())
			{
				if(DynamicSpriteManager.NotifyBlitComplete(m_ItemButtonList[i].item))
				{
					m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = true;
				}
				else
				{
					m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = false;
				}
			}
			else
			{
				m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = false;
			}
		}

		// The same rule is applied to the result-view icons.
		for (int i = 0; i < m_ResultItemList.Count; ++i)
		{
			if (m_ResultItemList[i].item.IsLoadComplete())
			{
				if(DynamicSpriteManager.NotifyBlitComplete(m_ResultItemList[i].item))
				{
					m_ResultItemList[i].item.GetComponent<MeshRenderer>().enabled = true;
				}
				else
				{
					m_ResultItemList[i].item.GetComponent<MeshRenderer>().enabled = false;
				}
			}
			else
			{
				m_ResultItemList[i].item.GetComponent<MeshRenderer>().enabled = false;
			}
		}

	}

	private bool IsNewMode()
	{
		// No object passed to SetUI means a new purchase.
		return m_SelectCDP == null;
	}

	public bool IsEditMode()
	{
		return m_SelectCDP != null;
	}

	/// <summary>
	/// Shows one button per selectable part of the genre and hides the rest. Button i always
	/// belongs to part i, but positions are packed: the layout for the genre's enabled count is
	/// used, and its positions are handed out in order. Example: parts 0, 2 and 3 enabled gives
	/// enableCount 3, so buttons 0, 2 and 3 take positions 0, 1 and 2 of m_ItemButtonPosition[2],
	/// and button 1 is hidden.
	/// </summary>
	private void SetUICustomParts(CustomDecoPartsInfo target, int genreIndex)
	{
		int enableCount = m_EnableGenreItem[genreIndex].GetEnableCount();
		int count = 0;
		for (int i = 0; i < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count; i++)
		{
			if(m_EnableGenreItem[genreIndex].parts[i].isEnable)
			{
				ItemList currentParts = m_EnableGenreItem[genreIndex].parts[i].item;
				m_ItemButtonList[i].parent.gameObject.SetActive(true);
				m_ItemButtonList[i].parent.localPosition = m_ItemButtonPosition[enableCount - 1].position[count++];
				SpriteUtility.SpriteInfo spriteInfo = SpriteUtility.GetSpriteInfoWithCache(currentParts);
				if(spriteInfo != null)
				{
					// Cancels any pending load, sets the sprite from the cache, hides the renderer
					// and queues a low-priority load; Update shows the icon once it is done.
					m_ItemButtonList[i].item.loadAsync = true;
					m_ItemButtonList[i].item.dynamicAtlasAutoLoad = false;
					m_ItemButtonList[i].item.CancelLoad();
					m_ItemButtonList[i].item.SetSprite(spriteInfo.atlas, spriteInfo.index, false);
					m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = false;
					m_ItemButtonList[i].item.LoadDynamicSprite(ResourceLoader.PRIORITY.Low);
				}

				int itemCount = PlayerController.GetItemCount(currentParts);
				//ギャラリーモードかつ編集の場合nowマークを表示
				if(IsEditMode() && m_SelectCDP.IsSubObjectsContain(currentParts))
				{
					m_ItemButtonList[i].countSprite.gameObject.SetActive(false);
					m_ItemButtonList[i].now.gameObject.SetActive(true);
				}
				else
				{
					// Otherwise the badge shows the owned count, and it is hidden for zero or
					// less.
					m_ItemButtonList[i].now.gameObject.SetActive(false);
					if(1 <= itemCount)
					{
						m_ItemButtonList[i].countSprite.gameObject.SetActive(true);
						m_ItemButtonList[i].countText.SetText(itemCount.ToString());
					}
					else
					{
						m_ItemButtonList[i].countSprite.gameObject.SetActive(false);
					}
				}

				continue;
			}
			else
			{
				m_ItemButtonList[i].parent.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Builds one entry per genre with every part in the genre's list order, so part indices match
	/// button indices. A part can be picked when the player owns at least one, when IsSell is true
	/// for it with the selected item, or, in edit mode, when it is already attached.
	/// </summary>
	private List<EnableGenreItem> GetEnableGenreItem(CustomDecoPartsInfo target)
	{
		List<EnableGenreItem> enableGenreItem = new List<EnableGenreItem>();
		for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
		{
			enableGenreItem.Add(new EnableGenreItem());
			enableGenreItem[i].parts = new List<EnableGenreItem.EnablePartsItem>();
			for (int j = 0; j < m_ObjectInfo.GetGenreList()[i].objects.Count; j++)
			{
				ItemList key = GameController.GetItemNameByName(target.GetGenre(i).objects[j]);
				if(1 <= PlayerController.GetItemCount(key) || CustomDecoPartsUtil.IsSell(m_SelectItem, key) || (IsEditMode() && m_SelectCDP.IsSubObjectsContain(key)))
				{
					enableGenreItem[i].parts.Add(new EnableGenreItem.EnablePartsItem(key, true));
				}
				else
				{
					enableGenreItem[i].parts.Add(new EnableGenreItem.EnablePartsItem(key, false));
				}
			}
		}
		return enableGenreItem;
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}

	//選択可能な部品が1つも無いカテゴリがあったらtrue
	private bool IsEnableItemNothing(List<EnableGenreItem> enableGenreItem)
	{
		// A null or empty parts list counts as having no selectable part; an empty genre list
		// returns false.
		for (int i = 0; i < enableGenreItem.Count; i++)
		{
			if(enableGenreItem[i].parts == null || enableGenreItem[i].parts.Count == 0)
			{
				return true;
			}

			int enableParts = 0;
			for (int j = 0; j < enableGenreItem[i].parts.Count; j++)
			{
				if(enableGenreItem[i].parts[j].isEnable)
				{
					enableParts++;
				}
			}
			if(enableParts == 0)
			{
				return true;
			}
		}
		return false;
	}

	//自分が持っている最小のIndexを返す例Index0 = さや, Index1 = あん, Index2 = チョコなら、あんを持っているならあんのItemListを返す
	//どれも持っていなかったらItemList.NONEを返す
	private ItemList GetFirstHavePartIndex(CustomDecoPartsInfo target, int genreIndex)
	{
		// Only a count of one or more counts as owned, and parts are checked in the genre's object
		// order.
		for (int i = 0; i < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count; i++)
		{
			ItemList key = GameController.GetItemNameByName(target.GetGenre(genreIndex).objects[i]);
			if(1 <= PlayerController.GetItemCount(key))
			{
				return key;
			}
		}
		return ItemList.NONE;
	}

	/// <summary>
	/// Fills the result view with one row per missing part in list order, up to the number of rows,
	/// and hides unused rows. Each row is placed by GetResultPricePosition and shows the part's
	/// genre name and ruby price. The summed price is written to both the result total and the
	/// use-ruby total.
	/// </summary>
	private void SetUpResultMode(List<ItemList> notEnough)
	{
		ModeChange(false, true, false);
		int totalPrice = 0;
		for (int i = 0; i < m_ResultItemList.Count; i++)
		{
			if(i < notEnough.Count)
			{
				int genreIndex = m_ObjectInfo.GetGenreIndexFromParts(notEnough[i]);
				// A part with no genre stops the fill here, leaving later rows and both totals as
				// they were.
				if(genreIndex == -1)
				{
					return;
				}

				m_ResultItemList[i].parent.transform.localPosition = new Vector3(0, GetResultPricePosition(notEnough.Count, i), -1);
				m_ResultItemList[i].parent.gameObject.SetActive(true);
				SpriteUtility.SpriteInfo spriteInfo = SpriteUtility.GetSpriteInfoWithCache(notEnough[i]);
				if(spriteInfo != null)
				{
					m_ResultItemList[i].item.loadAsync = true;
					m_ResultItemList[i].item.dynamicAtlasAutoLoad = false;
					m_ResultItemList[i].item.CancelLoad();
					m_ResultItemList[i].item.SetSprite(spriteInfo.atlas, spriteInfo.index, false);
					m_ResultItemList[i].item.GetComponent<MeshRenderer>().enabled = false;
					m_ResultItemList[i].item.LoadDynamicSprite(ResourceLoader.PRIORITY.Low);
				}

				int rubycost = GameController.GetRubyPriceAfterFixed(notEnough[i]);
				m_ResultPriceList[i].parent.gameObject.SetActive(true);
				m_ResultPriceList[i].name.SetText(GameString.GetString(m_ObjectInfo.GetGenre(genreIndex).name));
				m_ResultPriceList[i].price.SetText(rubycost.ToString());

				totalPrice += rubycost;
			}
			else
			{
				m_ResultItemList[i].parent.gameObject.SetActive(false);
				m_ResultPriceList[i].parent.gameObject.SetActive(false);
			}
		}

		m_ResultModeParts.totalPrice.SetText(totalPrice.ToString());
		m_UseRubyModeParts.totalPrice.SetText(totalPrice.ToString());
	}

	//指定したnameのオブジェクトを新しく作成して指定した表示状態にする
	private void SetResultObject(string name, bool isShow)
	{
		// Showing reuses the cached object when there is one; hiding a name that was never shown
		// does nothing.
		if(isShow)
		{
			if(m_ResultBoxParts.ContainsKey(name))
			{
				m_ResultBoxParts[name].SetActive(true);
			}
			else
			{
				m_ResultBoxParts.Add(name, GenerateResultObject(name));
			}
		}
		else
		{
			if(m_ResultBoxParts.ContainsKey(name))
			{
				m_ResultBoxParts[name].SetActive(false);
			}
		}
	}

	//ResultBoxのすべてのパーツを非表示にする
	private void SetResultAllObjectHide()
	{
		foreach (var data in m_ResultBoxParts) 
		{
			data.Value.SetActive(false);
		}
	}	

	private GameObject GenerateResultObject(string name)
	{
		// The prefab comes from GameController.GetItemPrefab under the same name; the copy sits at
		// the box origin with unit scale, and it and all its children are moved onto the Drarivan
		// UI layer.
		GameObject generateObj = GameObject.Instantiate(GameController.sInstance.GetItemPrefab(name));
		generateObj.transform.parent = m_ResultBox;
		generateObj.transform.localPosition = Vector3.zero;
		generateObj.transform.localScale = Vector3.one;

		ChangeAllLayer(generateObj.transform);
		return generateObj;
	}

	/// <summary>
	/// Sets the select view's name and price for one part. If any genre has no selectable part,
	/// placeholders are shown. Otherwise an attached part shows the selected marker, an unowned
	/// part shows its ruby price with the ruby icon at 0.35 scale, and an owned part shows its
	/// count with the shop icon at 0.6 scale.
	/// </summary>
	private void UpdatePartsNameAndPrice(int genreIndex, ItemList partItem)
	{
		if(IsEnableItemNothing(m_EnableGenreItem))
		{
			m_SelectModeParts.name.SetText("---");
			m_SelectModeParts.selected.gameObject.SetActive(false);
			m_SelectModeParts.price.gameObject.SetActive(true);
			m_SelectModeParts.price.SetText("---");
			m_SelectModeParts.priceLabel.color = Color.white;
			m_SelectModeParts.priceIcon.gameObject.SetActive(false);
		}
		else
		{
			m_SelectModeParts.name.SetText(GameString.GetString(partItem.ToStringCache()));

			for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
			{
				//カスタマイズ量が増えるだけの場合、すでに編集で機器に付いているなら機器に付いていることを表示する
				if(IsEditMode() && m_SelectCDP.IsSubObjectsContain(partItem))
				{
					m_SelectModeParts.selected.gameObject.SetActive(true);
					m_SelectModeParts.price.gameObject.SetActive(false);
					m_SelectModeParts.priceLabel.color = new Color32(255, 209, 54 ,255);
					SpriteUtility.SetSpriteFromName3(m_SelectModeParts.priceIcon, "shop_icon_5_2");
					m_SelectModeParts.priceIcon.gameObject.SetActive(false);
				}
				//それ以外ならその機器を持っていないならルビーが何個必要か堤示する
				else if(PlayerController.GetItemCount(partItem) <= 0)
				{
					m_SelectModeParts.selected.gameObject.SetActive(false);
					m_SelectModeParts.price.gameObject.SetActive(true);
					m_SelectModeParts.price.SetText(GameController.GetRubyPriceAfterFixed(partItem).ToString());
					m_SelectModeParts.priceLabel.color = Color.white;
					SpriteUtility.SetSpriteFromName3(m_SelectModeParts.priceIcon, "Ruby");
					m_SelectModeParts.priceIcon.gameObject.SetActive(true);
					m_SelectModeParts.priceIcon.scale = new Vector2(0.35f, 0.35f);
				}
				//持っているなら何個持っているかを表示する
				else
				{
					m_SelectModeParts.selected.gameObject.SetActive(false);
					m_SelectModeParts.price.gameObject.SetActive(true);
					m_SelectModeParts.price.SetText(PlayerController.GetItemCount(partItem).ToString());
					m_SelectModeParts.priceLabel.color = new Color32(255, 209, 54 ,255);
					SpriteUtility.SetSpriteFromName3(m_SelectModeParts.priceIcon, "shop_icon_5_2");
					m_SelectModeParts.priceIcon.gameObject.SetActive(true);
					m_SelectModeParts.priceIcon.scale = new Vector2(0.6f, 0.6f);
				}
			}
		}
	}

	//持っていない部品のルビーの合計を表示する
	private void UpdateTotalPrice()
	{
		// Example: three genres where one choice is attached, one is owned and one costs 40 rubies
		// gives a total of 40.
		if(IsEnableItemNothing(m_EnableGenreItem))
		{
			m_SelectModeParts.totalPrice.SetText("---");
		}
		else
		{
			int totalPrice = 0;
			for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
			{
				//編集中の機器に付いている部品と所持している部品は合計に含めない
				if(IsEditMode() && m_SelectCDP.IsSubObjectsContain(m_SelectedParts[i]))
				{
					continue;
				}
				if(0 < PlayerController.GetItemCount(m_SelectedParts[i]))
				{
					continue;
				}
				totalPrice += GameController.GetRubyPriceAfterFixed(m_SelectedParts[i]);
			}
			m_SelectModeParts.totalPrice.SetText(totalPrice.ToString());
		}
	}

	private void ChangeAllLayer(Transform target) 
	{
		// Sets the layer on this object, then recurses depth first through every descendant.
		target.gameObject.layer = LayerMask.NameToLayer("Drarivan UI");
		foreach (Transform gObjectChild in target)
		{
			ChangeAllLayer(gObjectChild);
		}
	}

	private void ModeChange(bool selectMode, bool resultMode, bool useRubyMode)
	{
		// Every call in this class passes exactly one true, so only one of the three views is
		// shown at a time.
		m_SelectMode.SetActive(selectMode);
		m_ResultMode.SetActive(resultMode);
		m_UseRubyMode.SetActive(useRubyMode);
	}

	private void CloseUI()
	{
	}
		
	private void SetItemFrameColor(int genreIndex, ItemList partItem)
	{
		// Looks up the part's button index in the genre and resets all frames, then highlights
		// that one frame only when the genre is marked chosen; clearing first keeps a single
		// highlight.
		int partIndex = m_ObjectInfo.GetPartsIndexFromParts(genreIndex, partItem);
		ClearItemFrameColor();
		if(m_HasSelectedInGenre[genreIndex])
		{
			m_ItemButtonList[partIndex].frame.color = m_ItemFrameSelectedColor;
		}
	}

	private void ClearItemFrameColor()
	{
		foreach(ItemButtonParts item in m_ItemButtonList)
		{
			item.frame.color = m_ItemFrameDefaultColor;
		}
	}

	private void SetTabButtonScale(int genreIndex)
	{
		// The current tab is drawn at full size and the others at 0.8 in x and y.
		for (int i = 0; i < m_TabButtonList.Count; i++)
		{
			if(i == genreIndex)
			{
				m_TabButtonList[i].parent.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				m_TabButtonList[i].parent.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			}
		}
	}

	//機器を生成してカーソルを置く処理
	private void StartMoveMode(List<ItemList> subObjects, List<ItemList> notEnough)
	{
		// Passes the missing parts along with all chosen parts, then closes this dialog and the
		// shop dialog.
		GameController.sInstance.GenerateCDP(m_SelectItem, subObjects, notEnough);
		UIController.CloseShopAkindoCDPDialog();
		UIController.CloseDialog("DialogSHOP");
	}

	private float GetResultPricePosition(int max, int index)
	{
		// Vertical offset of a result row: rows are 90 apart and centred on zero. Example: max 3
		// gives (3-1)*45 = 90, so rows sit at 90, 0 and -90; max 2 gives 45 and -45.
		float posBY1 = (max - 1) * 45;
		return posBY1 - index * 90;
	}

	/// <summary>
	/// Selectability of each part of one genre, in the genre's object order.
	/// </summary>
	private class EnableGenreItem
	{
		public List<EnablePartsItem> parts;

		public EnableGenreItem()
		{
			this.parts = new List<EnablePartsItem>();
		}

		public ItemList GetFirstEnable()
		{
			// Returns the first selectable part, or ItemList.NONE when no part is selectable.
			for (int i = 0; i < parts.Count; i++)
			{
				if(parts[i].isEnable)
				{
					return parts[i].item;
				}
			}
			return ItemList.NONE;
		}

		public int GetEnableCount()
		{
			// SetUICustomParts uses this count to pick the position layout.
			int count = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				if(parts[i].isEnable)
				{
					count++;
				}
			}
			return count;
		}

		public class EnablePartsItem
		{
			public bool isEnable;
			public ItemList item;
			public EnablePartsItem(ItemList item, bool isEnable)
			{
				this.isEnable = isEnable;
				this.item = item;
			}

			/// <summary>
			/// Copy constructor that takes both fields from another entry.
			/// </summary>
			public EnablePartsItem(EnablePartsItem target)
			{
				isEnable = target.isEnable;
				item = target.item;
			}
		}

	}

	#region Dialog Open/Close Actions

	protected override void StartOpen()
	{

	}

	protected override void Open()
	{

	}

	protected override void FinishOpen()
	{
		// Notifies the tutorial once the dialog has finished opening.
		Tutorial_CDP.OnShowAkindoCDPDialog();
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
		CloseUI();
	}

	protected override void Close()
	{

	}

	protected override void FinishClose()
	{
		// The dialog object is deactivated once closing finishes.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Makes the dialog skip its open animation.
	/// </summary>
	protected override bool DontPlayOpenAnimation
	{
		get 
		{
			return true;	
		}
	}

	#endregion
}
