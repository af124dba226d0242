/*
 * Manages a seat with several sleeping spots, each reached through its own group of entry points
 * with matching middle points. Awake sizes `sleeps` by sleep point and flattens every group's
 * entries into allEntries in group order. Group i is treated as sleep point i throughout. IsUsable
 * claims the first free spot that has an entry in range, and Finish releases it by spot index.
 */
using System;
using UnityEngine;

public class ExtendedPicnicseat : DecopartsManager {
    [Serializable]
    public class EntryPoints {
        public UnityEngine.Vector3[] entryPoints;
        public UnityEngine.Vector3[] middlePoints;
    }

    // 寝る位置
    [SerializeField]
    private UnityEngine.Vector3[] sleepPoints;

    [SerializeField]
    private EntryPoints[] entryPointArray;

    // 全出入口
    private Vector3[] allEntries;

    // 状態記憶用
    private bool[] sleeps;

    //座る長さ設定
    [SerializeField]
    private float minSleepTime = 10.0f;

    [SerializeField]
    private float maxSleepTime = 20.0f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ExtendedPicnicseat;

    public class RoutineParam {
        public UnityEngine.Vector3 entryPoint;
        public UnityEngine.Vector3 middlePoint;
        public UnityEngine.Vector3 sleepPoint;
        public int index;

        public float minSleepTime;
        public float maxSleepTime;
    }

    //---- 入口情報を得る
    public override UnityEngine.Vector3[] GetEntryPoints() {
        return RevisionTurn(allEntries);
    }

    //-----------------
    // 判定
    //-----------------
    // 誰か一人が使用していると true
    // 誰も使用していないと false
    public override bool IsBusy() {

        // Busy as soon as any sleeping spot is taken.
        for (int i = 0; i < sleepPoints.Length; i++) {
            // 片方でも使用したら拒否
            if (sleeps[i]) {
                return true;
            }
        }
        return false;

    }

    //---- アニメ関連
    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    // 全員埋まっていたら true
    // 一人でも空いていたら false が返る
    public override bool IsAllBusy() {
        // With no sleep points the loop never runs and the seat counts as fully busy.
        for (int i = 0; i < sleepPoints.Length; i++) {
            // 片方でも空いていたら拒否
            if (!(sleeps[i])) {
                return false;
            }
        }
        return true;
    }

    // インデックスで指定した入口が使用されていたら true
    // 空いていたら false
    public override bool IsBusyByEntryPoint( int entryPointIndex ) {
        // Maps a flat index from allEntries back to its group. With groups of 2 and 3 entries,
        // index 3 becomes 3 - 2 = 1, which falls in group 1, so sleeps[1] is returned. Indices
        // past the total return false.
        int[] entryCounts = new int[entryPointArray.Length];
        for (int i = 0; i < entryCounts.Length; i++) {
            entryCounts[i] = entryPointArray[i].entryPoints.Length;
        }

        for (int i= 0; i< entryCounts.Length; i++) {
            if (entryPointIndex < entryCounts[i]) {
                return sleeps[i];
            }
            entryPointIndex -= entryCounts[i];
        }

        return false;
    }

    // 初期化
    protected override void Awake() {
        base.Awake();
        sleeps = new bool[sleepPoints.Length];
        // 入口位置数を数える
        int entryCount = 0;
        for (int i = 0; i < entryPointArray.Length; i++) {
            entryCount += entryPointArray[i].entryPoints.Length;
        }

        // 入口位置をコピー
        allEntries = new UnityEngine.Vector3[entryCount];
        int iAll = 0;
        for (int i = 0; i < entryPointArray.Length; i++) {
            for (int j = 0; j < entryPointArray[i].entryPoints.Length; j++) {
                // Copies group by group, so flat indices follow the order IsBusyByEntryPoint
                // walks.
                allEntries[iAll++] = entryPointArray[i].entryPoints[j];
            }
        }
    }

    //---- 終了 -----
    public void Finish(int n) {
        // Ignores indices outside the spots and calls made before Awake has created the array.
        if (sleeps != null && n >= 0 && n < sleeps.Length) {
            sleeps[n] = false;
        }
    }

    private EntryPoints _GetOffsets(int index) {
        return entryPointArray[index];
    }

    protected override DecopartsManager.Param IsUsable(Character chara) {
        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
        // The group fetched below uses the same index as the sleep point, so entryPointArray needs
        // at least as many groups as sleepPoints.
        for (int i = 0; i < sleepPoints.Length; i++) {
            if (sleeps[i]) {
                continue;
            }
            EntryPoints entryPointAndOffset = _GetOffsets(i);
            for (int j = 0; j < entryPointAndOffset.entryPoints.Length; j++) {
                Vector3 entryPoint = RevisionTurn(entryPointAndOffset.entryPoints[j]);
                // 距離が離れていないか
                if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                    continue;
                }

                // The spot is claimed at its first entry in range, and the remaining entries of
                // the group are not checked.
                sleeps[i] = true;

                RoutineParam exparam = new RoutineParam();
                exparam.sleepPoint = RevisionTurn(sleepPoints[i]);
                exparam.entryPoint = entryPoint;
                // middlePoints is indexed like entryPoints, so each group needs at least as many
                // middle points as entry points.
                exparam.middlePoint = RevisionTurn(entryPointAndOffset.middlePoints[j]);
                exparam.index = i;

                exparam.minSleepTime = this.minSleepTime;
                exparam.maxSleepTime = this.maxSleepTime;

                return CreateParam(changeState, exparam);
            }
        }

        // 使用できる感じではない
        return null;
    }
}
