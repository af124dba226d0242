/*
 * Drives one fishing boat. It bobs the hull on a looping tween, counts cats boarding and leaving,
 * and moves the boat between positions with splash particles. Per-seat routes set in the inspector
 * are merged with FisheryManager's shared route into one CompleteRouteParam per seat, and
 * AddCatController hands these to CatController to create the cats. When the boarded count reaches
 * the needed count while the manager is READY, the boat sets FISHING and runs MoveBoat to the
 * outside position, which reports OUTFISHING on arrival. While the manager is END, each
 * TakeRidingCat lowers the count, and the last one resets the manager and shows the broken visuals
 * when the boat is broken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FisheryBoat : MonoBehaviour
{
    /// <summary>
    /// A point on one seat's path, with the animation used to reach it and a step flag.
    /// </summary>
    [System.Serializable]
    public class PointData
    {
        public Vector3 Point;
        public AnimState anime;
        public bool isStep;

        public PointData(Vector3 Point, AnimState anim, bool isStep)
        {
            this.Point = Point;
            this.anime = anim;
            this.isStep = isStep;
        }
    }

    public enum ActionType
    {
        WAIT,
        SIT,
        SLEEP,
        GLAD,
        SITSHAKE,
        DRUMNOTOOL,
        SITSIDESHAKE,
        SING,
    }

    public enum AnimState
    {
        WALK,
        JUMP
    }

    /// <summary>
    /// Per-action animation settings; this class only stores them, and the route data passes them
    /// on unchanged.
    /// </summary>
    [System.Serializable]
    public class CharaAnimeData
    {
        public ActionType anime;
        public Vector3 offset;
        public float minActionTime;
        public float maxActionTime;
        public bool isLookBack;
        public bool isLookLeft;
    }

    /// <summary>
    /// Inspector-set route for one seat. m_Route holds one of these per seat, so its count is the
    /// boat's capacity.
    /// </summary>
    [System.Serializable]
    public class RouteParamChild
    {
        public Vector3 landingPoint;
        public List<PointData> middlePoint = new List<PointData>();
        public Vector3 actionPoint;
        public List<PointData> returnPoint = new List<PointData>();
        public List<CharaAnimeData> actionAnime;
        public List<CharaAnimeData> resultAnime;
    }

    /// <summary>
    /// Built fresh by m_BoatRouteList. The entry, middle, last and offset fields come from
    /// FisheryManager's shared route, and the boat fields and animation lists come from one
    /// RouteParamChild. AddCatController overwrites number with the seat index.
    /// </summary>
    public class CompleteRouteParam
    {
        public Vector3 entryPoint;
        public List<Vector3> middlePoint;
        public Vector3 lastPoint;
        public Vector3 offset;

        public Vector3 boatLandingPoint;
        public List<PointData> boatMiddlePoint = new List<PointData>();
        public Vector3 boatActionPoint;
        public List<PointData> boatReturnPoint = new List<PointData>();
        public List<CharaAnimeData> actionAnime;
        public List<CharaAnimeData> resultAnime;

        public int number;
        public Vector3 boatOffset;
        public float jumpMoveSpeed;
    }

    /// <summary>
    /// A point on the repair path, marking either a route step or a repair spot.
    /// </summary>
    [System.Serializable]
    public class RepairPointData
    {
        public Vector3 Point;
        public RepairActionType type;
        public bool isStep;

        public RepairPointData(Vector3 Point, RepairActionType type, bool isStep)
        {
            this.Point = Point;
            this.type = type;
            this.isStep = isStep;
        }
    }

    public enum RepairActionType
    {
        Route,
        REPAIR
    }

    [System.Serializable]
    public class RepairRouteParamChild
    {
        public Vector3 landingPoint;
        public List<RepairPointData> actionPoint;
    }

    /// <summary>
    /// Built by RepairRoute from m_RepairRoute plus this boat's offset and jump speed.
    /// </summary>
    public class RepairRouteParam
    {
        public Vector3 landingPoint;
        public List<RepairPointData> actionPoint;

        public Vector3 boatOffset;
        public float jumpMoveSpeed;
    }

    [SerializeField]
    public GameObject m_Boat;

    [SerializeField]
    public GameObject m_Rope;

    [SerializeField]
    public SoundManager.SE m_DepartureSE;

    [SerializeField]
    public GameObject m_Mask;

    [SerializeField]
    public GameObject m_BrokenMask;

    [SerializeField]
    public GameObject m_SandbagParent;

    [SerializeField]
    public GameObject m_Flag;

    [SerializeField]
    public GameObject m_RichFlag;

    [SerializeField]
    public GameObject m_Fish;

    [SerializeField]
    public GameObject m_RichFish;

    [SerializeField]
    public Vector3 m_PopupOffset = new Vector3(0, 5, 0);

    [SerializeField]
    public Vector3 m_OriginPosition;

    [SerializeField]
    public Vector3 m_OutSidePosition;

    [SerializeField]
    private GameObject m_FrontSeaSplay = null;
    [SerializeField]
    private GameObject m_BackSeaSplay = null;

    [SerializeField]
    public float m_MoveTime = 10;
    [SerializeField]
    public float m_MoveSpeed = 3.0f;
    /// <summary>
    /// The two local positions the hull is lerped between while bobbing. _Bobbing reads indexes 0
    /// and 1, so the array needs at least two entries.
    /// </summary>
    [SerializeField]
    private Vector3[] WaveMotion = new Vector3[]{
        new Vector3(0, -0.25f, 0),
        new Vector3(0, -0.35f, 0),
    };

    [SerializeField]
    private bool DrawFisheryRoute = false;
    [SerializeField]
    private bool DrawRepairRoute = false;

    /// <summary>
    /// Departure happens when m_RidingCat reaches m_NeedCat. AddCatController sets only m_NeedCat,
    /// while ResumeAddCatController sets both so the resumed cats count as already aboard.
    /// </summary>
    public int m_RidingCat = 0;
    public int m_NeedCat = 0;
    /// <summary>
    /// Changed only by AddWaitCatCount and ResetWaitCatCount. It is reset when everyone has boarded
    /// or the last cat has left.
    /// </summary>
    private int m_WaitCatCount = 0;

    /// <summary>
    /// When false, _Bobbing leaves the hull where it is, but the tween keeps running.
    /// </summary>
    public bool visiable = true;

    public List<RouteParamChild> m_Route = new List<RouteParamChild>();
    /// <summary>
    /// Copied into boatOffset of every fishery route and into the repair route.
    /// </summary>
    public Vector3 offset = new Vector3(0, 0, 0);
    public float jumpMoveSpeed = 7.2f;
    public RepairRouteParamChild m_RepairRoute = new RepairRouteParamChild();

    /// <summary>
    /// 最大同乗数取得
    /// </summary>
    private int MaxRideCat
    {
        get
        {
            // Capacity equals the number of configured seat routes.
            return this.m_Route.Count;
        }
    }

    void Start()
    {
        // Both splash effects start hidden; MoveBoat shows one of them only while the boat
        // travels.
        if (this.m_FrontSeaSplay != null)
        {
            this.m_FrontSeaSplay.SetActive(false);
        }

        if (this.m_BackSeaSplay != null)
        {
            this.m_BackSeaSplay.SetActive(false);
        }
        this.StartBobbing();
    }

    /// <summary>
    /// ゆらゆら開始
    /// </summary>
    private void StartBobbing()
    {
        // Tweens from 0 to 1 over 1.5 s and back, forever, calling _Bobbing by name on each
        // update, so the handler's name must match this string.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1.5f, "easetype", "easeInQuad",
                "looptype", iTween.LoopType.pingPong, "onupdate", "_Bobbing"));
    }

    /// <summary>
    /// ゆらゆら中
    /// </summary>
    private void _Bobbing(float value)
    {
        if (!this.visiable)
        {
            return;
        }

        if (this.m_Boat != null)
        {
            this.m_Boat.transform.localPosition = Vector3.Lerp(this.WaveMotion[0], this.WaveMotion[1], value);
        }
        else
        {
            // If m_Boat is unassigned, finds a child named "Boat" and caches it. The hull stays
            // put on that update and moves on later ones.
            var boat = this.transform.FindChild("Boat");
            if (boat != null)
            {
                this.m_Boat = this.transform.FindChild("Boat").gameObject;
            }
        }
    }

    /// <summary>
    /// SEの再生をセットする
    /// </summary>
    void PlayDepartureSE(float waitTime)
    {
        StartCoroutine(_PlayDepartureSE(waitTime));
    }

    IEnumerator _PlayDepartureSE(float waitTime)
    {
        // After the delay, Departure1 always plays. The boat's own m_DepartureSE plays as well
        // only when it is a different sound, so the same sound is not played twice.
        yield return new WaitForSeconds(waitTime);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Departure1, -1);
        if (this.m_DepartureSE != SoundManager.SE.Departure1)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(this.m_DepartureSE, -1);
        }
    }

    /// <summary>
    /// ネココントローラー追加
    /// </summary>
    public List<Character> AddCatController(int peopleNum)
    {
        // Returns null when more cats are asked for than there are seat routes. Otherwise it fills
        // seats from index 0; for example, peopleNum 2 with 3 routes uses seats 0 and 1.
        if (peopleNum > m_Route.Count)
        {
            return null;
        }
        this.m_NeedCat = peopleNum;
        var list = new List<Character>();
        // m_BoatRouteList builds a new list on each read, so it is read once into a local. The
        // number written below exists only in the params handed to CatController.
        var routeList = this.m_BoatRouteList;
        for (int i = 0; i < peopleNum; ++i)
        {
            routeList[i].number = i;
            list.Add(CatController.Fishery(routeList[i]));
        }
        return list;
    }

    /// <summary>
    /// ネココントローラー追加（漁再開時用
    /// </summary>
    public List<Character> ResumeAddCatController(int peopleNum)
    {
        // This guard compares the manager's current cat count with the seat count, not with
        // peopleNum.
        if (FisheryManager.sInstance.m_Cats.Count >= m_Route.Count)
        {
            return null;
        }
        this.m_NeedCat = peopleNum;
        // Setting both counts makes IsAllCatRiding report true at once for a resumed trip.
        this.m_RidingCat = peopleNum;
        var list = new List<Character>();
        var routeList = this.m_BoatRouteList;
        for (int i = 0; i < peopleNum; ++i)
        {
            routeList[i].number = i;
            list.Add(CatController.ResumeFishery(routeList[i]));
        }
        return list;
    }

    /// <summary>
    /// 砂袋のせテクスチャを表示/非表示する
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActiveSandbag(bool isActive)
    {
        if (this.m_SandbagParent != null)
        {
            this.m_SandbagParent.SetActive(isActive);
        }
    }

    /// <summary>
    /// 高級釣りかどうかの旗の表示
    /// </summary>
    public void SetRichFlag(bool forceDisable = false)
    {
        // forceDisable shows the normal flag and fish whatever the manager's rich level is.
        if (forceDisable)
        {
            this.m_Flag.SetActive(true);
            this.m_Fish.SetActive(false);
            this.m_RichFlag.SetActive(false);
            this.m_RichFish.SetActive(false);
        }
        else if (this.m_RichFlag != null)
        {
            // Runs only when a rich flag is assigned. A rich level above zero shows the rich pair,
            // and zero or less shows the normal pair. m_Flag, m_Fish and m_RichFish must be
            // assigned here.
            this.m_Flag.SetActive(FisheryManager.sInstance.m_richLevel <= 0);
            this.m_Fish.SetActive(FisheryManager.sInstance.m_richLevel <= 0);
            this.m_RichFlag.SetActive(FisheryManager.sInstance.m_richLevel > 0);
            this.m_RichFish.SetActive(FisheryManager.sInstance.m_richLevel > 0);

            if (FisheryManager.sInstance.m_richLevel > 0)
            {
                var animations = this.m_RichFish.GetComponentsInChildren<Animation>();
                foreach (var animation in animations)
                {
                    animation.Stop();
                    StartCoroutine(_WaitForSecond(Random.Range(0.1f, 2.5f)));
                    animation.Play();
                }
            }
        }
    }
    
    /// <summary>
    /// 乗船待ち時間加算
    /// </summary>
    public void AddWaitCatCount()
    {
        this.m_WaitCatCount++;
    }

    /// <summary>
    /// 待ち時間をリセット
    /// </summary>
    public void ResetWaitCatCount()
    {
        this.m_WaitCatCount = 0;
    }

    /// <summary>
    /// 乗船待ち時間取得
    /// </summary>
    /// <returns></returns>
    public int GetWaitCatCount()
    {
        return this.m_WaitCatCount;
    }

    /// <summary>
    /// ネコが全員乗船しているか
    /// </summary>
    /// <returns></returns>
    public bool IsAllCatRiding()
    {
        // True once the boarded count is at or above the needed count, so with m_NeedCat at 0 it
        // is true immediately.
        return (this.m_RidingCat >= this.m_NeedCat);
    }

    /// <summary>
    /// ネコの搭乗
    /// </summary>
    public void AddRidingCat()
    {
        //もし漁に出る準備中じゃなかったらreturn
        if (FisheryManager.sInstance.m_FisheryState != FisheryManager.FisheryState.READY)
        {
            return;
        }

        // Example with m_NeedCat 3: the third call makes 3 >= 3. The wait counter is then reset,
        // the departure sound is scheduled 3 s later, the manager is set to FISHING, and MoveBoat
        // takes the boat to m_OutSidePosition, setting OUTFISHING on arrival.
        ++this.m_RidingCat;
        //もし全員が乗ったら
        if (this.IsAllCatRiding())
        {
            this.ResetWaitCatCount();
            this.PlayDepartureSE(3.0f);
            FisheryManager.sInstance.SetState(FisheryManager.FisheryState.FISHING);
            //漁徒中移動
            StartCoroutine(MoveBoat(this.m_OutSidePosition, this.m_MoveSpeed, FisheryManager.FisheryState.OUTFISHING));
        }
    }

    /// <summary>
    /// ネコを船から降ろす
    /// </summary>
    public void TakeRidingCat()
    {
        // Cats leaving are counted only while the manager is END; calls in any other state are
        // ignored.
        if (FisheryManager.sInstance.m_FisheryState != FisheryManager.FisheryState.END)
        {
            return;
        }

        --m_RidingCat;
        // On the last cat (count at or below zero) the boat is released: the manager goes to NONE,
        // the working flag is cleared and the controller is told the boat is no longer in use.
        // Broken or normal visuals are then chosen by FisheryManager.IsBrokenUsingBoat.
        if (m_RidingCat <= 0)
        {
            this.ResetWaitCatCount();
            FisheryManager.sInstance.SetState(FisheryManager.FisheryState.NONE);
            FisheryManager.sInstance.IsWorkingCat = false;
            FisheryController.sInstance.ChangeUsingBoat(false);

            if (FisheryManager.IsBrokenUsingBoat())
            {
                this.SetActiveBrokenTexture(true);
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BoatBroken, -1);
                // The repair tutorial hook runs only until that tutorial is marked ended; the
                // broken dialog opens either way.
                if (!TutorialController.IsTutorialEnd("RepairFishery"))
                {
                    Tutorial_RepairFishery.OnBrokenBoat();
                }
                UIController.sInstance.OpenFisheryBoatBrokenDialog();
            }
            else
            {
                this.SetActiveBrokenTexture(false);
            }
        }
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void ResetRidingCat()
    {
        this.m_RidingCat = 0;
    }

    /// <summary>
    /// 壊れたときのテクスチャの表示/非表示
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActiveBrokenTexture(bool isActive)
    {
        // The broken mask and the normal mask are always set opposite to each other; either one
        // may be unassigned.
        if (this.m_BrokenMask != null)
        {
            this.m_BrokenMask.SetActive(isActive);
        }
        if (this.m_Mask != null)
        {
            this.m_Mask.SetActive(!isActive);
        }
    }

    /// <summary>
    /// 出発座標まで移動
    /// </summary>
    public void SetPositionOutSide()
    {
        this.transform.localPosition = this.m_OutSidePosition;
    }

    /// <summary>
    /// Coroutine that hides both splash parents and shows the one for the travel direction. It
    /// spends 1.5 s with only the front splash emitting, then eases the boat to toPosition with the
    /// back splash emitting. Finally it snaps to the target, reports state to the manager and stops
    /// all emission.
    /// </summary>
    public IEnumerator MoveBoat(Vector3 toPosition, float moveSpeed, FisheryManager.FisheryState state, bool isForward = true)
    {
        if (this.m_FrontSeaSplay != null)
        {
            this.m_FrontSeaSplay.SetActive(false);
        }
        if (this.m_BackSeaSplay != null)
        {
            this.m_BackSeaSplay.SetActive(false);
        }

        // For FINISH the collider is turned off for the whole move and back on only after arrival.
        if (state == FisheryManager.FisheryState.FINISH && this.GetComponent<Collider>() != null)
        {
            this.GetComponent<Collider>().enabled = false;
        }

        GameObject splayParent = null;
        GameObject frontSplay = null;
        GameObject backSplay = null;

        if (isForward)
        {
            splayParent = this.m_FrontSeaSplay;
        }
        else
        {
            splayParent = this.m_BackSeaSplay;
        }
        
        if (splayParent != null)
        {
            splayParent.SetActive(true);
            // Looks for children named "Front" and "Back" under the chosen parent; any that are
            // missing are skipped.
            var temp = splayParent.transform.FindChild("Front");
            if (temp != null)
            {
                frontSplay = temp.gameObject;
            }
            temp = splayParent.transform.FindChild("Back");
            if (temp != null)
            {
                backSplay = temp.gameObject;
            }
        }
        if (frontSplay != null)
        {
            frontSplay.SetActive(true);
            SetIsEmit(frontSplay, true);
        }
        if (backSplay != null)
        {
            backSplay.SetActive(true);
            SetIsEmit(backSplay, false);
        }

        // A 1.5 s pause, counted down by frame time, before the boat starts moving.
        float sec = 1.5f;
        while (sec > 0)
        {
            sec -= Time.deltaTime;
            yield return null;
        }

        if (frontSplay != null)
        {
            SetIsEmit(frontSplay, false);
        }
        if (backSplay != null)
        {
            SetIsEmit(backSplay, true);
        }

        float timeCount = 0.0f;
        Vector3 fromPosition = this.transform.localPosition;
        // Duration is distance divided by speed; for example, 30 units at speed 3 takes 10 s. The
        // loop below is skipped when the boat is already at the target, which avoids 0/0 for t.
        float time = Vector3.Distance(fromPosition, toPosition) / moveSpeed;

        float value = 0.0f;

        while (timeCount <= time && fromPosition != toPosition)
        {
            float t = timeCount / time;
            // Smoothstep 3t² − 2t³: t 0.25 gives 0.15625 and t 0.5 gives 0.5, so the boat starts
            // and stops slowly.
            value = t * t * (3.0f - 2.0f * t);
            this.transform.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
            timeCount += Time.deltaTime;
            yield return null;
        }
        // The last frame can end with t below 1, so the exact target is set before the state is
        // reported.
        this.transform.localPosition = toPosition;
        FisheryManager.sInstance.SetState(state);
        if (frontSplay != null)
        {
            SetIsEmit(frontSplay, false);
        }
        if (backSplay != null)
        {
            SetIsEmit(backSplay, false);
        }

        if (state == FisheryManager.FisheryState.FINISH && this.GetComponent<Collider>() != null)
        {
            this.GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Sets emit on every legacy ParticleEmitter found among the object's active children.
    /// </summary>
    private void SetIsEmit(GameObject particle, bool isEmit)
    {
        var emitters = particle.transform.GetComponentsInChildren<ParticleEmitter>();
        foreach (var emitter in emitters)
        {
            emitter.emit = isEmit;
        }
    }

    /// <summary>
    /// Counts s seconds down by frame time, yielding once per frame until it runs out.
    /// </summary>
    private IEnumerator _WaitForSecond(float s)
    {
        while (s > 0)
        {
            s -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// 設定内容をルート情報に統合
    /// </summary>
    public List<CompleteRouteParam> m_BoatRouteList
    {
        get
        {
            // Returns an empty list when the manager has no shared route. Otherwise it returns one
            // entry per m_Route element, in the same order, with number 0. The lists are assigned
            // by reference, so they are shared with the inspector data and the manager.
            var list = new List<CompleteRouteParam>();
            var boatsPosition = this.offset;
            if (FisheryManager.sInstance.m_BoatRouteParam != null)
            {
                foreach (var r in this.m_Route)
                {
                    var newParam = new CompleteRouteParam();
                    newParam.entryPoint = FisheryManager.sInstance.m_BoatRouteParam.entryPoint;
                    newParam.middlePoint = FisheryManager.sInstance.m_BoatRouteParam.middlePoint;
                    newParam.lastPoint = FisheryManager.sInstance.m_BoatRouteParam.lastPoint;
                    newParam.offset = FisheryManager.sInstance.m_BoatRouteParam.offset;
                    newParam.boatLandingPoint = r.landingPoint;
                    newParam.boatMiddlePoint = r.middlePoint;
                    newParam.boatActionPoint = r.actionPoint;
                    newParam.boatReturnPoint = r.returnPoint;
                    newParam.actionAnime = r.actionAnime;
                    newParam.resultAnime = r.resultAnime;
                    newParam.number = 0;
                    newParam.boatOffset = boatsPosition;
                    newParam.jumpMoveSpeed = this.jumpMoveSpeed;
                    list.Add(newParam);
                }
            }
            return list;
        }
    }

    public RepairRouteParam RepairRoute
    {
        get
        {
            // A new object on each read; actionPoint is the same list instance as m_RepairRoute's.
            RepairRouteParam boatRoute = new RepairRouteParam();
            boatRoute.landingPoint = this.m_RepairRoute.landingPoint;
            boatRoute.actionPoint = this.m_RepairRoute.actionPoint;
            boatRoute.boatOffset = this.offset;
            boatRoute.jumpMoveSpeed = this.jumpMoveSpeed;
            return boatRoute;
        }
    }
}
