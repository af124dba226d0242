/*
 * Shows the level-up dialog. StartOpen reads the reached level's six unlock slots from the level
 * table and filters them by function unlocks and special rules. It then fills the slot widgets, or
 * a merged animal box over slots 0–2 when slot 0 is an animal building, and finishes by calling
 * SetIconPos for layout and UIAnimation for animations. m_AnimalGetFlag is set while the slots are
 * filled and steers both later calls, so StartOpen must run first. The coin reward counted on open
 * is paid only in FinishClose, and FixedUpdate reports finished animal-box sprite loads to
 * DynamicSpriteManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DynamicAtlas;

/// <summary>
/// Dialog lifecycle hooks come from DialogBase. Only StartOpen, Opened and FinishClose do work
/// here; the other open and close hooks are empty.
/// </summary>
public class LvUpDialog : DialogBase
{
	// Miscellaneous /////////////////////////////////////////////////////////////////

	public TextMeshHelper	m_LevelFont;
	/// <summary>
	/// Each child that carries a ParticleEmitter has its emission switched by ShowClackerParticle
	/// and HideClackerParticle; other children are ignored.
	/// </summary>
	public Transform		m_Crackers;
	public BackLightAnimation	m_LevelBackLight;
	/// <summary>
	/// One widget per unlock slot, matched by index to the six-entry list built in StartOpen. For
	/// index 0, the widget's parent is the frame that SetIconPos sizes and moves. The layouts
	/// address indices up to 5.
	/// </summary>
	public Transform[]		m_UnlockItemList;
	/// <summary>
	/// Replaces slot widgets 0–2 when slot 0 holds an animal building. StartOpen fills it through
	/// its children named MainItem, SubItem_0, SubItem_1, New, BackLight, Name and Name_r.
	/// </summary>
	public Transform		m_AnimalBox;
	public TextMeshHelper	m_LevelUpText;	// レベルアップ文言
	/// <summary>
	/// Played only when the animal box is in use, from UIAnimation.
	/// </summary>
	public	Animation		m_AnimalSubItem0;
	public	Animation		m_AnimalSubItem1;
	public	Transform		m_CloseButton;
	
	// Private Member Variables //////////////////////////////////////////////////////

	// ルアーコイン加算分
	private int m_CoinCounter;

	// 40レベル以降:鶏小屋アイテム用
	private bool m_AnimalGetFlag = false;

	private float				m_DeltaTime;

	// レベルアップ文言ソート後のアイテムが入ったリスト
	private List<int> m_NewItemNum = new List<int>();

	/// <summary>
	/// Sprites inside the animal box, set only when that box is filled. They stay null otherwise,
	/// which FixedUpdate checks.
	/// </summary>
	private exSprite m_Animal1;
	private exSprite m_Animal2;
	private exSprite m_Animal3;
	
	//////////////////////////////////////////////////////////////////////////////////
	// virtual functions
	//////////////////////////////////////////////////////////////////////////////////
	
	protected override void StartOpen()
	{
		// Clears the player's pending level-up flag before the dialog is built.
		PlayerController.SetLvUpFlag(false);

		int		LevelUpLevel;
		// Used only for the New and BackLight check on each slot. The fishing-level pass further
		// down reads FishingController.GetLevel() instead.
		int		FishingLv = FishingController.sInstance.m_DummyLevel;
		int		m_ShopBadgeCounter		= 0;
		// This local hides the field of the same name. The value only reaches FinishClose through
		// the copy made after the badge logic.
		int		m_CoinCounter			= 0;


		// The dummy level is both the number shown and the index into Level.Param for every slot
		// lookup below.
		LevelUpLevel = PlayerController.GetDummyLevel();
		m_LevelFont.SetText(LevelUpLevel.ToString());

		// Level・Bg フェードイン速度設定
		m_LevelBackLight.SetSpeedRate(0.1f);

		// Closeボタンを無効化する
		m_CloseButton.GetComponent<ButtonManager>().SetDisableCollider();

		LevelController	Level = GameController.sInstance.m_LevelController;
		ItemListParam	ItemData = GameController.sInstance.m_ItemList;

		// Always ends up with exactly six entries, one per slot. Each of the six blocks adds
		// either the item or a NONE placeholder, so index i keeps matching widget i.
		List<ItemList> UnlockItemList = new List<ItemList>();
		
		// last #reworked reward item.
		if( Level.Param[LevelUpLevel].LevelUnLockItem_0 != ItemList.NONE 
			&& FunctionController.I.IsFunctionUnlocked(ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_0].FunctionType)
		  )
		{
			UnlockItemList.Add(Level.Param[LevelUpLevel].LevelUnLockItem_0);

			if( Level.Param[LevelUpLevel].LevelUnLockItem_0 != ItemList.NONE )
			{
				if( ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_0].ShopType != ShopType.NONE && ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_0].ShopType != ShopType.AD_BONUS )
				{
					// Badgeつける場合はこちらに加算
					m_ShopBadgeCounter++;

				}
				else if( Level.Param[LevelUpLevel].LevelUnLockItem_0 == ItemList.COIN )
				{
					m_CoinCounter = Level.Param[LevelUpLevel].LevelUnLockItemCount_0;
				}
			}
		}
		else
		{
			UnlockItemList.Add( ItemList.NONE );
		}

		if( Level.Param[LevelUpLevel].LevelUnLockItem_1 != ItemList.NONE 
			&& FunctionController.I.IsFunctionUnlocked(ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_1].FunctionType)
		   )
		{
			UnlockItemList.Add(Level.Param[LevelUpLevel].LevelUnLockItem_1);

			if( Level.Param[LevelUpLevel].LevelUnLockItem_1 != ItemList.NONE )
			{
				if( ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_1].ShopType != ShopType.NONE && ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_1].ShopType != ShopType.AD_BONUS )
				{
					// Badgeつける場合はこちらに加算
					m_ShopBadgeCounter++;
				}
				else if( Level.Param[LevelUpLevel].LevelUnLockItem_1 == ItemList.COIN )
				{
					m_CoinCounter = Level.Param[LevelUpLevel].LevelUnLockItemCount_1;
				}
			}
		}
		else
		{
			UnlockItemList.Add( ItemList.NONE );
		}

		if( Level.Param[LevelUpLevel].LevelUnLockItem_2 != ItemList.NONE 
			&& FunctionController.I.IsFunctionUnlocked(ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_2].FunctionType)
		   )
		{
			UnlockItemList.Add(Level.Param[LevelUpLevel].LevelUnLockItem_2);

			if( Level.Param[LevelUpLevel].LevelUnLockItem_2 != ItemList.NONE )
			{
				if( ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_2].ShopType != ShopType.NONE && ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_2].ShopType != ShopType.AD_BONUS )
				{
					// Badgeつける場合はこちらに加算
					m_ShopBadgeCounter++;
				}
				else if( Level.Param[LevelUpLevel].LevelUnLockItem_2 == ItemList.COIN )
				{
					m_CoinCounter = Level.Param[LevelUpLevel].LevelUnLockItemCount_2;
				}
			}
		}
		else
		{
			UnlockItemList.Add(ItemList.NONE );
		}

		if( Level.Param[LevelUpLevel].LevelUnLockItem_3 != ItemList.NONE 
			&& FunctionController.I.IsFunctionUnlocked(ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_3].FunctionType)
		   )
		{
			UnlockItemList.Add(Level.Param[LevelUpLevel].LevelUnLockItem_3);

			if( Level.Param[LevelUpLevel].LevelUnLockItem_3 != ItemList.NONE )
			{
				if( ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_3].ShopType != ShopType.NONE && ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_3].ShopType != ShopType.AD_BONUS )
				{
					// Badgeつける場合はこちらに加算
					m_ShopBadgeCounter++;
					// Only slot 3 takes a chicken coop out of the new-shop list, and only when the
					// coop counts toward the badge.
					if (Level.Param[LevelUpLevel].LevelUnLockItem_3 == ItemList.CHICKENCOOP)
					{
						PlayerController.RemoveNewShopItemList(Level.Param[LevelUpLevel].LevelUnLockItem_3);
					}
				}
				else if( Level.Param[LevelUpLevel].LevelUnLockItem_3 == ItemList.COIN )
				{
					m_CoinCounter = Level.Param[LevelUpLevel].LevelUnLockItemCount_3;
				}
			}
		}
		else
		{
			UnlockItemList.Add(ItemList.NONE );
		}

		if( Level.Param[LevelUpLevel].LevelUnLockItem_4 != ItemList.NONE 
			&& FunctionController.I.IsFunctionUnlocked(ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_4].FunctionType)
		   )
		{
			UnlockItemList.Add(Level.Param[LevelUpLevel].LevelUnLockItem_4);

			if( Level.Param[LevelUpLevel].LevelUnLockItem_4 != ItemList.NONE )
			{
				if( ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_4].ShopType != ShopType.NONE && ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_4].ShopType != ShopType.AD_BONUS )
				{
					// Badgeつける場合はこちらに加算
					m_ShopBadgeCounter++;
				}
				else if( Level.Param[LevelUpLevel].LevelUnLockItem_4 == ItemList.COIN )
				{
					m_CoinCounter = Level.Param[LevelUpLevel].LevelUnLockItemCount_4;
				}
			}
		}
		else
		{
			UnlockItemList.Add(ItemList.NONE );
		}

		if( Level.Param[LevelUpLevel].LevelUnLockItem_5 != ItemList.NONE 
			&& FunctionController.I.IsFunctionUnlocked(ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_5].FunctionType)
		   )
		{
			UnlockItemList.Add(Level.Param[LevelUpLevel].LevelUnLockItem_5);

			if( Level.Param[LevelUpLevel].LevelUnLockItem_5 != ItemList.NONE )
			{
				if( ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_5].ShopType != ShopType.NONE && ItemData.Param[(int)Level.Param[LevelUpLevel].LevelUnLockItem_5].ShopType != ShopType.AD_BONUS )
				{
					// Badgeつける場合はこちらに加算
					m_ShopBadgeCounter++;
				}
				else if( Level.Param[LevelUpLevel].LevelUnLockItem_5 == ItemList.COIN )
				{
					m_CoinCounter = Level.Param[LevelUpLevel].LevelUnLockItemCount_5;
				}
			}
		}
		else
		{
			UnlockItemList.Add(ItemList.NONE );
		}

		// From level 100, DRARIVAN is blanked out until the second island is unlocked. The slot
		// stays in the list as NONE, so slot positions do not move.
		if (100 <= LevelUpLevel && !FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
		{
			for (int i = 0; i < UnlockItemList.Count; ++i) 
			{
				if (UnlockItemList [i] == ItemList.DRARIVAN) 
				{
					UnlockItemList [i] = ItemList.NONE;
				}
			}
		}

		// Remove drops the first CHICKENCOOP and appending NONE keeps the count at six. For
		// example, [A, COOP, B, NONE, NONE, NONE] becomes [A, B, NONE, NONE, NONE, NONE], so the
		// later slots shift left by one.
		if (UnlockItemList.Any (c => c == ItemList.CHICKENCOOP)) 
		{
			UnlockItemList.Remove (ItemList.CHICKENCOOP);
			UnlockItemList.Add (ItemList.NONE);
		}

		//レベル解放タイプ
		foreach (ItemListParam.InnerClass item in GameController.sInstance.m_ItemList.GetItemsRequiredFishingLv())
		{
			if(item.UnLockLevel == LevelUpLevel && item.UnLockFishingLevel <= FishingController.GetLevel() && FunctionController.I.IsFunctionUnlocked(item.FunctionType) && !UnlockItemList.Contains(item.ObjectName))
			{
				for (int i = 0; i < UnlockItemList.Count - 1; ++i) 
				{
					if( UnlockItemList[i] == ItemList.NONE )
					{
						UnlockItemList [i] = item.ObjectName;
						break;
					}
				}
			}
		}

		// At level 4 the badge count is one lower. Two qualifying shop items give a badge of 1,
		// and a single item still calls ShopBadgeOn, with 0.
		if ((m_ShopBadgeCounter > 0))
		{
			if (LevelUpLevel == 4)
			{
				m_ShopBadgeCounter--;
			}
			UIController.ShopBadgeOn(m_ShopBadgeCounter, UIController.BadgeType.NORMAL);
		}
		
		// The PKids shop badge appears once per campaign name. The prefs flag is written before
		// the badge is shown, so later level-ups skip it.
		if (!FriendIslandController.In() && 10 <= PlayerController.GetLevel() && EventController.IS_ACTIVE_CAMPAIGN_DECOPARTS && !PrefsAccessor.HasCampaingBadgeShown(EventController.CAMPAIGN_DECOPARTS_NAME) && EventController.CAMPAIGN_DECOPARTS_NAME == PKidsSettings.EVENT_NAME)
		{
			PrefsAccessor.EnableCampaignBadgeShown(EventController.CAMPAIGN_DECOPARTS_NAME);
			UIController.ShopPKidsBadgeOn();
		}

		// Hands the coin count to the field read by FinishClose.
		this.m_CoinCounter = m_CoinCounter;
		
		ItemListParam param = GameController.sInstance.m_ItemList;
		// set texture
		int count = 0;

		m_AnimalGetFlag = false;
		exAtlas m_StampAtlas = m_AnimalBox.FindChild ("MainItem").GetComponent<exSprite>().atlas;

		// count is the number of visible widgets. Hidden slots (NONE, EXTENDSHOP,
		// CRUISESHIP_EXTEND) add nothing, and the animal box adds 3.
		for (int i = 0; i < m_UnlockItemList.Length; ++i)
		{
			if (UnlockItemList [ i ] == ItemList.NONE)
			{
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			else if( UnlockItemList [i] == ItemList.EXTENDSHOP )
			{
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			else if (UnlockItemList [i] == ItemList.CRUISESHIP_EXTEND )
			{
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			else if (m_AnimalGetFlag || UnlockItemList [ i ] == ItemList.CHICKENCOOP 
				|| UnlockItemList [ i ] == ItemList.COWPASTURE 
				|| UnlockItemList [ i ] == ItemList.APIARY 
				|| UnlockItemList [ i ] == ItemList.PIGPEN
				)
			{
				// The merged box is used only when the animal building is in slot 0. At any other
				// index it is drawn as a normal single slot.
				if(i == 0)
				{
					foreach (Transform item in m_AnimalBox) 
					{
						exSprite specsprite;
						specsprite = item.GetComponent<exSprite>();

						switch (item.name) 
						{
							// Each box sprite turns off auto-loading, cancels any pending load,
							// assigns the item sprite and then loads it at synchronous priority.
							// The main sprite takes slot 0's item; both sub sprites and both name
							// labels take slot 2's item.
							case "MainItem":
							m_Animal1 = specsprite;
							specsprite.dynamicAtlasAutoLoad = false;
							specsprite.loadAsync = true;
							specsprite.CancelLoad();
							SpriteUtility.SetItemSprite3 (specsprite, UnlockItemList [ 0 ], ItemMaterialType.Default);
							specsprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.SYNCHRONIZATION_NPC);
							break;
							case "SubItem_0":
							m_Animal2 = specsprite;
							specsprite.dynamicAtlasAutoLoad = false;
							specsprite.loadAsync = true;
							specsprite.CancelLoad();
							SpriteUtility.SetItemSprite3 (specsprite, UnlockItemList [ 2 ], ItemMaterialType.Default);
							specsprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.SYNCHRONIZATION_NPC);
							// Fits the longer side of the sub sprite to 150 units.
							specsprite.scale = GetSpriteAutoScale (specsprite, 150.0f);
							break;
							case "SubItem_1":
							m_Animal3 = specsprite;
							specsprite.dynamicAtlasAutoLoad = false;
							specsprite.loadAsync = true;
							specsprite.CancelLoad();
							SpriteUtility.SetItemSprite3 (specsprite, UnlockItemList [ 2 ], ItemMaterialType.Default);
							specsprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.SYNCHRONIZATION_NPC);
							specsprite.scale = GetSpriteAutoScale (specsprite, 150.0f);
							break;
							case "New":
							case "BackLight":
							item.gameObject.SetActive(true);
							break;
							case "Name_r":
							
							string name_r;
							int i_r;
							
							// The "_r" string key holds the secondary name. In Japanese,
							// everything before the first "(" is cut, so "ABC(def)" becomes
							// "(def)". A missing key gives an empty label.
							name_r = GameString.GetString (UnlockItemList[2].ToString () + "_r");
							
							if( name_r != null )
							{
								i_r = 0;
								if (Property.LanguageIndex == Property.LANGUAGES.JP)
								{
									i_r = name_r.IndexOf ("(");
									name_r = name_r.Remove (0, i_r );
									i_r = name_r.Length;
								}
								else
								{
									i_r = name_r.Length;
								}
								
								item.GetComponent<TextMesh>().characterSize = 6.0f;
							}
							else
							{
								name_r = string.Empty;
							}
							item.GetComponent<TextMeshHelper>().SetText(name_r);	
							break;
							case "Name":
							
							string name = GameString.GetString (UnlockItemList[2].ToString ());
							// The font size steps down with name length, as set by
							// GetCharacterSize.
							item.GetComponent<TextMesh>().characterSize = GetCharacterSize(name.Length, Property.LanguageIndex);
							item.GetComponent<TextMeshHelper>().SetText(name);
							break;
						}
					}
					// Hides slot widgets 0–2 and shows the box in their place. i += 2, plus the
					// loop's ++, resumes at slot 3, and count grows by 3 for the three slots
					// covered.
					m_UnlockItemList [ 0 ].gameObject.SetActive (false);
					m_UnlockItemList [ 1 ].gameObject.SetActive (false);
					m_UnlockItemList [ 2 ].gameObject.SetActive (false);
					m_AnimalBox.gameObject.SetActive (true);
					m_AnimalGetFlag = true;
					i = i + 2;
					count += 3;
				}
				else
				{
					foreach (Transform item in m_UnlockItemList[ i ]) 
					{
						switch (item.name) 
						{
							case "Item":
							item.GetComponent<ItemIconSprite>().SetSprite(UnlockItemList[i], null);
							break;
							case "New":
							case "BackLight":
							// New and BackLight appear only when the item unlocks at exactly this
							// level and the fishing level captured at the start meets its
							// requirement.
							ItemListParam.InnerClass paramItem0 = param.Param [(int)UnlockItemList [i]];
							if (paramItem0.UnLockLevel == LevelUpLevel && paramItem0.UnLockFishingLevel <= FishingLv)
								item.gameObject.SetActive (true);
							else
								item.gameObject.SetActive (false);
							break;
							case "Name_r":
							string name_r0;
							int i_r0;
							
							name_r0 = GameString.GetString (UnlockItemList[ i ].ToString () + "_r");
							
							if( name_r0 != null )
							{
								i_r0 = 0;
								if (Property.LanguageIndex == Property.LANGUAGES.JP)
								{
									i_r0 = name_r0.IndexOf ("(");
									name_r0 = name_r0.Remove (0, i_r0 );
									i_r0 = name_r0.Length;
								}
								else
								{
									i_r0 = name_r0.Length;
								}
								
								item.GetComponent<TextMesh>().characterSize = 6.0f;
							}
							else
							{
								name_r0 = string.Empty;
							}
							item.GetComponent<TextMeshHelper>().SetText(name_r0);
							break;
							case "Name":
							string name0 = GameString.GetString (UnlockItemList[ i ].ToString ());
							item.GetComponent<TextMesh>().characterSize = GetCharacterSize(name0.Length, Property.LanguageIndex);
							item.GetComponent<TextMeshHelper>().SetText(name0);
							break;
						}
					}
					m_UnlockItemList[ i ].gameObject.SetActive (true);
					count++;
				}
			}
			else
			{
				foreach (Transform item in m_UnlockItemList[ i ]) 
				{
					switch (item.name) 
					{
						case "Item":
						// Resets the icon tint to white before setting the sprite. The
						// animal-branch slots skip this reset.
						item.GetComponent<exSprite>().color = Color.white;
						item.GetComponent<ItemIconSprite>().SetSprite(UnlockItemList[i], null);
						break;
						case "New":
						case "BackLight":
						ItemListParam.InnerClass paramItem = param.Param [(int)UnlockItemList [i]];
						if (paramItem.UnLockLevel == LevelUpLevel && paramItem.UnLockFishingLevel <= FishingLv)
							item.gameObject.SetActive (true);
						else
							item.gameObject.SetActive (false);
						break;
						case "Name_r":
						string name_r;
						int i_r;

						name_r = GameString.GetString (UnlockItemList[ i ].ToString () + "_r");

						if( name_r != null )
						{						
							i_r = 0;
							if (Property.LanguageIndex == Property.LANGUAGES.JP)
							{
								i_r = name_r.IndexOf ("(");
								name_r = name_r.Remove (0, i_r );
								i_r = name_r.Length;
							}
							else
							{
								i_r = name_r.Length;
							}						
							
							item.GetComponent<TextMesh>().characterSize = 6.0f;
						}
						else
						{
							name_r = string.Empty;	
						}
						item.GetComponent<TextMeshHelper>().SetText(name_r);	
						break;
						case "Name":
						string name = GameString.GetString (UnlockItemList[ i ].ToString ());
						item.GetComponent<TextMesh>().characterSize = GetCharacterSize(name.Length, Property.LanguageIndex);
						if (UnlockItemList[ i ] == ItemList.COIN)
						{
							// For coins, the count formatted by Util.Number2StringComma is placed
							// before the item name.
							item.GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(m_CoinCounter) + name);
						}
						else
						{
							item.GetComponent<TextMeshHelper>().SetText(name);
						}
						break;
					}
				}
				m_UnlockItemList[ i ].gameObject.SetActive (true);
				// This branch only runs while no animal box has been set, because afterwards the
				// animal branch takes every slot. So the box ends up hidden whenever an ordinary
				// slot is shown.
				m_AnimalBox.gameObject.SetActive (false);
				count++;
			}
		}

		// The text depends on the final slot list, after filtering and fishing-level filling.
		m_LevelUpText.SetText(GetLevelUpText(Level, LevelUpLevel, UnlockItemList));

		// Layout needs the final count and m_AnimalGetFlag from the loop above.
		SetIconPos(count);

		UIAnimation("start", count);

		// Saves on the next frame so the level-up state is stored after opening.
		AutoSave.SaveWhenNextFrame(true);
	}

	/// <summary>
	/// Picks a font size from name length. Outside English: more than 10 chars gives 5, 8–10 gives
	/// 6, and up to 7 gives 8, so a 9-char name gets 6. In English: more than 14 gives 6, otherwise
	/// 8.
	/// </summary>
	private int GetCharacterSize(int charCount, Property.LANGUAGES languageIndex)
	{
		if (languageIndex != Property.LANGUAGES.EN)
		{
			if (10 < charCount)
			{
				return 5;
			}
			else if (7 < charCount)
			{
				return 6;
			}
			else
			{
				return 8;
			}
		}
		else
		{
			if (14 < charCount)
			{
				return 6;
			}
			else
			{
				return 8;
			}
		}
	}

	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		// The touch check runs once the open transition has finished.
		CheckTouch();
	}
		
	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	/// <summary>
	/// Order on close: the tutorial hook first, then the coin payout counted on open (only when
	/// positive), then the UI level-up notice, and finally the dialog deactivates itself.
	/// </summary>
	protected override void FinishClose()
	{
		TutorialController.OnLevelUp();

		if (m_CoinCounter > 0)
		{
			PlayerController.AddDummyMoney(m_CoinCounter, true);
		}
		
		// Send Message
		if( UIController.sInstance != null )
		{
			UIController.sInstance.OnLevelUp();
		}

		this.gameObject.SetActive (false);
	}

	//////////////////////////////////////////////////////////////////////////////////
	// event functions
	//////////////////////////////////////////////////////////////////////////////////

	public override void ButtonReleased(ButtonManager iButton)
	{		
		// CloseButton closes through UIController by this dialog's name and stops the cracker
		// particles. ButtonPressed does the same.
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(this.name);

			HideClackerParticle();
			break;
		}
	}

	public void ButtonPressed(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(this.name);
			
			HideClackerParticle();
			return;
		}

		// Any other button replays the tap animation on the ItemIconBox child with the same name.
		// Stop before Play makes repeated taps restart it from the beginning.
		Transform iconBox = this.transform.FindChild("ItemIconBox");
		if (iconBox != null)
		{			
			foreach (Transform item in iconBox) 
			{
				if(item.name == iButton.name)
				{
					item.GetComponent<Animation>().Stop();
					item.GetComponent<Animation>().Play("TapLevelUpIcon");
				}
			}
		}
	}

	/// <summary>
	/// The animal box counts as one widget here, not three. Box plus two slots gives count 5 - 2 =
	/// 3, which selects the wide 750 frame.
	/// </summary>
	private void SetIconPos(int count)
	{
		count = m_AnimalGetFlag ? count - 2 : count;
		
		// Set Bg and TextPos
		this.GetComponent<exSpriteBorder>().width = count >= 3 ? 750.0f : 630.0f;

		foreach (Transform item in this.transform) 
		{
			switch (item.name) 
			{
				case "Bg":
					item.GetComponent<exSpriteBorder>().width = count >= 3 ? 350.0f : 290.0f;
					break;
				case "CloseButton":
					item.localPosition = count >= 3 ? new Vector3( 540.0f, 300.0f, -75.0f) : new Vector3( 430.0f, 300.0f, -75.0f);
					break;
				// Two rows are used from 4 widgets with the animal box and from 5 without, so Star
				// and LevelUpText move up at those counts.
				case "Star":
					if (m_AnimalGetFlag)
					{
						item.localPosition = count >= 4 ? new Vector3( -440.0f, 200.0f, -3.0f ) : new Vector3( 0.0f, 190.0f, -3.0f );
					}
					else
					{
						item.localPosition = count >= 5 ? new Vector3( -440.0f, 200.0f, -3.0f ) : new Vector3( 0.0f, 190.0f, -3.0f );
					}
					break;
				case "LevelUpText":
					if (m_AnimalGetFlag)
					{
						item.localPosition = count >= 4 ? new Vector3( 0.0f, 175.0f, -5.0f ) : new Vector3( 0.0f, 60.0f, -5.0f );
					}
					else
					{
						item.localPosition = count >= 5 ? new Vector3( 0.0f, 175.0f, -5.0f ) : new Vector3( 0.0f, 60.0f, -5.0f );
					}
					break;
			}
		}

		for (int i = 0; i < m_UnlockItemList.Length; ++i) 
		{
			float width = 0.0f;
			float height = 0.0f;
			
			Vector3 newV0 = Vector3.zero;
			Vector3 newV1 = Vector3.zero;
			Vector3 newV2 = Vector3.zero;
			Vector3 newV3 = Vector3.zero;
			
			// One widget gets a large 220×220 card. Two to four ordinary widgets get 170×220, and
			// everything else, including the animal box, gets the compact 160×150 card with raised
			// inner positions.
			if (count < 2)
			{
				width = 220.0f;
				height = 220.0f;
				newV0 = new Vector3( 0.0f, 140.0f, -3.0f );
				newV1 = new Vector3( 0.0f,  -90.0f, -5.0f );
				newV2 = new Vector3( 0.0f, -120.0f, -5.0f );
				newV3 = new Vector3( 0.0f,   -2.0f, -2.0f );
			}
			else if (count < 5 && !m_AnimalGetFlag)
			{
				width = 170.0f;
				height = 220.0f;
				newV0 = new Vector3( 0.0f, 140.0f, -3.0f );
				newV1 = new Vector3( 0.0f,  -90.0f, -5.0f );
				newV2 = new Vector3( 0.0f, -120.0f, -5.0f );
				newV3 = new Vector3( 0.0f,   -2.0f, -2.0f );
			}
			else
			{
				width = 160.0f;
				height = 150.0f;
				newV0 = new Vector3( 0.0f, 85.0f, -3.0f );
				newV1 = new Vector3( 0.0f, -60.0f, -5.0f );
				newV2 = new Vector3( 0.0f, -90.0f, -5.0f );
				newV3 = new Vector3( 0.0f,   5.0f, -2.0f );
			}

			// Slot 0 is sized through its parent frame, matching the frame moved in the position
			// switch below.
			Transform outsideframe = i == 0 ? m_UnlockItemList[ i ].parent.transform : m_UnlockItemList[ i ];

			var spriteborder = outsideframe.GetComponent<exSpriteBorder>();
			

			
			// With the animal box, heights and inner positions depend only on whether count is at
			// least 4. The box frame is 320 wide, and its main sprite scales 1.5 in two rows or
			// 2.0 in one.
			if (m_AnimalGetFlag)
			{
				height = count >= 4 ? 150.0f : 220.0f;
				
				newV0 = count >= 4 ? new Vector3( 0.0f, 85.0f, -3.0f ) : new Vector3( 0.0f, 140.0f, -3.0f );
				newV1 = count >= 4 ? new Vector3( 0.0f, -60.0f, -5.0f ) : new Vector3( 0.0f, -90.0f, -5.0f );
				newV2 = count >= 4 ? new Vector3( 0.0f, -90.0f, -5.0f ) : new Vector3( 0.0f, -120.0f, -5.0f );
				newV3 = count >= 4 ? new Vector3( 0.0f,   5.0f, -2.0f ) : new Vector3( 0.0f,   -2.0f, -2.0f );
				
				spriteborder.height = height;
				
				if (i == 0)
				{
					spriteborder.width = 320.0f;
					m_AnimalBox.FindChild ("New").transform.localPosition = newV0;
					m_AnimalBox.FindChild ("Name").transform.localPosition = newV1;
					m_AnimalBox.FindChild ("Name_r").transform.localPosition = newV2;
					m_AnimalBox.FindChild ("MainItem").transform.localPosition = newV3;
					m_AnimalBox.FindChild ("MainItem").GetComponent<exSprite>().scale = count >= 4 ? new Vector2(1.5f, 1.5f) : new Vector2(2.0f, 2.0f);
				}
				else
				{
					spriteborder.width = width;
					m_UnlockItemList[ i ].FindChild ("New").transform.localPosition = newV0;
					m_UnlockItemList[ i ].FindChild ("Name").transform.localPosition = newV1;
					m_UnlockItemList[ i ].FindChild ("Name_r").transform.localPosition = newV2;
					m_UnlockItemList[ i ].FindChild ("Item").transform.localPosition = newV3;
				}
			}
			else
			{
				spriteborder.width = width;
				spriteborder.height = height;
				
				m_UnlockItemList[ i ].FindChild ("New").transform.localPosition = newV0;
				m_UnlockItemList[ i ].FindChild ("Name").transform.localPosition = newV1;
				m_UnlockItemList[ i ].FindChild ("Name_r").transform.localPosition = newV2;
				m_UnlockItemList[ i ].FindChild ("Item").transform.localPosition = newV3;
			}
			
		}
		
		// Places the frames for each count. With the animal box, slots 3–5 follow the box. Counts
		// not listed, such as the box alone, leave positions unchanged.
		if (m_AnimalGetFlag)
		{
			switch (count) 
			{
			case 2:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -140.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 3 ].localPosition = new Vector3( 250.0f, -170.0f, 1.0f );
				break;
			case 3:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -250.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 3 ].localPosition = new Vector3( 125.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 4 ].localPosition = new Vector3( 375.0f, -170.0f, 1.0f );
				break;
			case 4:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -120.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 3 ].localPosition = new Vector3( 250.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 4 ].localPosition = new Vector3( -125.0f, -235.0f, 0.0f );
				m_UnlockItemList[ 5 ].localPosition = new Vector3( 125.0f, -235.0f, 0.0f );
				break;
			}
		}
		else
		{
			switch (count) 
			{
			case 1:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( 0.0f, -170.0f, 1.0f );
				break;
			case 2:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -125.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 1 ].localPosition = new Vector3( 125.0f, -170.0f, 1.0f );
				break;
			case 3:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -250.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 1 ].localPosition = new Vector3( 0.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 2 ].localPosition = new Vector3( 250.0f, -170.0f, 1.0f );
				break;
			case 4:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -375.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 1 ].localPosition = new Vector3( -125.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 2 ].localPosition = new Vector3( 125.0f, -170.0f, 1.0f );
				m_UnlockItemList[ 3 ].localPosition = new Vector3( 375.0f, -170.0f, 1.0f );
				break;
				
			case 5:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -250.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 1 ].localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 2 ].localPosition = new Vector3( 250.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 3 ].localPosition = new Vector3( -125.0f, -235.0f, 0.0f );
				m_UnlockItemList[ 4 ].localPosition = new Vector3( 125.0f, -235.0f, 0.0f );
				break;
				
			case 6:
				m_UnlockItemList[ 0 ].parent.localPosition = new Vector3( -250.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 1 ].localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 2 ].localPosition = new Vector3( 250.0f, 0.0f, 0.0f );
				m_UnlockItemList[ 3 ].localPosition = new Vector3( -250.0f, -235.0f, 0.0f );
				m_UnlockItemList[ 4 ].localPosition = new Vector3( 0.0f, -235.0f, 0.0f );
				m_UnlockItemList[ 5 ].localPosition = new Vector3( 250.0f, -235.0f, 0.0f );
				break;
			}
		}
		

	}

	/// <summary>
	/// The StartOpen count includes 3 for the animal box and loses only 1 here. Box plus two slots
	/// gives 5 - 1 = 4, which stays on the one-row animations.
	/// </summary>
	private void UIAnimation(string type, int itemCount = 0)
	{
		if (m_AnimalGetFlag)
		{
			itemCount--;

			m_AnimalSubItem0.Play("SubItem0Animation");
			m_AnimalSubItem1.Play("SubItem1Animation");
		}

		m_CloseButton.GetComponent<Animation>().Play("CloseButtonAnimation");
		
		// More than four widgets means two rows. Each child first tries "<name>_<type>2Animation",
		// such as "Bg_start2Animation", and falls back to "<name>_<type>Animation".
		if ( 4 < itemCount ) 
		{
			foreach (Transform item in this.transform) 
			{
				string animationName = item.name + "_" + type + "2Animation";
				
				if (item.GetComponent<Animation>() != null)
				{
					if (item.GetComponent<Animation>() [ animationName ] != null) 
					{
						item.GetComponent<Animation>().Play(animationName);
					} 
					else 
					{
						animationName = item.name + "_" + type + "Animation";
						if (item.GetComponent<Animation>() [ animationName ] != null) 
						{
							item.GetComponent<Animation>().Play(animationName);
						}
					}
				}
				
				if (item.name == "ItemIconBox")
				{
					// Icon children animate only while active, so hidden slots stay still.
					foreach (Transform iconPart in item) 
					{
						animationName = iconPart.name + "_" + type + "Animation";
						if (iconPart.GetComponent<Animation>() != null && iconPart.gameObject.activeSelf && iconPart.GetComponent<Animation>() [ animationName ] != null) 
						{
							iconPart.GetComponent<Animation>().Play(animationName);
						}
					}
				}
			}			
		} 
		else 
		{			
			foreach (Transform item in this.transform) 
			{
				string animationName = item.name + "_" + type + "Animation";
				
				if (item.GetComponent<Animation>() != null)
				{
					if (item.GetComponent<Animation>() [ animationName ] != null) 
					{
						item.GetComponent<Animation>().Play(animationName);
					}
				}
				
				if (item.name == "ItemIconBox")
				{
					foreach (Transform iconPart in item) 
					{
						animationName = iconPart.name + "_" + type + "Animation";
						if (iconPart.GetComponent<Animation>() != null && iconPart.gameObject.activeSelf && iconPart.GetComponent<Animation>() [ animationName ] != null) 
						{
							iconPart.GetComponent<Animation>().Play(animationName);
						}
					}
				}
			}			
		}
	}

	/// <summary>
	/// CommentType picks the message. COMMENT0 and COMMENT24 build sentences from item names; any
	/// other value is used directly as a string key.
	/// </summary>
	private string GetLevelUpText(LevelController param, int level, List<ItemList> unlockItems)
	{
		ItemListParam item = GameController.sInstance.m_ItemList;

		string str = string.Empty;

		string commentType = param.Param [level].CommentType;

		switch (commentType)
		{
			case "COMMENT0":
				// Names up to two matching items when at most four slots are filled, otherwise
				// one. COMMENT0 matches barn, silo, cruise-ship and building items.
				var nextItemCount = unlockItems.Count(c => c != ItemList.NONE) <= 4 ? 2 : 1;
				var count = 0;
				foreach (var nextItem in unlockItems)
				{
					if (nextItem != ItemList.NONE)
					{
						if (item.Param[(int)nextItem].IsBarnItem || item.Param[(int)nextItem].IsSiloItem || item.Param[(int)nextItem].ShopType == ShopType.CRUISESHIP || item.Param[(int)nextItem].ShopType == ShopType.BUILDING)
						{
							if(string.Empty == str)
							{
								if (Property.LanguageIndex != Property.LANGUAGES.EN)
								{
									// Outside English, names come first and are joined by
									// CONNECTION0, with the comment text added at the end. In
									// English, the first name gets a leading space and the comment
									// text goes in front. For two English items the result is
									// COMMENT0 text + " A" + CONNECTION0 text + " B".
									str += GameString.GetStringInSentence(nextItem.ToString (), false, true);
								}
								else
								{
									str = str + " " + GameString.GetStringInSentence(nextItem.ToString (), false, true);
								}
							}
							else
							{
								if (Property.LanguageIndex != Property.LANGUAGES.EN)
								{
									str += " " + GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(nextItem.ToString (), false, true);
								}
								else
								{
									string strtemp = str;
									str = strtemp + GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(nextItem.ToString (), false, true);
								}
							}
							++count;
						}
					}
					// Stops reading slots once enough names have been added.
					if (nextItemCount <= count) break;
				}

				if (Property.LanguageIndex != Property.LANGUAGES.EN)
				{
					str += GameString.GetString("COMMENT0", false, true);
				}
				else
				{
					str = GameString.GetString("COMMENT0", false, true) + str;
				}

				break;

			case "COMMENT24":
				var nextItemCount2 = unlockItems.Count(c => c != ItemList.NONE) <= 4 ? 2 : 1;
				var count2 = 0;
				foreach (var nextitem in unlockItems)
				{
					// COMMENT24 builds its sentence the same way but only matches DECORATION shop
					// items.
					if (nextitem != ItemList.NONE && item.Param[(int)nextitem].ShopType == ShopType.DECORATION)
					{
						if(string.Empty == str)
						{
							if (Property.LanguageIndex != Property.LANGUAGES.EN)
							{
								str += GameString.GetStringInSentence(nextitem.ToString (), false, true);
							}
							else
							{
								str = str + " " + GameString.GetStringInSentence(nextitem.ToString (), false, true);
							}
						}
						else
						{
							if (Property.LanguageIndex != Property.LANGUAGES.EN)
							{
								str += " " + GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(nextitem.ToString (), false, true);
							}
							else
							{
								string strtemp = str;
								str = strtemp + GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(nextitem.ToString (), false, true);
							}
						}
						++count2;
					}
					if (nextItemCount2 <= count2) break;
				}

				if (Property.LanguageIndex != Property.LANGUAGES.EN)
				{
					str += GameString.GetString("COMMENT24", false, true);
				}
				else
				{
					str = GameString.GetString("COMMENT24", false, true) + str;
				}

				break;

			default:
				str = GameString.GetString (commentType, false, true);
				break;
		}

		return str;
	}

	private void ShowClackerParticle()
	{
		foreach (Transform item in m_Crackers) 
		{
			ParticleEmitter emitter = item.GetComponent<ParticleEmitter>();
			
			if (emitter != null)
			{
				emitter.emit = true;
			}
		}
	}

	private void HideClackerParticle()
	{
		foreach (Transform item in m_Crackers) 
		{
			ParticleEmitter emitter = item.GetComponent<ParticleEmitter>();
			
			if (emitter != null)
			{
				emitter.emit = false;
			}
		}
	}

	/// <summary>
	/// Returns one uniform scale that fits the sprite's longer side to rate. A 300×200 sprite at
	/// 150 gives 150 / 300 = 0.5 on both axes.
	/// </summary>
	private Vector2 GetSpriteAutoScale(exSprite sprite, float rate = 150.0f)
	{
		float	width;
		float	height;
		
		width = 0.0f;
		height = 0.0f;
		if (sprite.width - sprite.height < 0)
		{
			height = sprite.height;
		}
		else
		{
			height = sprite.width;
		}
		
		width = rate / height;
		
		return new Vector2 (width, width);
	}

	public override bool IsMoneyEnable()
	{
		// 表示しない
		return false;
	}

	/// <summary>
	/// Every physics step, each animal-box sprite that reports its load complete is passed to
	/// DynamicSpriteManager. The call repeats for as long as the load stays complete.
	/// </summary>
	void FixedUpdate()
	{
		if(m_Animal1 != null && m_Animal1.IsLoadComplete())
		{
			DynamicSpriteManager.NotifyBlitComplete(m_Animal1);
		}
		
		if(m_Animal2 != null && m_Animal2.IsLoadComplete())
		{
			DynamicSpriteManager.NotifyBlitComplete(m_Animal2);
		}
		
		if(m_Animal3 != null && m_Animal3.IsLoadComplete())
		{
			DynamicSpriteManager.NotifyBlitComplete(m_Animal3);
		}
	}
}
