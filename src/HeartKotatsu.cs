/*
 * Handles a decoration part with several seats that characters reach from entry points, then sit,
 * lay or sleep at. IsUsable takes the first entry point near the character whose route leads to a
 * free seat, and marks that seat in busyBit. It returns a RoutineParam holding transformed points
 * and a randomly drawn action. Finish clears that seat's bit, and once no route's seat is taken it
 * puts both sides back to their off objects. IsIntoKotatsu swaps one side's on and off objects,
 * and every busy query reads the same busyBit.
 */
using UnityEngine;

public class HeartKotatsu : DecopartsManager
{
    public enum ActionType
    {
        Sit,
        Lay,
        Sleep,
    };
    
    /// <summary>
    /// Links an entry point, by its array position, to one seat; sitPointIndex picks that seat's
    /// entries in the per-seat arrays and is also its bit in busyBit.
    /// </summary>
    [System.Serializable]
    public class Route
    {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }

    /// <summary>
    /// Filled by IsUsable for one visit; index is the seat index that Finish later uses to free the
    /// seat.
    /// </summary>
    [System.Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitStartPoint;
        public Vector3 sitPoint;
        public Vector3 sitEndPoint;
        public Vector3 lookPoint;
        public Vector3 layPoint;
        public Vector3 sleepPoint;
        public int index;
        public ActionType actionType;
    }

    [SerializeField] public Vector3[] entryPoints;
    [SerializeField] public Route[] routes;
    [SerializeField] public Vector3[] sitPoints;
    [SerializeField] public Vector3[] sitEndPoints;
    [SerializeField] public Vector3[] sitLookPoints;
    [SerializeField] public Vector3[] sleepPoints;
    [SerializeField] public Vector3[] layPoints;

    [SerializeField] public GameObject onObjectR;
    [SerializeField] public GameObject onObjectL;

    [SerializeField] public GameObject offObjectR;
    [SerializeField] public GameObject offObjectL;

    [SerializeField]
    Animation m_HeartAnimation;

    /// <summary>
    /// Bit n set means seat n (a sitPoints index) is taken; allBusy, built in Awake, has one bit
    /// per seat.
    /// </summary>
    private int busyBit;
    private int allBusy;

    [SerializeField] public float sittingTime = 0.6f;

    [SerializeField] public float minSitTime = 20.0f;
    [SerializeField] public float maxSitTime = 40.0f;

