/*
 * Manages an object where characters either sit holding a firework or dive onto it. Entries are
 * claimed through bits of `used`. With simultaneousUse off, any claim blocks the whole object;
 * with it on, each entry is claimed separately. IsUsable takes the first free nearby entry and
 * chooses sitting or diving from the points set for it and diveParsent. It fills a RoutineParam
 * with that entry's timings and passes it under changeState, and Finish clears the returned flag.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;



public class EndaiSparkler : DecopartsManager {

    // 同時利用できるかどうか
    [SerializeField]
    private bool simultaneousUse = false;

    // 入口位置
    [SerializeField]
    public Vector3[] entryPoints;

    // 座る位置
    [SerializeField]
    public Vector3[] sitPoints;

    // 飛び込む位置
    [SerializeField]
    public Vector3[] divePoints;

    // 寝る位置
    [SerializeField]
    public Vector3[] sleepPoints;

    [SerializeField]
    public GameObject[] fireworks;

    [SerializeField]
    public exSpriteAnimation[] fireworksAnimations;

    //座る長さ設定
    [SerializeField]
    private float[] sitTimes;

    [SerializeField]
    private float[] sitStartTimings;

    // 飛び込み確率
    [SerializeField]
    private float diveParsent;

    [SerializeField]
    private float[] diveTimes;

    [SerializeField]
    private float[] diveStartTimings;

    [SerializeField]
    private float[] diveJumpHeight;

    [SerializeField]
    private float[] diveAnimeSwitchTimings;

    [SerializeField]
    private float[] diveSitupTimes;

    [SerializeField]
    private Vector3[] diveLandingOffset;

    //座る長さ設定
    [SerializeField]
    private float minSitTime = 5f;

    [SerializeField]
    private float maxSitTime = 10f;

    /// <summary>
    /// キャラクタが変更する状態
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_EndaiSparkler;

    private int used;

    [SerializeField]
    private ParticleSystem dustParticle;
    /// <summary>
    /// Plays the dust effect only when one is assigned.
    /// </summary>
    public void EmmitDustParticle() {
        if (dustParticle != null) {
            dustParticle.Play();
        }
    }

    public class RoutineParam {
        //使用する入口位置
        public Vector3 entryPoint;

        //座る位置
        public Vector3 actionPoint;

        //寝る位置
        public Vector3 sleepPoint;

        public ActionType actionType;

        //花火を持って見る長さ
        public float actionTime;

        public float situpTime;

        //待ち時間
        public float actionStartTiming;

        public float action2StartTiming;

        public float diveJumpHeight;

        public Vector3 diveLandingOffset;

        //使用フラグ
        public int useFlag;

        public GameObject firework;

        public exSpriteAnimation anim;

        public float minSitTime;
        public float maxSitTime;
    }

    //---- 入口情報を得る
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    //判定
    //---- 空きチェック -----
    // 誰か一人が使用していると true
    // 誰も使用していないと false
    public override bool IsBusy() {
        return used != 0;
    }

    // 全員埋まっていたら true
    // 一人でも空いていたら false が返る
    public override bool IsAllBusy() {
        // Without simultaneous use, one user fills the object. With it, the object is full only
        // when all entry bits are set, e.g. used == 7 for three entries.
        return (!simultaneousUse && used != 0) ||
                ( simultaneousUse && used == ((1 << entryPoints.Length) - 1));
    }

    //---- アニメ関連
    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    /// <summary>
    /// Without simultaneous use every entry reports busy once any entry is used.
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        if (simultaneousUse)
            return (((1 << entryPointIndex) & used) != 0);
        else
            return used != 0;
    }

    public enum ActionType {
        Sit,
        Dive,
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
    }

    //---- 終了
    public void Finish(int useFlag) {
        used &= ~(useFlag);
    }

    //---- 使用できそう？ 
    //---- できそうなら使用情報負債をつくろう
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // Rejects at once when exclusive use is already taken, before any distance checks.
        if (!simultaneousUse && used != 0) {
            return null;
        }
        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int useFlag = 1 << i;

            //同時利用ができるかどうか
            // 厳密にはコンポーネントのフラグを見たほうがいい（キャラの高さで判定）
            if ((useFlag & used) != 0) {
                continue;
            }

            //距離が離れていないか
            if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            // 使用するので利用者を入れておきます。
            used |= useFlag;

            RoutineParam exparam = new RoutineParam();

            bool dive = true;
            // A missing element or Vector3.zero in sitPoints or divePoints marks that action as
            // unavailable for the entry.
            bool canSit = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
            bool canDive = i < divePoints.Length && divePoints[i] != Vector3.zero;

            // 飛ぶか・座るか決定
            if (canSit && canDive) {
                // When both are possible, `dive` true means sitting. With diveParsent 0.3, values
                // from 0.3 to 1 sit, about 70%, and values below dive. With only one option the
                // character sits when canSit, otherwise dives.
                dive = (UnityEngine.Random.value >= diveParsent);
            } else {
                dive = canSit;
            }

            // 座って花火を持つ
            if (dive) {
                exparam.actionStartTiming = sitStartTimings[i];
                exparam.actionTime = sitTimes[i];
                // Sitting reuses sitTimes[i] for both the action time and the sit-up time.
                exparam.situpTime = sitTimes[i];
                exparam.actionPoint = RevisionTurn(sitPoints[i]);
                exparam.entryPoint = entryPoint;
                exparam.actionType = ActionType.Sit;

                // sleepPoints is optional; when non-empty it is indexed by entry, otherwise
                // sleepPoint stays at its default.
                if (sleepPoints.Length > 0) {
                    exparam.sleepPoint = RevisionTurn(sleepPoints[i]);
                }
                exparam.firework = fireworks[i];
                exparam.anim = fireworksAnimations[i];
            }
            // 飛び上がる
            else {
                // Every dive array is indexed by entry, so each needs an element for any entry
                // that can dive.
                exparam.actionStartTiming = diveStartTimings[i];
                exparam.actionTime = diveTimes[i];
                exparam.actionPoint = RevisionTurn(divePoints[i]);
                exparam.situpTime = diveSitupTimes[i];
                exparam.action2StartTiming = diveAnimeSwitchTimings[i];
                exparam.diveJumpHeight = diveJumpHeight[i];
                exparam.diveLandingOffset = diveLandingOffset[i];
                exparam.entryPoint = entryPoint;
                exparam.actionType = ActionType.Dive;
            }

            exparam.useFlag = useFlag;
            exparam.minSitTime = this.minSitTime;
            exparam.maxSitTime = this.maxSitTime;

            return CreateParam(changeState, exparam);
        }
        //使用できる感じではない
        return null;
    }
}
