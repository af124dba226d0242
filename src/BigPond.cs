/*
 * Assigns a decoration's entry slots to nearby characters and tracks taken slots in the bitmask
 * used. When simultaneousUse is false, any taken slot blocks the whole decoration. IsUsable builds
 * a RoutineParam of entry, jump, exit, sit and landing points, with slot 0 marked not sitting and
 * every other slot marked sitting. Finish frees the slot again. The other public methods play or
 * stop the boat animations, spawn ripple objects with a sound, and report whether this object's
 * Animation is playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigPond : DecopartsManager
{
    [SerializeField]
    private bool simultaneousUse = false;   // 複数同時使用の許可

    // 接続情報
    [SerializeField] private Vector3[] entryPoint;       // 入口
    [SerializeField] private Vector3[] jumpStartPoint;   // ジャンプ開始地点
    [SerializeField] private Vector3[] jumpPoint;        // ジャンプ中継地点
    [SerializeField] private Vector3[] jumpFinishPoint;  // ジャンプ終了地点
    [SerializeField] private Vector3[] exitPoint;        // 出口
    [SerializeField] private Vector3  landingPoint; // ジャンプ着地地点

    [SerializeField] private Vector3 sitPoint;
    [SerializeField] private Animation boat;
    [SerializeField] private GameObject ripple;
    [SerializeField] private Vector3[] ripplePosition;  // 波紋を発生させる場所(エディタで編集する)

    /// <summary>
    /// Bit i is set while entry slot i is in use; Finish clears bits by mask.
    /// </summary>
    private int used;

    [SerializeField]
    private float minSitTime = 5.0f;  // 最小停止時間
    [SerializeField]
    private float maxSitTime = 10.0f; // 最大停止時間
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BigPond;

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpStartPoint;
        /// <summary>
        /// Always three entries; IsUsable fills them from jumpPoint in order.
        /// </summary>
        public Vector3[] jumpPoint = new Vector3[3];
        public Vector3 jumpFinishPoint;
        public Vector3 exitPoint;
        public Vector3 sitPoint;
        public Vector3 landingPoint;
        public float minSitTime;
        public float maxSitTime;
        public int sitPro;
        public int useFlag;
        public bool isSit;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoint);
    }

    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // Without simultaneous use, one taken slot is enough; with it, used must equal the full
        // mask, for example (1 << 2) - 1 = 3 for two entry points.
        return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoint.Length) - 1);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            return (used & (1 << entryPointIndex)) != 0;
        }

        return (used != 0);
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    List<bool> entry = new List<bool>();

    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

     protected override Param IsUsable(Character chara)
     {
         // Without simultaneous use, no second character is accepted while any slot is taken.
         if (!simultaneousUse && used != 0)
         {
             return null;
         }

         Vector3 pos = chara.transform.localPosition - transform.localPosition;

         for (int i = 0; i < entryPoint.Length; ++i)
         {
             // 入口
             Vector3 entryPoint = GetEntryPoints ()[i];
             // ジャンプ
             Vector3 jumpStartPoint = RevisionTurn(this.jumpStartPoint[i]);
             Vector3 jumpFinishPoint = RevisionTurn(this.jumpFinishPoint[i]);
             // 出口
             Vector3 exitPoint = RevisionTurn(this.exitPoint[i]);

             int useBit = 1 << i;

             // 使用中かどうか
             if ((used & useBit) != 0)
             {
                 continue;
             }

          // 引数で指定したキャラクタへの距離で比較します。
             Vector3 sub = entryPoint - pos;
             if (sub.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
             {
                 continue;
             }

             used |= useBit;

             RoutineParam param = new RoutineParam();
             param.entryPoint = entryPoint;
             param.jumpStartPoint = jumpStartPoint;
             // The same shared jump points are copied for every slot, while the start, finish and
             // exit points are per slot.
             for (int j = 0; j < jumpPoint.Length; ++j)
             {
                 param.jumpPoint[j] = RevisionTurn(jumpPoint[j]);
             }
             param.jumpFinishPoint = jumpFinishPoint;
             param.exitPoint = exitPoint;
             param.sitPoint = RevisionTurn(sitPoint);
             param.landingPoint = RevisionTurn(landingPoint);
             param.minSitTime = minSitTime;
             param.maxSitTime = maxSitTime;
             // Entry slot 0 gets isSit false, and any other slot gets true.
             if(i == 0)
             {
                 param.isSit = false;
             }
             else
             {
                 param.isSit = true;
             }
             param.useFlag = useBit;
             return CreateParam(this.changeState, param);
         }
         return null;
     }

    // アニメーション再生中かどうか
    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

    // ボートだけ、アニメーション再生
    public void LandingAnimation()
    {
        boat.Play("Boat_Landing");
    }
    public void StayAnimation()
    {
        boat.Play("Boat_Staying");
    }
    // ボートアニメーション停止
    public void BoatAnimationStop()
    {
        boat.Stop();
        // After stopping, the boat is put back at a fixed local position.
        boat.transform.localPosition = new Vector3(0, 0, -0.01f);
    }

    // 波紋を再生する
    public void PlayRipple()
    {
        if (ripple == null)
        {
            return;
        }

        // Spawns one ripple per configured position as a child of this object; the sound plays
        // once per call, even when the list is empty.
        for (int i = 0; i < ripplePosition.Length; i++)
        {
            GameObject rippleObject = Instantiate(ripple);
            rippleObject.transform.parent = transform;
            rippleObject.transform.localPosition = RevisionTurn(ripplePosition[i]);
        }
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
    }
}