    /// <summary>
    /// Both are compared against one Random.value in IsUsable and only matter for seats 0 and 3.
    /// </summary>
    [SerializeField] public float layParsent = 0.2f;
    [SerializeField] public float sleepParsent = 0.2f;
    [SerializeField] bool m_IsRascal; //!< らすかるかどうかフラグ　

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }
    
    public override bool IsBusy()
    {
        // 一箇所でも使っていれば使用中
        return (busyBit != 0);
    }
    
    public override bool IsAllBusy()
    {
        // 全部が使われていれば使用中
        return busyBit == allBusy;
    }
    
    public override bool IsPlayingAnimation()
    {
        // 使用中でも再生可能
        return false;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Goes through the entry's route to its seat, so entry points sharing a seat report busy
        // together.
        return (((1 << routes[entryPointIndex].sitPointIndex) & busyBit) != 0);
    }

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    // らすかるかどうかフラグ
    public bool IsRascal
    {
        get
        {
            return m_IsRascal;
        }
    }

    // このデコパーツを利用したとき、キャラクターの頭を非表示にするかどうか取得、設定
    public bool HasHeadSpriteDisableFlag
    {
        get; set;
    }


    public void IsIntoKotatsu(bool isOn, bool isRight)
    {
        if(isOn) {
            if (isRight){
                if(onObjectR != null) onObjectR.SetActive(true);
                if(offObjectR != null) offObjectR.SetActive(false);
            } else {
                if(onObjectL != null) onObjectL.SetActive(true);
                if(offObjectL != null) offObjectL.SetActive(false);
            }
        } else {
            if (isRight){
                if(onObjectR != null) onObjectR.SetActive(false);
                if(offObjectR != null) offObjectR.SetActive(true);
            } else {
                if(onObjectL != null) onObjectL.SetActive(false);
                if(offObjectL != null) offObjectL.SetActive(true);
            }
        }
    }

    public void AllResetKotatsu()
    {
        if(onObjectR != null) onObjectR.SetActive(false);
        if(onObjectL != null) onObjectL.SetActive(false);
        if(offObjectR != null) offObjectR.SetActive(true);
        if(offObjectL != null) offObjectL.SetActive(true);
    }

    protected override void Awake()
    {
        base.Awake();
        // Four sit points give (1 << 4) - 1 = 15, so IsAllBusy is true only when bits 0 to 3 are
        // all set.
        allBusy = (1 << sitPoints.Length) - 1;
    }
    
    public void Finish(RoutineParam param)
    {
        // The index is masked to 0–31 to keep the shift inside an int; index 3 clears bit value 8.
        busyBit &= ~(1 << (param.index & 0x1f));

        // 全てリセットされたら、holeの色つけを解除
        int cnt = 0;
        // Counts entry points whose seat is free; when all are free, both sides return to their
        // off state.
        for (int i = 0; i < entryPoints.Length; i++) {
            if( IsBusyByEntryPoint(i) == false ) {
                cnt++;
            }
        }
        if( (cnt) == (entryPoints.Length) ) {
            AllResetKotatsu();
        }
    }

    public int GetTotalCount()
    {
        int result = 0;
        // Only bits 0 and 1 are checked, so busyBit 0b0110 gives 1.
        for (int i = 0; i < 2; ++i) {
            int bit = 1 << i;
            if ((busyBit & bit) != 0) { 
                result++;
            }
        }
        return result;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // The character's offset from this part goes through RevisionTurn so it can be compared
        // with the stored entryPoints as they are.
        Vector3 pos = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);
        
        for (int i = 0; i < entryPoints.Length; ++i) {
            Vector3 entryPoint = entryPoints[i];
            
            if( (entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
            
            // routes is read by entry index, so it needs at least as many elements as entryPoints.
            Route route = routes[i];
            int bit = 1 << route.sitPointIndex;
            
            if ((busyBit & bit) != 0) { 
                continue;
            }
            
            // The seat is claimed before the parameters are built, so a later IsUsable call skips
            // it.
            busyBit |= bit;

            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = TransformPoint(entryPoint);
            routineParam.sitStartPoint = TransformPoint(route.sitStartPoint);

            // 座るところの情報を作る
            routineParam.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
            routineParam.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
            routineParam.sitEndPoint = TransformPoint(sitEndPoints[route.sitPointIndex]);
            routineParam.layPoint = TransformPoint(layPoints[route.sitPointIndex]);
            routineParam.sleepPoint = TransformPoint(sleepPoints[route.sitPointIndex]);
            
            routineParam.index = route.sitPointIndex;

            // One draw picks the action: with both rates at 0.2, f = 0.1 gives Lay and f = 0.3
            // gives Sleep at seats 0 or 3, while f = 0.5 or any other seat gives Sit.
            float f = Random.value;
            if ( (f < layParsent) && ((routineParam.index == 0) || (routineParam.index == 3)) ) {
                routineParam.actionType = ActionType.Lay;

                // らすカルの場合は頭がフレームアウトするのでここでフラグを立てます
                if (m_IsRascal == true)
                {
                    HasHeadSpriteDisableFlag = true;
                }

            } else if ((f < (layParsent + sleepParsent)) && ((routineParam.index == 0) || (routineParam.index == 3))) {
                routineParam.actionType = ActionType.Sleep;
            } else {
                routineParam.actionType = ActionType.Sit;
            }
           
            return CreateParam(CharacterState.Decoparts_HeartKotatsu, routineParam);
        }
        
        return null;
    }

    public void PlayAnim()
    {
        if(m_HeartAnimation != null) {
            m_HeartAnimation.gameObject.SetActive(true);
            m_HeartAnimation.Play();
        }
    }
}
