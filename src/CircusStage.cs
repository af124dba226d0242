/*
 * Runs a circus stage decoration that lets cats claim entry slots, walk a per-slot routine of
 * points, and then release the slot again. IsUsable claims a free entry point near a character by
 * setting a bit in `used` and building a cloned RoutineParam placed in world space, and Finish
 * clears that bit. `used` and `useCount` are shared by every claim, so each claim is offset from
 * the previous one. While a routine runs, the same instance lets the cats find their partners,
 * summons audience cats, plays BGM and cheer voices, and toggles the curtain, box, light and
 * confetti objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CircusStage : DecopartsManager
{
	bool		isBusy;
	/// <summary>
	/// Counts open claims: IsUsable increments it and Finish decrements it, and it scales
	/// `baseOffset` so that each later claim's points sit further along that offset.
	/// </summary>
	int			useCount;

    // 入口位置.
    public List<Vector3> m_EntryPoints;
    // 出口位置.
    public List<Vector3> m_ExitPoints;

    // == ミニゲーム枠で使用する値 ==

    // センターを降りる時のオフセット値(X,Y,Z).
    public Vector3 sitdownOffset;
    // センターから降りる時の移動完了時間.
    public float sitdownTime;
    // 回り込む時のオフセット値(X,Y,Z).
    public Vector3 tumbleOffset;
    // 回り込む時の移動完了時間.
    public float tumbleTime;

    private int index;
    /// <summary>
    /// Bitmask of claimed entry points, where bit i is entry point i. IsUsable sets the bit, Finish
    /// clears it, and all the busy queries read it.
    /// </summary>
    private int used;

    //ターゲットポイントへの移動スピード
    public float m_Speed = 120f / 1000f;
    //リバースに与える統率率
    public float reverseParsent = 100;
    // センターの上に登った後の落下確率(落下が100％).
    public float slideParsent = 85f;
    // ジャンプしてから猫団子までの登りにつく確率.
    public float jumpPath1Parsent = 2.5f;
    // ジャンプしてから猫団子までの落下につく確率.
    public float jumpPath2Parsent = 2.5f;
    //回り込みに必要な統率率
    public float tumbleRate = 0.5f;


    public float jumpSpeed = 7.2f;
    public float slideSpeed = 4.2f;
    //猫達がセンターを降りる確率
    public float endParsent = 30f;
    //段上で待つ最大時間
    public float waitTimeOnTop = 0.5f;

    //接続点関連
    public Vector3 baseOffset = new Vector3(0, 0, 0.012f);
    /// <summary>
    /// Slot table for getCatIndex: true marks a taken index, and it grows whenever no free slot
    /// remains.
    /// </summary>
    List<bool> isUsingIndex = new List<bool>();
    public float waitActionInterval = 0.5f;
    public float maxWaitTime = 10.0f;
    public float speed = 4.0f;

    // ==アディクション==
    [SerializeField]
    private List<Vector3> m_AudiencePoints;

    [SerializeField]
    private List<Vector3> m_AudienceStartPoints;

    [SerializeField]
    private List<Vector3> m_AudienceExitPoints;


    // ==ゲーム枠==

    [SerializeField]
    private float[] offsetOfEachChara = new float[3];

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_CircusStage;

    /// <summary>
    /// Character per entry point, indexed by RoutineParam.index and sized in Awake to
    /// m_EntryPoints.Count.
    /// </summary>
    private CharacterState_Decoparts_CircusStage[] charas;

    [SerializeField]
    public List<RoutineParam> paramList;

    [SerializeField]
    public Renderer renderer;

    /// <summary>
    /// One waypoint of an action sequence. `p` starts in stage-local space and is replaced with an
    /// absolute position by _NormalizeRoutes.
    /// </summary>
    [Serializable]
    public class Route : ICloneable
    {
        public Vector3 p;

        public bool       isFront;
        public bool       isRight;
        public bool       end;
        public bool		  finish;
        public bool		  jump;
        public bool       reverseLR = false;
        public float      charaRotate = -0f;
        public CharaAnime anime;
        public float      speed = 1.0f;
        public float	tumbleRate = 0.5f;


        /// <summary>
        /// Shallow copy, which is enough here because every field is a value type or an enum.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone();
        }
       
    }
    public enum ActionType
    {
        INTO_BOX,
        EMIT_PARTICLE,
        MAGIC_DANCE
    }
    public enum MoveState
    {
        GO_LANDING_POINT,   //着地点へ
        WAIT_LANDING_POINT, //着地点で待機
        GO_TOP_POINT_3,     //段3へ
        WAIT_TOP_POINT_3,   //段3で待機
        GO_TOP_POINT_2,     //段2へ
        WAIT_TOP_POINT_2,   //段2で待機
        GO_TOP_POINT_1,     //段1へ
        WAIT_TOP_POINT_1,   //段1で待機

        SLIDING,            //スライド
        FINISH,             //終了
        ABORT,              //バグ感知猫/パートナー退出

        WAIT_PARTNER,       //パートナー待機

        // 演技/ギミック
        ACTION_1,           //ダンス中1
        ACTION_2,           //ダンス中2
        ACTION_3,           //ダンス中3
    }

    /// <summary>
    /// Template for one entry point's routine. IsUsable never edits the entries of paramList
    /// directly; it works on a Clone, so the serialized template keeps its local coordinates.
    /// </summary>
    [Serializable]
    public class RoutineParam : ICloneable
    {

        public Vector3       entryPoint;
        public List<Vector3> goLandingPoints;
        public Vector3       landingPoint;
        public List<Vector3> goTop3Points;
        public Vector3       top3Point;
        public List<Vector3> goTop2Points;
        public Vector3       top2Point;
        public List<Vector3> goTop1Points;
        public Vector3       top1Point;

        public List<Route> actionPoints1;
        public List<Route> actionPoints2;
        public List<Route> actionPoints3;

        public List<Vector3> jumpPath;

        public Vector3       exitPoint;
        public ActionType    type;
        public bool          performer;
        /// <summary>
        /// Entry point slot this param was issued for, used as the index into `charas`.
        /// </summary>
        public int			 index;

        //RoutineParam の退避用
        public int			 useMask;

        /// <summary>
        /// Clones each Route one by one, so that normalizing the copy's route positions leaves the
        /// template's Route objects unchanged.
        /// </summary>
        static Route[] RoutesClone(Route[] routes)
        {
            Route[] clone = new Route[routes.Length];
            for (int i = 0; i < clone.Length; i++)
            {
                clone[i] = (Route)routes[i].Clone();
            }
            return clone;
        }

        static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        #region ICloneable メンバ
        /// <summary>
        /// Gives the copy new lists and new Route objects, because IsUsable replaces and rewrites
        /// these positions in place.
        /// </summary>
        public object Clone()
        {
            var p = (RoutineParam)this.MemberwiseClone();
            p.entryPoint = entryPoint;
            p.goLandingPoints = new List<Vector3>(goLandingPoints);
            p.landingPoint = PosClone(landingPoint);
            p.goTop3Points = new List<Vector3>(goTop3Points);
            p.top3Point = PosClone(top3Point);
            p.goTop2Points = new List<Vector3>(goTop2Points);
            p.top2Point = PosClone(top2Point);
            p.goTop1Points = new List<Vector3>(goTop1Points);
            p.top1Point = PosClone(top1Point);
            p.actionPoints1 = new List<Route>(RoutesClone(actionPoints1.ToArray()));
            p.actionPoints2 = new List<Route>(RoutesClone(actionPoints2.ToArray()));
            p.actionPoints3 = new List<Route>(RoutesClone(actionPoints3.ToArray()));
            p.jumpPath = new List<Vector3>(jumpPath);
            return p;
        }
        #endregion
    }

    private const int MAX_USE_COUNT = 3;
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints.ToArray());
    }
    /// <summary>
    /// True as long as at least one entry point is claimed.
    /// </summary>
    public override bool IsBusy()
    {
        return (used != 0);
    }

    /// <summary>
    /// Builds a mask with one bit per routine. With 3 entries, (1 &lt;&lt; 3) - 1 = 7 (binary 111),
    /// so the method returns true only when all three bits are set in `used`.
    /// </summary>
    public override bool IsAllBusy()
    {

        int maskBits = (1 << paramList.Count) - 1;
        return ((used & maskBits) == maskBits);

    }

    /// <summary>
    /// Tests a single bit. For example, entry point 2 checks mask 4.
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {

        return ((used & (1 << entryPointIndex)) != 0);

    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public bool Playing { get; private set; }

    /// <summary>
    /// charas must exist before Assign or Finish index into it, and the stage BGM clips are queued
    /// for delayed loading here so that PlayStageBGM can use them later.
    /// </summary>
    protected override void Awake()
    {

        base.Awake();
        charas = new CharacterState_Decoparts_CircusStage[m_EntryPoints.Count];
        used = 0;
        for (int i = 0; i < bgmList.Count; i++)
        {
            SoundDelayLoad((SEClips)bgmList[i]);
        }

    }

    /// <summary>
    /// Undoes one IsUsable claim. It clears the slot's bit and its character, ends the audience
    /// state, and lowers useCount so the next claim's offset shrinks.
    /// </summary>
    public void Finish(RoutineParam param)
    {

        used &= ~param.useMask;
        charas[param.index] = null;
        LeaveAudience();
        this.useCount--;
        this.isBusy = false;
    }

    /// <summary>
    /// Returns the curtain, box and lights to their idle state.
    /// </summary>
    public void ResetParams()
    {

        CloseDoor();
        CloseBox();
        SetLight(false);
    }

    // == パーティクル ==
    [SerializeField]
    public List<UnityEngine.GameObject> closeCurtainObjects;

    [SerializeField]
    public List<UnityEngine.GameObject> openCurtainObjects;

    [SerializeField]
    public List<UnityEngine.GameObject> lightOnObjects;

    [SerializeField]
    public List<UnityEngine.GameObject> lightOffObjects;

    [SerializeField]
    public List<UnityEngine.GameObject> confettiParticle;

    [SerializeField]
    public List<Vector3> particlePosition;

    [SerializeField]
    public List<UnityEngine.GameObject> openBoxObjects;

    [SerializeField]
    public List<UnityEngine.GameObject> closeBoxObjects;

    [SerializeField]
    public List<Vector3> jumpPath;

    /// <summary>
    /// Instantiates every confetti prefab once per entry in confettiParticle and parents each copy
    /// to the stage. It places copy i at particlePosition[i], turned by RevisionTurn, so
    /// particlePosition needs at least as many entries as confettiParticle.
    /// </summary>
    public void SetConfetti(bool isEnable)
    {
        if ((null == confettiParticle) || (confettiParticle.Count == 0))
        {
            return;
        }

        confettiParticle.ForEach(confetti =>
        {
            for (int i = 0; i < confettiParticle.Count; i++)
            {
                var work = GameObject.Instantiate(confetti);
                work.SetParent(transform);
                work.transform.localPosition = this.RevisionTurn(this.particlePosition[i]);
                work.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Each visual pair is switched together, so exactly one of the open and closed object sets is
    /// active.
    /// </summary>
    public void OpenDoor()
    {

        openCurtainObjects.ForEach(o => o.SetActive(true));
        closeCurtainObjects.ForEach(o => o.SetActive(false));
    }

    public void CloseDoor()
    {

        closeCurtainObjects.ForEach(o => o.SetActive(true));
        openCurtainObjects.ForEach(o => o.SetActive(false));
    }

    public void OpenBox()
    {

        openBoxObjects.ForEach(o => o.SetActive(true));
        closeBoxObjects.ForEach(o => o.SetActive(false));
    }

    public void CloseBox()
    {

        closeBoxObjects.ForEach(o => o.SetActive(true));
        openBoxObjects.ForEach(o => o.SetActive(false));
    }

    public void SetLight(bool isEnable)
    {
        if (isEnable == true)
        {
            lightOnObjects.ForEach(o => o.SetActive(true));
            lightOffObjects.ForEach(o => o.SetActive(false));
        }
        else
        {
            lightOnObjects.ForEach(o => o.SetActive(false));
            lightOffObjects.ForEach(o => o.SetActive(true));
        }
    }

    /// <summary>
    /// Records which character runs the routine of this slot, so GetPartner can find it.
    /// </summary>
    public void Assign(CharacterState_Decoparts_CircusStage chara, RoutineParam param)
    {
        charas[param.index] = chara;
    }
    /// <summary>
    /// Clears the slot only if it still holds this same character, so a stale release cannot remove
    /// a newer occupant.
    /// </summary>
    public void Release(CharacterState_Decoparts_CircusStage chara, RoutineParam param)
    {
        int index = param.index;
        if (charas[index] == chara)
        {
            charas[index] = null;
        }

    }
    /// <summary>
    /// Pairs slots 0 and 1: index 0 returns charas[1], and index 1 returns charas[0].
    /// </summary>
    public CharacterState_Decoparts_CircusStage GetPartner(RoutineParam param)
    {
        int ix = param.index;
        return charas[1 - ix];
    }

    /// <summary>
    /// Reads the type IsUsable last drew, which it also writes into paramList[0].
    /// </summary>
    public ActionType GetActionType()
    {
        return paramList[0].type;
    }

    //アクター関連
	public class AudienceParam
	{
		public CircusStage m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
		public Vector3 m_ExitPoint;
	}

    /// <summary>
    /// Sets Playing and sends nearby free cats, excluding the player, into the audience state, with
    /// up to one cat per audience start point.
    /// </summary>
    public void SummonAudience( Character player)
	{
        Playing = true;
        //猫の配置する分を出す
        Character[] freeCats = CatController.GetNearFreeCat(transform.localPosition, m_AudienceStartPoints.Count, new Character[] { player }, false);

        //座標配列を無作為に配置
        ArrayUtility_.Shuffle(m_AudienceStartPoints);

        // Only the start points are shuffled, so a cat's action and exit points come from index i
        // while its start point is random.
        for (int i = 0; i < freeCats.Length; i++)
        {
            var param = new AudienceParam();
            param.m_Instance = this;
            param.m_Offset = RevisionTurn(m_AudienceStartPoints[i]);
            param.m_ActionPoint = RevisionTurn(m_AudiencePoints[i]);
            param.m_ExitPoint = RevisionTurn(m_AudienceExitPoints[i]);
            // Cats that are already performing on the stage are not turned into audience.
            if (freeCats[i].State != CharacterState.Decoparts_CircusStage)
            {
                freeCats[i].ChangeState(CharacterState.Decoparts_CircusStageAudience, param, false);
            }
        }
    }

    /// <summary>
    /// Clearing Playing makes PlayCheerSE stop producing cheers.
    /// </summary>
    public void LeaveAudience()
    {
        Playing = false;
    }

	//BGM再生
    [SerializeField]
    private List<SoundManager.SE> bgmList;
    
	/// <summary>
	/// Does nothing unless some slot is claimed. Otherwise it selects bgmList[index] as the current
	/// BGM and starts it.
	/// </summary>
	public void PlayStageBGM(int index)
    {

        if (!IsBusy())
        {
            return;
        }

        this.bgm = this.bgmList[index];
        this.PlayBGM(true);
    }

	public void StopStageBGM()
	{

        if (!IsBusy())
        {
            return;
        }

        StopBGM();
    }

    /// <summary>
    /// Cheers play only while the object manager reports IsFixed and an audience has been summoned.
    /// </summary>
    public void PlayCheerSE()
    {
        if (!this.objManager.IsFixed() || !this.Playing)
        {
            return;
        }

        SoundManager.SE[] cheerSE = new SoundManager.SE[] {
            SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5
        };

        // Range with int arguments excludes the upper bound, so this picks one of the five voices,
        // index 0 to 4.
        SoundManager.SE sePlay = cheerSE[UnityEngine.Random.Range(0, cheerSE.Length)];
        SoundManager sound = EL_Singleton<SoundManager>.GetInstance();

        // Skipping a voice that is already playing prevents the same clip from stacking.
        if (sound.IsPlayingSE(sePlay))
        {
            return;
        }
        sound.Play(sePlay, -1);
    }

    /// <summary>
    /// Returns a param for the first entry point that is unclaimed and close enough to the
    /// character, or null if there is none. Distance is compared between squared magnitudes in the
    /// stage's local frame, where diff is the character's position relative to the stage.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //距離
        Vector3 diff = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Count; i++)
        {
            int useBit = 1 << i;

            //使用中か
            if ((used & useBit) != 0)
            {
                continue;
            }

            //位置
            RoutineParam param = (RoutineParam)paramList[i].Clone();
            // The template holds local, unturned points, so the entry point is turned with
            // RevisionTurn before the distance test.
            Vector3 entryPoint = RevisionTurn(param.entryPoint);
            if ((entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // 位置を補正する
            // 相対目標位置
            param.goLandingPoints = AdjustPosList(param.goLandingPoints, i);
            // Adds this slot's z offset to the relative points first, so the cats of different
            // slots do not overlap.
            param.landingPoint = AdjustPos(param.landingPoint, i);
            param.goTop3Points = AdjustPosList(param.goTop3Points, i);
            param.top3Point = AdjustPos(param.top3Point, i);
            param.top2Point = AdjustPos(param.top2Point, i);
            param.goTop1Points = AdjustPosList(param.goTop1Points, i);
            param.top1Point = AdjustPos(param.top1Point, i);
            param.jumpPath = AdjustPosList(param.jumpPath, i);

            // 絶対位置に
            _NormalizePositions(param.goLandingPoints);
            // Adds baseOffset times useCount, then converts with TransformPoint. For example, with
            // useCount 2 the point moves 0.024 along z before the conversion.
            param.landingPoint = TransformPoint(param.landingPoint + (baseOffset * useCount));
            _NormalizePositions(param.goTop3Points);
            param.top3Point = TransformPoint(param.top3Point + (baseOffset * useCount));
            _NormalizePositions(param.goTop2Points);
            param.top2Point = TransformPoint(param.top2Point + (baseOffset * useCount));
            _NormalizePositions(param.goTop1Points);
            param.top1Point = TransformPoint(param.top1Point + (baseOffset * useCount));

            // ToArray copies only the references, so rewriting each Route.p still updates the
            // Route objects in the cloned lists.
            _NormalizeRoutes(param.actionPoints1.ToArray());
            _NormalizeRoutes(param.actionPoints2.ToArray());
            _NormalizeRoutes(param.actionPoints3.ToArray());
            _NormalizePositions(param.jumpPath);

            // The exit point is converted from m_ExitPoints[i] with no slot offset and no useCount
            // offset.
            param.exitPoint = TransformPoint(m_ExitPoints[i]);

            // Increments useCount after all of this claim's points are placed, so the claim itself
            // uses the old count. The action draw then picks INTO_BOX when Random.value is above
            // 0.3, about 70% of the time, and EMIT_PARTICLE otherwise.
            useCount++;

            //演技抽選
            if (UnityEngine.Random.value > 0.3f)
            {
                param.type = ActionType.INTO_BOX;
                paramList[0].type = ActionType.INTO_BOX;
            }
            else
            {
                param.type = ActionType.EMIT_PARTICLE;
                paramList[0].type = ActionType.EMIT_PARTICLE;
            }


            // Stores the slot and its bit in the param, so that Finish can release exactly this
            // claim.
            param.index   = i;
            param.useMask = useBit;

            used |= useBit;

            return CreateParam(changeState, param);
        }

        return null;
    }


    /// <summary>
    /// Rewrites each route position into absolute space with the same useCount offset that IsUsable
    /// applies to the points.
    /// </summary>
    void _NormalizeRoutes(Route[] routes)
    {
        for (int i = 0; i < routes.Length; i++)
        {
            routes[i].p = TransformPoint(routes[i].p + (baseOffset * useCount));
        }
    }

    void _NormalizePositions(Vector3 pos)
    {
        pos = TransformPoint(pos + (baseOffset * useCount));
    }
    /// <summary>
    /// Converts each position in the list in place, adding baseOffset times useCount before
    /// TransformPoint.
    /// </summary>
    void _NormalizePositions(List<Vector3> poses)
    {
        for (int i = 0; i < poses.Count; i++)
        {
            poses[i] = TransformPoint(poses[i] + (baseOffset * useCount));
        }
    }

    //猫の重なりを防ぐ
    Vector3 AdjustPos(Vector3 pos, int index)
    {
        float parameter = 0.0f;
        // Slots past the end of offsetOfEachChara get no z shift, so only the listed slots are
        // spread apart.
        if (index < offsetOfEachChara.Length) { 
            parameter = offsetOfEachChara.ElementAtOrDefault(index);
        }
        pos.z += parameter;

        return pos;
    }
    /// <summary>
    /// Returns a new list, leaving the input list unchanged.
    /// </summary>
    List<Vector3> AdjustPosList(List<Vector3> posList, int index)
    {
        List<Vector3> adjustedList = new List<Vector3>();

        foreach(Vector3 pos in posList)
        {
            adjustedList.Add(AdjustPos(pos, index));
        }

        return adjustedList;
    }

    //接続点配置
    public int getCatIndex()
    {
        // Reuses the lowest free index, so a table of [true, false] returns 1 and marks it taken.
        int index = -1;

        for (int i = 0, count = this.isUsingIndex.Count; i < count; i++)
        {
            if (isUsingIndex[i] == false)
            {
                isUsingIndex[i] = true;
                index = i;
                break;
            }
        }

        // When every index is taken the table grows: [true, true] appends an entry and returns 2.
        if (index < 0)
        {
            isUsingIndex.Add(true);
            index = isUsingIndex.Count - 1;
        }

        return index;
    }

    /// <summary>
    /// Drops all entries, so the next getCatIndex starts again from 0.
    /// </summary>
    public void SetResetIsUsingIndex()
    {
        isUsingIndex.Clear();
    }

    /// <summary>
    /// Out-of-range indices are ignored, so the table never grows here.
    /// </summary>
    public void SetNotUsingIndex(int index)
    {
        if (index < isUsingIndex.Count)
        {
            isUsingIndex[index] = false;
        }
    }

    /// <summary>
    /// Produces the same instantiation as SetConfetti, with one copy per prefab per confetti entry
    /// placed at particlePosition[i].
    /// </summary>
    public void CreateParticle(bool isEnable)
    {
        //パーティクル演出
        if ((null == confettiParticle) || (confettiParticle.Count == 0))
        {
            return;
        }

        confettiParticle.ForEach(confetti =>
        {
            for (int i = 0; i < confettiParticle.Count; i++)
            {
                // 演出用オブジェクトを表示する.
                var work = GameObject.Instantiate(confetti);
                work.SetParent(transform);
                work.transform.localPosition = this.RevisionTurn(this.particlePosition[i]);
                work.SetActive(true);
            }
        });

    }
}
