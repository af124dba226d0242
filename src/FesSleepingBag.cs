/*
 * Offers a sleeping-bag decoration that characters can walk to and use. Each entry point has its
 * own bit in used. In IsUsable, a nearby character reserves the first free entry in range and
 * receives a route built from that index across the parallel point and timing arrays. Finish
 * clears the bit when the action ends. When simultaneousUse is false, any reserved bit blocks
 * every entry. The remaining methods play sounds and switch between the closed, open and sleeping
 * bag objects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// フェスで利用する寝袋のデコパーツ　2017/09/13仕様変更があり、床にシートを敷いてる想定での処理となります。
/// </summary>
public class FesSleepingBag : DecopartsManager 
{
    /// <summary>
    /// Route and timing data handed to the character state through CreateParam. Its points are
    /// world positions from TransformPoint.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public Vector3 sleepPoint;
        public Vector3 jumpOffset;


        public float actionTime;
        public float actionStartTiming;
        public float minActionTime;
        public float maxActionTime;
        public float minPlayTime;
        public float maxPlayTime;
        public float poseProbability;
        public int useFlag;
    }
    //-------------------------
    //エントリー等ポイント配置
    //-------------------------
    [SerializeField]public Vector3 sleepStartOffset;
    //エントリー時の到着地点
    [SerializeField] Vector3[] entryPoints;
    //エントリー時の経由地点
    [SerializeField] Vector3[] middlePoints;

	//寝る時の到着地点
    [SerializeField] Vector3[] sleepPoints;
    //アクション時の到着地点
    [SerializeField] Vector3[] actionPoints;
    //スリープ時間
    [SerializeField] float[] sitTimes;
    //開始アニメーションタイミング（スリープ時間に対し、遅延の到着時間となります）
    [SerializeField] float[] sitStartTimings;
    //共有か否か
    [SerializeField] bool simultaneousUse;
	
    [SerializeField] Vector3 jumpOffset;
    [SerializeField] float diffY;

	// 音とか
    [SerializeField] protected List<SoundManager.SE> tapSE;
    [SerializeField] protected List<SoundManager.SE> actionSE;
    [SerializeField] Renderer objectRenderer;
    
    /// <summary>
    /// Bit i is set while entry point i is reserved.
    /// </summary>
    int used;
    [SerializeField] GameObject m_OpenFesSleepingBag;
    [SerializeField] GameObject m_CloseFesSleepingBag;
    [SerializeField] GameObject m_SleepingFesSleepingBag;
    [SerializeField] CharacterState changeState = CharacterState.Decoparts_FesSleepingBag;
    //-------------------------
    //待機時間諸
    //-------------------------
    [SerializeField] public float waitTimeOnTop = 0.5f;             //< 何秒待機するか
    [SerializeField] public float minActionTime = 5;
    [SerializeField] public float maxActionTime = 10;
    [SerializeField] private float minPlayTime = 3.0f;
    [SerializeField] private float maxPlayTime = 10;
    [SerializeField] private float poseProbability = 0.1f;
    public override Vector3[] GetEntryPoints() 
    {
        return RevisionTurn( entryPoints );
    }
    public override bool IsBusy()
    {
        return used != 0;
    }
    public override bool IsAllBusy()
    {
        // Without sharing, one user fills the bag. With sharing, every entry bit must be set, for
        // example 0b111 for 3 entry points.
        return !simultaneousUse && used != 0 || simultaneousUse && used == (1<<entryPoints.Length)-1;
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

    protected override void Awake() {
        base.Awake();

        used = 0;
    }

    //タップされた時の処理
    public override void TapAction(){
        if( 0 < tapSE.Count ){
            // Random.Range with int bounds excludes the upper bound, so every list element can be
            // picked.
            int index = UnityEngine.Random.Range(0, tapSE.Count);
            EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index]);
        }
    }

    public void PlaySE()
    {
        if(0 < actionSE.Count){
            int index = UnityEngine.Random.Range(0, actionSE.Count);

            // Sound plays only while the bag's renderer is visible to a camera.
            if (objectRenderer.isVisible)
            	EL_Singleton<SoundManager>.GetInstance().Play(actionSE[index]);
        }
    }

    // 実行が終了した
    public void Finish(int useFlag){
        // Takes the same bit mask stored in RoutineParam.useFlag and clears only those bits.
        used &= ~useFlag;
    }

    //実際の動作（こちらで誘導開始している模様）
    protected override DecopartsManager.Param IsUsable(Character chara) {

        //複数人で利用作成
        if( simultaneousUse == false && used != 0 )
            return null;
        
        //主人公が対象範囲に入っているかどうか
        Vector3	charaLocalPosition = chara.transform.localPosition - transform.localPosition;

        // Every array read below is indexed by i, so middlePoints, actionPoints, sleepPoints,
        // sitTimes and sitStartTimings must be at least as long as entryPoints.
        for(int i=0; i<entryPoints.Length; i++) {
            // The proximity test uses the turn-corrected local point. The route points below go
            // through TransformPoint instead.
            Vector3	entryPoint = RevisionTurn(entryPoints[i]);
            int		useFlag = 1<<i;

            if((used&useFlag) != 0)
                continue;

            //主人公に近いかどうか
            if((entryPoint-charaLocalPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            // The bit is reserved before the param is returned, so a second character in the same
            // frame moves on to the next entry.
            used |= useFlag;
            
            //詳細情報を保持
            RoutineParam rp     = new RoutineParam();
            rp.entryPoint       = TransformPoint(entryPoints[i]);
            rp.middlePoint      = TransformPoint(middlePoints[i]);
            rp.actionPoint      = TransformPoint(actionPoints[i]);
            rp.sleepPoint       = TransformPoint(sleepPoints[i]);
            rp.actionTime       = sitTimes[i];
            rp.actionStartTiming = sitStartTimings[i];
            rp.useFlag          = useFlag;
            rp.minActionTime    = minActionTime;
            rp.maxActionTime    = maxActionTime;
            rp.minPlayTime      = minPlayTime;
            rp.maxPlayTime      = maxPlayTime;
            rp.poseProbability  = poseProbability;
            rp.jumpOffset       = jumpOffset;
            return CreateParam(changeState, rp);
        }

        // Null means no free entry point lies within ENTRY_DISTANCE_LIMIT_SQR of the character.
        return null;
    }

	// 寝袋を閉じる
    public void ResetFesSleepingBag(){
        // Shows only the closed bag, whatever state it was in.
        m_SleepingFesSleepingBag.SetActive(false);
        m_OpenFesSleepingBag.SetActive(false);
        m_CloseFesSleepingBag.SetActive(true);
	}

    public void FesSleepingBagToggle(bool visible){
        m_OpenFesSleepingBag.SetActive(visible);
        m_CloseFesSleepingBag.SetActive(!visible);
	}

    /// <summary>
    /// Switches between the sleeping and open objects without touching the closed one.
    /// </summary>
    public void FesSleeping(bool visible) {
        m_SleepingFesSleepingBag.SetActive(visible);
        m_OpenFesSleepingBag.SetActive(!visible);
    }
}
