/*
 * Runs a location-based friend search dialog. The search button starts GPS acquisition on the
 * shared LocationManager singleton, plus a coroutine that waits for it and then picks a follow-up
 * from a status-to-action table. COMPLETE posts the location to the server, waits about a second,
 * and requests nearby users, who are laid out as cells; FAILED or TIME_OUT switch to the error
 * view. CState swaps the visible root object, CCreatelist builds the two-column cell grid, and
 * CMeowingButtonEffect plays a cycling sound and a colored effect on each press. StartOpen must
 * run before any search, since it fills the table and ensures a LocationManager exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Random = UnityEngine.Random;

public class SearchMeowingDialog : DialogBase
{
    private const string m_cSearchButton = "Button_Search";
    private const string m_cCloseButton = "CloseButton";
    private const string m_cCellButton = "Cell_";
    [SerializeField]
    private UnityEngine.Object m_PrefabLocationManager;
    /// <summary>
    /// Set while a search is pending; it blocks another GPSSearch until Searching clears it once
    /// the LocationManager finishes.
    /// </summary>
    private bool m_bSearchFlag = false;
    /// <summary>
    /// Ends the SoundEffectLoop coroutine on its next frame; it is set when the result list is
    /// shown and cleared each time the loop starts.
    /// </summary>
    private bool m_LoopSEStop = false;

    [SerializeField]
    private CState              m_CState = new CState();
    [SerializeField]
    private CCreatelist         m_List = new CCreatelist();
    [SerializeField]
    private CMeowingButtonEffect m_MeowingButton = new CMeowingButtonEffect();

    /// <summary>
    /// Maps the LocationManager's final status to the follow-up action; a status with no entry
    /// makes Searching end without any change.
    /// </summary>
    private Dictionary<LocationManager.STATUS, Action> m_AfterSearching;

    private Vector3 InitPos
    {
        get
        {
            // Fixed local start position applied in Awake, with the dialog pushed to z -380.
            return new Vector3(0, 0, -380);
        }
    }

    void Awake()
    {
        this.transform.localPosition = InitPos;
    }

    //  開始演出開始.
    protected override void StartOpen()
    {
        // Rebuilds the dispatch table and clears the search flag, so a reopened dialog starts with
        // no search pending.
        RegistSeachingAfter();
        // Shows the Search view, removes old cells and starts the looping search sound.
        StateInit();
        // Must run before any search, as GPSSearch and the later requests read
        // Singleton<LocationManager>.I directly.
        CreateLocationManager();
        m_MeowingButton.Init();
    }

    private void StateInit()
    {
        m_CState.Init();
        m_List.Init();
        StartCoroutine(SoundEffectLoop());
    }

    private void RegistSeachingAfter()
    {
        if (m_AfterSearching == null)
        {
            m_AfterSearching = new Dictionary<LocationManager.STATUS, Action>();
        }
        // Cleared and refilled so that reopening the dialog leaves exactly the three entries
        // below.
        m_AfterSearching.Clear();
        // FAILED and TIME_OUT share the error view; only COMPLETE goes on to the server request.
        m_AfterSearching[LocationManager.STATUS.FAILED] = m_CState.ChangeLocationError;
        m_AfterSearching[LocationManager.STATUS.TIME_OUT] = m_CState.ChangeLocationError;
        m_AfterSearching[LocationManager.STATUS.COMPLETE] = GEORequest;
        m_bSearchFlag = false;
    }

    private void CreateLocationManager()
    {
        // Creates a LocationManager from the prefab only when the singleton has none; in both
        // cases its status is then reset.
        if (Singleton<LocationManager>.I == null)
        {
            UnityEngine.Object.Instantiate(m_PrefabLocationManager, Vector3.zero, Quaternion.identity);
        }
        Singleton<LocationManager>.I.InitStatus();
    }

    //  開始.
    protected override void Opened()
    {
        CheckTouch();
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        base.ButtonReleased(iButton);

        // Checked before the switch because list cells carry varying names containing Cell_; a
        // match moves to that friend's island.
        if (iButton.name.Contains(m_cCellButton))
        {
            FriendRequest(iButton.gameObject);
            return;
        }

        switch (iButton.name)
        {
            case m_cSearchButton:
                GPSSearch();
                return;
            case m_cCloseButton:
                CloseDialog();
                return;
        }
    }

    //  サーチボタンが押された.
    private void GPSSearch()
    {
        // The sound and effect play on every press, even when the search below is skipped.
        m_MeowingButton.CreateEffect();

        //  検索中.
        if (m_bSearchFlag || Singleton<LocationManager>.I.CurrentStatus == LocationManager.STATUS.COMPLETE)
        {
            // Presses are ignored while a search is pending or once a location has already been
            // found.
            return;
        }
        m_bSearchFlag = true;

        //  GPS測位と通報を開始する.
        StartCoroutine(Singleton<LocationManager>.I.StartAcquiringLocation());
        // Both coroutines are started on this dialog, so StopAllCoroutines in CloseDialog halts
        // the acquisition as well as the wait.
        StartCoroutine(Searching());
    }

    //  タイムアウトして落ちた場合.
    private void GPSSearchTimeOut()
    {
        m_bSearchFlag = false;
    }

    //  サーチ中.
    private IEnumerator Searching()
    {
        //  サーチ終了待機
        yield return Singleton<LocationManager>.I.IsCompleted();

        //  サーチフラグ処理.
        m_bSearchFlag = false;

        //GPS 処理は適正か確認.
        if (!m_AfterSearching.ContainsKey(Singleton<LocationManager>.I.CurrentStatus))
        {
            // A status missing from the table ends the search and leaves the view as it is.
            yield break;
        }

        //  任意に応じた処理を発行する.
        m_AfterSearching[Singleton<LocationManager>.I.CurrentStatus]();
        yield break;
    }

    //  GEOリクエスト作成.
    private void GEORequest()
    {
        // Sends the acquired latitude and longitude with a hash built by LocationManager;
        // OnSuccessGEORequest handles the reply.
        WebRequest.sInstance.createGeoHash(Singleton<LocationManager>.I.Latitude, Singleton<LocationManager>.I.Longitude,
            Singleton<LocationManager>.I.GenerateLocationDataHash(), OnSuccessGEORequest);
    }

    //  成功.
    private void OnSuccessGEORequest(GeoCreateFriendModel result)
    {
        // Any API error stops the flow here, leaving the dialog in its current view.
        if (result.GetErrorCode() != WebRequest.ESuccessKind.SUCCEED_API)
        {
            return;
        }

		if (result.success)
        {
            // Only a successful registration starts the delayed nearby search.
            StartCoroutine(ChangeListWaitTimer());
        }
    }

    private IEnumerator ChangeListWaitTimer()
    {
        // Waits until the summed Time.deltaTime reaches one second before asking for nearby users.
        for (float timer = 0f; timer < 1.0f; timer += Time.deltaTime)
        {
            yield return null;
        }
        // Reads the coordinates and hash from LocationManager again rather than reusing values
        // from the first request.
        WebRequest.sInstance.searchGeoHash( Singleton<LocationManager>.I.Latitude, Singleton<LocationManager>.I.Longitude, Singleton<LocationManager>.I.GenerateLocationDataHash(),
            OnSuccessNearList );
    }

    private void OnSuccessNearList(GeoSearchFriendModel result)
    {
        if (result.GetErrorCode() != WebRequest.ESuccessKind.SUCCEED_API)
        {
            return;
        }

        // A null or empty user list leaves the dialog on the Search view with no cells.
        if (result.userList != null && result.userList.Count > 0)
        {
            m_List.Create(result.userList);
            ShowList();
        }
    }

    private void ShowList()
    {
        // Stops the looping search sound before switching to the list view.
        m_LoopSEStop = true;
        m_CState.ChangeDialogState( CState.SearchMeowingState.ShowList );
    }

    private void FriendRequest(GameObject button)
    {
        MeowingFriendList parameter = button.GetComponent<MeowingFriendList>();
        // The pressed cell's MeowingFriendList supplies the friend detail; the user id as a string
        // and that detail are passed to MoveIsland.
        FriendIslandController.MoveIsland(parameter.FriendModel.friendDetail.userId.ToString(), parameter.FriendModel.friendDetail, false);
    }

    private IEnumerator SoundEffectLoop()
    {
        // Plays the connect sound about every two seconds. For example, with 0.5 s frames the
        // timer reads 2.0 on the fourth frame, which is not above 2.0, so the sound fires on the
        // fifth at 2.5 and the timer resets.
        float timer = 0f;
        m_LoopSEStop = false;
        while( !m_LoopSEStop )
        {
            yield return null;
            timer += Time.deltaTime;
            if( timer > 2.0f )
            {
                timer = 0f;
                EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.MeowConnect, -1 );
            }
        }
    }

    //  BACKボタンが押された.
    private void CloseDialog()
    {
        //  動作を停止.
        Singleton<LocationManager>.I.StopAllCoroutines();
        // Stops Searching, ChangeListWaitTimer and SoundEffectLoop, as well as the acquisition
        // coroutine started on this dialog.
        this.StopAllCoroutines();

        UIController.CloseDialog(this.name);

        // Stops the stopwatch that times the gaps between presses.
        m_MeowingButton.Destroy();

        // After a failed location attempt, closing the dialog opens the device location settings.
        if (Singleton<LocationManager>.I.CurrentStatus == LocationManager.STATUS.FAILED)
        {
            Native.openLocationSettings();
        }
    }

    //  終了.
    protected override void FinishClose()
    {
        this.gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    #region CState
    //============================================================================
    // CState
    //============================================================================
    [Serializable]
    internal class CState
    {
        /// <summary>
        /// The values double as indexes into m_ChangeGameObject, so that list must be ordered
        /// Search, ShowList, Request, LocationError.
        /// </summary>
        internal enum SearchMeowingState
        {
            Search,
            ShowList,
            Request,
            LocationError,
            Max,
        };

        // 切り替え対象RootGameObject.
        [SerializeField]
        private List<GameObject> m_ChangeGameObject;

        [SerializeField]
        private CCloseButton m_CloseButton;

        [SerializeField]
        private CRequestingName m_RequestName;

        private SearchMeowingState m_SearchMeowingState = SearchMeowingState.Search;

        internal SearchMeowingState STATE { get { return m_SearchMeowingState; } }

        //  初期化.
        internal void Init()
        {
            ChangeDialogState( SearchMeowingState.Search );
        }

        //  リセット.
        private void Reset()
        {
            foreach (var obj in m_ChangeGameObject)
            {
                obj.SetActive(false);
            }
        }

        //  ステート切り替え.
        internal SearchMeowingState ChangeDialogState( SearchMeowingState type )
        {
            // Every root is deactivated first so that exactly one view is active afterwards; an
            // index past the end of the list throws.
            Reset();
            m_SearchMeowingState = type;
            int index = (int)m_SearchMeowingState;
            m_ChangeGameObject[index].SetActive( true );

            // Each switch shows the close button and blanks both names; callers that need
            // otherwise override this after the call.
            m_CloseButton.On();
            m_RequestName.ResetName();

            
            return m_SearchMeowingState;
        }

        internal void ChangeRequestState( string friendName )
        {
            // ChangeDialogState runs first so that its On and ResetName happen before the button
            // is hidden and the names are filled.
            ChangeDialogState( SearchMeowingState.Request );
            m_CloseButton.Off();
            m_RequestName.SetName(friendName);
        }

        internal void ChangeLocation()
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectFailed, -1);
            ChangeDialogState( SearchMeowingState.LocationError );
            m_CloseButton.Off();
        }

        internal void ChangeLocationError()
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectFailed, -1);
            // Hiding the close button after the switch undoes the On inside ChangeDialogState.
            ChangeDialogState(SearchMeowingState.LocationError);
            m_CloseButton.Off();
        }
    }
    #endregion

    #region CCloseButton
    //============================================================================
    // CCloseButton
    //============================================================================
    [Serializable]
    internal class CCloseButton
    {
        [SerializeField]
        private GameObject       m_CloseButton;
        public void On()
        {
            if( m_CloseButton.activeInHierarchy )
            {
                return;
            }

            m_CloseButton.SetActive(true);
        }

        public void Off()
        {
            m_CloseButton.SetActive(false);
        }
    }
    #endregion

    #region CRequestingName
    //============================================================================
    // CRequestingName
    //============================================================================
    [Serializable]
    internal class CRequestingName
    {
        [SerializeField]
        private TextMeshHelper m_MyName;

        [SerializeField]
        private TextMeshHelper m_FriendName;

        public void SetName( string friendName )
        {
            m_FriendName.SetText(friendName);
            // The player's own name comes from PlayerController's island info.
            string myName = PlayerController.sInstance.m_MyIslandInfo.friendDetail.name;
            m_MyName.SetText(myName);
        }

        public void ResetName()
        {
            m_MyName.SetText(string.Empty);
            m_FriendName.SetText(string.Empty);
        }
    }
    #endregion

    #region CList
    //============================================================================
    // CList
    //============================================================================
    [Serializable]
    internal class CCreatelist
    {
        /// <summary>
        /// Cells start at (-210, 90, -2) and fill two columns, dropping 75 on each new row.
        /// </summary>
        private const float     startX = -210f;
        private const float     startY =  90f;
        private const float     startZ = -2f;
        private const float     deltaY = -75f;

        [SerializeField]
        private Transform       m_listRoot;
        [SerializeField]
        private UnityEngine.Object    m_PrefabCell;

        private Vector3         mVec = Vector3.zero;
        /// <summary>
        /// Number of cells placed so far in the current Create call; it also goes into the cell
        /// names.
        /// </summary>
        private int             index;

        //  初期化.
        internal void Init()
        {
            // サムネイルオブジェクトを削除する.
            for( int i = 0; i < m_listRoot.childCount; ++i )
            {
                // Unity defers Destroy to the end of the frame, so childCount stays stable while
                // this loop runs.
                var child = m_listRoot.GetChild(i);
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        //  リストを作る.
        internal void Create( List<FriendListInfoModel> list )
        {
            // Position and index restart for each list, so the layout always begins at the top
            // left.
            mVec = new Vector3( startX, startY, startZ );
            index = 0;

            foreach (var friend in list)
            {
                GameObject obj = CreateGameObject();
                obj.GetComponent<MeowingFriendList>().SetParam(friend);

                // After each cell, x flips sign and index increments, and y drops by 75 only when
                // the new index is even, giving (-210,90), (210,90), (-210,15), (210,15) and so
                // on.
                NextPos();
            }
        }

        private GameObject CreateGameObject()
        {
            GameObject obj = UnityEngine.Object.Instantiate( m_PrefabCell ) as GameObject;
            obj.SetParent( m_listRoot );
            obj.SetlocalPosition( mVec );
            // A clone named Prefab(Clone) becomes Prefab_2 for the third cell, because index
            // counts from 0.
            obj.name = obj.name.Replace( "(Clone)", "_" + index );
            return obj;
        }

        // 座標計算.
        private void NextPos()
        {
            // 横座標.
            mVec.x *= -1f;  // プラスマイナス.

            // 縦座標.
            mVec.y = (++index) % 2 != 0 ? mVec.y : mVec.y + deltaY;
        }
    }
    #endregion

    #region CMeowingButtonEffect
    //============================================================================
    // CMeowingButtonEffect
    //============================================================================
    [Serializable]
    internal class CMeowingButtonEffect
    {
        [SerializeField]
        private Transform m_Root;

        [SerializeField]
        private UnityEngine.Object m_PrefabMeowing;

        [SerializeField]
        private List<Color> m_Colors;

        [SerializeField]
        private Animation   m_Pointer;

        /// <summary>
        /// Five connect sounds that SetSE steps through in order.
        /// </summary>
        private List<SoundManager.SE>       m_SEList = new List<SoundManager.SE>();
        /// <summary>
        /// Times the gap between presses; it is started in Init and restarted on each press.
        /// </summary>
        private Stopwatch       m_StopWatch = new Stopwatch();

        private int             m_SEIdx;

        internal void Init()
        {
            m_SEIdx = 0;
            m_SEList.Clear();
            m_SEList.Add( SoundManager.SE.MeowConnect1 );
            m_SEList.Add(SoundManager.SE.MeowConnect2);
            m_SEList.Add(SoundManager.SE.MeowConnect3);
            m_SEList.Add(SoundManager.SE.MeowConnect4);
            m_SEList.Add(SoundManager.SE.MeowConnect5);
            m_StopWatch.Start();
            InitPointerZ();
        }

        private void InitPointerZ()
        {
            Transform root = m_Pointer.transform.parent;
            Vector3 pos = root.localPosition;
            // Pulls the pointer's parent to z -5.
            pos.z = -5f;
            root.localPosition = pos;
        }

        internal void Destroy()
        {
            m_StopWatch.Stop();
        }

        internal void CreateEffect()
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SetSE(), -1);
            CreateMeowingEffect();
        }

        private SoundManager.SE SetSE()
        {
            if( m_SEList == null || m_SEList.Count == 0 )
            {
                return SoundManager.SE.MeowConnect1;
            }

            m_StopWatch.Stop();
            // A press more than 3000 ms after the previous one, or after Init, restarts the
            // sequence at the first sound.
            m_SEIdx = m_StopWatch.ElapsedMilliseconds <= 3000 ? m_SEIdx : 0;
            m_StopWatch.Reset();
            m_StopWatch.Start();

            // Returns the current sound and then advances with wrap-around, so presses within 3 s
            // play sounds 1, 2, 3, 4, 5, 1 and so on.
            int index = m_SEIdx++;
            m_SEIdx %= m_SEList.Count;
            return m_SEList[index];
        }

        private void CreateMeowingEffect()
        {
            // With no prefab assigned no visual appears, though the sound has already played.
            if( m_PrefabMeowing == null )
            {
                return;
            }

            GameObject efcObject = UnityEngine.Object.Instantiate( m_PrefabMeowing ) as GameObject;
            efcObject.SetParent( m_Root );
            efcObject.SetlocalOneScale();
            efcObject.SetlocalPosition( new Vector3( 0, 0, -9 ) );
            efcObject.GetComponent<MeowingEffect>().SetData( SetColor() );
        }

        private Color SetColor()
        {
            if( m_Colors == null || m_Colors.Count == 0 )
            {
                return Color.white;
            }

            // The integer Range excludes its maximum, so any index in the list can be chosen.
            int index = UnityEngine.Random.Range( 0, m_Colors.Count );
            return m_Colors[index];
        }
    }
    #endregion
}
