/*
 * Runs one placed map object: it works out its item from the GameObject name, gathers the sprites,
 * borders, particle renderers and skinned meshes under it, and steps a load state machine once per
 * frame in Update. The state moves from WAIT or REQUEST_LOAD to WAIT_LOAD and then COMPLETE. A
 * camera-distance priority can push it into DISTANCE_CANCEL, which unloads and returns it to
 * REQUEST_LOAD. Renderers stay hidden while images load and are switched back on once the sprites
 * report their images ready. The static MagicNumber staggers load polling across objects, and the
 * static m_AllObject set holds each started instance until Destroy or ResetStaticValues. The same
 * sprite list feeds the tint, blink, lift, put and turn code, and the turn also swaps in "_Mirror"
 * images where the atlas has them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour 
{
    /// <summary>
    /// Load states stepped by Update. DISTANCE_CANCEL always falls back to REQUEST_LOAD, and only
    /// WAIT_LOAD can reach COMPLETE.
    /// </summary>
    public enum STATE {
        WAIT,
        REQUEST_LOAD,
        WAIT_LOAD,
        COMPLETE,
        DISTANCE_CANCEL,
        NUM,
    }

    /// <summary>
    /// Used three ways: as the wrap point of the 0..10 polling counters, as the number of failed
    /// file checks tolerated in StateWaitLoad, and as the default low load priority.
    /// </summary>
    private const int MagicNumberMax = 10;
    private static GameObject LoadingObjectPrefab;

    public int m_ObjectType;
    public Vector2Int m_Coord;
    public Vector2Int m_OldCoord = Vector2Int.minValue;
    public int m_SideDiamond;
    /// <summary>
    /// Starts in WAIT, so nothing loads until RequestLoad or SpriteLoad is called. Awake is the
    /// exception and starts it in REQUEST_LOAD in the "Decoparts" scene.
    /// </summary>
    private STATE   m_State = STATE.WAIT;
    public float m_offsetZ;
    public ItemList m_Item = new ItemList();
    private exSprite m_Sprite;

    // blink //
    public bool m_IsBlink;
    public bool m_BlinkSwitcher;
    private float m_BlinkDeltaTime;
    public bool m_BlinkColorFlag;

    // Raise //

    public bool m_StartLifting;
    /// <summary>
    /// Only the length of this array is read. It sets how many scale passes PutAnimation runs
    /// before it stops.
    /// </summary>
    private float[] m_TargetHeightScaleList = new float[]{0.9f, 1.05f, 1f};
    public Vector2 m_DefaultScale;
    public Vector2 m_DefaultOffset;
    public Vector2 m_TransformedOffset;
    private float m_FlipFlag = 1;
    private float m_LiftingDeltaTime;
    private Vector3 m_DefaultPosition;
    private GameObject m_LoadingObject;

    // Put //

    public bool m_PutAnimationFlag;
    private float m_PuttingScaleDeltaTime;
    private float m_PuttingOffsetDeltaTime;
    private Vector2 m_OldScale;
    private int m_AnimationCounter;
    public bool m_EnableTurnBuilding = true;

    public bool m_CommonAnimationFlag;

    public bool m_MoveObjectFlag;
    private exSpriteBorder m_SpriteBorder;

    // Turn //

    private bool first = true;
    /// <summary>
    /// Backing field toggled by each ObjectTurn call. ChangeMirrorPictureName reads it to choose
    /// between the normal and the mirror image.
    /// </summary>
    private bool ___hasTurned = false;
    public bool HasTurned { get { return ___hasTurned; } }

    // GetItemSelfDestroy //
    public GameObject m_GetItem;

    // moveObject //
    public static ObjectManager m_MovingObject;


    // ShopExperiencePoint //
    public GameObject m_ShopExperiencePointPrefab;
    public bool m_freezeChangeCollider;
    float m_ShopExperienceTimer = 0f;
    GameObject m_ShopExperienceTextObj;

    // spriteList //

    public List<exSprite> m_ObjectAllSprite;
    private List<exSpriteBorder> m_ObjectAllSpriteBorder;
    private List<ParticleRenderer> m_ObjectAllParticleRenderer;
    private List<SkinnedMeshRenderer> m_ObjectAllSkinnedMeshRenderer;

    /// <summary>
    /// m_MyCount is this object's slot in the shared 0..10 cycle. m_MyNumber is its per-frame
    /// counter, and StateWaitLoad does real work only when the two match.
    /// </summary>
    private int m_MyCount;
    private int m_MyNumber;

    /// <summary>
    /// Shared across all instances. Each Start bumps it and wraps it, so consecutive objects get
    /// consecutive slots: 1, 2, ... 10, 0, 1 ...
    /// </summary>
    private static int MagicNumber = 0;

    /// <summary>
    /// Registry of started instances, filled in Start and emptied by Destroy or ResetStaticValues.
    /// </summary>
    public static HashSet<ObjectManager> m_AllObject = new HashSet<ObjectManager>();

    /// <summary>
    /// Clears the static registry and the moving-object reference so that stale instances do not
    /// carry over when the statics are reused.
    /// </summary>
    public static void ResetStaticValues() {
        m_AllObject.Clear();
        m_MovingObject = null;
    }

    /// <summary>
    /// 再生・停止
    /// </summary>
    private ObjectActiveTimer m_ObjectActiveTimer;
    private bool LowMemoryMode;
    private Camera   gameCam;
    private Transform m_gameCamTrans;

    /// 家具の親子付け用 /// 
    private DecoPartConnect m_DecoPartConnect;
    private ObjectOnOffTimer m_ObjectOnOffTimer;

    private System.Action m_onLoadComplete;
    private int m_FailedCount;
    public bool m_AutoChangeMirrorPictureName;

    private Transform m_cacheTrans;
    /// <summary>
    /// Looks up transform once and reuses it afterwards, because the animations and turn code read
    /// it every frame.
    /// </summary>
    private Transform CacheTrans {
        get {
            if (m_cacheTrans == null) {
                m_cacheTrans = transform;
            }
            return m_cacheTrans;
        }
    }

    /// <summary>
    /// In the "Decoparts" scene the object requests its images at once, so it does not sit in WAIT
    /// until someone calls RequestLoad.
    /// </summary>
    void Awake() {

        // アイテム購入, 家具配置画像読み込み待ちを防ぐ //
        if( Application.loadedLevelName == "Decoparts" ) {
            m_State = STATE.REQUEST_LOAD;
        }
    }


    /// <summary>
    /// Finds the item from the GameObject name. If no item matches, m_Item keeps its current value,
    /// and m_ObjectType is always refreshed from it.
    /// </summary>
    public void SetItemFromName(){
        string t_name = name;
        
        // Unity appends "(Clone)" to instantiated copies. Removing those 7 characters turns
        // "Tree1(Clone)" into "Tree1" before the lookup.
        if(t_name.EndsWith("(Clone)")){
            t_name = t_name.Remove(t_name.Length - 7, 7);
        }
        
        if(GameController.IsExistItem(t_name)){
            m_Item = GameController.GetItemNameByName(t_name);
        }
        
        // m_ObjectType is the integer form of the item. ObjectPutAway uses it as the index into
        // the item parameter table.
        m_ObjectType = (int)m_Item;
    }

    /// <summary>
    /// Order matters here: the item must be resolved before GetDiamondSide reads it, and the lists
    /// must exist before UpdateSpriteInfos appends to them.
    /// </summary>
    void Start()
    {
        gameCam = GameCamera.Get();
        m_gameCamTrans = gameCam.transform;

        LowMemoryMode = PrefsAccessor.GetSavingDeco();
        m_DecoPartConnect = GetComponent<DecoPartConnect>();
        m_ObjectOnOffTimer = GetComponent<ObjectOnOffTimer>();

        // Takes the next slot in the shared cycle. After 10 it wraps to 0, so the slots run 0..10,
        // which is eleven values.
        MagicNumber++;
        if (MagicNumber > MagicNumberMax) {
            MagicNumber = 0;
        }
        m_MyCount = MagicNumber;

        // アイテム //        
        SetItemFromName();

        // The diamond side count later drives EdgeLength, which sets the map footprint and the
        // position.
        m_SideDiamond = GameController.GetDiamondSide(m_Item);
        m_Sprite = GetComponent<exSprite>();
        m_SpriteBorder = GetComponent<exSpriteBorder>();

        // The root sprite and border are added here by hand because the SetAll* walks visit only
        // children, not the root transform itself.
        m_ObjectAllSprite = new List<exSprite>();
        if( m_Sprite != null) {
            m_ObjectAllSprite.Add(m_Sprite);
        }

        m_ObjectAllSpriteBorder = new List<exSpriteBorder>();
        if( m_SpriteBorder != null) {
            m_ObjectAllSpriteBorder.Add(m_SpriteBorder);
        }

        m_ObjectAllParticleRenderer = new List<ParticleRenderer>();

        m_ObjectAllSkinnedMeshRenderer = new List<SkinnedMeshRenderer>();

        m_ObjectActiveTimer = GetComponent<ObjectActiveTimer>();

        // Appends every renderer found under the children. Calling it again appends again, because
        // the lists are not cleared first.
        UpdateSpriteInfos();

        // Registration happens last, so an object is listed only after its lists are built.
        m_AllObject.Add(this);
    }

    /// <summary>
    /// Raise, PutAnimeは、このアイテムが子かメッシュを持たなくなったら止まるみたい。だから、子に何か追加したときは、呼んだほうがいいみたい。
    /// </summary>
    public void UpdateSpriteInfos()
    {
        // Each walk appends to its own list, which SetHide, StateWaitLoad and the tint methods
        // later iterate.
        SetAllSprite(CacheTrans);
        SetAllSpriteBorder(CacheTrans);
        SetAllParticleRenderer(CacheTrans);
        SetAllSkinnedMeshRenderer(CacheTrans);
    }


    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    void Update() 
    {
        // The animations run before the state step on every frame, whatever the load state is.
        if (m_StartLifting) {
            LiftAnimation();
        }

        if( m_IsBlink ) {
            SetBlink();
        }

        if( m_PutAnimationFlag ) {
            PutAnimation();
        }


        // WAIT has no case, so an object waiting for a request does no load work.
        switch( m_State )
        {
            case STATE.REQUEST_LOAD:
                StateRequestLoad();
                break;

            case STATE.WAIT_LOAD:
                StateWaitLoad();
                break;

            case STATE.COMPLETE:
                StateComplete();
                break;

            case STATE.DISTANCE_CANCEL:
                StateDistanceCancel();
                break;
        }

        if (DebugFunction.m_LogClothBuildingID) 
        {
            DebugUpdateNameBoard();
        }
    }

    /// <summary>
    /// Ready means fully loaded. The only exception is that the two factory items also count as
    /// ready while still in WAIT.
    /// </summary>
    public bool IsReady() {
        if( m_State == STATE.WAIT ) {
            // 釣具工房、砲丸工房は対策中 //
            if( m_Item == ItemList.FISHBAITFACTORY ) {
                return true;
            }
            if(m_Item == ItemList.SCOOPFACTORY) {
                return true;
            }
        }

        if( m_State == STATE.COMPLETE ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Force-visible items ignore a plain request. Passing force=true makes StateWaitLoad cancel
    /// them anyway when a sprite's own load reports a cancel.
    /// </summary>
    public void ReqDistanceCancel(bool force = false) {

        if( ForceVisible() == false || force == true ) {
            m_State = STATE.DISTANCE_CANCEL;
        }
    }

	/// <summary>
	/// Acts only from WAIT, so repeated calls while a load is running or finished change nothing.
	/// </summary>
	public void RequestLoad () 
    {
        if( m_State != STATE.WAIT ) {
            return;
        }

        m_State = STATE.REQUEST_LOAD;
	}

    /**
     * 家具を設置する直前、表示されない
     */
    bool CheckPreInstall() {
        // Returns false for unknown items and for DECORATION, SEASON and NONSEASON shop types. The
        // goddess statues, trees, rocks and other shop types return true.
        ItemListParam.InnerClass item_param = GameController.GetItemParam(m_Item);
        if( item_param == null ) {
            return false;
        }

        if( m_Item == ItemList.GODDESSSTATUES ) {
            return true;
        }

        if(m_Item == ItemList.TREE1 || m_Item == ItemList.TREE2 || m_Item == ItemList.TREE3 || m_Item == ItemList.ROCK || m_Item == ItemList.ROCKSTAR) {
            return true;
        }

        // 固定アイテムの種類取得、家具以外 -> 設置前でも表示する, この他は表示OFF //
        ShopType shop_type = item_param.ShopType;
        if( shop_type == ShopType.DECORATION ||
            shop_type == ShopType.SEASON ||
            shop_type == ShopType.NONSEASON ) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unknown items map to ShopType.NONE, so ForceVisible falls through to the item checks for
    /// them.
    /// </summary>
    ShopType GetShopType() {
        ItemListParam.InnerClass item_param = GameController.GetItemParam(m_Item);
        if (item_param == null) {
            return ShopType.NONE;
        }

        return item_param.ShopType;
    }

    /// <summary>
    /// Buildings, trees and animals, plus the statue, tree and rock items, stay loaded. They are
    /// never distance-cancelled unless the cancel is forced.
    /// </summary>
    bool ForceVisible() {
        switch (GetShopType()) {
            case ShopType.BUILDING :
            case ShopType.TREE :
            case ShopType.ANIMAL :
                return true;
        }

        if(m_Item == ItemList.GODDESSSTATUES) {
            return true;
        }

        if(m_Item == ItemList.TREE1 || m_Item == ItemList.TREE2 || m_Item == ItemList.TREE3 || m_Item == ItemList.ROCK || m_Item == ItemList.ROCKSTAR) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Once set there is no reset here. The object keeps priority 0 and is never cancelled by
    /// distance from then on.
    /// </summary>
    bool BuySelectFlag = false;
    public void SetBuySelectFlag() {
        BuySelectFlag = true;
    }

    // 距離ベースの優先順位 //
    /////////////////////////////

    DynamicAtlas.ResourceLoader.PRIORITY GetDistancePriority(out bool cancel)
    {
        // Builds the priority in layers: early returns for fields and flowerbeds (0) and for
        // building, animal and tree shop types (1), then an area value, then a camera-distance
        // value, then overrides. The smallest numbers go to the items the code ranks first.
        cancel = false;

        // The fallback priority is 10, which applies when no area or distance rule matches.
        const DynamicAtlas.ResourceLoader.PRIORITY kLowPriority = (DynamicAtlas.ResourceLoader.PRIORITY)MagicNumberMax;

        DynamicAtlas.ResourceLoader.PRIORITY priority = kLowPriority;

        MapController.AREA area = MapController.sInstance.GetArea(m_Coord);
        

        // Fields and flowerbeds return before any distance check, so they can never be cancelled
        // by distance.
        if (m_Item == ItemList.FIELD || m_Item == ItemList.FLOWERBED)
        {
            //農場・花畑エリアを最優先にする
            return (DynamicAtlas.ResourceLoader.PRIORITY)0;
        }

        ItemListParam.InnerClass itemListParam = GameController.GetItemParam(m_Item);
        if (itemListParam != null)
        {
            if (
                itemListParam.ShopType == ShopType.BUILDING ||
                itemListParam.ShopType == ShopType.ANIMAL ||
                itemListParam.ShopType == ShopType.TREE
                )
            {
                //建物、動物、木は優先
                return (DynamicAtlas.ResourceLoader.PRIORITY)1;
            }
        }

        //海岸と川辺を優先にする
        if (area == MapController.AREA.SEA_SIDE)
        {
            // The area rules are independent ifs. An object in one of these areas keeps 7, 8 or 9
            // unless the distance check below replaces it.
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)7;
        }

        if (area == MapController.AREA.RIVER_SIDE)
        {
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)8;
        }


        if (area == MapController.AREA.UPPER)
        {
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)9;
        }

        // The distance check overrides the area value. For example, a SEA_SIDE object 7 units from
        // the camera first gets 7 and then near_result 2 turns it into 5.
        int near_result = IsNearObject();

        if (near_result == 1)
        {
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)4;
        }
        else if (near_result == 2)
        {
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)5;
        }
        else if (near_result == 3)
        {
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)6;
        }
        else if( LowMemoryMode == true && Application.loadedLevelName != "Decoparts" ) {
            cancel = true;
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)14;
        }

        // The overrides come last, so a buy-selected object gets 0 and a force-visible one gets 4
        // even when far away, and both clear any cancel.
        if (BuySelectFlag) {
            cancel = false;
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)0;
        }

        else if( ForceVisible() == true ) {
            // Because cancel is cleared here, a true cancel from this method always means
            // ForceVisible was false.
            cancel = false;
            priority = (DynamicAtlas.ResourceLoader.PRIORITY)4;
        }

        return priority;
    }


    // 画像読み込みリクエスト //
    void StateRequestLoad()
    {
        // While the shop dialog is open the state stays REQUEST_LOAD, and the request is retried
        // on the next frame.
        if( ShopDialog.sInstance != null && ShopDialog.sInstance.GetState() == PanelState.OPENED ) {
            return;
        }

        bool wait_more = false;
        bool cancel;

        // 更新優先順決定 //
        DynamicAtlas.ResourceLoader.PRIORITY priority = this.GetDistancePriority(out cancel);
        // A distance cancel leaves the state unchanged, so a far object re-evaluates every frame
        // until the camera comes closer.
        if( cancel == true ) {
            return;
        }

        // Each sprite is asked to load at the computed priority. Every sprite is asked, even after
        // one has already reported pending work.
        foreach( exSprite sprite in m_ObjectAllSprite ) {
            if( sprite.LoadDynamicSprite( priority ) == true ) {
                wait_more = true;
            }
        }

        // Hiding happens only when a sprite reported that it has a load in flight. The renderers
        // then stay off until StateWaitLoad turns them back on.
        if( wait_more == true ) {
            // 家具組合途中 にて 画像読み込み中表示 //
            SetHide();
        }
        // Resets the tolerance counter that StateWaitLoad uses for slow file completion.
        m_FailedCount = 0;
        m_State = STATE.WAIT_LOAD;
    }

    /// <summary>
    /// Turns off every collected renderer and disables the timer components, so nothing half-loaded
    /// draws or animates.
    /// </summary>
    void SetHide() {
        bool ignore = false;
        if( CheckPreInstall() == true ) {
            ignore = true;
        }

        // 非表示 //


        foreach( exSprite sprite in m_ObjectAllSprite) {
            // Sprites and borders are hidden through their Renderer components, while the skinned
            // meshes and particle renderers are disabled directly.
            sprite.GetComponent<Renderer>().enabled = false;
        }
        foreach( exSpriteBorder sprite_border in m_ObjectAllSpriteBorder ) {
            sprite_border.GetComponent<Renderer>().enabled = false;
        }
        foreach( SkinnedMeshRenderer mesh in m_ObjectAllSkinnedMeshRenderer ) {
            mesh.enabled = false;
        }
        foreach( ParticleRenderer particle in m_ObjectAllParticleRenderer ) {
            particle.enabled = false;
        }

        if( m_ObjectActiveTimer != null ) {
            m_ObjectActiveTimer.enabled = false;
        }
        if( m_DecoPartConnect != null ) {
            m_DecoPartConnect.SetVisible(false);            
        }
        if( m_ObjectOnOffTimer != null ) {
            m_ObjectOnOffTimer.enabled = false;
        }
    }

    /// <summary>
    /// Returns a distance band from the camera: 1 for up to 5 units, 2 for up to 10, 3 for up to
    /// 30, and -1 beyond that.
    /// </summary>
    int IsNearObject()
    {
        Vector3 cam_pos = m_gameCamTrans.position;
        Vector3 object_pos = CacheTrans.position;

        // Depth is zeroed so that only the on-screen x/y separation counts. An object at (3,4,50)
        // with the camera at (0,0,-10) is 5 away and gets band 1.
        cam_pos.z = 0;
        object_pos.z = 0;
        
        float dist = Vector3.Distance(cam_pos, object_pos);
        // Example: a distance of 12 fails the check against 30, passes the check against 10, and
        // returns 3.
        if (dist > 30)
        {
            return -1;
        }
        else if (dist > 10)
        {
            return 3;
        }
        else if (dist > 5)
        {
            return 2;
        }

        return 1;
    }


    // 画像読み込み完了待ち //
    void StateWaitLoad()
    {
        // foundation_complete and file_complete start true, so an object with no sprites goes
        // straight to the show step and COMPLETE on its first pass.
        bool foundation_complete = true;
        bool file_complete = true;
        bool cancel = false;

        // Set to false while the shop is open, which makes the method return before any completion
        // work.
        bool wait_shop_close = true;

        if( m_ObjectAllSprite.Count > 0 ) {
            // ショップを開いている間は、読み込み終了処理を遅らせる //
            // ショップで時間がかかる処理を同時に走らせないため //
            // メモリ不足落ち防止 //
            if( ShopDialog.sInstance != null && ShopDialog.sInstance.GetState() == PanelState.OPENED ) {
                wait_shop_close = false;
            }

            if( wait_shop_close == true ) {
                // Throttle: with m_MyCount 3, the counter reaches 3 on one frame and returns to 3
                // eleven frames later (4..10, 0..3), so each object polls once per eleven frames,
                // offset from its neighbours.
                m_MyNumber++;
                if( m_MyNumber > MagicNumberMax ) {
                    m_MyNumber = 0;
                }

                if( m_MyNumber != m_MyCount ) {
                    return;
                }

                bool Cancel;
                // Distance is re-checked while waiting, so an object the camera has left behind
                // unloads before it finishes.
                DynamicAtlas.ResourceLoader.PRIORITY priority = this.GetDistancePriority(out Cancel);
                // A true cancel here implies ForceVisible was false, so the unforced request is
                // enough to take effect.
                if( Cancel == true ) {
                    ReqDistanceCancel();
                    return;
                }


                // Any sprite whose load is not complete is bumped to the current priority and
                // blocks the show step. Null entries are skipped.
                for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) {
                    exSprite sprite = m_ObjectAllSprite[i];

                    if( sprite == null ) {
                        continue;
                    }
                    // A sprite can set cancel through the ref argument. That cancel is forced
                    // later, even for force-visible items.
                    if( sprite.IsLoadComplete( ref cancel ) == true ) {
                        continue;
                    }

                    sprite.SetDynamicSpritePriority(priority);
                    foundation_complete = false;
                }
            }
        }

        // The connected deco parts are hidden on every pass, including the passes that return
        // early.
        if ( m_DecoPartConnect != null ) {
            m_DecoPartConnect.SetVisible(false);            
        }

        // ショップを開いている間は、読み込み終了処理を遅らせる //
        if( wait_shop_close == false ) {
            return;
        }

        // A cancel from any sprite overrides force-visible and sends the object to
        // DISTANCE_CANCEL.
        if( cancel == true ) {
            ReqDistanceCancel( true );
            return;
        }

        // 土台の準備は完了、ファイル読み込み完了待ち //
        if( foundation_complete == true ) {
            // Second check, done once every sprite's load is complete: asks the sprite manager
            // whether each sprite's blit has finished.
            foreach( exSprite sprite in m_ObjectAllSprite ) {
                if( sprite == null ) {
                    continue;
                }

                if(DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( sprite ) == true ) {
                    continue;
                }

                file_complete = false;
            }

            // 全部完了したら表示 //
            // 画像少数時, BlitTextureNotify(60fps)より処理が早い場合表示が安定しない問題を解消 //
            if( file_complete == false ) {
                // Tolerates unfinished blits for a while. The first nine failures return and the
                // tenth shows the object anyway. Since polling is throttled, that is roughly ten
                // throttled passes.
                m_FailedCount++;
                if( m_FailedCount < MagicNumberMax ) {
                    return;
                }
            }

            // 読み込みが完了したら表示 //
            foreach( exSprite sprite in m_ObjectAllSprite ) {
                // Sprites that are disabled, or flagged noRendererEnabled, keep their renderer
                // off.
                if( sprite != null && sprite.enabled == true && sprite.noRendererEnabled == false) {
                    sprite.GetComponent<Renderer>().enabled = true;
                }
            }

            foreach( exSpriteBorder sprite_border in m_ObjectAllSpriteBorder ) {
                if( sprite_border != null ) {
                    sprite_border.GetComponent<Renderer>().enabled = true;
                }
            }

            foreach( SkinnedMeshRenderer mesh in m_ObjectAllSkinnedMeshRenderer ) {
                mesh.enabled = true;
            }

            foreach( ParticleRenderer particle in m_ObjectAllParticleRenderer ) {
                particle.enabled = true;
            }

            // Handles a root sprite that keeps its renderer off: if its renderer is still
            // disabled, only its mesh is refreshed.
            if(m_Sprite != null && m_Sprite.noRendererEnabled && !m_Sprite.GetComponent<Renderer>().enabled){
                m_Sprite.UpdateDynamicAtlasMesh();
            }

            // ローディング表示終了 //
            if( m_LoadingObject != null ) {
                // A loading indicator, if one is set, is disabled and its object destroyed once
                // the images are shown.
                LoadingObjectController loading = m_LoadingObject.GetComponent<LoadingObjectController>();
                if( loading != null ) {
                    loading.DisableLoadingObject();                    
                    Destroy(loading.gameObject);
                }
            }


            // 再生・停止用 //
            if( m_ObjectActiveTimer != null ) {
                m_ObjectActiveTimer.enabled = true;
            }

            // オンオフ用 //
            if( m_ObjectOnOffTimer != null ) {
                m_ObjectOnOffTimer.enabled = true;
            }

            // The callback stored by SpriteLoad runs here, right before the state becomes
            // COMPLETE.
            if (m_onLoadComplete != null)
            {
                m_onLoadComplete();
            }
            
            // From here only StateComplete runs, and it re-checks distance only in low-memory
            // mode.
            m_State = STATE.COMPLETE;
        }
    }

    // 完了状態 //
    void StateComplete() {
        // Outside low-memory mode a loaded object stays loaded wherever the camera goes.
        if( LowMemoryMode == true ) {
            bool cancel;
            GetDistancePriority( out cancel );
            if( cancel == true ) {
                ReqDistanceCancel();
            }
        }
    }

    /// <summary>
    /// Releases the sprite loads, hides everything and re-enters REQUEST_LOAD. From there the
    /// object reloads once the distance priority stops cancelling it.
    /// </summary>
    void StateDistanceCancel() {
        foreach( exSprite sprite in m_ObjectAllSprite ) {
            if( sprite != null ) {
                sprite.CancelLoad();
            }
        }
        SetHide();

        m_State = STATE.REQUEST_LOAD;
    }

	/// <summary>
	/// 状態取得
	/// </summary>
    public bool IsReady(MapController.AREA area)
    {
        // Objects in other areas always count as ready. Objects in the given area are ready only
        // in WAIT or COMPLETE, not while loading or cancelling.
        if( MapController.sInstance.GetArea(m_Coord) == area ) {
            if( m_State == STATE.WAIT || m_State == STATE.COMPLETE ) {
                return true;
            }
        }else{
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false and calls the callback at once if the object is already loaded. Otherwise it
    /// returns true and the callback runs from StateWaitLoad when loading completes.
    /// </summary>
    public bool SpriteLoad( MapController.AREA area = MapController.AREA.NONE, System.Action _onComplete = null )
    {
        if (m_State == STATE.COMPLETE)
        {
            if (_onComplete != null)
            {
                _onComplete();
            }

            return false;
        }

        // Only one callback is kept, so a second SpriteLoad before completion replaces the first.
        m_onLoadComplete = _onComplete;

        this.RequestLoad();
        return true;
    }

    /// <summary>
    /// Tinting skips sprites tagged NonColorChange, OrderChara or NonColorChangGameObject unless
    /// they carry a NonColorChange component. That same rule repeats in RemoveBlink and the Tap
    /// methods.
    /// </summary>
    void SetBlink()
    {
        // With the colour flag set, the blink is a steady red tint instead of a pulse.
        if (m_BlinkColorFlag) 
        {
            for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) 
            {
                if( m_ObjectAllSprite[i] != null ) 
                {
                    if( m_ObjectAllSprite[i].tag != "NonColorChange" && 
                        m_ObjectAllSprite[i].tag != "OrderChara" && 
                        m_ObjectAllSprite[i].tag != "NonColorChangGameObject" ) 
                    {
                        m_ObjectAllSprite[i].color = new Color(1f, 0.4f, 0.4f, 1);
                    }
                    else
                    {
                        NonColorChange non_color_change = m_ObjectAllSprite[i].GetComponent<NonColorChange>();
                        if ( non_color_change != null )
                        {
                            m_ObjectAllSprite[i].color = new Color(1f, 0.4f, 0.4f, 1f);
                        }
                    }
                }
            }
        }
        else
        {
            // Frame-based pulse: rising by 0.05 per frame takes about 20 frames from 0 to 1, and
            // falling by 0.1 takes about 10 frames back, so the speed follows the frame rate.
            m_BlinkDeltaTime += (m_BlinkSwitcher) ? 0.05f : -0.1f;

            for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) 
            {
                if( m_ObjectAllSprite[i] != null ) 
                {
                    if( m_ObjectAllSprite[i].tag != "NonColorChange" && 
                        m_ObjectAllSprite[i].tag != "OrderChara" && 
                        m_ObjectAllSprite[i].tag != "NonColorChangGameObject" ) 
                    {
                        // Color.Lerp clamps its t, so overshooting 1 or dropping below 0 just
                        // holds full grey or full white.
                        m_ObjectAllSprite[i].color = Color.Lerp(Color.white,new Color(0.3f, 0.3f, 0.3f, 1), m_BlinkDeltaTime);
                    }
                    else
                    {
                        NonColorChange non_color_change = m_ObjectAllSprite[i].GetComponent<NonColorChange>();
                        if ( non_color_change != null )
                        {
                            m_ObjectAllSprite[i].color = Color.Lerp(non_color_change.m_DefaultColor,new Color(0.3f, 0.3f, 0.3f, 1), m_BlinkDeltaTime);
                        }
                    }
                }
            }

            // The direction flips at each end, which keeps m_BlinkDeltaTime moving between 0 and
            // about 1.
            if( m_BlinkSwitcher && m_BlinkDeltaTime >= 1.0f) { m_BlinkSwitcher = false; }
            else if( !m_BlinkSwitcher && m_BlinkDeltaTime <= 0f ) {  m_BlinkSwitcher = true; }
        }
    }

    /// <summary>
    /// Clears the pulse phase as well, so the next blink starts again from white.
    /// </summary>
    public void RemoveBlink()
    {
        m_BlinkDeltaTime = 0.0f;
        m_IsBlink = false;

        for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) {
            if( m_ObjectAllSprite[i] != null ) {
                if( m_ObjectAllSprite[i].tag != "NonColorChange" && 
                    m_ObjectAllSprite[i].tag != "OrderChara" && 
                    m_ObjectAllSprite[i].tag != "NonColorChangGameObject" ) 
                {
                    m_ObjectAllSprite[i].color = Color.white;
                }
                else
                {
                    NonColorChange non_color_change = m_ObjectAllSprite[i].GetComponent<NonColorChange>();
                    if ( non_color_change != null )
                    {
                        m_ObjectAllSprite[i].color = new Color(non_color_change.m_DefaultColor.r,non_color_change.m_DefaultColor.g,non_color_change.m_DefaultColor.b,non_color_change.m_DefaultColor.a);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets a fixed 0.4 grey on the sprites the tag rule allows.
    /// </summary>
    public void TapDark()
    {
        for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) {
            if( m_ObjectAllSprite[i] != null ) {
                if( m_ObjectAllSprite[i].tag != "NonColorChange" && 
                    m_ObjectAllSprite[i].tag != "OrderChara" && 
                    m_ObjectAllSprite[i].tag != "NonColorChangGameObject" ) 
                {
                    m_ObjectAllSprite[i].color = new Color(0.4f, 0.4f, 0.4f, 1);
                }
                else
                {
                    NonColorChange non_color_change = m_ObjectAllSprite[i].GetComponent<NonColorChange>();
                    if ( non_color_change != null )
                    {
                        m_ObjectAllSprite[i].color = new Color(0.4f, 0.4f, 0.4f,1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same red as the blink colour flag, applied once rather than every frame.
    /// </summary>
    public void TapRed()
    {
            
        for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) {
            if( m_ObjectAllSprite[i] != null ) {
                if( m_ObjectAllSprite[i].tag != "NonColorChange" && 
                    m_ObjectAllSprite[i].tag != "OrderChara" && 
                    m_ObjectAllSprite[i].tag != "NonColorChangGameObject" ) 
                {
                    m_ObjectAllSprite[i].color = new Color(1f, 0.4f, 0.4f, 1);
                }
                else
                {
                    NonColorChange non_color_change = m_ObjectAllSprite[i].GetComponent<NonColorChange>();
                    if ( non_color_change != null )
                    {
                        m_ObjectAllSprite[i].color = new Color(1f, 0.4f, 0.4f,1f);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Restores white, or the NonColorChange default colour for tagged sprites that carry that
    /// component.
    /// </summary>
    public void TapWhite()
    {
        for( int i = 0; i < m_ObjectAllSprite.Count; i++ ) {
            if( m_ObjectAllSprite[i] != null ) {
                if( m_ObjectAllSprite[i].tag != "NonColorChange" && 
                    m_ObjectAllSprite[i].tag != "OrderChara" && 
                    m_ObjectAllSprite[i].tag != "NonColorChangGameObject" ) 
                {
                    m_ObjectAllSprite[i].color = Color.white;
                }
                else
                {
                    NonColorChange non_color_change = m_ObjectAllSprite[i].GetComponent<NonColorChange>();
                    if ( non_color_change != null )
                    {
                        m_ObjectAllSprite[i].color = non_color_change.m_DefaultColor;
                    }
                }
            }
        }
    }

    /// Raise Animation ///

    public void SetDefaultScale() 
    {
        // Also resets the lift timer, so the next LiftAnimation call records a fresh rest
        // position.
        CacheTrans.localScale =  Vector3.one;
        m_LiftingDeltaTime = 0f;
    }

    public void SetDefaultPosition() 
    {
        CacheTrans.localPosition = m_DefaultPosition;
    }

    /// <summary>
    /// Called every frame while m_StartLifting is set. It squashes the object and jitters it
    /// sideways around the recorded rest position.
    /// </summary>
    public void LiftAnimation() 
    {
        // The first frame of a lift stores the rest position that the jitter and IsLifted return
        // to.
        if (m_LiftingDeltaTime == 0) 
        {
            m_DefaultPosition = CacheTrans.localPosition;
        }

        m_LiftingDeltaTime += 0.01f;
        // The timer scaled by 30 reaches the full squash of 0.95 by 0.9 after about four frames,
        // and Vector3.Lerp clamps it there.
        CacheTrans.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.95f, 0.9f, 1), m_LiftingDeltaTime * 30f);
        // The timer scaled by 50 advances 0.5 per frame: 0.5 gives -1, then 1.0 and 1.5 give 1,
        // then 2.0 and 2.5 give -1, so x swings by 0.05 about every two frames.
        m_FlipFlag = (m_LiftingDeltaTime * 50f % 2 < 1) ? -1 : 1 ;
        CacheTrans.localPosition = new Vector3(m_DefaultPosition.x + (0.05f * m_FlipFlag),m_DefaultPosition.y, m_DefaultPosition.z);
    }

    /// <summary>
    /// Ends the lift and snaps position and scale back to rest.
    /// </summary>
    public void IsLifted() 
    {
        m_StartLifting = false;
        m_LiftingDeltaTime = 0f;
        CacheTrans.localPosition = m_DefaultPosition;
        CacheTrans.localScale = Vector3.one;
    }

    /// Put animation ///

    public void PutAnimation() 
    {
        // The put animation takes over from any running lift.
        if (m_StartLifting) {
            m_StartLifting = false;
        }

        // The root exSprite is assumed present, because its offset is written below.
        exSprite _sprite = GetComponent<exSprite>();

        // Setup runs only when the method is called with the flag still false: the object rises 2
        // units in offset and scales from m_DefaultScale.
        if (!m_PutAnimationFlag) 
        {
            m_OldScale = m_DefaultScale;
            m_TransformedOffset = new Vector2(m_DefaultOffset.x,m_DefaultOffset.y + 2f);
            m_PutAnimationFlag = true;
            m_LiftingDeltaTime = 0;
            m_StartLifting = false;

            // Without the common animation flag the object snaps straight to rest and no animation
            // frames run.
            if(!m_CommonAnimationFlag) 
            {
                CacheTrans.localScale =  Vector3.one;
                _sprite.offset = m_DefaultOffset;
                m_PutAnimationFlag = false;
                return;
            }
        }

        // Both timers advance 0.1 per frame, so each scale pass takes about nine frames to pass
        // 0.8.
        m_PuttingScaleDeltaTime += 0.1f;
        m_PuttingOffsetDeltaTime += 0.1f;

        CacheTrans.localScale = Vector3.Lerp(m_OldScale,Vector3.one, m_PuttingScaleDeltaTime);
        // The offset timer rises to 0.5 and then mirrors back (0.7 gives 0.3), peaking at +1 at
        // the halfway point. Later it goes negative, the Lerp clamps to 0, and the object sits at
        // the default offset.
        _sprite.offset = Vector2.Lerp(m_DefaultOffset,m_TransformedOffset, (m_PuttingOffsetDeltaTime < 0.5f) ? m_PuttingOffsetDeltaTime : 0.5f - (m_PuttingOffsetDeltaTime - 0.5f));

        // Each time the scale timer passes 0.8, a pass is counted. The first passes restart from
        // the sprite's current scale, and the last one finishes when the timer passes 0.99.
        if (m_PuttingScaleDeltaTime > 0.8f) 
        {
            m_AnimationCounter++;
            
            // The last pass resets every counter and clears the flag, which stops Update from
            // calling this method.
            if (m_AnimationCounter >= m_TargetHeightScaleList.Length) 
            {
                if (m_PuttingScaleDeltaTime > 0.99f) 
                {
                    m_AnimationCounter = 0;
                    CacheTrans.localScale = Vector3.one;
                    _sprite.offset = m_DefaultOffset;
                    m_PuttingScaleDeltaTime = 0;
                    m_PuttingOffsetDeltaTime = 0;
                    m_PutAnimationFlag = false;
                }
            }
            else
            {
                // The offset timer is not reset here, so the vertical hop happens only during the
                // first pass.
                m_PuttingScaleDeltaTime = 0;
                m_OldScale = _sprite.scale;
            }
        }
    }

    /// <summary>
    /// Depth-first walk over the descendants, skipping sprites on objects tagged OrderChara. The
    /// root itself is never visited.
    /// </summary>
    public void SetAllSprite(Transform child)
    {
        foreach (Transform _child in child) 
        {
            if(_child != null) 
            {
                exSprite _sprite = _child.GetComponent<exSprite>();
                if ( _sprite != null && _child.tag != "OrderChara") 
                {
                    m_ObjectAllSprite.Add(_sprite);
                }
            }

            // Recursion reaches grandchildren and below, so nested parts are collected too.
            if (_child.childCount > 0) 
            {
                SetAllSprite(_child);
            }
        }
    }

    /// <summary>
    /// Same walk as SetAllSprite, and borders on OrderChara objects are also skipped.
    /// </summary>
    public void SetAllSpriteBorder(Transform child)
    {
        foreach (Transform _child in child) 
        {
            if(_child != null) 
            {
                exSpriteBorder _sprite = _child.GetComponent<exSpriteBorder>();
                if ( _sprite != null && _child.tag != "OrderChara") 
                {
                    m_ObjectAllSpriteBorder.Add(_sprite);
                }
            }

            if (_child.childCount > 0) 
            {
                SetAllSpriteBorder(_child);
            }
        }
    }

    /// <summary>
    /// Same walk with no tag filter: every ParticleRenderer found is collected.
    /// </summary>
    public void SetAllParticleRenderer(Transform child)
    {
        foreach (Transform _child in child) 
        {
            if(_child != null) 
            {
                ParticleRenderer _particle = _child.GetComponent<ParticleRenderer>();
                if ( _particle != null) 
                {
                    m_ObjectAllParticleRenderer.Add(_particle);
                }
            }

            if (_child.childCount > 0) 
            {
                SetAllParticleRenderer(_child);
            }
        }
    }

    /// <summary>
    /// Same walk with no tag filter, collecting SkinnedMeshRenderers for hiding and showing.
    /// </summary>
    public void SetAllSkinnedMeshRenderer(Transform child)
    {
        foreach (Transform _child in child) 
        {
            if(_child != null) 
            {
                SkinnedMeshRenderer _mesh = _child.GetComponent<SkinnedMeshRenderer>();
                if ( _mesh != null) 
                {
                    m_ObjectAllSkinnedMeshRenderer.Add(_mesh);
                }
            }

            if (_child.childCount > 0) 
            {
                SetAllSkinnedMeshRenderer(_child);
            }
        }
    }

    /// <summary>
    /// Fence objects, flowerbeds and items that NotInvertedItem lists cannot be turned.
    /// </summary>
    public bool IsTurnable()
    {
        return !((MapController.sInstance.IsFenceObject(m_ObjectType)) ||
        (m_Item == ItemList.FLOWERBED) || 
        (NotInvertedItem.IsNotInvertedItem(m_Item, gameObject)));
    }

    /// <summary>
    /// オブジェクトを反転して表示するか元に戻して表示する
    /// </summary>
    public void ObjectTurn () {
        // A non-turnable object leaves HasTurned unchanged.
        if (!IsTurnable()) {
            return;
        }

        // Geometry is mirrored first, and the flag toggle afterwards makes ChangeMirrorPictureName
        // pick the image that matches the new side.
        TurnChilds();

        // Each call inverts the state, so two turns return the object to its original look.
        ___hasTurned = (!HasTurned);
        ChangeMirrorPictureName();

        DecopartsManager _decoparts = GetComponent<DecopartsManager>();
        if( _decoparts != null ) {
            _decoparts.OnObjectTurn();
        }

        ProcessingFacilityManager _facility = GetComponent<ProcessingFacilityManager>();
        if( _facility != null )
        {
            _facility.ObjectTurn();
        }

        AmuseBuildingManager _amuse = GetComponent<AmuseBuildingManager>();
        if( _amuse != null )
        {
            _amuse.ObjectTurn();
        }
    }

    //子要素の左右中心を計算して反転
    public void TurnChilds() {
        // Includes inactive children (true), so hidden parts are mirrored too and stay consistent
        // when they are shown.
        exSprite[] sprites = GetComponentsInChildren<exSprite>(true);
        foreach( exSprite sprite in sprites ) {
            _SpriteTurn(sprite);
        }

        ////////////////////////////////////////////////////////////////
        //子プレハブの座標のスケールを反転する

        Transform[] childlen_p = GetComponentsInChildren<Transform>(true);
        // The list also contains this object's own transform, which is skipped so that only the
        // children are reflected.
        foreach( Transform _child in childlen_p ) {
            if(_child == CacheTrans) {
                continue;
            }

            Vector3 pos = _child.localPosition;
            // Negating local x reflects each child across the parent's vertical axis. A child at
            // (2,1,0) moves to (-2,1,0).
            _child.localPosition = Vector3.Scale(pos, new Vector3(-1, 1, 1));

            Quaternion rotate = _child.localRotation;

            // For a rotation only around z, negating the quaternion's z reverses the angle, so a
            // 30-degree tilt becomes -30 degrees.
            rotate.z = -rotate.z;

            _child.localRotation = rotate;
        }
        ////////////////////////////////////////////////////////////////
    }

    /// <summary>
    /// Flips one sprite's drawing horizontally. Sprites whose names begin with "CompletionItem" are
    /// left as they are.
    /// </summary>
    private void _SpriteTurn(exSprite sprite) {
        if(sprite.name.IndexOf("CompletionItem") == 0) {
            return;
        }

        Vector2 scaleVec = new Vector2(-1, 1);
        // Offset x and scale x are negated while shear y is negated, which together mirror the
        // sprite left to right.
        sprite.offset = Vector2.Scale(sprite.offset, scaleVec);
        sprite.scale = Vector2.Scale(sprite.scale, scaleVec);
        sprite.shear = Vector2.Scale(sprite.shear, new Vector2(1, -1));
    }

    /// <summary>
    /// Spawns the get-item effect under the shop icon, placed over where this object appears on
    /// screen.
    /// </summary>
    public void ObjectPutAway() {
        GameObject _getItemObj;
        _getItemObj = Instantiate(m_GetItem);
        _getItemObj.transform.parent = UIController.sInstance.m_ShopIcon.transform;
        // World to screen through the main camera, then screen to world through the UI camera at z
        // 0, so the effect appears over the object on the UI layer.
        Vector3 _screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(CacheTrans.position);
        _getItemObj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(_screenPos.x,_screenPos.y,0));
        UIGetItemAnimation _getItemAnimation = _getItemObj.GetComponent<UIGetItemAnimation>();
        ItemListParam _nameList = GameController.sInstance.m_ItemList;
        // m_ObjectType indexes the parameter table directly, so it must be a valid index into
        // Param.
        ItemList _itemName = _nameList.Param[m_ObjectType].ObjectName;
        if(_getItemAnimation != null) {
            _getItemAnimation.SetItemSprite(_itemName);
        }
    }

    /// <summary>
    /// An object counts as fixed unless the move-assist buttons exist and currently target it.
    /// </summary>
    public bool IsFixed()
    {
        ObjectMoveAssistButtons _assist = ObjectMoveAssistButtons.sInstance;
        return (_assist == null || _assist.TargetObject != this);
    }

    /// <summary>
    /// Every state except COMPLETE counts as reloading, including the idle WAIT state.
    /// </summary>
    public bool IsReLoading()
    {
        if (m_State == STATE.COMPLETE) {
            return false;
        }else{
            return true;
        }
    }

    /// <summary>
    /// Returns the smallest edge whose square covers the diamond count, never less than 1. For
    /// example, 4 gives 2, 5 gives 3, and 0 or 1 gives 1.
    /// </summary>
    public int EdgeLength() {
        int side_diamond = m_SideDiamond;
        int edge_length = 1;
        while (edge_length * edge_length < side_diamond) {
            edge_length++;
        }
        return edge_length;
    }

    /// <summary>
    /// Removes the object from the static registry before destroying it. The single-argument
    /// Destroy call resolves to Unity's Object.Destroy.
    /// </summary>
    public void Destroy() {
        m_AllObject.Remove(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Places the object on the map grid. objType overrides the type written to the map, and
    /// otherwise m_ObjectType is used.
    /// </summary>
    public void SetOnMap( Vector2Int coord, int? objType = null ) {
        m_Coord = coord;
        int edge_length = EdgeLength();
        // The map footprint is an edge_length by edge_length block starting at coord.
        MapController.sInstance.SetObjectType(coord, edge_length, objType.HasValue ? objType.Value : m_ObjectType, this);
        Vector3 mapPoint = MapController.sInstance.GetMapGrid(coord).m_MapPoint;
        // Depth comes from the grid y plus the footprint. For map point (3,5), edge 2 and offset
        // 0, the position is (3, 4, 6).
        CacheTrans.localPosition = new Vector3 (
            mapPoint.x,
            mapPoint.y - 1.0f,
            mapPoint.y + (edge_length - 1) + m_offsetZ
        );

        // Recorded so that the lift jitter and IsLifted return to this spot.
        m_DefaultPosition = CacheTrans.localPosition;
    }

    /// <summary>
    /// Shifts y and z by one edge length. An object at (3,4,6) with edge 2 gives (3,6,8).
    /// </summary>
    public Vector3 GetCenter() {
        int edge_length = EdgeLength();
        return CacheTrans.localPosition + new Vector3(0, edge_length, edge_length);
    }

    /////////////////////////
    // ミラー反転関連
    /////////////////////////
    const string MIRROR_PICTURE_SUFFIX_NAME = "_Mirror";

    // ミラー反転可能なアイテムかどうか.
    public static bool IsAutoChangeMirrorPictureName(GameObject target)
    {
        // Reads the mirror flag from the target's ObjectManager. A null target gives false.
        if(target == null) {
            return false;
        }

        var components = target.GetComponent<ObjectManager>();
        return components.m_AutoChangeMirrorPictureName;
    }

    // マーク反転の処理.
    private void ChangeMirrorPictureName() {
        // Only objects with the mirror flag swap images, and others keep the flipped geometry
        // alone.
        if(!m_AutoChangeMirrorPictureName) {
            return;
        }
            
        // Sprites carrying an exSpriteAnimation keep their image. This overload leaves out
        // inactive children.
        foreach (exSprite sprite in GetComponentsInChildren<exSprite>()) {
            var animetion_component = sprite.gameObject.GetComponent<exSpriteAnimation>();
            if(animetion_component) {
                continue;
            }
            
            SetMirrorPicture(sprite, HasTurned);
        }

        {
            var seesaw = GetComponent<Seesaw>();
            if (seesaw != null)
            {
                // シーソーの枠を適用する.
                seesaw.GetSeesawBoard().ChangeFramesSprite();
            }
        }
    }

    /// <summary>
    /// Swaps the sprite to its mirror or normal image. Nothing changes if no new name applies or
    /// the atlas lacks that image.
    /// </summary>
    private void SetMirrorPicture(exSprite pic, bool is_mirror)
    {
        if (pic == null)
        {
            return;
        }

        // An empty result means the name already matches the wanted side.
        var pic_name = GetMirrorPictureName(pic.textureName, is_mirror);
        if (pic_name == string.Empty)
        {
            return;
        }
        
        // The swap is skipped when the atlas has no image by that name, so the sprite keeps its
        // flipped geometry instead.
        var pic_info = SpriteUtility.SearchAtlas(pic, pic_name);
        if (pic_info == null)
        {
            return;
        }

        // The new image is requested at priority 3.
        SpriteUtility.SetSpriteFromName(pic, pic_name);
        pic.LoadDynamicSprite((DynamicAtlas.ResourceLoader.PRIORITY)3);
        // Flips the sprite back: after TurnChilds flipped it, a second flip returns it to its
        // original orientation, so the dedicated mirror image is drawn unflipped.
        SwitchSpriteTurnArgument(pic);
    }

    /// <summary>
    /// Returns the name for the wanted side, or an empty string when no change is needed. For
    /// example, "Lamp" with true gives "Lamp_Mirror", "Lamp_Mirror" with false gives "Lamp", and
    /// null or empty gives empty.
    /// </summary>
    public static string GetMirrorPictureName(string pic_name, bool is_mirror)
    {
        var old_name = pic_name;
        if (string.IsNullOrEmpty(old_name))
        {
            return string.Empty;
        }

        string new_name = string.Empty;
        // Replace strips every occurrence of the suffix, not just the one at the end.
        if (old_name.EndsWith(MIRROR_PICTURE_SUFFIX_NAME))
        {
            if(is_mirror)
            {
                return string.Empty;
            }

            new_name = old_name.Replace(MIRROR_PICTURE_SUFFIX_NAME, string.Empty);
        }
        else
        {
            if (!is_mirror)
            {
                return string.Empty;
            }

            new_name = old_name + MIRROR_PICTURE_SUFFIX_NAME;
        }
        
        return new_name;
    }

    /// <summary>
    /// The same flip as _SpriteTurn but with no name exclusion, and applying it twice cancels out.
    /// </summary>
    private void SwitchSpriteTurnArgument(exSprite sprite)
    {
        Vector2 scaleVec = new Vector2(-1, 1);
        sprite.offset = Vector2.Scale(sprite.offset, scaleVec);
        sprite.scale = Vector2.Scale(sprite.scale, scaleVec);
        sprite.shear = Vector2.Scale(sprite.shear, new Vector2(1, -1));
    }

    //------------------------------------------------------------//
    /// <summary>
    /// デバッグ用名札
    /// </summary>
    void DebugUpdateNameBoard() 
    {
        return;
    }
}
