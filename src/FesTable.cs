/*
 * Runs a festival table decoration with several seats, where a character may sit or, paired with a
 * neighbour, lie down. Each entry index has a route record whose type marks it as free, sitting or
 * sleeping, and a bit in used marks it reserved. When a character comes near a free entry,
 * IsUsable picks sit or sleep, fills a new route from the parallel point arrays and reserves it.
 * Finish later releases the bits and resets the route and, for a sleeper, its paired route. Routes
 * pair as (0,1), (2,3) and so on.
 */
using UnityEngine;

/// <summary>
/// フェスで利用する簡易テーブルのデコパーツ
/// </summary>
public class FesTable : DecopartsManager {
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 sleepPoint;
        public Vector3 middlePoint;
        public Vector3 middlePointTwo;
        public Vector3 exitPoint;

        public float actionTime;
        public float actionStartTiming;
        public int useFlag;
        public int index;

        /// <summary>
        /// NONE marks a route as free for IsUsable. SIT and SLEEP mark it as taken.
        /// </summary>
        public ActionType type;
        public Flipping flipping;
        public bool sleep;
    }

    public enum ActionType { NONE, //なんもしねー
        SIT,    //座るぜ
        SLEEP   //眠る
    }

    public enum Flipping{
        LEFT,
        RIGHT
    }

	[SerializeField] public Vector3  baseOffset;

    //エントリー時の到着地点
    [SerializeField] public Vector3[] entryPoints;
    //エントリー時の経由地点
    [SerializeField] public Vector3[] middlePoints;
    //エントリー時の経由地点Second
    [SerializeField] public Vector3[] middlePointsTwo;
    //座り込む到着地点
    [SerializeField] public Vector3[] sitPoints;

    //仰向けで寝る到着地点
    [SerializeField] public Vector3[] sleepPoints;

    //どっか後ろへ
    [SerializeField] public Vector3[] exitPoints;

    //実際に使うルート一覧
    [SerializeField] RoutineParam[] routes;
    //座る時間
    [SerializeField] float[] sitTimes;
    //座り始めるタイミングの割合
    [SerializeField] float[] sitStartTimings;
    //左右逆
    [SerializeField] Flipping[] sitFlipping;

    [SerializeField] CharacterState currentState = CharacterState.Decoparts_FesTable;

    //使用しているセットのインデックスを入れておくための入れ物
    [SerializeField] int used;
    //ここから共通
    //-------------------------
    //待機時間諸
    //-------------------------
    [SerializeField] public float waitTimeOnTop = 0.5f;             //< 何秒待機するか
    [SerializeField] public float minActionTime = 5;
    [SerializeField] public float maxActionTime = 10;
    [SerializeField] float	sleepPercent = 50;	//キャラが寝る確率
	
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn( entryPoints );
    }
    //全ての場所が埋まってるかどうか
    public override bool IsBusy() {
        return used != 0;
    }
    public override bool IsAllBusy() {
        // With 4 entry points the mask is 0b1111, and all four bits must be set.
        int mask = (1<<entryPoints.Length)-1;
        return (used&mask) == mask;
    }
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        return (used & (1<<entryPointIndex)) != 0; 
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
        // Routes must exist before IsUsable or _GetSittingCount index them.
        _CreateInstance();
    }

    //使用終了を知らせる処理
    public void Finish(int useFlag, int index) {
		//使われてないフラグの部分に置き換えてくださいという申請
        used &= ~useFlag;
        // Resets the finishing route and, if it was sleeping, clears the paired route too. Index 0
        // or any even index pairs with index + 1, odd with index - 1.
        routes[index].type = ActionType.NONE;
        if ( routes[index].sleep == true ) {
            if (index % 2 == 0 || index == 0) {
                routes[index + 1].sleep = false;
                routes[index + 1].type = ActionType.NONE;
            } else {
                routes[index - 1].sleep = false;
                routes[index - 1].type = ActionType.NONE;
            }
        }
        routes[index].sleep = false;
    }

    public void ResetRoutes() {
        // Discards all route state but leaves the used bits as they are.
        _CreateInstance();
    }

    //cs呼んで途中で失敗しないための処理
    private void _CreateInstance() {
        // One route per entry point, all free and not sleeping.
        routes = new RoutineParam[entryPoints.Length];
        for(int i=0; i< routes.Length; i++ ) {
            routes[i] = new RoutineParam();
            routes[i].index = i;
            routes[i].sleep = false;
            routes[i].type = ActionType.NONE;
        }
    }

    //寝るかどうか 
    private bool _CanSleep() {
        // sleepPercent 50 gives about a half chance. Sleeping is only possible while no route is
        // counted as taken.
        return UnityEngine.Random.Range(0, 100) < sleepPercent && _GetSittingCount () == 0;
    }

    //実際の動作（こちらで誘導開始している模様）
    protected override DecopartsManager.Param IsUsable(Character chara) {
        Vector3 charaLocalPosition = chara.transform.localPosition - transform.localPosition;

        //誰か来たらルートを定義してあげる
        for(int i=0; i<routes.Length; i++ ) {
            //未使用
            if ( routes[i] != null && routes[i].type == ActionType.NONE ) { 
                //入口の位置を計算
                Vector3 entryPoint = RevisionTurn(entryPoints[i]);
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

                RoutineParam rp = new RoutineParam();
                // useFlag is 1<<i, so useFlag % 2 == 0 holds for every i except 0. Sleeping also
                // needs no reserved bits.
                if ( _CanSleep() && used == 0 && useFlag % 2 == 0 ) {
                    rp.type = ActionType.SLEEP;
                    rp.sleep = true;
                    if ( i % 2 == 0 || i == 0 ) {
                        // The paired route is marked SLEEP so IsUsable skips it, even though its
                        // bit in used stays clear.
                        routes[i + 1].sleep = true;
                        routes[i + 1].type = ActionType.SLEEP;
                    } else {
                        routes[i - 1].sleep = true;
                        routes[i - 1].type = ActionType.SLEEP;
                    }
                } else {
                    rp.type = ActionType.SIT;
                    rp.sleep = false;
                }

                // The count is taken before this route is stored. With 4 routes and 3 already
                // counted, this claim fills the last one, so -1 is reserved and every bit of used
                // becomes set. Finish with the same -1 later clears them all.
                rp.useFlag           = _GetSittingCount() < routes.Length-1 ? useFlag : -1;
                rp.entryPoint        = entryPoint;
                rp.exitPoint         = RevisionTurn(exitPoints[i]);
                rp.middlePoint       = RevisionTurn(middlePoints[i]);
                rp.middlePointTwo    = RevisionTurn(middlePointsTwo[i]);
                rp.actionPoint       = RevisionTurn(sitPoints[i]);
                rp.sleepPoint        = RevisionTurn(sleepPoints[i]);
                rp.actionStartTiming = sitStartTimings[i];
                rp.actionTime        = sitTimes[i];
                rp.flipping          = sitFlipping[i];
                rp.index             = i;
                //予約
                used |= rp.useFlag;
                // Replaces the route record, so its type takes the chosen SIT or SLEEP.
                routes[i] = rp;

                return CreateParam(currentState, rp);
            }
        }

        // Null when no free, unreserved entry lies within ENTRY_DISTANCE_LIMIT_SQR.
        return null;
    }

    private int _GetSittingCount() {
        //今使われてる席の数を返す
        int count = 0;
        for(int i=0; i< routes.Length; i++ ) {
            // A route counts as taken if it is sleeping or its type is anything but NONE.
            if( ( routes[i] != null && routes[i].sleep ) || routes[i].type != ActionType.NONE ) {
                count += 1;
            } 
        }
        return count;
    }
}
