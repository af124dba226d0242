/*
 * Lets characters use seat points of a decoration part, tracking claimed entry points as bits in
 * used. With simultaneousUse off, one user makes the whole part busy; with it on, each entry point
 * is claimed on its own. IsUsable claims the first free entry point within
 * ENTRY_DISTANCE_LIMIT_SQR and returns its points, timings and bit in a RoutineParam. Calling
 * Finish with that useFlag frees it.
 */
using UnityEngine;

public class Hearth : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 middlePoint;     // 装飾物に座るまで経由するポイント
        public float   actionTime;
        public float   situpTime;
        public float   actionStartTiming;
        public float   action2StartTiming;
        public int     useFlag;
        public float   minSitTime;
        public float   maxSitTime;
    }

    [SerializeField] private bool simultaneousUse;
    [SerializeField] public Vector3[] entryPoints;
    [SerializeField] public Vector3[] middlePoints; 
    [SerializeField] public Vector3[] sitPoints;

    [SerializeField] float[] sitTimes;
    [SerializeField] float[] sitStartTimings;

    private int used;       // 8箇所使えるとして8ビットを使う    

    [SerializeField] private float minSitTime = 5.0f;
    [SerializeField] private float maxSitTime = 10.0f;
    // 汎用性をあげるために、ステートを変えられるように変更
    [SerializeField] private CharacterState	changeState = CharacterState.Decoparts_Hearth;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }
    
    public override bool IsBusy()
    {
        // 一箇所でも使っていれば使用中
        return (used != 0);
    }
    
    /// <summary>
    /// In simultaneous mode every entry bit must be set, so 3 entry points need used == 7;
    /// otherwise any use at all counts as all busy.
    /// </summary>
    public override bool IsAllBusy()
    {
        // 全箇所使用中
        return ((simultaneousUse == false && used != 0) ||
                (simultaneousUse == true && used == ((1 << entryPoints.Length) - 1)));
    }

    public override bool IsPlayingAnimation()
    {
        // 使用中なら再生中
        return (simultaneousUse == false ? IsBusy() : IsAllBusy());
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse) {
            return (((1 << entryPointIndex) & used) != 0);
        }
        return (used != 0);
    }

    protected override void Awake()
    {
        base.Awake();

        used = 0;
    }
    
    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }
    
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // In single-use mode a part already in use refuses everyone before any distance check.
        if (simultaneousUse == false && used != 0) {
            return null;
        }
        
        Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
        
        for (int i = 0; i < (entryPoints.Length); ++i) {
            // The entry point is turned here and compared with the unturned character offset.
            // sitPoints, middlePoints, sitTimes and sitStartTimings are read at the same index, so
            // each needs at least as many entries as entryPoints.
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int bit = 1 << i;

            if ((bit & used) != 0) { 
                continue;
            }
            
            if( (entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
            
            used |= bit;
            
            RoutineParam routineParam = new RoutineParam();
            routineParam.actionStartTiming = sitStartTimings[i];
            routineParam.actionTime = sitTimes[i];
            routineParam.situpTime = sitTimes[i];
            routineParam.actionPoint = RevisionTurn(sitPoints[i]);
            routineParam.entryPoint = entryPoint;
            routineParam.middlePoint = RevisionTurn(middlePoints[i]);
            // This bit is what Finish must receive to free the entry point.
            routineParam.useFlag = bit;
            routineParam.minSitTime = minSitTime;
            routineParam.maxSitTime = maxSitTime;

			return CreateParam(changeState, routineParam);
        }
        
        return null;
    }
    

    
}
