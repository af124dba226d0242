/*
 * Rebuilds the map from the grid data held by MapController, and runs the in-world effects that
 * follow purchases. MapSet makes three passes: the first settles each cell's tile type, the second
 * creates or queues every object, and the third queues tile prefabs. Queued work goes into
 * m_lateAction, with the cell recorded in m_lateCoords and reserved through SetTempMapData.
 * CreateItemObject picks a parent container for each new object and registers it through
 * SetObjectManager. The purchase coroutines set TouchController.m_TouchableFlag to false, run
 * timed camera, particle and sound steps, and then set ShopDialog.m_BuyExtendShop to false; all
 * but the event-customer one also restore touch. m_ExtendCruiseShipFlag and
 * m_EventCustomerEffectFlag are exposed as properties while their coroutines run.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using Random = UnityEngine.Random;

#endregion

public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Spawns the prefab whose GameObject name equals the item's enum name, parents it under
    /// m_Game, snaps it to a grid point and writes that cell and the item into its ObjectManager.
    /// If no prefab name matches, it does nothing.
    /// </summary>
    public void AccessoryReposit(ItemList item, Vector3? setPos = null)
    {
        string itemName = item.ToString();
        // FirstOrDefault on a dictionary returns a default KeyValuePair when nothing matches, so
        // .Value is null in that case and the check below catches it.
        GameObject itemObj =
            m_ItemPrefabs.FirstOrDefault(c =>
                c.Value.name == itemName).Value;
        if (itemObj == null)
            return;
        GameObject obj = Instantiate(itemObj);
        // Unity appends "(Clone)" to instantiated names; stripping it keeps the object's name
        // equal to the item name that name-based lookups compare against.
        obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
        Vector2Int coord = Vector2Int.minValue;
        // targetPos is only used to build the default position below; the out coord from this call
        // is not used afterwards.
        Vector3 targetPos = m_TouchController.CheckNearPoint(m_MainCamera.transform.position, out coord);
        obj.transform.parent = m_Game.transform;
        Vector2Int reloadCoord;
        // With no explicit position, the point used is the camera's nearest grid point moved 1
        // down in y, with z set to y minus 5, then snapped again. The stored coordinate is the
        // cell of this point.
        Vector3 resetPos = m_TouchController.CheckNearPoint(setPos ?? new Vector3(targetPos.x, targetPos.y - 1, targetPos.y - 5), out reloadCoord);
        // The snapped point is assigned as a local position, so it is read in m_Game's space
        // because the parent was set just above.
        obj.transform.localPosition = resetPos;
        ObjectManager objectManager = obj.GetComponent<ObjectManager>();
        if (objectManager != null)
        {
            objectManager.m_Coord = reloadCoord;
            objectManager.m_Item = item;
            // m_ObjectType holds the enum's integer value, the same numbering that grid cells use
            // for m_ObjectType.
            objectManager.m_ObjectType = (int)item;
            objectManager.m_OldCoord = Vector2Int.minValue; //最初が不正にならないように
        }
    }

    /// <summary>
    /// Allows the purchase only while working cats are below the worker cap. Working cats are all
    /// cats minus moving ones. Example: 10 cats with 3 moving gives 7 workers, so a cap of 7
    /// returns false and a cap of 8 returns true.
    /// </summary>
    public bool CheckPurchaseDrarivan()
    {
        int catCount = PlayerController.GetAllCatCount();
        int movingCatCount = CatController.sInstance.GetMovingCatCount();
        int workerCatCount = catCount - movingCatCount;
        if (workerCatCount >= PlayerController.sInstance.GetMaxWorker())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Spawns a balloon cat under m_Game and starts it at a fixed grid coordinate chosen by map
    /// type, then passes the new Character to the tutorial. If the prefab has no
    /// CatBalloonAnimationManager, it returns before initializing it or notifying the tutorial.
    /// </summary>
    public void DrarivanPurchase()
    {
        GameObject obj = Instantiate(m_BalloonCat);
        obj.transform.parent = m_Game.transform;
        CatBalloonAnimationManager balloonAnim = obj.GetComponent<CatBalloonAnimationManager>();
        if (balloonAnim == null)
        {
            return;
        }

        // The second map uses (12, 12) and every other map uses (13, 5).
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            balloonAnim.Initialize(new Vector2Int(12, 12));
        }
        else
        {
            balloonAnim.Initialize(new Vector2Int(13, 5));
        }
        // GetComponentInChildren with true also searches inactive children, so the Character is
        // found even if it starts disabled.
        TutorialController.OnPurchaseNewCat(obj.GetComponentInChildren<Character>(true));
    }

    /// <summary>
    /// Raises the shop level on every map, but plays the extension animation only on the first map,
    /// and only when the object at hierarchy path "Game/CATHOUSE" exists.
    /// </summary>
    public void ShopExtendPurchase()
    {
        ShopLevelController.AddShopLevel();
        if (PlayerController.sInstance.GetMapType() != MAP_TYPE.FIRST_MAP)
        {
            return;
        }

        GameObject shop = GameObject.Find("Game/CATHOUSE");
        if (shop == null)
        {
            return;
        }

        StartCoroutine(ExtendShopAnimation(shop.transform));
    }

    /// <summary>
    /// Second-map only. It takes the first non-null cat shop transform that has an ObjectManager,
    /// prepares the swap right away through ReadySwapCatShop, and hands that result to the
    /// coroutine, which performs SwapCatShop later. If no cat shop has an ObjectManager, nothing is
    /// prepared or played.
    /// </summary>
    public void Island2CatShopColorChangePurchase(ItemList item)
    {
        if (PlayerController.sInstance.GetMapType() != MAP_TYPE.SECOND_MAP)
        {
            return;
        }

        ObjectManager cshop = null;
        foreach (Transform shop in GetCatShopTransforms())
        {
            if (shop == null)
            {
                continue;
            }

            cshop = shop.GetComponent<ObjectManager>();
            if (cshop != null)
            {
                break;
            }
        }

        if (cshop == null)
        {
            return;
        }

        ObjectManager deco = ReadySwapCatShop(item);

        // localPosition is a Vector3 value, so the coroutine works from the position as it was at
        // purchase time even if the shop moves or is swapped.
        StartCoroutine(Island2CatShopColorChangeAnimation(cshop.transform.localPosition, item, deco));
    }

    /// <summary>
    /// Second-map only. The cruise level is added before the current ship is checked, so the level
    /// still rises when there is no ship to animate.
    /// </summary>
    public void CruiseShipExtendPurchase()
    {
        if (PlayerController.sInstance.GetMapType() != MAP_TYPE.SECOND_MAP)
        {
            return;
        }
        CruiseShipManager.sInstance.AddCruiseLevel();

        if (CruiseShipManager.sInstance.CurrentCruiseShip() == null)
        {
            return;
        }

        CruiseShip shop = CruiseShipManager.sInstance.CurrentCruiseShip();
        if (shop == null)
        {
            return;
        }

        GameObject obj = shop.gameObject;
        if (obj == null)
        {
            return;
        }

        // The flag, the boarding call and the customer lock are set before the coroutine starts,
        // so ExtendCruiseShipFlag already reads true on return. ExtendCruiseShipAnimation releases
        // the lock and clears the flag at its end.
        m_ExtendCruiseShipFlag = true;
        CustomerManager.sInstance.ApplyCruiseShipInWait();
        CustomerManager.sInstance.SetLock(true);
        StartCoroutine(ExtendCruiseShipAnimation(obj.transform));
    }

    /// <summary>
    /// Runs for about 7 seconds with touch locked. It moves the camera 6 units above the shop,
    /// pushes the shop 300 back in local z and attaches the opening effect. After 5 s it calls
    /// SetShop(false) and restores z, then after 2 s more it hides the clackers, unlocks touch and
    /// destroys the effect.
    /// </summary>
    private IEnumerator ExtendShopAnimation(Transform shop)
    {
        //操作ロック
        TouchController.m_TouchableFlag = false;

        TutorialController.sInstance.SetMoveCamera(shop.position + new Vector3(0, 6, 0), 8);

        UIController.sInstance.ShowClackerParticle();

        // Paired with the +300 below. Both must stay together, or the shop keeps a permanent z
        // offset.
        shop.localPosition += new Vector3(0, 0, -300);

        // 祝砲などのエフェクト生成
        GameObject effect = Instantiate(sInstance.m_OpenEffectsPrefab);
        // The effect is parented first and then placed in world space 3 up and 3 forward, so it
        // follows the shop during its z shift.
        effect.transform.parent = shop;
        effect.transform.position = shop.position + new Vector3(0, 3, 3);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL);

        yield return new WaitForSeconds(5);

        // SetShop(false) runs while the shop is still offset, before its z is restored.
        OrderShopPositionManager.sInstance.SetShop(false);

        shop.localPosition += new Vector3(0, 0, 300);

        UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, shop, new Vector3(0f, 0f, 5f),
            1.5f);

        yield return new WaitForSeconds(2);

        UIController.sInstance.HideClackerParticle();

        ShopDialog.m_BuyExtendShop = false;
        TouchController.m_TouchableFlag = true;

        Destroy(effect);
    }

    /// <summary>
    /// Locks touch for about 4 seconds. After 1.5 s of camera travel it spawns smoke 6 units above
    /// the saved position, swaps the shop 0.5 s later, and unlocks after a further 2 s. No flag is
    /// exposed for this sequence.
    /// </summary>
    private IEnumerator Island2CatShopColorChangeAnimation(Vector3 shop, ItemList item, ObjectManager deco)
    {
        //操作ロック
        TouchController.m_TouchableFlag = false;

        TutorialController.sInstance.SetMoveCamera(shop + new Vector3(0, 6, 0), 8);

        yield return new WaitForSeconds(1.5f);

        // The smoke is optional and is skipped when no prefab is assigned; this coroutine never
        // destroys the spawned particle.
        if (SmokeParticlePrefab != null)
        {
            GameObject particleObj = Instantiate(SmokeParticlePrefab);
            if (particleObj != null)
            {
                particleObj.transform.position = shop + new Vector3(0, 6, 0);
            }
        }

        yield return new WaitForSeconds(0.5f);
        SwapCatShop(item, deco);
        yield return new WaitForSeconds(2);

        ShopDialog.m_BuyExtendShop = false;
        TouchController.m_TouchableFlag = true;
    }

    /// <summary>
    /// True from CruiseShipExtendPurchase until the last line of ExtendCruiseShipAnimation.
    /// </summary>
    public bool ExtendCruiseShipFlag
    {
        get { return m_ExtendCruiseShipFlag; }
    }

    /// <summary>
    /// Waits frame by frame until no customer is mid-jump to the ship, turns off the wave action,
    /// then plays the opening effect. After 5 s CreateCruiseShip runs. If a current ship exists
    /// afterwards, the local shop variable is pointed at it, that ship is pushed back 300 and the
    /// effect is moved onto it.
    /// </summary>
    private IEnumerator ExtendCruiseShipAnimation(Transform shop)
    {
        //操作ロック
        TouchController.m_TouchableFlag = false;

        // yield return null resumes on the next frame, so this polls CheckCruiseShipInJump once
        // per frame.
        while (CustomerManager.sInstance.CheckCruiseShipInJump())
        {
            yield return null;
        }

        CruiseShipManager.sInstance.SetWaveAct(false);

        TutorialController.sInstance.SetMoveCamera(shop.position + new Vector3(0, 0, 0), 8);

        UIController.sInstance.ShowClackerParticle();

        shop.localPosition += new Vector3(0, 0, -300);

        // 祝砲などのエフェクト生成
        GameObject effect = Instantiate(sInstance.m_OpenEffectsPrefab);
        effect.transform.parent = shop;
        effect.transform.position = shop.position + new Vector3(0, 0, 0);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL);

        yield return new WaitForSeconds(5);

        CruiseShipManager.sInstance.CreateCruiseShip();
        CruiseShip obj = CruiseShipManager.sInstance.CurrentCruiseShip();
        if (obj != null)
        {
            // From here on, shop refers to the newly current ship. The +300 after the wait
            // therefore applies to it, and the first ship's -300 is not undone here.
            shop = obj.transform;
            shop.localPosition += new Vector3(0, 0, -300);

            effect.transform.parent = shop;
            effect.transform.position = shop.position + new Vector3(0, 0, 0);

            UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, shop,
                new Vector3(0f, 0f, 5f),
                1.5f);
        }

        yield return new WaitForSeconds(2);

        // If no ship was current after CreateCruiseShip, shop still refers to the first ship, and
        // this restores its offset.
        shop.localPosition += new Vector3(0, 0, 300);

        UIController.sInstance.HideClackerParticle();

        ShopDialog.m_BuyExtendShop = false;
        TouchController.m_TouchableFlag = true;
        Destroy(effect);

        // Releases the customer lock taken in CruiseShipExtendPurchase; the flag is cleared last
        // so ExtendCruiseShipFlag stays true until every step has run.
        CustomerManager.sInstance.SetLock(false);

        m_ExtendCruiseShipFlag = false;
    }

    /// <summary>
    /// True from EventCustomerEffect until the end of EventCustomerAnimation.
    /// </summary>
    public bool EventCustomerEffectFlag
    {
        get { return m_EventCustomerEffectFlag; }
    }

    /// <summary>
    /// Sets the flag before starting the coroutine, so callers see it as true at once. Unlike the
    /// shop sequences, this one does not lock touch.
    /// </summary>
    public void EventCustomerEffect(Transform trans)
    {
        m_EventCustomerEffectFlag = true;
        StartCoroutine(EventCustomerAnimation(trans));
    }

    /// <summary>
    /// Moves the camera to the customer and plays the same clacker, drumroll and opening effect, 4
    /// units forward in z. After 5 s it adds the star particle, and after 2 s more it hides the
    /// clackers and destroys the effect.
    /// </summary>
    private IEnumerator EventCustomerAnimation(Transform customer)
    {
        TutorialController.sInstance.SetMoveCamera(customer.position, 8);

        UIController.sInstance.ShowClackerParticle();

        customer.localPosition += new Vector3(0, 0, 0);

        // 祝砲などのエフェクト生成
        GameObject effect = Instantiate(sInstance.m_OpenEffectsPrefab);
        effect.transform.parent = customer;
        effect.transform.position = customer.position + new Vector3(0, 0, 4);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL);

        yield return new WaitForSeconds(5);

        // A destroyed Transform compares equal to null under Unity's overloaded ==, so this skips
        // the particle if the customer was removed during the 5 s wait.
        if (customer != null)
        {
            UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, customer,
                new Vector3(0f, 0f, 5f),
                1.5f);
        }

        yield return new WaitForSeconds(2);

        UIController.sInstance.HideClackerParticle();

        // Cleared here just as in the shop coroutines, although this sequence is started by
        // EventCustomerEffect rather than a shop purchase.
        ShopDialog.m_BuyExtendShop = false;

        Destroy(effect);

        if (customer != null)
        {
            customer.localPosition -= new Vector3(0, 0, 0);
        }

        m_EventCustomerEffectFlag = false;
    }

    /// <summary>
    /// Sets m_ShopLevelUpEffect to zero scale so the effect starts out invisible.
    /// </summary>
    private void ShopLevelEffectOnStart()
    {
        m_ShopLevelUpEffect.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Hides m_ShopLevelUpEffect and sets its scale back to zero, so a later start begins from the
    /// same state.
    /// </summary>
    private void ShopLevelEffectOnCompleate()
    {
        m_ShopLevelUpEffect.SetActive(false);
        m_ShopLevelUpEffect.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Picks the container that matches the animal, then scans its children for a
    /// DomesticAnimalManager whose m_DomesticAnimalProperId falls in 0..childCount-1 and is not
    /// full. The inner break exits only the for loop, so a later eligible child overwrites
    /// m_TargetAnimal. Example: ids 0, 1, 2 with 0 full gives child 2.
    /// </summary>
    public void ActivateAnimal(ItemList itemList)
    {
        Transform animalBox = null;

        switch (itemList)
        {
            case ItemList.CHICKEN:
                animalBox = m_ChickenCoopBox.transform;
                break;
            case ItemList.BEE:
                animalBox = m_ApiaryBox.transform;
                break;
            case ItemList.COW:
                animalBox = m_CowPastureBox.transform;
                break;
            case ItemList.PIG:
                animalBox = m_PigPenBox.transform;
                break;
            default:
                break;
        }

        Debug.Log("animalBox:" + animalBox);
        // Only the four listed animals assign animalBox; any other value leaves it null here.
        foreach (Transform childBuilding in animalBox)
        {
            DomesticAnimalManager domestic = childBuilding.GetComponent<DomesticAnimalManager>();
            if (domestic != null)
            {
                for (int i = 0; i < animalBox.childCount; i++)
                {
                    if (domestic.m_DomesticAnimalProperId == i && !domestic.IsActiveAnimalFull())
                    {
                        m_TargetAnimal = domestic.transform;
                        Debug.Log("properId:" + i);
                        break;
                    }
                }
            }
        }

        // m_TargetAnimal is a field and is not reset by this method, so a target from an earlier
        // call remains if no child matches.
        if (m_TargetAnimal != null)
        {
            _SetCameraMove(
                m_TargetAnimal.transform.position + new Vector3(0, 3, 0),
                5f);
            StartCoroutine(AnimalPurchaseWait());
        }
    }

    /// <summary>
    /// Records the start and end points and raises m_CameraMoveFlag. The target keeps the camera's
    /// current z, so only x and y change. The flag stays true until cleared outside this method.
    /// </summary>
    private void _SetCameraMove(Vector3 to, float moveRate = 5f)
    {
        m_CameraMoveRate = moveRate;
        m_CameraMoveFlag = true;
        m_FromCameraPos = m_MainCamera.transform.position;
        m_ToCameraPos = new Vector3(to.x, to.y, m_FromCameraPos.z);
    }

    /// <summary>
    /// Polls m_CameraMoveFlag once per frame, then activates the animal on m_TargetAnimal and
    /// requests a save on the next frame.
    /// </summary>
    private IEnumerator AnimalPurchaseWait()
    {
        while (m_CameraMoveFlag)
        {
            yield return null;
        }

        DomesticAnimalManager domesticAnimal =
            m_TargetAnimal.GetComponent<DomesticAnimalManager>();

        if (domesticAnimal != null)
        {
            domesticAnimal.ActivateAnimal();
            AutoSave.SaveWhenNextFrame();
        }
    }

    private void CreateSceneObjects()
    {
        MapSet();
    }

    /// <summary>
    /// Runs three passes over the grid. Pass one settles tile types and records each cell in
    /// notEquipTiles. Pass two spawns or queues objects. Pass three queues tile prefabs. Cells with
    /// queued work are reserved by SetTempMapData and listed in m_lateCoords, and
    /// SetTransientPuttableCoords runs last.
    /// </summary>
    public void MapSet()
    {
        // タイルを生成
        {
            // Maps each cell to the id drawn in the tile pass; starts as the cell's tile type and
            // is overwritten by the item index when the cell's object is a tile item.
            Dictionary<Vector2Int, int> notEquipTiles = new Dictionary<Vector2Int, int>();

            //タイルと、岩などの壊せるもの以外のオブジェクトが置いてあるマスはタイルを外す
            List<int> secondMapRemoveTileObjects = new List<int>();
            // Cells whose object id, taken as an absolute value, is in this list keep a VIRTUAL
            // tile in the check further down. The list is applied on every map.
            secondMapRemoveTileObjects.Add((int)ItemList.WELL); //井戸
            secondMapRemoveTileObjects.Add((int)ItemList.ACCESSORYSHOP); //ゆめいろアクセ
            secondMapRemoveTileObjects.Add((int)ItemList.MISSIONBOARD); //ミッションボード
            secondMapRemoveTileObjects.Add((int)ItemList.WAVE); //波
            secondMapRemoveTileObjects.Add((int)ItemList.CDP_PLINTH); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.CDP_WALL); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.CDP_EAVES); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.CDP_TANK); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.CDP_FRAME); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.CDP_BENCH); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.PIERCOMPART); //カスタムデコパーツ
            secondMapRemoveTileObjects.Add((int)ItemList.TREEDENIM); //カスタムデコパーツ

            MapGridController mapGrid;
            foreach (Vector2Int coord in MapController.sInstance.GetAllGridCoords())
            {
                mapGrid = MapController.sInstance.GetMapGrid(coord);
                // 船着き場を置けるように見えない床を設置する
                if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
                {
                    // Only on the first map does an empty cell at (14, 25) become VIRTUAL.
                    if (coord.x == 14 && coord.y == 25 && mapGrid.m_TileType == (int)TILE.NONE)
                    {
                        mapGrid.m_TileType = (int)TILE.VIRTUAL;
                    }

                    // When the staircase is open, the five staircase cells drop VIRTUAL back to
                    // NONE and continue into normal processing. Otherwise empty cells there become
                    // VIRTUAL and continue skips the rest, so they are never added to
                    // notEquipTiles.
                    if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP
                        && MapController.I.GetFirstMapManager().GetBrokenStaircase().HasOpenedStaircase())
                    {
                        if (coord.x == 14 && coord.y == 33 || // 階段タイルの下
                            coord.x == 13 && coord.y == 34 || // 階段タイルの左
                            coord.x == 15 && coord.y == 34 || // 階段タイルの右
                            coord.x == 14 && coord.y == 35 || // 階段タイルのうえ
                            coord.x == 14 && coord.y == 34) // 階段タイルのうえの上
                        {
                            if (mapGrid.m_TileType == (int)TILE.VIRTUAL)
                            {
                                mapGrid.m_TileType = (int)TILE.NONE;
                            }
                        }
                    }
                    else
                    {
                        if (coord.x == 14 && coord.y == 33 || // 階段タイルの下
                            coord.x == 13 && coord.y == 34 || // 階段タイルの左
                            coord.x == 15 && coord.y == 34 || // 階段タイルの右
                            coord.x == 14 && coord.y == 35 || // 階段タイルのうえ
                            coord.x == 14 && coord.y == 34) // 階段タイルのうえの上
                        {
                            if (mapGrid.m_TileType == (int)TILE.NONE)
                            {
                                mapGrid.m_TileType = (int)TILE.VIRTUAL;
                            }

                            continue;
                        }
                    }
                }

                // Empty cells holding these objects get a VIRTUAL tile and skip the rest of the
                // pass, so they are not added to notEquipTiles and are not cleared below.
                if (mapGrid.m_TileType == (int)TILE.NONE)
                {
                    if (mapGrid.m_ObjectType == (int)Decoration.UNDERGROUND
                        || mapGrid.m_ObjectType == (int)Decoration.ANTENNA
                        || mapGrid.m_ObjectType == (int)Decoration.HOLE_PLUG_GREEN_NORMAL
                        || mapGrid.m_ObjectType == (int)Decoration.HOLE_PLUG_GREEN_MND
                        || mapGrid.m_ObjectType == (int)Decoration.HOLE_PLUG_ORANGE
                        || mapGrid.m_ObjectType == (int)Decoration.HOLE_PLUG_RED
                        || mapGrid.m_ObjectType == (int)Decoration.HOLE_PLUG_YELLOW
                        || mapGrid.m_ObjectType == (int)ItemList.CDP_BENCH)
                    {
                        // 地下タイルなら、地下にブロックを置くためのタイルを設置
                        mapGrid.m_TileType = (int)TILE.VIRTUAL;
                        continue;
                    }
                }

                // Recorded before the clearing step below, so a cell cleared to NONE still holds
                // its earlier VIRTUAL value here.
                notEquipTiles[mapGrid.m_Coord] = mapGrid.m_TileType;

                // A VIRTUAL tile is cleared to NONE unless its object is in the list or is an
                // underground-type object. Example: VIRTUAL with a WELL stays VIRTUAL, while
                // VIRTUAL with any unlisted object becomes NONE.
                if (!secondMapRemoveTileObjects.Contains(Math.Abs(mapGrid.m_ObjectType)) &&
                    mapGrid.m_TileType == (int)TILE.VIRTUAL &&
                    mapGrid.m_ObjectType != (int)Decoration.UNDERGROUND &&
                    mapGrid.m_ObjectType != (int)Decoration.ANTENNA &&
                    mapGrid.m_ObjectType != (int)Decoration.HOLE_PLUG_GREEN_NORMAL &&
                    mapGrid.m_ObjectType != (int)Decoration.HOLE_PLUG_GREEN_MND &&
                    mapGrid.m_ObjectType != (int)Decoration.HOLE_PLUG_ORANGE &&
                    mapGrid.m_ObjectType != (int)Decoration.HOLE_PLUG_RED &&
                    mapGrid.m_ObjectType != (int)Decoration.HOLE_PLUG_YELLOW)
                {
                    mapGrid.m_TileType = (int)TILE.NONE;
                }
            }

            // 現在のプレイヤーが持っているアイテム一覧
            HashSet<ItemList> hasItems = new HashSet<ItemList>();

            // Only the first second-island cat shop met in grid order is kept.
            int catHouseCount = 0;
            foreach (MapGridController mapGridController in MapController.sInstance.GetAllGrids())
            {
                int itemIndex = mapGridController.m_ObjectType;
                // Negative ids mean an empty cell; ids past the table and the two tile-animation
                // decorations are also skipped.
                if (itemIndex < 0 || m_ItemList.Param.Length <= itemIndex || itemIndex == (int)Decoration.TILE_ANIMATION_0 || itemIndex == (int)Decoration.TILE_ANIMATION_1)
                {
                    continue;
                }

                if (FacilityUtil.IsFacilityItem((ItemList)itemIndex))
                {
                    if (hasItems.Contains((ItemList)itemIndex))
                    {
                        mapGridController.m_ObjectType = -1;
                        continue;
                    }

                    hasItems.Add((ItemList)itemIndex);
                }

                if (itemIndex == (int)Decoration.OLD_CATSHOP2)
                {
                    mapGridController.m_ObjectType = -1;
                    continue; // 削除予定の建物は出さない
                }
                
                if (ItemUtility.IsSecondIslandCatShop((ItemList)itemIndex))
                {
                    if (catHouseCount > 0)
                    {
                        mapGridController.m_ObjectType = -1; // ネコハウスは複数同時に配置できない
                        continue;
                    }
                    catHouseCount += 1; 
                }

                string itemName = m_ItemList.Param[itemIndex].ObjectName.ToString();
                // An item counts as a tile when its OptionIconType has the TILE bit set.
                bool isTile = (m_ItemList.Param[itemIndex].OptionIconType & ShopOptionIconType.TILE) !=
                              ShopOptionIconType.NONE;
                GameObject itemObj = GetItemPrefab(itemName);

                Vector2Int coord = mapGridController.m_Coord;
                // Tile items are removed from the object layer and moved into notEquipTiles under
                // their item index, replacing the tile type recorded in pass one. Without a
                // prefab, neither branch runs and the cell keeps its object id.
                if (isTile && itemObj != null)
                {
                    mapGridController.m_ObjectType = -1;
                    notEquipTiles[coord] = itemIndex;
                }

                if (!isTile && itemObj != null)
                {
                    // カスタムデコパーツ
                    if (ItemUtility.IsDecopart((ItemList)itemIndex))
                    {
                        // itemObj, itemIndex and itemName are declared inside the loop body, so
                        // each queued lambda captures its own copies; the coord is passed through
                        // argv.
                        m_lateAction.Add(new LateAction
                        {
                            argv = coord,
                            func = o =>
                            {
                                Vector2Int queuedCoord = (Vector2Int)o;
                                CreateItemObject(itemObj, itemIndex, queuedCoord, itemName);
                            }
                        });
                        SetTempMapData(itemIndex, coord, itemName);
                        m_lateCoords.Add(coord);
                    }
                    else if (m_ItemList.Param[itemIndex].ShopType == ShopType.CDP_MAIN)
                    {
                        // CreateItemObject already reads this cell's sub-parts while building the
                        // object. A null list means there is no save data for it, so the object is
                        // removed from the map and the save, destroyed, and left out of
                        // ObjectList.
                        ObjectManager obj = CreateItemObject(itemObj, itemIndex, coord, itemName);
                        List<ItemList> subs = CDPBox.GetSubObjects(coord);
                        if (subs == null)
                        {
                            // データがないのにCDPが設置されている場合は削除
                            MapController.sInstance.SetObjectType(obj.m_Coord, obj.EdgeLength(), -1, obj);
                            CDPBox.DeleteSaveData(coord);
                            obj.Destroy();
                        }
                        else
                        {
                            ObjectList.Add(obj);
                        }
                    }
                    else
                    {
                        ObjectManager obj = CreateItemObject(itemObj, itemIndex, coord, itemName);
                        if (obj != null)
                        {
                            ObjectList.Add(obj);
                        }
                    }
                }
            }

            // Called once, after every main deco part in the grid has been handled.
            CDPBox.OnLoadSaveDataFinish();

            // タイル
            foreach (KeyValuePair<Vector2Int, int> itemKeyValuePair in notEquipTiles)
            {
                int itemIndex = itemKeyValuePair.Value;

                if (itemIndex < 0 || m_ItemList.Param.Length <= itemIndex)
                {
                    continue;
                }

                if (itemIndex == (int)Decoration.TILE_ANIMATION_0 || itemIndex == (int)Decoration.TILE_ANIMATION_1)
                {
                    continue;
                }

                string itemName = m_ItemList.Param[itemIndex].ObjectName.ToString();
                GameObject itemObj = GetItemPrefab(itemName);
                bool isTile = (m_ItemList.Param[itemIndex].OptionIconType & ShopOptionIconType.TILE) !=
                              ShopOptionIconType.NONE;

                Vector2Int coord = itemKeyValuePair.Key;
                if (isTile && itemObj != null)
                {
                    m_lateAction.Add(new LateAction
                    {
                        argv = coord,
                        func = o =>
                        {
                            Vector2Int queuedCoord = (Vector2Int)o;
                            CreateTileObject(itemObj, itemIndex, queuedCoord);
                        }
                    });
                    // The final argument is true for tiles, whereas object reservations above use
                    // the default.
                    SetTempMapData(itemIndex, coord, itemName, true);
                    m_lateCoords.Add(coord);
                }
            }

            if (IsReleaseDevice())
            {
                // Adds one entry of 10f per 100 queued actions. Example: 250 actions gives i = 0,
                // 100, 200, so three entries.
                for (int i = 0; i < m_lateAction.Count; i += 100)
                {
                    m_releaseCntList.Add(i);
                    m_releaseTimeList.Add(10f);
                }
            }

            // ロード中はロードされる予定のアイテム上にアイテムを設置できないよう、この位置に休止中を設置しておく
            MapController.sInstance.SetTransientPuttableCoords();
        }
    }

    private bool IsReleaseDevice()
    {
        // Returns Native.IsLowDevice() unchanged.
        return Native.IsLowDevice();
    }

    /// <summary>
    /// Instantiates the prefab and parents it by item kind, falling back to m_Game. The facility,
    /// facility-deco, easel, cat-shop and connectable-deco checks after the chain can move the
    /// parent again, and the last match wins. Four branches return early after SetObjectManager,
    /// which skips those checks and ApplyGrowData.
    /// </summary>
    private ObjectManager CreateItemObject(GameObject itemObj, int itemId, Vector2Int coord, string itemName)
    {
        GameObject obj = Instantiate(itemObj);
        obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);

        ItemList currentItem = m_ItemList.Param[itemId].ItemList;
        ShopType shopType = m_ItemList.Param[itemId].ShopType;

        if (currentItem == ItemList.FIELD)
        {
            FieldManager fieldManager = obj.GetComponent<FieldManager>();
            if (fieldManager != null)
            {
                // The id is the container's child count taken before reparenting, so ids follow
                // creation order. Example: with 3 fields already present, the new field gets 3.
                fieldManager.m_FieldId = m_FieldBox.transform.childCount;
                fieldManager.transform.parent = m_FieldBox.transform;
            }
        }
        else if (currentItem == ItemList.FLOWERBED)
        {
            FlowerBedManager flowerBedManager = obj.GetComponent<FlowerBedManager>();
            if (flowerBedManager != null)
            {
                flowerBedManager.m_FieldId = m_FlowerBedBox.transform.childCount;
                flowerBedManager.transform.parent = m_FlowerBedBox.transform;
            }
        }
        else if (currentItem == ItemList.CHICKENCOOP)
        {
            DomesticAnimalManager domesticAnimalManager = obj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimalManager != null)
            {
                domesticAnimalManager.transform.parent = m_ChickenCoopBox.transform;
            }
        }
        else if (currentItem == ItemList.APIARY)
        {
            DomesticAnimalManager domesticAnimalManager = obj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimalManager != null)
            {
                domesticAnimalManager.transform.parent = m_ApiaryBox.transform;
            }
        }
        else if (currentItem == ItemList.COWPASTURE)
        {
            DomesticAnimalManager domesticAnimalManager = obj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimalManager != null)
            {
                domesticAnimalManager.transform.parent = m_CowPastureBox.transform;
            }
        }
        else if (currentItem == ItemList.PIGPEN)
        {
            DomesticAnimalManager domesticAnimalManager = obj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimalManager != null)
            {
                domesticAnimalManager.transform.parent = m_PigPenBox.transform;
            }
        }
        else if (ItemUtility.IsTreeItem(currentItem))
        {
            //木
            TreeManager valuableTreeManager = obj.GetComponent<TreeManager>();
            if (valuableTreeManager != null)
            {
                valuableTreeManager.transform.parent = m_ValuableTreeBox.transform;
            }
        }
        else if (currentItem == ItemList.ROCKSTAR)
        {
            obj.transform.parent = m_StarRockBox.transform;
            // The collider is on only when the cell is extended, so star rocks on unextended cells
            // cannot be hit.
            obj.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
        }
        else if (currentItem == ItemList.GODDESSSTATUES || currentItem == ItemList.FLOWERPINK)
        {
            obj.transform.parent = m_Game.transform;
            obj.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
        }
        else if (currentItem == ItemList.ROCK || currentItem == ItemList.ROCKBIG5)
        {
            obj.transform.parent = m_RockBox.transform;
            obj.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
            // Outside the first map, the sprite is also switched off on unextended cells, which
            // hides the rock as well.
            if (PlayerController.I != null && PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP)
            {
                obj.GetComponent<exSprite>().enabled =
                    MapController.sInstance.GetMapGrid(coord).m_IsExtended;
            }
        }
        else if (currentItem == ItemList.TREE1 || currentItem == ItemList.TREE2 || currentItem == ItemList.TREE3 ||
                 currentItem == ItemList.TREEBIG5)
        {
            obj.transform.parent = m_TreeBox.transform;
            obj.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
            if (PlayerController.I != null && PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP)
            {
                // Trees may have several sprites, so every exSprite in the children follows the
                // cell's extended state.
                exSprite[] sprites = obj.GetComponentsInChildren<exSprite>();
                foreach (exSprite sprite in sprites)
                {
                    sprite.enabled =
                        MapController.sInstance.GetMapGrid(coord).m_IsExtended;
                }
            }
        }
        else if (currentItem == ItemList.SLOPE)
        {
            obj.transform.parent = m_Game.transform;
            obj.GetComponent<Slope>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
        }
        else if (currentItem == ItemList.FLORISTFLOWERBOOK)
        {
            FlowerDictionary flowerDictionary = obj.GetComponent<FlowerDictionary>();
            if (flowerDictionary != null)
            {
                flowerDictionary.transform.parent = FlowerDictionaryBox.transform;
                SetObjectManager(obj, itemId, coord);
                return obj.GetComponent<ObjectManager>();
            }
        }
        else if (currentItem == ItemList.ACCESSORYSHOP)
        {
            AmuseBuildingManager accessoryshop = obj.GetComponent<AmuseBuildingManager>();
            if (accessoryshop != null)
            {
                accessoryshop.transform.parent = AmuseBox.transform;
                SetObjectManager(obj, itemId, coord);
                return obj.GetComponent<ObjectManager>();
            }
        }
        else if (currentItem == ItemList.MISSIONBOARD)
        {
            MissionBoard missionboard = obj.GetComponent<MissionBoard>();
            if (missionboard != null)
            {
                missionboard.transform.parent = MissionBoardBox.transform;
                SetObjectManager(obj, itemId, coord);
                return obj.GetComponent<ObjectManager>();
            }
        }
        else if (currentItem == ItemList.FACILITYENHANCER)
        {
            FacilityEnhancer facilityEnhancer = obj.GetComponent<FacilityEnhancer>();
            if (facilityEnhancer != null)
            {
                facilityEnhancer.transform.parent = FacilityEnhancerBox.transform;
                SetObjectManager(obj, itemId, coord);
                return obj.GetComponent<ObjectManager>();
            }
        }
        else if (obj.GetComponent<EventBreedManager>() != null)
        {
            obj.GetComponent<EventBreedManager>().transform.parent = EventBreedBox.transform;
        }
        else if (obj.GetComponent<UpgradeEventManager>() != null)
        {
            obj.GetComponent<UpgradeEventManager>().transform.parent = UpgradeEventBox.transform;
        }
        else if (shopType == ShopType.CDP_MAIN) // カスタムデコパーツ
        {
            CustomDecoPartsObject cdpObj = obj.GetComponent<CustomDecoPartsObject>();
            if (cdpObj != null)
            {
                cdpObj.transform.parent = CDPBox.transform;
                cdpObj.SetPosition(coord);
                // Sub-parts come from CDPBox for this cell and may be null; MapSet checks the same
                // lookup afterwards.
                GenerateCDPSub(cdpObj, currentItem, CDPBox.GetSubObjects(coord));
            }
        }
        else
        {
            obj.transform.parent = m_Game.transform;
        }


        // Facility
        if (TouchController.IsFacility(itemName))
        {
            ProcessingFacilityManager facilityManager = obj.GetComponent<ProcessingFacilityManager>();
            if (facilityManager != null)
            {
                facilityManager.transform.parent = FacilityBox.transform;
            }
        }

        // FacilityDeco
        if (TouchController.IsFacilityDeco(itemName))
        {
            FacilityDecoMain decoMainManager = obj.GetComponent<FacilityDecoMain>();
            if (decoMainManager != null)
            {
                decoMainManager.transform.parent = m_FacilityDecoBox.transform;
            }

            FacilityDecoSub decoSubManager = obj.GetComponent<FacilityDecoSub>();
            if (decoSubManager != null)
            {
                decoSubManager.transform.parent = m_FacilityDecoBox.transform;
            }
        }

        if (TouchController.IsEasel(currentItem))
        {
            obj.transform.parent = m_easelTrans;
        }

        if (ItemUtility.IsSecondIslandCatShop(currentItem))
        {
            obj.transform.parent = m_CatShopBox.transform;
        }

        // デコパーツをつなげる
        DecoPartConnect decoPartConnectComp = obj.GetComponent<DecoPartConnect>();
        if (decoPartConnectComp != null)
        {
            // Connectable deco parts go under m_ConnectDecoPart, and road objects are then moved
            // under m_UnderConnectDecoPart.
            obj.transform.parent = m_ConnectDecoPart.transform;
            if (MapController.sInstance.IsRoadObject((ItemList)itemId))
            {
                obj.transform.parent = m_UnderConnectDecoPart.transform;
            }
        }

        // The ObjectManager is set up before ApplyGrowData reads it.
        SetObjectManager(obj, itemId, coord);
        ApplyGrowData(obj.GetComponent<ObjectManager>());
        return obj.GetComponent<ObjectManager>();
    }

    /// <summary>
    /// Does nothing when the object has no ObjectManager. Otherwise it loads the item and sprite,
    /// places the object on the map at coord, turns it if its cell is in the saved turn list, and
    /// adds it to the field list.
    /// </summary>
    private void SetObjectManager(GameObject obj, int itemId, Vector2Int coord)
    {
        ObjectManager objectManager = obj.GetComponent<ObjectManager>();

        if (objectManager != null)
        {
            objectManager.SetItemFromName();
            objectManager.SpriteLoad();
            objectManager.m_OldCoord = Vector2Int.minValue; //最初が不正にならないように
            objectManager.SetOnMap(coord, itemId);

            // Checked after SetOnMap so m_Coord already holds the cell the object was placed on.
            if (PlayerController.GetTurnObjectMapId().Contains(objectManager.m_Coord))
            {
                objectManager.ObjectTurn();
            }

            AddFieldList(objectManager);
        }
    }
}
