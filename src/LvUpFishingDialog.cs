/*
 * Builds the fishing level-up dialog. On opening it gathers everything that becomes available at
 * the new fishing level: rods, fishery boats, baits, banner items and level presents, plus the
 * sushi shop at level 7. It records the related shop-list and item-count changes and fills a fixed
 * set of item slots. StartOpen does all the data work, then passes the number of shown slots to
 * SetIconPos, which resizes the frame and calls SetIconSize and SetUnlockItemPosition, and to
 * UIAnimation, which plays the start clips. Closing with the close button stops the cracker
 * particles, and FinishClose runs the callback given to SetUp once and hides the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LvUpFishingDialog : DialogBase {

    /// <summary>
    /// Fishing level at which StartOpen adds the sushi shop to the unlocks, in the first slot, if
    /// it is not already listed.
    /// </summary>
    public const int m_SushiShopUnlockLevel = 7;

    public TextMeshHelper m_LevelFont;
    public Transform m_Crackers;
    public BackLightAnimation m_LevelBackLight;
    /// <summary>
    /// Display slots in on-screen order. Their count caps how many unlock entries can be shown.
    /// Slot 0 is sized and positioned through its parent transform rather than through itself.
    /// </summary>
    public Transform[] m_UnlockItemList;
    public Transform m_AnimalBox;
    public TextMeshHelper m_LevelUpText;
    public Animation m_AnimalSubItem0;
    public Animation m_AnimalSubItem1;
    public Transform m_CloseButton;
    public Transform m_LankText;

    float m_DeltaTime = 0;

    List<int> m_NewItemNum = new List<int>();

    /// <summary>
    /// Set by SetUp and invoked in FinishClose, after which it is cleared, so it runs at most once
    /// per SetUp call.
    /// </summary>
    System.Action m_Callback;

    /// <summary>
    /// Entries are appended in a fixed order: rods, boats, baits, banner items, then presents. The
    /// first slots therefore go to rods, and a present that was already collected earlier is shown
    /// as an ordinary unlock rather than as a present.
    /// </summary>
    protected override void StartOpen() {
        FishingController.SetLvUpFlag(false);
        int fishingLevel = FishingController.GetLevel();
        int playerLevel = PlayerController.GetLevel();
        m_LevelFont.SetText(fishingLevel.ToString());
        m_LevelBackLight.SetSpeedRate(0.1f);
        m_CloseButton.GetComponent<ButtonManager>().SetDisableCollider();
        var unlockItemList = new List<ItemList>();

        // Rods match only on exact equality with the new level, so a rod is listed on exactly one
        // level-up and is flagged as new in the shop at the same time.
        for (int i = 0; i < FishingController.sInstance.fishRodParam.Params.Length; ++i) {
            if (FishingController.sInstance.fishRodParam.Params[i].UnlockFishingLevel == fishingLevel) {
                var itemList = FishingController.sInstance.fishRodParam.Params[i].Name;
                unlockItemList.Add(itemList);
                PlayerController.AddNewShopItemList(itemList);
            }
        }

        // Boats are checked only once the fishery has been extended. FISHERYBOAT1 is never listed,
        // and any other boat is listed only when HasBoughtBoatBeforeRank returns true for it.
        if (FisheryController.sInstance.m_HasExtended) {
            var boatParams = FisherySettings.FISHERY_BOAT_PARAMS;
            foreach (var boatParam in boatParams) {
                if (boatParam.Name == ItemList.FISHERYBOAT1) {
                    continue;
                }
                if (boatParam.UnlockFishingLevel == fishingLevel) {
                    if (FisheryController.sInstance.HasBoughtBoatBeforeRank (boatParam.Name)) {
                        unlockItemList.Add(boatParam.Name);
                    }
                }
            }
        }

        // バッジ処理
        if (unlockItemList.Count > 0) {
            // The badge count is taken at this point, so it covers only rods and boats. Baits,
            // banner items, presents and the sushi shop added later do not raise it. Example: two
            // rods and one boat give a badge of 3.
            UIController.ShopBadgeOn(unlockItemList.Count.ToString(), UIController.BadgeType.FISHING);
        }

        // ベイト
        for (int i = 0; i < FishingController.sInstance.fishBaitParam.Params.Length; ++i) {
            FishingBaitParam.Param param = FishingController.sInstance.fishBaitParam.Params[i];
            // A bait is listed only if it unlocks at exactly this level, is not an event item and
            // its function is already unlocked. Unlike rods, baits are not added to the new-shop
            // list.
            if (param.UnlockLevel == fishingLevel
                && !ItemUtility.IsEventItem(param.ObjectName)
                && FunctionController.I.IsFunctionUnlocked(GameController.GetItemParam(param.ObjectName).FunctionType)) {
                unlockItemList.Add(FishingController.sInstance.fishBaitParam.Params[i].ObjectName);
            }
        }

        foreach(var bannerItem in GameController.sInstance.m_ItemList.GetItemsRequiredFishingLv()) {
            // Banner items need the exact fishing level, a player level of at least their
            // UnLockLevel, and an unlocked function. Only those with ShopType BUILDING are also
            // added to the shop-line and new-shop lists.
            if (bannerItem.UnLockFishingLevel == fishingLevel
                && bannerItem.UnLockLevel <= playerLevel
                && EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(bannerItem.FunctionType)) {
                unlockItemList.Add(bannerItem.ObjectName);
                if (bannerItem.ShopType == ShopType.BUILDING) {
                    PlayerController.AddShopLineItemList(bannerItem.ObjectName);
                    PlayerController.AddNewShopItemList(bannerItem.ObjectName);
                }
            }
        }

        var presentData = new Dictionary<ItemList, int>();
        var presentParam = FishingController.GetFishingLevelParam(fishingLevel);
        // The loop stops at the shorter of Present and PresentCount, so unmatched trailing entries
        // in either array are ignored.
        for (int i = 0; i < presentParam.Present.Length && i < presentParam.PresentCount.Length; ++i)
        {
            var itemList = presentParam.Present[i];
            if (itemList == ItemList.NONE)
            {
                continue;
            }

            var itemCount = presentParam.PresentCount[i];
            // Only an item not yet collected becomes a present entry. This also means
            // presentData.Add never sees a duplicate key. An item already unlocked above stays
            // shown as an unlock, without the present styling.
            if (!unlockItemList.Contains(itemList))
            {
                presentData.Add(itemList, itemCount);
                unlockItemList.Add(itemList);
            }
            // The count is granted for every non-NONE entry, including those not marked as
            // presents. Repeated entries therefore add up in the player's stock, while only the
            // first entry's count is displayed.
            PlayerController.AddItemCount(itemList, itemCount);
        }

		//釣り竿レベルが7の時はサービスで寿司屋が貰える
		if (fishingLevel == LvUpFishingDialog.m_SushiShopUnlockLevel && ! unlockItemList.Contains(ItemList.SUSHISHOP)) {
			// Inserting at index 0 gives the sushi shop the first slot and pushes every other
			// entry one slot later.
			unlockItemList.Insert (0, ItemList.SUSHISHOP);
			PlayerController.AddNewShopItemList(ItemList.SUSHISHOP);
			PlayerController.AddShopLineItemList(ItemList.SUSHISHOP);
		}

        // Padding with NONE makes the list at least as long as the slot array, so the indexing
        // below stays in range. If more items were collected than there are slots, this count is
        // negative, nothing is added and entries past the last slot are not shown. Example: 6
        // slots and 4 items add 2 NONE entries.
        int nullItemCount = m_UnlockItemList.Length - unlockItemList.Count;
        for (int i = 0; i < nullItemCount; ++i)
        {
            unlockItemList.Add(ItemList.NONE);
        }

        var itemParam = GameController.sInstance.m_ItemList;
        // Counts the slots actually shown. Padding is appended at the end, so the shown slots are
        // the leading ones, which is what the layout methods expect when they receive this count.
        int itemCounter = 0;
        var clipArray = m_AnimalBox.FindChild("MainItem").GetComponent<exSprite>().atlas;

        for (int i = 0; i < m_UnlockItemList.Length; i++) {

            if (unlockItemList[i] == ItemList.NONE) {
                m_UnlockItemList[i].gameObject.SetActive(false);
                continue;
            }

            // Each child is matched by name, and children with other names are left unchanged.
            foreach (Transform childTr in m_UnlockItemList[i]) {
                var name = childTr.name;
                switch (name) {
                    case "Item":
                        // A present hides the plain Item icon and shows its icon inside the
                        // Present child instead.
                        if (presentData.ContainsKey(unlockItemList[i])) {
                            childTr.gameObject.SetActive(false);
                        } else {
                            childTr.GetComponent<exSprite>().color = Color.white;
                            childTr.GetComponent<ItemIconSprite>().SetSprite(unlockItemList[i]);
                            childTr.gameObject.SetActive(true);
                        }
                        break;
                    case "Present":
                        if (presentData.ContainsKey(unlockItemList[i])) {
                            childTr.FindChild("Item").GetComponent<exSprite>().color = Color.white;
                            childTr.FindChild("Item").GetComponent<ItemIconSprite>().SetSprite(unlockItemList[i]);
                            childTr.gameObject.SetActive(true);
                        } else {
                            childTr.gameObject.SetActive(false);
                        }
                        break;
                    case "New":
                        // New and BackLight are shown only for real unlocks, never for presents.
                        childTr.gameObject.SetActive(!presentData.ContainsKey(unlockItemList[i]));
                        break;
                    case "BackLight":
                        childTr.gameObject.SetActive(!presentData.ContainsKey(unlockItemList[i]));
                        break;
                    case "Name_r":
                        // The reading text comes from the string-table key formed by the item name
                        // plus _r. A null result leaves the label empty.
                        string rubyString = GameString.GetString(unlockItemList[i] + "_r");
                        if (rubyString != null) {
                            int length = 0;
                            if (Property.LanguageIndex == Property.LANGUAGES.JA) {
                                // （から始まる。
                                length = rubyString.IndexOf("(");
                                // In Japanese, everything before the first ( is removed, keeping
                                // the bracketed reading. Other languages keep the whole string.
                                rubyString = rubyString.Remove(0, length);
                                length = rubyString.Length;
                            } else {
                                // そのまま。
                                length = rubyString.Length;
                            }
                            // Whenever a reading exists the label is drawn at size 6, in every
                            // language.
                            childTr.GetComponent<TextMesh>().characterSize = 6f;
                        } else {
                            rubyString = string.Empty;
                        }
                        childTr.GetComponent<TextMeshHelper>().SetText(rubyString);
                        break;
                    case "Name":
                        var itemName = GameString.GetString(unlockItemList[i] + "");
                        // The size is chosen from the name length before the present suffix is
                        // appended, so the extra line does not shrink the text.
                        childTr.GetComponent<TextMesh>().characterSize = GetCharacterSize(itemName.Length, Property.LanguageIndex);
                        if (presentData.ContainsKey(unlockItemList[i])) {
                            itemName += "\n" + GameString.GetString("FISHING_LEVELUP_PRESENT");
                        }
                        childTr.GetComponent<TextMeshHelper>().SetText(itemName);
                        break;
                    case "ItemCount":
                        if (presentData.ContainsKey(unlockItemList[i])) {
                            childTr.gameObject.SetActive(true);
                            int itemCount = 1;
                            // The key is known to exist here, so TryGetValue replaces the initial
                            // 1 with the count stored in presentData.
                            presentData.TryGetValue(unlockItemList[i], out itemCount);
                            childTr.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT"), itemCount.ToString()));
                        } else {
                            childTr.gameObject.SetActive(false);
                        }
                        break;
                }
            }
            m_UnlockItemList[i].gameObject.SetActive(true);
            // The animal box is hidden as soon as any slot is shown. If no slot is shown, it keeps
            // its current state.
            m_AnimalBox.gameObject.SetActive(false);
            itemCounter++;
        }

        m_LevelUpText.SetText(GetRankUpText(fishingLevel));
        m_LankText.GetComponent<Animation>().Stop();
        m_LankText.GetComponent<Animation>().Play("LevelUpText_startAnimation");
        // Layout and start animations are chosen from the number of shown slots, not from the
        // length of the slot array.
        SetIconPos(itemCounter);
        UIAnimation("start", itemCounter);

        // The save is requested last, after every shop-list and item-count change above has been
        // made.
        AutoSave.SaveWhenNextFrame(true);
    }

    /// <summary>
    /// Maps a name's character count to a TextMesh character size. For languages other than
    /// English: more than 10 characters gives 5, 8 to 10 gives 6, and up to 7 gives 8. For English:
    /// more than 14 gives 6, otherwise 8. Example: a 9-character name gets 6 in Japanese but 8 in
    /// English.
    /// </summary>
    private int GetCharacterSize(int charCount, Property.LANGUAGES languageIndex) {
        // 英語以外
        if(languageIndex != Property.LANGUAGES.EN) {
            if(10 < charCount){
                return 5;
            }else if (7 < charCount) {
                return 6;
            } else {
                return 8;
            }
        } else {    // 英語
            if(14 < charCount) {
                return 6;   
            } else {
                return 8;
            }
        }
    }
    protected override void Open() {
    }

    protected override void FinishOpen() {
    }

    protected override void Opened() {
        CheckTouch();
    }

    protected override void StartClose() {
    }

    protected override void Close() {
    }

    protected override void FinishClose() {
        // The callback runs before the object is deactivated, and it is cleared so a later close
        // does not repeat it unless SetUp is called again.
        if (m_Callback != null) {
            m_Callback();
            m_Callback = null;
        }
        gameObject.SetActive(false);
    }

    public override void ButtonReleased (ButtonManager iButton)
    {
        var name = iButton.name;
        switch (name) {
            case "CloseButton":
                UIController.CloseDialog(this.name, null);
                // Closing also stops cracker particle emission.
                HideClackerParticle ();
                break;
        }
    }

    public void SetUp(System.Action callback) {
        m_Callback = callback;
    }

	/// <summary>
	/// A CloseButton press closes the dialog immediately, in the same way as the release handler
	/// does. Any other button replays TapLevelUpIcon on each ItemIconBox child whose name equals
	/// the button's name.
	/// </summary>
	public void ButtonPressed(ButtonManager iButton) {
		var name = iButton.name;
		switch (name) {
		case "CloseButton":
			UIController.CloseDialog (this.name, null);
			HideClackerParticle ();
			return;
		}

		var itemIconBox = this.transform.FindChild ("ItemIconBox");

		if (itemIconBox != null) {
			foreach(Transform child in itemIconBox){
				if (child.name == iButton.name) {
					child.GetComponent<Animation>().Stop();
					child.GetComponent<Animation>().Play("TapLevelUpIcon");
				}
			}
		}
	}

    /// <summary>
    /// Widens the frame, background and close-button offset once three or more slots are shown, and
    /// moves Star and LevelUpText once five or more are shown. It then sizes and places the slots.
    /// Example: count 4 gives a 750-wide frame but keeps Star centred at x 0.
    /// </summary>
    private void SetIconPos(int count) {
        // 背景横幅変更
        this.GetComponent<exSpriteBorder>().width = (count >= 3) ? 750f : 630f;

        // Base
        foreach (Transform tr in this.transform) {
            var name = tr.name;
            switch (name) {
                case "Bg":
                    tr.GetComponent<exSpriteBorder>().width = (count >= 3) ? 350f : 290f;
                    break;
                case "CloseButton":
                    tr.localPosition = (count >= 3) ? new Vector3(540, 300, -75f) : new Vector3(430, 300, -75f);
                    break;
                case "Star":
                    tr.localPosition = (count >= 5) ? new Vector3(-440, 210, -3) : new Vector3(0, 210, -3);
                    break;
                case "LevelUpText":
                    tr.localPosition = (count >= 5) ? new Vector3(0, 200, -5) : new Vector3(0, 90, -6);
                    break;
            }
        }

        SetIconSize(count);
        SetUnlockItemPosition(count);
    }

    /// <summary>
    /// Picks one of three size tiers and applies it to every slot, shown or hidden. Fewer than 2
    /// slots gives 220 by 220, 2 to 4 gives 170 by 220, and 5 or more gives 160 by 150 with New,
    /// Name and Item moved closer to the centre. Every slot needs New, Name and Item children.
    /// </summary>
    private void SetIconSize(int count) {
        for (int i = 0; i < m_UnlockItemList.Length; ++i) {
            float width = 0;
            float height = 0;
            Vector3 newPosition = Vector3.zero;
            Vector3 namePosition = Vector3.zero;
            Vector3 itemPosition = Vector3.zero;
            if (count < 2) {
                width = 220f;
                height = 220f;
                newPosition = new Vector3(0f, 140f, -3f);
                namePosition = new Vector3(0f, -110f, -5f);
                itemPosition = new Vector3(0f, -2f, -2f);

            } else if (count < 5) {
                width = 170f;
                height = 220f;
                newPosition = new Vector3(0f, 140f, -3f);
                namePosition = new Vector3(0f, -110f, -5f);
                itemPosition = new Vector3(0f, -2f, -2f);
            } else {
                width = 160f;
                height = 150f;
                newPosition = new Vector3(0, 85f, -3f);
                namePosition = new Vector3(0, -60f, -5f);
                itemPosition = new Vector3(0, 5f, -2f);
            }

            // Slot 0's frame is on its parent, which matches how SetUnlockItemPosition moves slot
            // 0 through that parent.
            Transform targetTr = (i == 0) ? m_UnlockItemList[i].parent.transform : m_UnlockItemList[i];
            var exsSpriteBorder = targetTr.GetComponent<exSpriteBorder>();
            exsSpriteBorder.width = width;
            exsSpriteBorder.height = height;
            m_UnlockItemList[i].FindChild("New").transform.localPosition = newPosition;
            m_UnlockItemList[i].FindChild("Name").transform.localPosition = namePosition;
            m_UnlockItemList[i].FindChild("Item").transform.localPosition = itemPosition;
        }
    }

    /// <summary>
    /// Lays out 1 to 6 slots centred horizontally, 250 apart. Up to 4 slots form a single row; 5 or
    /// 6 form two rows. Any other count leaves positions unchanged. Example: count 5 puts three
    /// slots at x -250, 0 and 250 on y 0, and two at x -125 and 125 on y -235.
    /// </summary>
    private void SetUnlockItemPosition(int count) {
        switch (count) {
            case 1:
                m_UnlockItemList[0].parent.localPosition = new Vector3(0, -170, 1);
                break;
            case 2:
                m_UnlockItemList[0].parent.localPosition = new Vector3(-125, -170, 1);
                m_UnlockItemList[1].localPosition = new Vector3(125, -170, 1);
                break;
            case 3:
                m_UnlockItemList[0].parent.localPosition = new Vector3(-250, -170, 1);
                m_UnlockItemList[1].localPosition = new Vector3(0, -170, 1);
                m_UnlockItemList[2].localPosition = new Vector3(250, -170, 1);
                break;
            case 4:
                m_UnlockItemList[0].parent.localPosition = new Vector3(-375, -170, 1f);
                m_UnlockItemList[1].localPosition = new Vector3(-125, -170, 1f);
                m_UnlockItemList[2].localPosition = new Vector3(125, -170, 1f);
                m_UnlockItemList[3].localPosition = new Vector3(375, -170, 1f);
                break;
            case 5:
                m_UnlockItemList[0].parent.localPosition = new Vector3(-250, 0f, 0);
                m_UnlockItemList[1].localPosition = new Vector3(0, 0f, 0);
                m_UnlockItemList[2].localPosition = new Vector3(250, 0f, 0);
                m_UnlockItemList[3].localPosition = new Vector3(-125, -235, -0.1f);
                m_UnlockItemList[4].localPosition = new Vector3(125, -235, -0.1f);
                break;
            case 6:
                m_UnlockItemList[0].parent.localPosition = new Vector3(-250, 0f, 0);
                m_UnlockItemList[1].localPosition = new Vector3(0, 0f, 0);
                m_UnlockItemList[2].localPosition = new Vector3(250, 0f, 0);
                m_UnlockItemList[3].localPosition = new Vector3(-250, -235, 0f);
                m_UnlockItemList[4].localPosition = new Vector3(0, -235, 0f);
                m_UnlockItemList[5].localPosition = new Vector3(250, -235, 0f);
                break;
        }
    }

    /// <summary>
    /// Always plays CloseButtonAnimation, then plays each direct child's clip, named from the
    /// child's name and the type, such as Bg_startAnimation for type start. With more than 4 items,
    /// the variant Bg_start2Animation is tried first and the plain clip is the fallback. Children
    /// without an Animation or without the named clip are skipped.
    /// </summary>
    private void UIAnimation(string type, int itemCount = 0) {
        m_CloseButton.GetComponent<Animation>().Play("CloseButtonAnimation");
        // BoaderSpriteの大きさ問題でパターン分け
        if (itemCount > 4) {

			foreach (Transform child in transform) {
                var animationName = child.name + "_" + type + "2Animation";
				if (child.GetComponent<Animation> () != null) {
					if (child.GetComponent<Animation>()[animationName] != null) {
                        child.GetComponent<Animation>().Play(animationName);
					} else {
						animationName = child.name + "_" + type + "Animation";
						if (child.GetComponent<Animation>()[animationName] != null) {
							child.GetComponent<Animation>().Play(animationName);
						}
					}
				}


                // Itemも設定。
                if (child.name == "ItemIconBox") {
                    foreach (Transform childTr in child) {
                        animationName = childTr.name + "_" + type + "Animation";
                        if (childTr.GetComponent<Animation>() != null) {
                            // Only active item children animate, so slots hidden by StartOpen stay
                            // still. These always use the plain clip name, even in the more-than-4
                            // branch.
                            if (childTr.gameObject.activeSelf) {
                                if (childTr.GetComponent<Animation>()[animationName] != null) {
                                    childTr.GetComponent<Animation>().Play(animationName);
                                }
                            }
                        }
                    }
                }
            }
        } else {

			foreach (Transform child in transform) {
                var animationName = child.name + "_" + type + "Animation";
				if (child.GetComponent<Animation> () != null) {
					if (child.GetComponent<Animation>()[animationName] != null) {
                        child.GetComponent<Animation>().Play(animationName);
					}
				}

                if (child.name == "ItemIconBox") {
                    foreach (Transform childTr in child) {
                        animationName = childTr.name + "_" + type + "Animation";
                        if (childTr.GetComponent<Animation>() != null) {
                            if(childTr.gameObject.activeSelf) {
                                if (childTr.GetComponent<Animation>()[animationName] != null) {
                                    childTr.GetComponent<Animation>().Play(animationName);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans fishingLevelParam from the last entry backwards and returns the rank string of the
    /// first entry whose Level is at most the given level, or an empty string if none qualifies.
    /// Example: with Levels 1, 5 and 10 in that order, level 7 returns the rank of the Level 5
    /// entry.
    /// </summary>
    private string GetRankUpText(int level) {
        for (int i = FishingController.sInstance.fishingLevelParam.Params.Length - 1; 0 <= i; --i) {
            if (FishingController.sInstance.fishingLevelParam.Params[i].Level <= level) {
                return GameString.GetString(FishingController.sInstance.fishingLevelParam.Params[i].Rank);
            }
        }
        return string.Empty;
    }

    // クラッカーの発射
    private void ShowClackerParticle() {

        // Turns emission on for every child of m_Crackers that has a ParticleEmitter. Children
        // without one are skipped.
        foreach (Transform tr in m_Crackers) {
            var particleEmitter = tr.GetComponent<ParticleEmitter>();
            if (particleEmitter != null) {
                particleEmitter.emit = true;
            }
        }
    }

    // クラッカーの終了
    private void HideClackerParticle() {
        // Turns emission off on the same emitters that ShowClackerParticle turns on.
        foreach (Transform tr in m_Crackers) {
            var particleEmitter = tr.GetComponent<ParticleEmitter>();
            if (particleEmitter != null) {
                particleEmitter.emit = false;
            }
        }
    }

    /// <summary>
    /// Returns a uniform scale that makes the sprite's longer side equal to rate. Example: a 300 by
    /// 200 sprite with the default rate of 150 gives 0.5 on both axes.
    /// </summary>
    private Vector2 GetSpriteAutoScale(exSprite sprite, float rate = 150f) {
        float spriteSize = 0f;
        float scaleRate = 0f;

        if ((sprite.width - sprite.height) < 0) {
            spriteSize = sprite.height;
        } else {
            spriteSize = sprite.width;
        }

        scaleRate = rate / spriteSize;

        return new Vector2(scaleRate, scaleRate);
    }

	public override bool IsMoneyEnable(){
		return false;
	}
}
