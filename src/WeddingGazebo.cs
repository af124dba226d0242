/*
 * Lets characters either sit on or dive into a gazebo, choosing at random for an entry point when
 * it has both a sit and a dive point. Taken entry points are tracked in the used bitmask. With
 * simultaneousUse off, one occupant makes the whole gazebo busy; with it on, each entry point is
 * claimed separately. IsUsable claims the first free nearby entry point and packs its per-index
 * timings into a RoutineParam, and Finish releases it. CountUpSitCount and Finish also move
 * sitCount, and while sitCount stays at or above the entry point count a coroutine replays the
 * first heart animation once per clip length.
 */
using UnityEngine;
using System.Collections;
using CharacterSystem;

public class WeddingGazebo : DecopartsManager
{
    /// <summary>
    /// The timing, height and offset arrays are read at the entry point index without a length
    /// check, so the arrays used by the chosen branch need an element for every index that can be
    /// claimed.
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;    // 空間上の入りグリッド

    [SerializeField]
    public Vector3[] sitPoints;      // 空間上の使用グリッド

    [SerializeField]
    public Vector3[] divePoints;      // 空間上の使用グリッド

    [SerializeField]
    private bool simultaneousUse;  // 同時使用可能

    [SerializeField]
    private Vector3[] diveLandingOffset; //飛び込むときの着地点調整

    // 投げキッスの再生までの秒数
    [SerializeField]
    private float[] sitTimes;

    [SerializeField]
    private float[] sitStartTimings;

    /// <summary>
    /// The chance of diving when an entry point has both a sit and a dive point. IsUsable dives
    /// when Random.value is below it, so 0.3 dives about three times in ten.
    /// </summary>
    [SerializeField]
    private float diveParsent;    // 飛び込むか座るかの確率

    // パラメータ変更があってはならないので、このガゼボ専用のステートを発行する
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_WeddingGazebo;

    [SerializeField]
    private float minSitTime = 5;

    [SerializeField]
    private float maxSitTime = 10;

    [SerializeField]
    private float[] diveTimes;    // どの時間で投げキッスをするか

    [SerializeField]
    private float[] diveStartTimings; //飛び込むタイミング

    [SerializeField]
    private float[] diveJumpHeight;

    [SerializeField]
    private float[] diveAnimeSwitchTimings;

    [SerializeField]
    private float[] diveSitupTimes;

    // 各グリッドの使用状況、ビット列
    private int used;

    // 砂埃のみ表示されて、滲み出てこないので、新規パーティクルで処理します
    [SerializeField]
    private ParticleSystem dustParticle;

    [SerializeField]
    private Animation[] heartAnimes;

    //座った回数を追加 座った回数*2=離れる回数
    private int sitCount;

    // コルーチン関数を一度起動したら起動しないように差分確認していた
    private bool isCoroutine;

    public void EmmitDustParticle()
    {
        if (dustParticle != null)
        {
            dustParticle.Play();
        }
    }

