/*
 * Runs a festival tent that characters enter one by one, up to m_MaxEnteringCount at a time. Every
 * tent adds itself to a static list in Awake and is removed in OnDestroy, so GetRandomDecoHouse
 * can pick any fixed, not-full tent. IsUsable reserves a slot bit for a nearby character, raises
 * the entering count and returns a route. Finish reverses both. Door and animation-lock requests
 * are counted, so the door closes only when every opener has closed it. CanExitRoom spaces out
 * exits in time.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FesTent : DecopartsManager
{
    //-------------------------
    //入場や退場時の計算式使うだけ
    //-------------------------
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public Vector3 middlePoint;

        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;

        /// <summary>
        /// Copied from m_MinStayCount and m_MaxStayCount for the character state.
        /// </summary>
        public int minStayCount;
        public int maxStayCount;
        public int index;
        /// <summary>
        /// Bit to pass back to Finish when this character leaves.
        /// </summary>
        public int useFlag;
    }

    //-------------------------
    //エントリー等ポイント配置
    //-------------------------
    //キャラの到着地点
    [SerializeField] protected Vector3[] m_EntryPoint;
    //お店のドアの前
    [SerializeField] protected Vector3[] m_ThresholdPoint;
    //お店の中間点
    [SerializeField] protected Vector3[] m_MiddlePoint;
    //奥地
    [SerializeField] protected Vector3[] m_StayPoint;

    [SerializeField] protected GameObject m_CloseDoorObject;
    [SerializeField] protected GameObject[] m_OpenDoorObject;

    /// <summary>
    /// Indexed by the same slot as the point arrays, so it needs at least m_MaxEnteringCount
    /// entries.
    /// </summary>
    [SerializeField] public float[] m_ThresholdPointReachTime;

    [SerializeField] public float[] m_StayPointReachTime;
    //席に着いた時のアニメーション時間
    [SerializeField] public float m_StayAnimTime = 0.8f;
    //最低滞在時間や最大滞在時間
    [SerializeField] public int m_MinStayCount = 3;
    [SerializeField] public int m_MaxStayCount = 5;
    //再度建物内に入ってくる間隔
    [SerializeField] public float m_ExitRoomInterval = 1.0f;
    [SerializeField] public CharacterState changeState = CharacterState.Decoparts_FesTent;

    //人数制限
    [SerializeField] protected int m_MaxEnteringCount = 3;

    //複数人利用かどうか
    [SerializeField] bool simultaneousUse;


    //入場中の人数
    int m_EnteringCount;
    //アニメーションをロックするリクエスト数
    int m_LockRequestCount;
    //ドアを開くリクエスト数
    int m_OpenDoorRequestCount;

    //前回退室した時間
    float m_LastExitTime;

    //inuse
    int used;

    //全テントの一覧
    private static List<FesTent> decoHouses = new List<FesTent>();
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn( m_EntryPoint );
    }
    public override bool IsBusy()
    {
        return used != 0;
    }
    public override bool IsAllBusy()
    {
        // Full is judged by the entering count, not by the used bits.
        return m_EnteringCount >= m_MaxEnteringCount;
    }
    public override bool IsPlayingAnimation()
    {
        return simultaneousUse == false? IsBusy() : IsAllBusy();
    }
    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        if(simultaneousUse)
            return (1<<entryPointIndex & used) != 0;
        else
            return used != 0;   
    }

    // 使用終了時に入場数を減らす
    public void Finish(int pIndex) {
        // Expects the slot's useFlag bit mask, not its index. The count is clamped at zero so
        // extra calls do not push it negative.
        used &= ~pIndex;
        m_EnteringCount --;
        if(m_EnteringCount < 0) {
            m_EnteringCount = 0;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        decoHouses.Add(this);
    }

    void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    //空いているテントからランダムに取る処理
    public static FesTent GetRandomDecoHouse()
    {
        if( decoHouses.Count == 0 )
            return null;

        // Keeps only live tents whose objManager reports fixed and that still have room. The list
        // may hold destroyed entries, hence the null test.
        FesTent[] housies = decoHouses.Where( house => house != null && house.objManager != null && house.objManager.IsFixed() && house.IsAllBusy() == false ).ToArray();

        if( housies.Length <= 0 )
            return null;

        // The int overload of Random.Range excludes its upper bound, so every candidate can be
        // chosen.
        return housies[ UnityEngine.Random.Range(0,housies.Length)];
    }

    //誰か来るたびに順番に目的地入れてくれる
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if(IsAllBusy()) 
            return null;

        Vector3 charaLocalPosition = chara.transform.localPosition - transform.localPosition;

        // Walks slots 0 to m_MaxEnteringCount-1, not the length of m_EntryPoint.
        for(int i=0; i< m_MaxEnteringCount; i++)
        {
            //入口の位置を計算
            Vector3 entryPoint  = RevisionTurn(m_EntryPoint[ i ]);
            //使っているか否かの確認用マスク
            int useFlag = 1<<i;

            //予約してるのは除く
            if((useFlag & used) != 0){
                continue;
            }
            //近くに来たかどうか
            if ((entryPoint - charaLocalPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            //先ほど弾いた入場情報を入れて、ドアを開く命令へ
            RoutineParam rp             = new RoutineParam();
            // The route points come from the entry i that matched, the same slot whose bit is
            // reserved.
            rp.entryPoint               = RevisionTurn( m_EntryPoint		[ i ] );
            rp.thresholdPoint           = RevisionTurn( m_ThresholdPoint	[ i ] );
            rp.stayPoint                = RevisionTurn( m_StayPoint		[ i ] );
            rp.middlePoint              = RevisionTurn( m_MiddlePoint		[ i ] );
            rp.stayAnimTime             = m_StayAnimTime;
            rp.minStayCount             = m_MinStayCount;
            rp.maxStayCount             = m_MaxStayCount;
            rp.index                    = i;
            rp.useFlag                  = useFlag;
            rp.thresholdPointReachTime	= m_ThresholdPointReachTime	[ i ];
            rp.stayPointReachTime       = m_StayPointReachTime		[ i ];

            // Reserving the bit and raising the count before returning keeps IsAllBusy and later
            // calls in step with this entry.
            used |= useFlag;
            m_EnteringCount ++;

            return CreateParam( changeState, rp );
        }

        return null;
    }

	// アニメーションを止めるかの管理
    public void RequestLockAnimation(bool isLock){
        // Nested requests stack: two locks need two unlocks before animations may play again.
        if(isLock){
            m_LockRequestCount ++;
        }else{
            m_LockRequestCount --;
        }
    }

	// ドア操作

    #region TentDoor

    public void OpenDoor(){
        m_CloseDoorObject.SetActive(false);
        _TentDoorEvent(true);
        // Each open raises the request count. Two opens followed by one close leave the door open.
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor(){
        m_OpenDoorRequestCount--;
        // The closed object returns only when the last opener has closed. An unbalanced close
        // takes the count below zero and keeps the door from closing until ResetDoor.
        if(m_OpenDoorRequestCount == 0){
            m_CloseDoorObject.SetActive(true);
            _TentDoorEvent(false);
        }
    }

    public void ResetDoor(){
        // Forces the door shut and clears the entering and door-request counts, but leaves the
        // used bits set.
        m_EnteringCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorRequestCount = 0;
        _TentDoorEvent(false);
    }
    void _TentDoorEvent(bool visible){
        for(int i=0;i<m_OpenDoorObject.Length;i++){
            m_OpenDoorObject[i].SetActive(visible);
        }
    }

    #endregion

    // 退室できる時間が経ったかどうか
    public bool CanExitRoom(){
        // Allows one exit per interval and records its time. With interval 1.0 and the last exit
        // at 10.0, a call at 10.5 returns false and a call at 11.2 returns true.
        if(Time.time - m_LastExitTime > m_ExitRoomInterval){
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    #region Anim

    public void PlayTapAnimation()
    {
        // With the default play mode, playing DecopartsTap2 stops DecopartsTap when both clips
        // exist on the same layer.
        if(!IsAnimating() && !IsLockingAnimation())
        {
            if(GetComponent<Animation>().GetClip("DecopartsTap")!=null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }
            if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }
    public virtual void PlayAnimation() {
        if(!IsAnimating() && !IsLockingAnimation()){
            // The int Range excludes its maximum, so with 4 clips r is 0 to 2 and the clip name is
            // DecoHouse0 to DecoHouse2.
            int r = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
            GetComponent<Animation>().Play("DecoHouse" + r.ToString());
        }
    }
    public virtual void ToggleLightUp() {

    }
    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }
    //途中で動作を止めたくない時のロック判定
    bool IsLockingAnimation(){
        // True while any lock request is outstanding, which blocks both tap and random animations.
        return m_LockRequestCount > 0;
    }
    #endregion
}
