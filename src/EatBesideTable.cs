/*
 * Lets characters take one of several slots around a table and gives each one a role. Slot
 * occupancy is kept as bits of `sits`. IsUsable scans the entries in order and skips slots that
 * are occupied or too far away. It marks the first fitting slot busy and returns a RoutineParam
 * under the Decoparts_EatBesideTable state. Slots 0 and 1 eat directly, slots 2 and 3 wait and
 * then eat at the slot they map to, and slots 4 and 5 stay as angry onlookers. ChangeUseMask and
 * Finish later move or clear those bits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EatBesideTable : DecopartsManager {
    public Vector3[] EntryPoints;
    public Vector3[] EatPoints;
    /// <summary>
    /// Indexed by slot number minus EatPoints.Length, so with two eat points slot 2 reads
    /// EnvyPoints[0] and slot 5 reads EnvyPoints[3].
    /// </summary>
    public Vector3[] EnvyPoints;

    // insepctor 設定値
    [SerializeField]
    public Food[] m_Foods;
    [SerializeField]
    private float m_MinEatInterval;
    [SerializeField]
    private float m_MaxEatInterval;

    [Serializable]
    public class Food {
        public Animation animation;
        public string AppearAnimName;
        public string VanishAnimName;
        public string[] EatAnimNames;
        public GameObject shadow;

    }

    //----- private ----
    private static readonly List<int> EAT_MODE_INDEX = new List<int>() { 0, 1 };
    private static readonly List<int> WAIT_AND_EAT_MODE_INDEX = new List<int>() { 2, 3 };
    private static readonly List<int> ANGRY_MODE_INDEX = new List<int>() { 4, 5 };
    /// <summary>
    /// Maps waiting slots 2 and 3, and angry slots 4 and 5, to eat slots 0 and 1 respectively. Eat
    /// slots themselves are not keys, so looking them up here would throw.
    /// </summary>
    private static readonly Dictionary<int, int> TO_EAT_MODE_INDEX = new Dictionary<int, int>() { { WAIT_AND_EAT_MODE_INDEX[0], EAT_MODE_INDEX[0] }, { WAIT_AND_EAT_MODE_INDEX[1], EAT_MODE_INDEX[1] }, { ANGRY_MODE_INDEX[0], EAT_MODE_INDEX[0] }, { ANGRY_MODE_INDEX[1], EAT_MODE_INDEX[1] } };

    // 使用中の入口（ビットフィールド）
    private int sits;

    //----- protected ----
    //---- 入口情報を得る
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(EntryPoints);
    }

    //---- 空きチェック -----
    // 誰か一人が使用していると true
    // 誰も使用していないと false
    public override bool IsBusy() {
        return 0 != sits;
    }

    // 全員埋まっていたら true
    // 一人でも空いていたら false が返る
    public override bool IsAllBusy() {
        // With three entry points allBit is (1 << 3) - 1 = 7, binary 111, so bits beyond the entry
        // count do not affect the result.
        int allBit = (1 << EntryPoints.Length) - 1;
        return (sits & allBit) == allBit;
    }

    // インデックスで指定した入口が使用されていたら true
    // 空いていたら false
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return ((sits & (1 << entryPointIndex)) != 0);
    }


    //---- アニメ関連
    public override bool IsPlayingAnimation() {
        // Reports an animation as playing exactly while every entry slot is occupied.
        return IsAllBusy();
    }

    protected override void Awake() {
        base.Awake();
        sits = 0;
    }

    public bool IsMeat0Eaten() {
        // True while slot 0, the first eat slot, is held.
        return IsBusyByEntryPoint(EAT_MODE_INDEX[0]);
    }

    public bool IsMeat1Eaten() {
        return IsBusyByEntryPoint(EAT_MODE_INDEX[1]);
    }


    //---- public ----
    public void ChangeUseMask(int nowUseMask, int nextUseMask) {
        // Clears the old bits before setting the new ones. A waiter moving from slot 2 (mask 4) to
        // slot 0 (mask 1) turns sits 4 into 1 while other slots keep their bits.
        sits &= ~nowUseMask;
        sits |= nextUseMask;
    }

    //---- 終了
    public void Finish(int useMask) {
        sits &= ~(useMask);
    }

    //---- 使用できそう？ 
    //---- できそうなら使用情報負債をつくろう
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // The character and the table are compared as offsets in their shared parent's local
        // space.
        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < EntryPoints.Length; i++) {
            Vector3 entryPoint = RevisionTurn(EntryPoints[i]);
            int useMask = 1 << i;

            //誰か座っているか？
            if ((sits & useMask) != 0) {
                continue;
            }

            //距離が離れていないか
            if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            Debug.Log("@@@ " + i);

            RoutineParam exparam = new RoutineParam();
            exparam.entryPoint = entryPoint;
            exparam.useMask = useMask;
            exparam.index = i;
            exparam.objManager = this.objManager;
            exparam.minEatInterval = m_MinEatInterval;
            exparam.maxEatInterval = m_MaxEatInterval;

            int nextIndex, nextUseMask;

            // The role follows from the slot index alone. Any index outside the eat and wait lists
            // reaches the angry branch, whose dictionary lookup only accepts 4 or 5.
            if (EAT_MODE_INDEX.Contains(i)) {
                exparam.isEatMode = true;
                exparam.food = m_Foods[i];
                exparam.eatPoint = RevisionTurn(EatPoints[i]);
            } else if (WAIT_AND_EAT_MODE_INDEX.Contains(i)) {
                nextIndex = TO_EAT_MODE_INDEX[i];
                exparam.nextIndex = nextIndex;
                // Only wait-and-eat mode records the mask of the eat slot it will move to; angry
                // mode gets nextIndex but leaves nextUseMask at 0.
                exparam.nextUseMask = 1 << nextIndex;
                exparam.isWaitAndEatMode = true;
                exparam.food = m_Foods[nextIndex];
                exparam.eatPoint = RevisionTurn(EatPoints[nextIndex]);
                exparam.stayPoint = RevisionTurn(EnvyPoints[i - EatPoints.Length]);
            } else {
                nextIndex = TO_EAT_MODE_INDEX[i];
                exparam.nextIndex = nextIndex;
                exparam.isAngryMode = true;
                exparam.stayPoint = RevisionTurn(EnvyPoints[i - EatPoints.Length]);
            }

            // The slot is claimed before returning, so a later IsUsable call skips it until Finish
            // or ChangeUseMask clears the bit.
            sits |= exparam.useMask;
            return CreateParam(CharacterState.Decoparts_EatBesideTable, exparam);
        }
        //使用できる感じではない
        return null;
    }

    public class RoutineParam {
        public int useMask = 0;
        public int nextUseMask = 0;
        public int index = 0;
        public int nextIndex = 0;
        public Vector3 entryPoint = Vector3.zero;
        public Vector3 eatPoint = Vector3.zero;
        public Vector3 stayPoint = Vector3.zero;
        public Food food;
        public ObjectManager objManager;
        public float minEatInterval = 0;
        public float maxEatInterval = 0;
        public bool isEatMode = false;
        public bool isWaitAndEatMode = false;
        public bool isAngryMode = false;
    }
}