    /// <summary>
	/// このガゼボの場合は出口のガゼボ側グリッドを返す
	/// </summary>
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
		// Without simultaneous use, any occupant fills the gazebo. With it, the gazebo is full
		// only when every entry bit is set; for example, three entry points need used == 7.
		return ( !simultaneousUse && used != 0 ) ||
               ( simultaneousUse && used == ( (1 << entryPoints.Length ) - 1 ) );
    }

    public override bool IsPlayingAnimation()
    {
        // Without simultaneous use, an animation counts as playing as soon as one character is
        // inside.
        return !simultaneousUse ? this.IsBusy() : this.IsAllBusy();
    }

    public override bool IsBusyByEntryPoint( int entryPointIndex )
    {
        // Only in simultaneous mode is each index checked on its own bit; otherwise every index
        // reports busy when any bit is set.
        if ( simultaneousUse ) {
            return ( ( 1 << entryPointIndex ) & used ) != 0;
        }
        return used != 0;
    }
    
    protected override void Awake()
    {
        base.Awake();

        used = 0;
    }

    public void Finish(int useFlag)
    {
        // Besides releasing the bit, decrementing sitCount ends the _PopHeart loop once the count
        // drops below the entry point count.
        this.used &= ~useFlag;
        sitCount--;
    }

	/// <summary>
	/// アニメーションが可能であればアニメーションのパラメータを渡す
	/// キャラクタ側でステートを遷移できなかったら再使用できるように戻す
	/// </summary>
    protected override Param IsUsable( Character chara )
    {
        // 使用不可 -----------------------------------------

        if ( !simultaneousUse && used != 0 ) {
            return null;
        }

        // 使用可能------------------------------------------

        Vector3 deltaPos = chara.transform.localPosition - this.transform.localPosition;

        // 近いグリッド（ノード）を検査する
        for ( int i = 0; i < entryPoints.Length; i++ ) {

            // 回転を加味した各グリッドの座標
            var entryPos = RevisionTurn( entryPoints[i] );

            // 使用済みのグリッドである
            int useFlag = 1 << i;
            if ( ( useFlag & used ) != 0 ) {
                continue;
            }

            // 近距離でなければ処理の対象外とする
            if ( ( entryPos - deltaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
                continue;
            }

            // 自分が座った
            used |= useFlag;
            
            // The entry bit was already claimed above, before sit or dive is chosen, so later
            // IsUsable calls skip this entry point until Finish clears it.
            var param = new RoutineParam();
            // 立っている場合は、歩き入り -> 座り or 飛び込み
            
            bool isSitBool = true;
            
            // A zero vector, or an index past the end of the array, means that action is not set
            // up for this entry point.
            bool isSit = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
            bool isDive = i < divePoints.Length && divePoints[i] != Vector3.zero;
            if(isSit && isDive)
            {
                // For example, with diveParsent at 0.3, a roll of 0.2 dives and a roll of 0.8
                // sits. With only one action set up, that action's flag is used without a roll.
                isSitBool = ( UnityEngine.Random.value < diveParsent) ? false : true; 
            }
            else
            {
                isSitBool = isSit;
            }
            
            if( isSitBool )
            {
                param.actionStartTiming = sitStartTimings[i];
                param.actionTime = sitTimes[i];
                // For a sit, situpTime reuses the sit time. A dive takes its own diveSitupTimes
                // entry and also fills the second timing, the jump height and the landing offset.
                param.situpTime = sitTimes[i];
                param.actionPoint = RevisionTurn( sitPoints[i] );
                param.entryPoint = entryPos;
                param.actionType  = ActionType.Sit;
            }
            else
            {
                param.actionStartTiming = diveStartTimings[i];
                param.actionTime = diveTimes[i];
                param.actionPoint = RevisionTurn( divePoints[i] );
                param.situpTime = diveSitupTimes[i];
                param.action2StartTiming = diveAnimeSwitchTimings[i];
                param.diveJumpHeight = diveJumpHeight[i];
                param.diveLandingOffset = this.diveLandingOffset[i];
                param.entryPoint = entryPos;
                param.actionType  = ActionType.Dive;
            }

            param.useFlag = useFlag;
            param.minSitTime = this.minSitTime;
            param.maxSitTime = this.maxSitTime;

            // changeState is serialized, so a scene can point this gazebo at another character
            // state.
            return CreateParam( this.changeState, param );
        }

        return null;
    }

    public void RequestHeartAnimation( int index )
    {
        if ( heartAnimes[ index ].isPlaying ) {
            heartAnimes[ index ].Stop();
        }
        heartAnimes[ index ].Play();
    }

    //座ったことをカウント
    public void CountUpSitCount()
    {
        // Each call that leaves sitCount at or above entryPoints.Length starts another _PopHeart
        // coroutine. With two entry points, the second sit starts one.
        sitCount++;

        if(sitCount >= entryPoints.Length)
        {
            StartCoroutine(_PopHeart());
        }
    }

    private IEnumerator _PopHeart()
    {
        float diffTime = 0;

        // Time.deltaTime is added up each frame, and the first heart replays each time a full clip
        // length has passed. The loop and the coroutine end once Finish brings sitCount below the
        // entry point count.
        float waitTime = heartAnimes[0].clip.length;

        while (sitCount >= entryPoints.Length)
        {
            diffTime += Time.deltaTime;
            if (diffTime >= waitTime )
            {
                diffTime = 0;
                RequestHeartAnimation(0);
            }
            yield return null;
        }
    }

    /// <summary>
	/// ガゼボなので先約と同じ型の方が好ましい
	/// </summary>
	public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public float actionTime;
        public float situpTime;
        public float actionStartTiming;
        public float action2StartTiming;
        public float diveJumpHeight;
        public Vector3 diveLandingOffset;
        public int useFlag;
        public float minSitTime;
        public float maxSitTime;
    }

    public enum ActionType
    {
        Sit = 0,
        Dive = 1,
    }
}
