/*
 * Handles confirming, cancelling and paying for objects that the player is moving or placing, and
 * how characters react to taps. A decide press goes through OnPushDecideButton, which may go on to
 * OnPushDecideButtonForJalrizo for price checks before it runs SetPushDisideButton, MovingModeEnd
 * and PushDecideButton. For continuous placement, _SuccessionBuy and _SuccessionReposit add each
 * placed coordinate to ShopDialog.sInstance.SuccessionInfo, pick the next coordinate from that
 * history, and buy or reposit another copy there. ColliderChange swaps an object between a
 * footprint-sized BoxCollider and a MeshCollider. Traveler taps may call WebRequest to collect
 * presents, using m_travelerPresentReceive to block a second request while one is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public partial class TouchController : MonoBehaviour {

    /// <summary>
    /// With meshTobox true it removes the MeshCollider and adds a BoxCollider only if none exists
    /// yet. With false it removes both kinds and adds a new MeshCollider. An object with
    /// m_freezeChangeCollider set keeps its colliders unchanged.
    /// </summary>
    public void ColliderChange(
        ObjectManager obj,
        bool meshTobox)
    {
        if (obj.m_freezeChangeCollider)
        {
            return;
        }

        // Both lookups happen before any Destroy call. Destroy only takes effect at the end of the
        // frame, so these references stay usable for the rest of the method.
        var meshCollider = obj.GetComponent<MeshCollider>();
        var boxCollider = obj.GetComponent<BoxCollider>();
        if (meshTobox)
        {
            if (meshCollider != null)
            {
                GameObject.Destroy(meshCollider);
            }

            //移動後にコライダーが付いていなかったら付くようにする
            if (boxCollider == null)
            {
                obj.gameObject.AddComponent<BoxCollider>();
                BoxCollider flatBox = obj.GetComponent<BoxCollider>();
                if (flatBox != null)
                {
                    // Each known footprint value gets its own center and size. Any other
                    // m_SideDiamond value leaves the box with the bounds it got when it was added.
                    switch (obj.m_SideDiamond)
                    {
                        case DIAMOND_ONE:
                            flatBox.center = new Vector3(0.0f, 2.0f, -500.0f);
                            flatBox.size = new Vector3(6.0f, 6.0f, 0.2f);
                            break;
                        case DIAMOND_FOUR:
                            flatBox.center = new Vector3(0.0f, 4.0f, -500.0f);
                            flatBox.size = new Vector3(8.0f, 8.0f, 0.2f);
                            break;
                        case DIAMOND_NINE:
                            flatBox.center = new Vector3(0.0f, 4.0f, -500.0f);
                            flatBox.size = new Vector3(12.0f, 8.0f, 0.2f);
                            break;
                        case DIAMOND_SIXTEEN:
                            flatBox.center = new Vector3(0.0f, 4.0f, -500.0f);
                            flatBox.size = new Vector3(16.0f, 8.0f, 0.2f);
                            break;
                        case DIAMOND_TWENTYFIVE:
                            flatBox.center = new Vector3(0.0f, 12.0f, -500.0f);
                            flatBox.size = new Vector3(18.0f, 20.0f, 0.2f);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        else
        {
            // Both existing colliders are removed before the new MeshCollider is added below, so
            // the old ones are gone after this frame's destroys.
            if (boxCollider != null)
            {
                GameObject.Destroy(boxCollider);
            }

            if (meshCollider != null)
            {
                GameObject.Destroy(meshCollider);
            }
            var item = GameController.GetItemParam(obj.m_Item);
            // Only item types listed in m_meshRenableTable take the hidden-renderer path below.
            // Unknown items, and items whose GetItemParam is null, go straight to a plain
            // AddComponent<MeshCollider>.
            if( item != null && m_meshRenableTable.Contains( item.ShopType ) )
            {
                bool isTmpMaskForOneMoving = false;
                MeshRenderer mr = obj.GetComponent<MeshRenderer>();
                Mesh tmpMask = null;
                if( mr != null && !mr.enabled )
                {
                    // 非表示のままだとコライダーが付与できないので、一時的にメッシュを更新してコライダー付与に利用する
                    isTmpMaskForOneMoving = true;
                    exSprite sprite = obj.GetComponent<exSprite>();
                    MeshFilter filter = obj.GetComponent<MeshFilter>();
                    if( sprite != null && filter != null )
                    {
                        // The shared mesh has its bounds and normals recalculated and is passed to
                        // sprite.ForceUpdateMesh. It is then assigned to the new collider at the
                        // next step, so the collider gets geometry even though the renderer is
                        // hidden.
                        tmpMask = filter.sharedMesh;
                        if( tmpMask != null )
                        {
                            tmpMask.RecalculateBounds();
                            tmpMask.RecalculateNormals();
                            sprite.ForceUpdateMesh( tmpMask );
                        }
                    }
                }

                MeshCollider holder = obj.gameObject.AddComponent<MeshCollider>();
                // The mesh is assigned explicitly only when the hidden-renderer path found a mesh.
                // Otherwise the collider keeps what it received when it was added.
                if( isTmpMaskForOneMoving && tmpMask != null )
                {
                    // 更新したメッシュをコライダーに設定する
                    holder.sharedMesh = tmpMask;
                }
            }
            else
            {
                obj.gameObject.AddComponent<MeshCollider>();
            }
        }
    }

    /// <summary>
    /// Spawns one purchase particle for each tile in the object's footprint. m_SideDiamond gives
    /// the tile count and EdgeLength gives the row width. If the object has no ObjectManager,
    /// nothing is spawned.
    /// </summary>
    private void CreateParticle(GameObject moveobject)
    {
        var obj = moveobject.GetComponent<ObjectManager>();
        var tileCoords = new List<Vector2Int>();
        if (obj != null)
        {
            int edgeLength = obj.EdgeLength();
            int size = obj.m_SideDiamond;
            int x = obj.m_Coord.x;
            int z = obj.m_Coord.y;
            for (int i = 0; i < size; ++i)
            {
                // Walks the footprint row by row from m_Coord. With edgeLength 2 and size 4, the
                // offsets are (0,0), (-1,0), (0,1), (-1,1): x steps down and z steps up.
                tileCoords.Add(new Vector2Int(x - i % edgeLength, z + i / edgeLength));
            }

            for (int i = 0; i < tileCoords.Count; i++)
            {
                GameObject particle = GameObject.Instantiate(m_PurchaseParticle);
                Vector3 position = MapController.sInstance.GetPositionByCoord(tileCoords[i]);
                // Keeps the tile's x and y and moves z by -5 from the tile position.
                particle.transform.position = new Vector3(position.x, position.y, position.z - 5f);
                var oneShot = particle.GetComponent<OneShot>();
                if (oneShot != null)
                {
                    oneShot.SetOneShot(1.8f);
                }
            }
        }
    }

    /// <summary>
    /// A static setter that writes to the singleton, so sInstance must already be assigned.
    /// </summary>
    public static void SetRubyRubyPurchaseFlag(bool flag)
    {
        sInstance.m_RubyPurchaseFlag = flag;
    }

    /// <summary>
    /// There are three paths. When no purchase, ruby purchase or reposit is in progress, the move
    /// is confirmed directly. During continuous buying, before the confirmation dialog has been
    /// shown, that dialog is opened. Every other case goes through the price checks in
    /// OnPushDecideButtonForJalrizo.
    /// </summary>
    public void OnPushDecideButton()//決定ボタンを押した時に呼ぶメソッド
    {
        if (!m_PurchaseFlag && !m_RubyPurchaseFlag && !m_RepositFlag)
        {
            // This three-call sequence confirms placement, and the same sequence appears in every
            // confirming path in this class.
            sInstance.SetPushDisideButton(true);
            sInstance.MovingModeEnd(false);
            sInstance.PushDecideButton();
        }
        else if(
            !m_RepositFlag &&
            0 < ShopDialog.sInstance.SuccessionInfo.Count &&        //連続購入中.
            !ShopDialog.sInstance.HashSuccessionDialogShown                  //まだダイアログを表示したことが無い.
        )
        {
            // The flag is set before the dialog opens, so any later press skips this branch and
            // goes to the price-checked path. Cancelling clears it, so the next press asks again.
            ShopDialog.sInstance.HashSuccessionDialogShown = true;
            var item = m_MovingObjInfo.GetComponent<ObjectManager>().m_Item;
            UIController.OpenSuccessionBuyDialog(
                item,
                () =>
                {
                    sInstance.SetPushDisideButton(true);
                    sInstance.MovingModeEnd(false);
                    sInstance.PushDecideButton();
                }, // OK
                () =>
                {
                    ShopDialog.sInstance.HashSuccessionDialogShown = false;
                } // cancel.
            );
        }
        else
        {
            OnPushDecideButtonForJalrizo();
        }
    }

    /// <summary>
    /// For a purchase or reposit, the new object is thrown away and the shop dialog is reopened
    /// unless a continuous-placement run is active. For a plain move, the object goes back to its
    /// old position. Both paths then recheck connected deco parts.
    /// </summary>
    public void OnPushCancelButton()//キャンセルボタンを押した時に呼ぶメソッド
    {
        if (sInstance.GetPurchaseFlag() || sInstance.GetRepositFlag())
        {
            // Purchase, ruby-purchase and reposit flags are all cleared before the object is
            // destroyed. This means a cancel never leaves the controller in purchase mode.
            SetMovingModeFlag(false);
            TutorialController.OnAssistButtonCancel(ObjectMoveAssistButtons.sInstance.TargetObject);
            sInstance.CloseObjectMoveAssist();
            SetRubyRubyPurchaseFlag(false);
            sInstance.SetPurchaseFlag(false);
            sInstance.SetRepositFlag( false );
            if (ObjectMoveAssistButtons.sInstance.TargetObject != null)
            {
                // The object is detached from its parent before it is destroyed immediately.
                // DestroyImmediate removes it at once rather than at frame end, so it is already
                // gone when the deco-part checks at the end run.
                ObjectMoveAssistButtons.sInstance.TargetObject.transform.parent = null;
            }
            DestroyImmediate(ObjectMoveAssistButtons.sInstance.TargetObject.gameObject);
            ObjectMoveAssistButtons.sInstance.TargetObject = null;
            // 連続配置中でない場合はショップダイアログを開く
            if( ShopDialog.sInstance == null || ShopDialog.sInstance.SuccessionInfo.Count == 0 )
            {
                UIController.OpenDialog( "DialogSHOP", null );
            }
        }
        else
        {
            SetMovingModeFlag(false);
            TutorialController.OnAssistButtonCancel(ObjectMoveAssistButtons.sInstance.TargetObject);
            sInstance.CloseObjectMoveAssist();
            sInstance.ReturnOldPosithin(ObjectMoveAssistButtons.sInstance.TargetObject);
            ObjectMoveAssistButtons.sInstance.TargetObject = null;
        }
        // Both checks run on either cancel path, so connected and tile deco parts update their
        // links after an object leaves.
        GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
        GameController.sInstance.m_ConnectTileDecoPart.AllDecoPartCheck();
    }

    /// <summary>
    /// Coroutine for continuous buying. After one frame it handles items that are not excluded by
    /// IgnoreContinuousReposit and that carry DecoPartConnect or DecoPartTile. It may show the
    /// price, records the current coordinate, picks the next one and buys another copy there.
    /// isTile is true only when the object has DecoPartTile and no DecoPartConnect.
    /// </summary>
    private System.Collections.IEnumerator _SuccessionBuy(ObjectManager obj)
    {
        //１フレーム待ってないと、建てるオブジェクトの座標が取得できない.
        yield return null;

        Debug.Log("_SuccessionBuy: enum=" + (ItemList)(obj.m_ObjectType));
        if (obj == null)
        {
            yield break;
        }

        //ここから連続で配置できる.
        DecoPartConnect decoPartConnect = obj.GetComponent<DecoPartConnect>();
        DecoPartTile decoPartTile = obj.GetComponent<DecoPartTile>();
        IgnoreContinuousReposit ignore = new IgnoreContinuousReposit();
        if (!ignore.IsIgnoreContinuousBuy(obj.m_Item))
        {
            if (decoPartConnect != null || decoPartTile != null)
            {
                bool isTile = decoPartConnect == null;
                int coin = GameController.GetCoinPrice(obj.m_Item);
                int ruby = GameController.GetRubyPrice(obj.m_Item);
                bool isRubyItem = (coin == -1); //ルビー建物はコインが-1になっているので.
                                                //連続購入のテキスト表示.
                if (ShopDialog.sInstance.HashSuccessionDialogShown)
                {
                    var color = (Color)new Color32(29, 82, 91, 255);
                    string priceText = string.Empty;
                    if (isRubyItem)
                    {
                        // The price is negated before formatting, so a ruby price of 300 is passed
                        // as -300 and the field text shows it as a cost.
                        priceText = Util.Number2StringComma(ruby * -1);
                        GameController.sInstance.CreateFieldText(
                                    m_ObjectMoveAssist.transform,
                                    priceText,
                                    color,
                                    FieldText.IconType.RUBY);
                    }
                    else
                    {
                        priceText = Util.Number2StringComma(coin * -1);
                        GameController.sInstance.CreateFieldText(
                                    m_ObjectMoveAssist.transform,
                                    priceText,
                                    color,
                                    FieldText.IconType.COIN);
                    }
                }

                // Keys run 1, 2, 3 and so on, because each key is the current count plus one. The
                // stored value is the nearest map coordinate to the object, shifted by -1 in x.
                ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1,
                    MapController.sInstance.Position2NearCoord(obj.transform.localPosition) - new Vector2Int(1, 0));

                //次に置く座標を決める.
                Vector2Int nextCoord = Vector2Int.minValue;
                // With at least two entries, the latest key (coordCount) and the one before it are
                // passed to GetSuccessionNextCoord. For example, after three placements keys 2 and
                // 3 are used. With a single entry, there is no direction yet, so the first empty
                // neighbour returned for key 1 is taken.
                int coordCount = ShopDialog.sInstance.SuccessionInfo.Count;
                if (2 <= coordCount)
                {
                    //既に次に置く座標の予測が出来ている.
                    nextCoord = MapController.sInstance.GetSuccessionNextCoord(isTile, ShopDialog.sInstance.SuccessionInfo[coordCount - 1], ShopDialog.sInstance.SuccessionInfo[coordCount]);
                }
                else
                {
                    Dictionary<MapController.MAP_DIRECTION, Vector2Int> choices = MapController.sInstance.GetNeighborEmptyCoord(isTile, ShopDialog.sInstance.SuccessionInfo[coordCount]);
                    if (choices.Count != 0)
                    {
                        nextCoord = choices.First().Value;
                    }
                }

                // Vector2Int.minValue acts as "no coordinate found". In that case no purchase
                // happens and no further copy is placed.
                if (nextCoord != Vector2Int.minValue)
                {
                    Debug.Log("_SuccessionBuy: enum=" + (ItemList)(obj.m_ObjectType) + ", isRubyItem=" + isRubyItem);
                    //購入処理をする.
                    ObjectManager newObject = GameController.sInstance.ItemPurchase((ItemList)(obj.m_ObjectType), isRubyItem, obj.HasTurned, nextCoord);

                    GameCamera.MoveHighSpeed(newObject.transform.localPosition, -1f, null);
                }
            }
        }
    }

    /// <summary>
    /// Works like _SuccessionBuy but first checks the player's box. If the box holds a copy, that
    /// copy is placed with ItemReposit. If the box is empty, a new copy is bought, except for
    /// NONSEASON shop items, where nothing is recorded or placed. No price text is shown here.
    /// </summary>
    private IEnumerator _SuccessionReposit(ObjectManager obj)
    {
        //１フレーム待ってないと、建てるオブジェクトの座標が取得できない.
        yield return null;

        if (obj == null)
        {
            yield break;
        }
        DecoPartConnect decoPartConnect = obj.GetComponent<DecoPartConnect>();
        DecoPartTile decoPartTile = obj.GetComponent<DecoPartTile>();
        IgnoreContinuousReposit ignore = new IgnoreContinuousReposit();
        if (!ignore.IsIgnoreContinuousBuy(obj.m_Item))
        {
            if (decoPartConnect != null || decoPartTile != null)
            {
                bool isTile = decoPartConnect == null;
                // Boxに家具が残っているかチェックする

                if (PlayerController.GetCountInBox(obj.m_Item) == 0)
                {
                    // The shop type is looked up by indexing m_ItemList.Param with m_ObjectType.
                    if (GameController.sInstance.m_ItemList.Param[obj.m_ObjectType].ShopType != ShopType.NONSEASON)
                    {
                        //Boxに家具が無い場合は購入
                        int coin = GameController.GetCoinPrice(obj.m_Item);
                        bool isRubyItem = (coin == -1); //ルビー建物はコインが-1になっているので.
                        ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1,
                            MapController.sInstance.Position2NearCoord(obj.transform.localPosition) - new Vector2Int(1, 0));

                        //次に置く座標を決める.
                        Vector2Int nextCoords = Vector2Int.minValue;
                        int coordCount = ShopDialog.sInstance.SuccessionInfo.Count;
                        if (2 <= coordCount)
                        {
                            //既に次に置く座標の予測が出来ている.
                            nextCoords = MapController.sInstance.GetSuccessionNextCoord(isTile, ShopDialog.sInstance.SuccessionInfo[coordCount - 1], ShopDialog.sInstance.SuccessionInfo[coordCount]);
                        }
                        else
                        {
                            Dictionary<MapController.MAP_DIRECTION, Vector2Int> choices = MapController.sInstance.GetNeighborEmptyCoord(isTile, ShopDialog.sInstance.SuccessionInfo[coordCount]);
                            if (choices.Count != 0)
                            {
                                KeyValuePair<MapController.MAP_DIRECTION, Vector2Int> choice = choices.First();
                                nextCoords = choice.Value;
                            }
                        }

                        //購入処理をする.
                        ObjectManager newObject = GameController.sInstance.ItemPurchase((ItemList)(obj.m_ObjectType), isRubyItem, obj.HasTurned, nextCoords);
                        GameCamera.MoveHighSpeed(newObject.transform.localPosition, -1f, null);
                    }
                }
                else
                {
                    // The box-placement path records and predicts coordinates exactly as the
                    // purchase path does, so SuccessionInfo keeps one history across both.
                    ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1,
                        MapController.sInstance.Position2NearCoord(obj.transform.localPosition) - new Vector2Int(1, 0));

                    //次に置く座標を決める.
                    Vector2Int nextCoord = Vector2Int.minValue;
                    int coordCount = ShopDialog.sInstance.SuccessionInfo.Count;
                    if (2 <= coordCount)
                    {
                        //既に次に置く座標の予測が出来ている.
                        nextCoord = MapController.sInstance.GetSuccessionNextCoord(isTile, ShopDialog.sInstance.SuccessionInfo[coordCount - 1], ShopDialog.sInstance.SuccessionInfo[coordCount]);
                    }
                    else
                    {
                        Dictionary<MapController.MAP_DIRECTION, Vector2Int> choices = MapController.sInstance.GetNeighborEmptyCoord(isTile, ShopDialog.sInstance.SuccessionInfo[coordCount]);
                        if (choices.Count != 0)
                        {
                            nextCoord = choices.First().Value;
                        }
                    }

                    //配置処理をする.
                    ObjectManager newObject = GameController.sInstance.ItemReposit((ItemList)(obj.m_ObjectType), obj.HasTurned, nextCoord, true);
                    GameCamera.MoveHighSpeed(newObject.transform.localPosition, -1f, null);
                }
            }
        }
    }

    /// <summary>
    /// Plays the character's tap reaction. For normal characters it then opens the name plate when
    /// its state allows a name plate, or when the second map is open and its state allows the
    /// accessory shop.
    /// </summary>
    private void TapReactionWhenCharacter(GameObject hitObj, bool isNamePlateEnable, Vector3 position)
    {
        Character chara = hitObj.transform.GetComponent<Character>();
        if (chara != null)
        {
            chara.TapReaction();

            if (chara.IsNormal())
            {
                if (AccessoryUtil.IsNamePlateEnableState(chara.State) ||
                    (PlayerController.I.IsSecondMapOpened() && AccessoryUtil.IsAccessoryShopEnableState(chara.State)))
                {
                    // Bit 0x01 means the state allows a name plate and bit 0x02 means the second
                    // map is open. For example, a name-plate state with the second map open gives
                    // 0x03, and an accessory-shop-only state with the second map open gives 0x02.
                    int flags = 0;
                    flags |= !AccessoryUtil.IsNamePlateEnableState(chara.State) ? 0x00 : 0x01;
                    flags |= !PlayerController.I.IsSecondMapOpened() ? 0x00 : 0x02;
                    UIController.sInstance.NamePlateActiveOn(chara, position, flags);
                }
            }
        }
    }

    private void TouchPhaseBeginCharacter(Character chara, RaycastHit raycastHit)
    {
        // Records the touched object and raises m_ObjTouchFlag, which later touch handling reads.
        m_ObjTouchFlag = true;
        m_HitObj = raycastHit.transform.gameObject;
    }

    private void ShowCharacterNamePlate(Character chara, GameObject hitObject, Camera gameCamera, Camera uiCamera, int flag)
    {
        // The character's world position is projected to the screen with the game camera, then
        // back into UI space with the UI camera.
        Vector3 screenPos = gameCamera.WorldToScreenPoint(hitObject.transform.position);
        Vector3 worldPointPos = uiCamera.ScreenToWorldPoint(screenPos);
        // The plate is lowered by 50 × (10 / orthographicSize). An orthographic size of 10 gives
        // 50 units and 20 gives 25, so the offset shrinks as the view zooms out. z is fixed at
        // -50.
        Vector3 worldPos = new Vector3( worldPointPos.x, worldPointPos.y + (-50f * (10f / gameCamera.orthographicSize)), -50f);
        UIController.sInstance.NamePlateActiveOn( chara, worldPos, flag );
    }

    

    //他のトラベラーか自分のトラベラーがいたら処理するメソッド
    private bool SpeechTraveler(Character chara)
    {
        // Returns true when the tap was handled as a traveler interaction. Another player's idle
        // traveler shows a speech bubble. The player's own traveler, outside a friend island,
        // opens its dialog or collects its present. Every other case returns false.
        bool inFriendIsland = FriendIslandController.In();

        //他のトラベラーがいたらしゃべる
        if (!chara.IsWorking() && chara.IsTraveler())
        {
            TravelerParam param = chara.SubParam as TravelerParam;

            List<string> contents = param.GetSpeechText();

            // Only the first speech line, contents[0], is shown. Tapping the bubble opens the
            // other-traveler dialog, and closing that dialog calls EndSpeech.
            SpeechManager talk = CatController.sInstance.SpeechNoLabel(chara, delegate (GameObject go)
            {
                UIController.OpenOtherTravelerDialog(chara, () =>
                {
                    param.EndSpeech();
                });
            }, 0.0f, contents[0]);

            Transform trans = talk.transform.FindChild("CatAnchor");

            // The speech state is anchored to the bubble's CatAnchor child, and is set only when
            // that child exists.
            if (trans != null)
            {
                param.SetSpeechState(trans, 0.01f);
            }

            return true;
        }

        //自分のトラベラーがいたら
        else if (chara.IsMyTraveler() && !inFriendIsland)
        {
            if (chara.State == CharacterState.MyTraveler)
            {
                TravelerParam param = chara.SubParam as TravelerParam;

                UIController.OpenMyTravelerDialog(chara, () =>
                {
                    param.EndSpeech();
                });

                param.SetSpeechState(null, 0.01f);
            }

            else if (chara.State == CharacterState.MyTravelerPresent)
            {
                // A press while a present request is still in flight returns false, so the present
                // can't be requested twice. The flag is cleared on network error and when the
                // reward dialog closes.
                if (this.m_travelerPresentReceive)
                {
                    return false;
                }

                this.m_travelerPresentReceive = true;

                WebRequest.sInstance.ReqTravelerGetPresent(new APISuccess<Drarivan.Models.UserTravelerModel>(result =>
                {
                    List<Drarivan.Models.ItemRewardModel> present = result.self.presents;

                    if (present != null && present.Count > 0)
                    {
                        if (MissionController.I != null)
                        {
                            MissionController.I.AddCount(MissionType.TRAVELER, 1);
                        }

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart);
                        EL_Singleton<TravelerController>.GetInstance().SetPresent(false);

                        // A treasure item is added to the player's item count here before its
                        // dialog opens. The plain-item branch adds no count in this method.
                        if (EL_Singleton<TravelerController>.GetInstance().IsTreasureItem(present[0].item))
                        {
                            string desc = string.Format(GameString.GetString("TRAVELER_GET_TREASURE"), GameString.GetString(ItemNameCache.ToStringCache(present[0].item)));

                            PlayerController.AddItemCount(present[0].item, present[0].itemCount);

                            UIController.OpenGetTreasure(present[0].item, desc, () =>
                            {
                                // ゲット報酬ダイアログを閉じたらやる処理
                                this.m_travelerPresentReceive = false;
                                EL_Singleton<TravelerController>.GetInstance().UpdateDictionary();
                                Tutorial_TravelerDictionary.OnGetDictionaryItem();
                                EL_Singleton<TravelerController>.GetInstance().GetBasePoint().ShowPresentBox(false);
                                chara.ChangeState(CharacterState.MyTraveler);
                            });
                        }
                        else
                        {
                            string desc = string.Format(GameString.GetString("TRAVELER_GET_ITEM"), GameString.GetString(ItemNameCache.ToStringCache(present[0].item)));

                            UIController.OpenGetItemDialog(present[0].item, desc, () =>
                            {
                                // ゲットアイテムダイアログを閉じたらやる処理
                                this.m_travelerPresentReceive = false;
                                EL_Singleton<TravelerController>.GetInstance().GetBasePoint().ShowPresentBox(false);
                                chara.ChangeState(CharacterState.MyTraveler);
                            });
                        }
                    }
                    else
                    {
                        Debug.LogError("Present Data is Empty!");
                        UIController.OpenNetworkErrorDialog();
                    }

                    // Like count, mails and other travelers are updated from the response whether
                    // or not a present came back.
                    if (result.self != null)
                    {
                        EL_Singleton<TravelerController>.GetInstance().SetLikeCount(result.self.goodCount);
                    }

                    if (result.mails != null)
                    {
                        EL_Singleton<TravelerController>.GetInstance().UpdateMailList(result.mails);
                    }

                    if (result.others != null)
                    {
                        EL_Singleton<TravelerController>.GetInstance().UpdateOtherTraveler(result.others);
                    }
                }), error =>
                {
                    UIController.OpenNetworkErrorDialog();
                    this.m_travelerPresentReceive = false;
                });
            }

            else
            {
                return false;
            }

            // Both own-traveler states count as handled, including a present request that has only
            // just been sent.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pays for a building with event currency. It acts only for the Jalrizo coin event type; other
    /// types return without touching isBuyingSuccess.
    /// </summary>
    private void BuyItemByEventCurrency( ObjectManager obj, int ItemEventID, ref bool isBuyingSuccess )
    {
        Debug.Log("BuyItemByEventCurrency: item=" + obj.m_Item);
        // Both the price and the event type are read before the event check, and they are used
        // only inside the check's block.
        int price = GameController.GetEventCurrencyPrice((ItemList)(obj.m_ObjectType));
        EventArgument.EEventType eventID = ( EventArgument.EEventType ) ItemEventID;

        if( CynolorEventCurrency.IsJalrizoCoin( eventID ) )
        {
            ItemList itemEnum = (ItemList)(obj.m_ObjectType);
            // An item from a different event is discarded through CancelBuyBuilding instead of
            // being paid for.
            if( !CynolorEventCurrency.IsSameEventItem( itemEnum ) )
            {
                Debug.LogError("different event");
                CancelBuyBuilding( obj, ref isBuyingSuccess );
                return;
            }

            int money = 0;
            if (!CynolorEventCurrency.GetCurrency(out money))
            {
                CancelBuyBuilding( obj, ref isBuyingSuccess );
                return;
            }

            // Paying plays a sound, spawns particles over m_MovingObjInfo's footprint, spends the
            // currency and then saves on the next frame.
            if (price <= money)
            {
                //払う.
                EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Casher );

                //消費パーティクル.
                CreateParticle(m_MovingObjInfo);
                CynolorEventCurrency.SpendCurrency(eventID, price, EventArgument.EEventCurrencyFunctionType.EECFT_SpendByBuyBuilding, itemEnum);

                //安全のためにセーブしておく.
                AutoSave.SaveWhenNextFrame(true);
            }
            else
            {
                //トークンダイアログ.
                Dictionary<string, int> tempDic = new Dictionary<string, int>();
                tempDic.Add("EventID", ItemEventID);
                // The shortage shown is the absolute difference between EventController's balance
                // and the price. A price of 500 with a balance of 320 shows 180.
                tempDic.Add("LostMoney", Mathf.Abs(EventController.GetEventCurrency(ItemEventID) - price));
                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, tempDic);

                //購入キャンセル.
                CancelBuyBuilding( obj, ref isBuyingSuccess );
            }

            return;
        }
    }

    /// <summary>
    /// Destroys the unpaid object, closes the move assist buttons and reports failure through the
    /// ref flag. The object itself disappears at the end of the frame.
    /// </summary>
    private void CancelBuyBuilding( ObjectManager obj, ref bool isBuyingSuccess )
    {
        Destroy(obj.gameObject);
        UIController.CloseObjectMoveAssistButtons();
        isBuyingSuccess = false;
    }

    /// <summary>
    /// Items paid with event currency show no price text. Others show the negated ruby or coin
    /// price, and only after the continuous-buy dialog has been shown.
    /// </summary>
    private void ShowTextFieldBySuccessionBuy( ItemList item_enum )
    {
        int coin = GameController.GetCoinPrice( item_enum );
        int ruby = GameController.GetRubyPrice( item_enum );
        bool isRubyItem     = ItemFunction.IsRubyItem(item_enum);
        bool isEventCurrency = ItemFunction.IsEventCurrencyItem(item_enum);

        //連続購入のテキスト表示.
        if( !isEventCurrency && ShopDialog.sInstance.HashSuccessionDialogShown )
        {
            var color = (Color)new Color32(29, 82, 91, 255);
            string priceText = string.Empty;
            if( isRubyItem )
            {
                priceText = Util.Number2StringComma( ruby * -1 );
                GameController.sInstance.CreateFieldText(
                            m_ObjectMoveAssist.transform,
                            priceText,
                            color,
                            FieldText.IconType.RUBY);
            }
            else
            {
                priceText = Util.Number2StringComma( coin * -1 );
                GameController.sInstance.CreateFieldText(
                            m_ObjectMoveAssist.transform,
                            priceText,
                            color,
                            FieldText.IconType.COIN);
            }
        }
    }

    /// <summary>
    /// Returns false at the first failing check: the event is disabled, the item belongs to another
    /// event, the currency can't be read, or the price is above the balance. A price of 200 with a
    /// balance of 200 passes.
    /// </summary>
    private bool IsEnoughEventCurrency( ItemList item_enum )
    {
        if( !CynolorEventCurrency.IsEnable() ) return false;
        if( !CynolorEventCurrency.IsSameEventItem( item_enum ) ) return false;

        int money;
        if( !CynolorEventCurrency.GetCurrency( out money ) ) return false;

        int price = GameController.GetEventCurrencyPrice( item_enum );
        if( price > money ) return false;

        return true;
    }

    /// <summary>
    /// Runs the price check before confirming a purchase. Items with an event-currency price above
    /// 0 are checked against that currency. Other purchases are checked against coins. Non-purchase
    /// confirmations go through without a check.
    /// </summary>
    private void OnPushDecideButtonForJalrizo()
    {
        var item = m_MovingObjInfo.GetComponent<ObjectManager>().m_Item;

        int eventCurrency = GameController.GetEventCurrencyPrice(item);

        // イベント通貨消費
        if( m_PurchaseFlag && eventCurrency > 0 )
        {
            int money;
            CynolorEventCurrency.GetCurrency(out money);
            if( eventCurrency <= money )
            {
                sInstance.SetPushDisideButton(true);
                sInstance.MovingModeEnd(false);
                sInstance.PushDecideButton();
            }
            else
            {
                // lostMoney is negative here. For example, a balance of 320 against a price of 500
                // gives -180, and Mathf.Abs turns that into the 180 shown.
                int lostMoney = money - eventCurrency;
                EventArgument.EEventType eventType = ItemFunction.GetEventID( item );
                Dictionary<string, int> tempDic = new Dictionary<string, int>();
                tempDic.Add("EventID", (int)eventType);
                tempDic.Add("LostMoney", Mathf.Abs(lostMoney));
                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, tempDic);
            }
        }
        else if( m_PurchaseFlag && eventCurrency <= 0 )
        {
            // 通常通貨消費
            int coin = GameController.GetCoinPrice(item);

            // Affordability is checked by passing the negated coin price to HasMoney.
            if (PlayerController.HasMoney(-coin))
            {
                sInstance.SetPushDisideButton(true);
                sInstance.MovingModeEnd(false);
                sInstance.PushDecideButton();
            }
            else
            {
                // The shortfall is the current money minus the coin price, shown as an absolute
                // value. 100 coins against a price of 250 shows 150.
                int lostMoney = ((int)PlayerController.GetMoney() - coin);
                Dictionary<string, int> tempDic = new Dictionary<string, int>();
                tempDic.Add("LostMoney", Mathf.Abs(lostMoney));
                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, tempDic);
            }
        }
        else
        {
            sInstance.SetPushDisideButton(true);
            sInstance.MovingModeEnd(false);
            sInstance.PushDecideButton();
        }
    }

    /// <summary>
    /// A plain holder that pairs a transform with its item type and has no behaviour of its own.
    /// </summary>
    public class UseItems
    {
        public UseItems() { }
        public Transform Obj { get; set; }
        public ItemList Item { get; set; }
    }


    /// <summary>
    /// m_RubyPurchaseOKFlag is true only during the MovingModeEnd call and cleared straight after
    /// it, so only that call sees it set. The purchase flags are then all cleared.
    /// </summary>
    public void PurchaseRubyResult()//リトライ成功
    {
        m_RubyPurchaseOKFlag = true;
        m_RubyPurchaseTransmitting = false;
        m_PurchaseFlag = false;
        MovingModeEnd(false);
        m_RubyPurchaseOKFlag = false;
        m_RubyPurchaseFlag = false;
    }
    /// <summary>
    /// Clears the transmitting flag and the decide-button flag. m_PurchaseFlag and
    /// m_RubyPurchaseFlag stay set.
    /// </summary>
    public void PurchaseRubyFailure()//リトライ失敗
    {
        m_RubyPurchaseTransmitting = false;
        m_PushDisideButtonFlag = false;
    }
}
