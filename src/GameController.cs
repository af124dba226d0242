/*
 * Runs start-up for the game scene and holds the account and backup requests used around it. Start
 * first sends a login request whose reply sets the traveler and HideSeek state. Outside the
 * "Decoparts" scene it then loads the save data for the current map, builds scene objects and
 * applies saved state step by step. Most steps sit in their own try, so one failure is logged and
 * the rest still run. Server-facing work runs only on the own island; friend-island visits move
 * the camera to a seaside view instead. The static account methods post credentials, and on
 * success the auth variants log in again and write the returned save data into local storage
 * before their callbacks run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Unity entry point. The default UI view is disabled here and re-enabled only as the last
    /// step, so paths that return early (the "Decoparts" scene and a failed save load) leave it
    /// disabled.
    /// </summary>
    void Start()
    {
        UIController.sInstance.DisableDefaultUIView();

        // Only the own island logs in here; on a friend island the traveler and HideSeek state are
        // left as they were.
        if (!FriendIslandController.In())
        {
            var login = new Drarivan.Models.Apis.Login();
            login.SetWaitSignal(false);

            // On success the reply sets request logging, the traveler params and the HideSeek
            // model. A successful reply with no traveler entry leaves the traveler params
            // untouched.
            login.RequestWithRetry((error, data) =>
            {
                if (!error.hasError)
                {
                    WebRequest.logEnabled = data.logger;

                    if (data.user.traveNya != null)
                    {
                        var serverParam = ServerParamManager.I;
                        serverParam.SetParamTraveler(data.user.traveNya);
                        serverParam.SetupTraveler( true);
                    }
                    EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(data.user.hideSeeks);
                }
                else
                {
                    // On a login error the traveler params are cleared to null with setup false,
                    // and the HideSeek model is updated with null.
                    var serverParam = ServerParamManager.I;
                    serverParam.SetParamTraveler(null);
                    serverParam.SetupTraveler( false);
                    EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(null);
                }
            });
        }

        // The "Decoparts" scene sets the atlas compression flag from prefs and starts the version
        // dictionary download when CheckDownLoadList returns false. It then returns before any
        // save data is loaded and before the game service, achievement and reporting steps further
        // down.
        if (Application.loadedLevelName == "Decoparts")
        {
            DynamicAtlas.DynamicAtlasManager.IsCompressAtlas = PrefsAccessor.GetSavingDeco();
            var decopartsDownloading = false;
            if (ResourceManager.I.CheckDownLoadList(out decopartsDownloading) == false)
            {
                ResourceManager.I.DownloadVersionDicStart();
            }
            return;
        }
        else
        {
            // Requests fifteen accessory resources by key before save data is loaded; the returned
            // values are discarded, so the calls matter only for their effect inside the holder.
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_ARM_R");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_BACK_SPECK_1");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_BACK_SPECK_2");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_BODY_2_BASE");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_CHEEKS_R");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_EAR_R");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_EYE");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_HACHI");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_LEG_FRONT");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_LEG_R");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_SABI_L");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TAIL_BASE");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TORA_BACK");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TORA_HEAD");
            AccessoryResourceHolder.I.GetAccessoryResource("CLCOLOR_TORA_TAIL_1");

            // Builds the order-id to hash table once: it runs only when the order list exists and
            // the table is still empty, so later Start calls reuse the earlier entries. Each order
            // param gives one entry keyed by its OrderId.
            if (m_OrderList != null && OrderHashList.Count <= 0)
            {
                ulong hashValue = 0;
                for (int i = 0; i < m_OrderList.Param.Length; i++)
                {
                    hashValue = Island1OrderUtil.GenerateOrderHash(m_OrderList.Param[i]);
                    OrderHashList.Add(m_OrderList.Param[i].OrderId, hashValue); //データ追加
                }
            }

            try
            {
                // The first-active pref picks the load path. When it is set, the map is loaded
                // with the extra true argument and FirstObjectSet places the initial objects.
                // Otherwise a normal load runs, followed by the flower dictionary merge on the own
                // island and the second-map creation checks.
                if (PrefsAccessor.GetFirstActive())
                {
                    SaveDataManager.Load(m_loadMapNo, true);

                    FirstObjectSet();

                    PrefsAccessor.SetFirstActive(true);
                }
                else
                {
                    SaveDataManager.Load(m_loadMapNo);
                    if (!FriendIslandController.In())
                    {
                        SaveDataManager.StartUniteFlowerDictionarySaveData();
                    }

                    if (PlayerController.sInstance != null)
                    {
                        // On the first map, existing second-island data with isCreateSecondMap
                        // still false only sets the flag, without calling FirstObjectSet. After
                        // that, the second-map branch below no longer places initial objects for
                        // that island.
                        if (PlayerController.sInstance.IsFirstMap() == true)
                        {
                            SystemSaveModel m_systemData = SaveDataManager.GetSaveData().m_commonData.systemData;

                            if (m_systemData.isCreateSecondMap == false && SaveDataManager.GetSaveData().m_secondIslandData != null)
                            {
                                m_systemData.isCreateSecondMap = true;
                            }
                        }
                    }

                    if (PlayerController.sInstance != null)
                    {
                        // Loading the second map while its save data exists but isCreateSecondMap
                        // is false places the initial objects once through FirstObjectSet and sets
                        // the flag, so later loads skip this.
                        if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
                        {
                            SystemSaveModel m_systemData = SaveDataManager.GetSaveData().m_commonData.systemData;

                            if (m_systemData.isCreateSecondMap == false && SaveDataManager.GetSaveData().m_secondIslandData != null)
                            {
                                FirstObjectSet();
                                m_systemData.isCreateSecondMap = true;
                            }
                        }
                    }


                }
                // Both second-island check flags start false on every load. They are raised below
                // only when the first map is loaded with the second map opened.
                m_isCheckSecondBuild = false;
                m_isCheckSecondCustomer = false;

                // ２つ目の島始めるとき
                if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP)
                {
                    UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
                    UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
                    // Pre-fetches the two order dialogs. When the second island is open, it then
                    // checks whether that island's construction timers are still running while the
                    // player is away.
                    if (PlayerController.I.IsSecondMapOpened() == true)
                    {
                        // 建築

                        var timers = SaveDataManager.GetTimerList(MAP_TYPE.SECOND_MAP);
                        if (timers != null)
                        {
                            if (!timers.isNothing)
                            {
                                SaveDataModel_2.SecondIslandData secondData = SaveDataManager.GetSaveData().m_secondIslandData;
                                if (secondData != null)
                                {
                                    long leaveTime = secondData.map.leaveTime;

                                    // Compares the time elapsed since the player left the second
                                    // island with the remaining work time of its timers. For
                                    // example, a difference of 600 against a remaining 900 in the
                                    // same units sets m_isCheckSecondBuild, while 1200 against 900
                                    // leaves it false. The customer flag is set whenever the
                                    // second map is open, with or without timers.
                                    m_otherMapBuildTimer = GetWorkRestTime(timers);
                                    if (GetDiffTime(leaveTime) < m_otherMapBuildTimer)
                                    {
                                        m_isCheckSecondBuild = true;
                                    }
                                }
                            }
                        }

                        // お客さん系
                        m_isCheckSecondCustomer = true;
                    }
                    // m_startTime is recorded only when the first map is loaded.
                    m_startTime = GetNowTime();
                }

                if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
                {
                    // Builds thirteen stack slots for the second island, each pairing a grid cell
                    // with a world position and a facing. The cells run in order along a connected
                    // path from (13,12) to (11,9), all with the second argument null and the last
                    // argument false.
                    island2StackInfo = new Island2StackInfo[13];

                    SetIsland2StackInfo(ref island2StackInfo[0], null, new Vector2Int(13, 12), new Vector3(-9.28f, -0.47f, 0.79f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[1], null, new Vector2Int(14, 12), new Vector3(-10.0f, -2.0f, -2.01f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[2], null, new Vector2Int(15, 12), new Vector3(-9.0f, -2.5f, -3.01f), Character.DIRECTION.Back, false);
                    SetIsland2StackInfo(ref island2StackInfo[3], null, new Vector2Int(16, 11), new Vector3(-8.16f, -2.99f, -5.01f), Character.DIRECTION.Back, false);
                    SetIsland2StackInfo(ref island2StackInfo[4], null, new Vector2Int(16, 10), new Vector3(-7.72f, -3.7f, -6.01f), Character.DIRECTION.Back, false);
                    SetIsland2StackInfo(ref island2StackInfo[5], null, new Vector2Int(16, 9), new Vector3(-7.39f, -4.41f, -6.01f), Character.DIRECTION.Back, false);
                    SetIsland2StackInfo(ref island2StackInfo[6], null, new Vector2Int(16, 8), new Vector3(-7.3f, -5.02f, -6.01f), Character.DIRECTION.Back, false);
                    SetIsland2StackInfo(ref island2StackInfo[7], null, new Vector2Int(15, 7), new Vector3(-7.7f, -5.69f, -6.01f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[8], null, new Vector2Int(14, 7), new Vector3(-8.37f, -6.16f, -6.01f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[9], null, new Vector2Int(13, 7), new Vector3(-9.05f, -6.51f, -6.01f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[10], null, new Vector2Int(12, 7), new Vector3(-9.53f, -6.86f, -6.01f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[11], null, new Vector2Int(11, 8), new Vector3(-10.35f, -7.04f, -6.01f), Character.DIRECTION.BackRight, false);
                    SetIsland2StackInfo(ref island2StackInfo[12], null, new Vector2Int(11, 9), new Vector3(-11.22f, -7.196f, -6.01f), Character.DIRECTION.BackRight, false);

                    UIController.GetDialog<ShopOrderIsland2Dialog>("DialogShopOrderIsland2");
                    UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
                    UIController.GetDialog<ShopOrderIsland2Dialog>("DialogCustomerBook");
                }

                // Reset to -1 only after a load that threw nothing; the catch path returns before
                // this line and leaves the map number as it was.
                m_loadMapNo = -1;
            }
            catch (System.Exception e)
            {
                Debug.LogError("errorSaveData!!   " + e);

                // On a friend island a failed load sends the player back home and Start stops
                // here.
                if (FriendIslandController.In())
                {
                    FriendIslandController.BackToHome(true);
                    return;
                }
                else
                {
                    // On the own island the load-finished flag is cleared and the data is marked
                    // dirty. A coroutine sends the save data and exception text, then ends the
                    // process. Start returns immediately, so none of the scene set-up below runs.
                    SaveDataManager.LoadFinishFlag = false;
                    StartCoroutine(_SendErrorAndProcessKill(SaveDataManager.GetAllSaveData(), e.ToString()));

                    SaveDataManager.SetDirty();
                    return;
                }
            }

            try
            {
                // BGM restarts only outside the boot start-up. The main track plays when
                // BackToHome is false or DontOpenMoveFriendIslandDialog is true, so a return home
                // that still has the move dialog to show starts no track here.
                if (!IsStartBoot())
                {
                    SoundManager.GetInstance().StopBGM();
                    //１回目だけ動かない
                    if (!BackToHome || DontOpenMoveFriendIslandDialog)
                    {
                        _StartPlayBGM(SoundManager.GetMainBGM());
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            // Scene objects are created before ApplySaveData, friend objects, the star rock and
            // the transient puttable coords are applied. This call has no try of its own, so an
            // exception here leaves Start.
            CreateSceneObjects();

            try
            {
                ApplySaveData();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            try
            {
                if (FriendIslandController.In())
                {
                    CreateFriendObj();
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            try
            {
                CreateStarRock();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            try
            {
                MapController.sInstance.SetTransientPuttableCoords();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            try
            {
                CreateFreeCat();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            try
            {
                ApplyFisherySaveData();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            try
            {
                CreateCustomer();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            try
            {
                ForceDispositionManager.Apply();
            }
            catch ( System.Exception e )
            {
                Debug.LogError ( e );
            }

            m_Quit = true;

            // Server-facing start-up (web request queue, presents, login bonus, server status,
            // missions) runs only on the own island, with each call isolated in its own try.
            if (!FriendIslandController.In())
            {
                try
                {
                    WebRequest.sInstance.WebRequestStart();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }
                try
                {
                    CheckPresentBox();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }
                try
                {
                    OpenLogInBonus();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }



                try
                {
                    SetServerStatus();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }


                try
                {
                    SetMissionStatus();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }


                // The second map starts with a fixed camera position and an orthographic size of
                // 12.125.
                if (PlayerController.sInstance != null)
                {
                    if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
                    {
                        Camera cameraObj = GameCamera.Get();
                        if (cameraObj != null)
                        {
                            cameraObj.transform.position = GameCamera.POSITION_DEFAULT_ISLAND2;

                            cameraObj.GetComponent<Camera>().orthographicSize = 12.125f;
                        }
                    }

                }
            }
            else
            {

                // Friend islands start with an instant camera move to the seaside view of
                // whichever island is shown, both using the value 10.
                if (PlayerController.sInstance.IsFirstMap())
                {
                    GameCamera.InstantMove(GameCamera.POSITION_SEASIDE, 10);
                }
                else
                {
                    GameCamera.InstantMove(GameCamera.POSITION_SEASIDE_ISLAND2, 10);
                }
            }

            // A delayed backup of all save data starts only on the own island and not on a return
            // home.
            if (!FriendIslandController.In())
            {
                if (!BackToHome)
                {
                    var saveDatas = SaveDataManager.GetAllSaveData();
                    StartCoroutine(_BackupRoutine(saveDatas));
                }
            }


            // Function unlock handling is told which kind of save data was just loaded: a friend's
            // or the player's own.
            if (FriendIslandController.In())
            {
                FunctionController.I.OnFriendSaveDataLoaded();
            }
            else
            {
                FunctionController.I.OnSaveDataLoaded();
            }
            
            VersionUpCheck();

            //ホームから移動した時、棒出すいらついた
            if (BackToHome)
            {
                // BackToHome is a one-shot flag. It opens the move dialog unless suppressed, lifts
                // both tutorial stop flags and is then cleared, so the next Start behaves
                // normally. DontOpenMoveFriendIslandDialog is likewise cleared just below after
                // one use.
                if (!DontOpenMoveFriendIslandDialog)
                {
                    UIController.OpenDialog("DialogMoveFriendIsland", true);
                }

                TutorialLine.StopTutorial = false;
                TutorialLine.StopTutorialByNews = false;

                BackToHome = false;
            }
            if (DontOpenMoveFriendIslandDialog)
            {
                DontOpenMoveFriendIslandDialog = false;
            }

            _ManageFriendAtlas();

            // m_ResumeTime marks the end of scene set-up.
            m_ResumeTime = GetNowTime();
        }
        // From here on, the steps run only when Start got this far, which excludes "Decoparts" and
        // a failed save load.
        Singleton<GameService>.I.AutoLogInGameService();

        AchievementController.sInstance.ResentUnlockAchievements();

        if (!FriendIslandController.In())
        {
            PlayerController.SetRemoteNotification();
        }


        if (!FriendIslandController.In())
        {
            FishingController.sInstance.m_FishingPoint.Initialize();
        }


        // The action log reports island 1 or 2; nothing is sent when the player controller reports
        // neither map.
        if (!FriendIslandController.In())
        {
            if (PlayerController.sInstance.IsFirstMap())
            {
                WebRequest.sInstance.sendLoadIslandActionLog(1);
            }
            else if (PlayerController.sInstance.IsSecondMap())
            {
                WebRequest.sInstance.sendLoadIslandActionLog(2);
            }
        }

        if (!FriendIslandController.In())
        {
            ScoreEventUtil.SendItemGetCountDate(true);
            // The orders counted for the order count events go too.
            OrderCountEventModel orderCounts = OrderCountEventController.I.getSendCountData();
            // Order count events are serialized and sent only when at least one is counted.
            // ResetCount is passed along with the serialized data, and an empty delegate is the
            // last argument.
            if (orderCounts.OrderCountEventList.Count > 0)
            {
                WebRequest.sInstance.setOrderCountEventParameters(Drarivan.JSONSerializer.Serialize(orderCounts), OrderCountEventController.I.ResetCount, delegate { });
            }
        }
        var downloading = false;
        // The out flag is not read. Only a false return starts the version dictionary download,
        // the same check the "Decoparts" branch makes.
        if (ResourceManager.I.CheckDownLoadList(out downloading) == false)
        {
            ResourceManager.I.DownloadVersionDicStart();
        }

        //ドレスメーカー機能解放済みで、ドレスメーカーを持ってなかったら、獲得させる
        if (!FriendIslandController.In() && PlayerController.sInstance.IsSecondMap() && EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(FunctionType.DRESSMAKER) && !FacilityUtil.HasFacility(ItemList.DRESSMAKER))
        {
            // On the own second island, grants the dressmaker facility when its function is
            // unlocked but none is owned yet, adding it to both the box list and the item count.
            PlayerController.AddBoxItemList(ItemList.DRESSMAKER);
            PlayerController.AddItemCount(ItemList.DRESSMAKER);
        }
        
        try
        {
            // The HideSeek controller component is attached only on the own island.
            if (FriendIslandController.In() == false)
            {
                HideSeekBox.AddComponent<HideSeekEventController>();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }

        // Re-enables the UI view that was disabled at the top of Start.
        UIController.sInstance.EnableDefaultUIView();
    }


    /// <summary>
    /// Plays the clip, then sets the BGM volume to the default, overwriting any earlier volume.
    /// </summary>
    void _StartPlayBGM(BGMClips clip)
    {
        EL_Singleton<SoundManager>.GetInstance().PlayBGM(clip);
        EL_Singleton<SoundManager>.GetInstance().SetBGMVolume(SoundManager.DefaultBGMVolume);
    }

    /// <summary>
    /// Follow-up start step, skipped in "Decoparts". It rechecks all connected and under-connected
    /// deco parts, then starts the matching coroutine only when a matching token is present.
    /// </summary>
    public void SecondStart()
    {
        if (Application.loadedLevelName == "Decoparts")
        {
            return;
        }

        m_UnderConnectDecoPart.AllDecoPartCheck();
        m_ConnectDecoPart.AllDecoPartCheck();

        if (LINEMatching.CheckLineMatchingToken())
        {
            StartCoroutine(CheckLineMatching());
        }
    }

    /// <summary>
    /// 高度なモード切替のためのアプリ再起動バックアップ
    /// </summary>
    public static bool InAdvancedBackup { get; private set; }
    /// <summary>
    /// Sets InAdvancedBackup before returning home. The flag stays true until the backup routine's
    /// dialog action clears it, and while set it shortens _BackupRoutine's delay and makes it
    /// report the result.
    /// </summary>
    public static void AdvancedBackup()
    {
        InAdvancedBackup = true;
        FriendIslandController.BackToHome(false);
    }

    /// <summary>
    /// JalriZoアカウントのバインド
    /// </summary>
    public static void   BindJalriZoAccount(string gameCode, string username, string password, string ip, System.Action onSuccessed)
    {
        // Binds an external account by posting the four fields. SUCCESS calls onSuccessed and then
        // refreshes the present list. Any other error code opens the network error dialog with the
        // server's error, and a failed request is only logged; onSuccessed is not called in either
        // case.
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>(
            "/register/bindjalrizoaccount"
            , HTTP.MakePostParams2(
            "gameCode", gameCode,
            "username", username,
            "password", password,
            "ip", ip
            )
            , new APISuccess<RegisterModel>((result) =>
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.SUCCESS:
                        onSuccessed();
                        WebRequest.sInstance.GetPresentList(null);
                        break;

                    default:
                        UIController.OpenNetworkErrorDialog(result.error);
                        break;
                }
            })
            , () =>
            {
                Debug.LogError("SaveBackup. Request Error");
            }
        );
    }

    /// <summary>
    /// Follows the same flow as the bind request, but posts the account-creation fields, including
    /// confirmPassword, email and telephone.
    /// </summary>
    public static void CreateJalriZoAccount(string gameCode, string username, string email, string password, string confirmPassword, string telephone, string ip, System.Action onSuccessed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>(
            "/register/createjalrizoaccount"
            , HTTP.MakePostParams2(
            "gameCode", gameCode,
            "username", username,
            "password", password,
            "confirmPassword", confirmPassword,
            "email", email,
            "telephone", telephone,
            "ip", ip
            )
            , new APISuccess<RegisterModel>((result) =>
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.SUCCESS:
                        onSuccessed();
                        WebRequest.sInstance.GetPresentList(null);
                        break;

                    default:
                        UIController.OpenNetworkErrorDialog(result.error);
                        break;
                }
            })
            , () =>
            {
                Debug.LogError("SaveBackup. Request Error");
            }
        );
    }

    /// <summary>
    /// Authenticates with the external account plus the device's unique id. On SUCCESS the returned
    /// user id is stored before a fresh login, whose save data then replaces the local data before
    /// onSuccess. onFail runs on a failed request, a failed login or an unknown save version. A
    /// non-success error code does not call it and only shows the error dialog.
    /// </summary>
    public static void AuthJalriZoAccount(string gameCode, string username, string password, string ip, System.Action onSuccess, System.Action onFail)
    {
        var uuid = NetworkNative.getUniqueDeviceId();
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>(
            "/register/authjalrizo"
            , HTTP.MakePostParams2(
            "gameCode", gameCode,
            "username", username,
            "password", password,
            "uniqueId", uuid,
            "ip", ip
            )
            , new APISuccess<RegisterModel>((result) =>
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.SUCCESS:
                        PlayerController.SetUserId(result.userId);
                        {
                            var login = new Drarivan.Models.Apis.Login(true);
                            login.SetWaitSignal(false);

                            login.RequestWithRetry((error, data) =>
                            {
                                if (error.hasError)
                                {
                                    UIController.OpenNetworkErrorDialog(null);
                                    onFail();
                                    return;
                                }

                                // Only a reply carrying save data overwrites local storage;
                                // without it the local save stays and only the settings below are
                                // copied.
                                if (data.user.data != null)
                                {
                                    switch (data.user.data.version)
                                    {
                                        // Version 2 holds common data plus per-island strings
                                        // written through SaveDataManager, and version 1 holds a
                                        // single common string written to both the main and backup
                                        // pref keys. Any other version ends with the error dialog
                                        // and onFail before any settings are touched.
                                        case 2:
                                            SaveDataManager.WriteStringData(data.user.data.common, data.user.data.GetIslands());
                                            break;

                                        case 1:
                                            PlayerPrefs.SetString("savedata", data.user.data.common);
                                            PlayerPrefs.SetString("savedata_backup", data.user.data.common);
                                            break;

                                        default:
                                            UIController.OpenNetworkErrorDialog(null);
                                            onFail();
                                            return;
                                    }
                                    // Sets the first-active pref that Start checks to pick its
                                    // load path.
                                    PrefsAccessor.SetFirstActive(true);
                                }

                                // Notification, stopper and family safety settings from the server
                                // are copied into prefs, and PlayerPrefs.Save writes all pending
                                // pref changes, including the version 1 save strings, to disk.
                                PrefsAccessor.SetUsePush(data.user.setting.useNotify);
                                PrefsAccessor.SetUseStopper(data.user.setting.useStopper);
                                PrefsAccessor.SetUseSecurity(data.user.setting.useFamilySafety);
                                PlayerPrefs.Save();

                                // The login state is marked successful before onSuccess runs.
                                YoumeIMController.I.DrarivanLoginState = ProcessState.Success;

                                onSuccess();
                            });
                        }
                        break;

                    default:
                        UIController.OpenNetworkErrorDialog(result.error);
                        break;
                }
            })
            , () =>
            {
                Debug.LogError("SaveBackup. Request Error");
                onFail();
            }
        );
    }

    /// <summary>
    /// Creates an advanced account from email, password and secret question. On SUCCESS only
    /// onSuccessed runs, with no present refresh; other codes show the error dialog and a failed
    /// request is only logged.
    /// </summary>
    public static void CreateAdvancedAccount(string email, string password, string confirmPassword, string secretQuestionType, string secretQuestionAnswer, System.Action onSuccessed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>(
            "/register/createnyankoaccount"
            , HTTP.MakePostParams2(
            "email", email,
            "password", password,
            "confirmPassword", confirmPassword,
            "secretQuestionType", secretQuestionType,
            "secretQuestionAnswer", secretQuestionAnswer
            )
            , new APISuccess<RegisterModel>((result) =>
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.SUCCESS:
                        onSuccessed();
                        break;

                    default:
                        UIController.OpenNetworkErrorDialog(result.error);
                        break;
                }
            })
            , () =>
            {
                Debug.LogError("SaveBackup. Request Error");
            }
        );
    }

    /// <summary>
    /// Authenticates the advanced account with email, password and device id, then logs in again
    /// and writes the returned save data and settings in the same way as the external-account auth.
    /// It stores no user id and sets no login state here, and onFail is used directly as the
    /// request failure handler.
    /// </summary>
    public static void AuthAdvancedAccount(string email, string password, System.Action onSuccess, System.Action onFail)
    {
        var uuid = NetworkNative.getUniqueDeviceId();
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>(
            "/register/authnyanko"
            , HTTP.MakePostParams2(
            "email", email,
            "password", password,
            "uniqueId", uuid
            )
            , new APISuccess<RegisterModel>((result) =>
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.SUCCESS:
                        {
                            var login = new Drarivan.Models.Apis.Login(true);
                            login.SetWaitSignal(false);

                            login.RequestWithRetry((error, data) =>
                            {
                                if (error.hasError)
                                {
                                    UIController.OpenNetworkErrorDialog(null);
                                    onFail();
                                    return;
                                }

                                if (data.user.data != null)
                                {
                                    switch (data.user.data.version)
                                    {
                                        case 2:
                                            SaveDataManager.WriteStringData(data.user.data.common, data.user.data.GetIslands());
                                            break;

                                        case 1:
                                            PlayerPrefs.SetString("savedata", data.user.data.common);
                                            PlayerPrefs.SetString("savedata_backup", data.user.data.common);
                                            break;

                                        default:
                                            UIController.OpenNetworkErrorDialog(null);
                                            onFail();
                                            return;
                                    }
                                    PrefsAccessor.SetFirstActive(true);
                                }

                                PrefsAccessor.SetUsePush(data.user.setting.useNotify);
                                PrefsAccessor.SetUseStopper(data.user.setting.useStopper);
                                PrefsAccessor.SetUseSecurity(data.user.setting.useFamilySafety);
                                PlayerPrefs.Save();

                                onSuccess();
                            });
                        }
                        break;

                    default:
                        UIController.OpenNetworkErrorDialog(result.error);
                        break;
                }
            })
            , onFail
        );
    }

    /// <summary>
    /// Counts down with Time.deltaTime, yielding one frame per step. At 60 fps the normal 1 second
    /// takes about 60 frames and the advanced 0.2 seconds about 12.
    /// </summary>
    IEnumerator _BackupRoutine(Dictionary<string, string> jsonData)
    {
        float delay = InAdvancedBackup ? 0.2f : 1f;
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        // A normal backup runs without a callback. In advanced mode the result opens an OK dialog
        // that is given the action clearing InAdvancedBackup, so the flag stays set until that
        // action runs.
        if (!InAdvancedBackup)
        {
            SaveDataManager.Backup(jsonData);
        }
        else
        {
            SaveDataManager.Backup(jsonData, delegate (bool suucess)
            {
                System.Action a = delegate
                {
                    InAdvancedBackup = false;
                };
                if (suucess)
                {
                    UIController.OpenOkDialogStartCoroutine("hoge", "ok", a, null);
                }
                else
                {
                    UIController.OpenOkDialogStartCoroutine("huge", "error", a, null);
                }
            });
        }
    }

    /// <summary>
    /// Sends all save data and the error text to the error log endpoint, then ends the process. The
    /// process is killed whether the request succeeds, fails, throws or times out.
    /// </summary>
    IEnumerator _SendErrorAndProcessKill(Dictionary<string, string> _jsonData, string errMsg)
    {
        var finished = false;

        var jsonData = "";

        // Each dictionary entry is appended in its KeyValuePair text form, "[key, value]", with no
        // separator between entries.
        foreach (var data in _jsonData)
        {
            jsonData += data;
        }

        // Both callbacks and a thrown exception set finished; a synchronous throw skips the wait
        // below.
        try
        {
            Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>
           (
               "/save/errorbackuplog",
               HTTP.MakePostParams2(
               "data", jsonData,
               "msg", errMsg
               ),
               new APISuccess<EmptyModel>( (result) =>
               {
                   finished = true;
               }),
               () =>
               {
                   finished = true;
               }
           );
        }
        catch(System.Exception)
        {
            finished = true;
        }

        // Waits at most about 30 seconds of frame time. If no callback arrives, the loop ends on
        // the timeout and the kill still follows.
        var timeout = 30.0f;
        while(!finished && timeout > 0.0f )
        {
            timeout -= Time.deltaTime;

            yield return null;
        }

        Native.ProcessKillCommit();
    }

	/// <summary>
	/// ゲーム開始時のログインボーナス獲得
	/// </summary>
	/// <param name="isResume"></param>
	public static void OpenLogInBonus(bool isResume = false)
	{
        // Skipped on a friend island. The debug daily bonus property switches the first argument
        // from "0" to "1", and isResume is passed through unchanged.
        if (FriendIslandController.In() == true) { return; }

		WebRequest.sInstance.StartLoginBonus (Property.debugDaylyBonus ? "1" : "0",isResume);
	}

	/// <summary>
	///ゲーム開始時のユニバーサル判定処理 
	/// </summary>
	public static void SetServerStatus()
    {
        // Skipped on a friend island. Campaign parameters are reset first when an event controller
        // exists, then the server status is refreshed.
        if (FriendIslandController.In() == true) { return; }

		var eventController = EventController.sInstance;
		if (eventController != null)
		{
			eventController.ResetCampaignParameter ();
		}

		ServerStatusController.sInstance.SetServerStatus ();
	}

	/// <summary>
	/// ゲーム開始時にミッションリストを取得する
	/// </summary>
	public static void SetMissionStatus()
    {
        // Skipped on a friend island; requests the mission list with no callback.
        if (FriendIslandController.In() == true) { return; }

		WebRequest.sInstance.getMissionList(null);
	}

	/// <summary>
	///プレゼントボックスを確認 
	/// </summary>
	public void CheckPresentBox()
    {
        // Skipped on a friend island. The present icon is shown when the returned list has at
        // least one entry and hidden when it is empty.
        if (FriendIslandController.In() == true) { return; }

		WebRequest.sInstance.GetPresentList((result) =>
		{
			UIController.SetPresentIconVisibility(result.list.Count > 0);
		});
	}
}
