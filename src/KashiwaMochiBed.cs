/*
 * Runs a single-occupancy bed. One busy flag guards every entry point, and each busy query returns
 * that flag. IsUsable takes the first entry point within range while the bed is free, marks the
 * bed busy, and returns the entry, lay-start, lay and lay-end points for that index. Finish clears
 * the flag. OpenBed and CloseBed swap which of the two bed objects is active.
 */
using UnityEngine;

//柏餅のベッド
public class KashiwaMochiBed : DecopartsManager {
    [System.Serializable]
    public class Route {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }

    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] layStartPoints;

    [SerializeField]
    public Vector3[] layPoints;

    [SerializeField]
    public Vector3[] layEndPoints;

    [SerializeField]
    public GameObject closeBed;

    [SerializeField]
    public GameObject openBed;

    /// <summary>
    /// Holds the four points for one entry index, each converted by TransformPoint.
    /// </summary>
    [System.Serializable]
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 layStartPoint;
        public Vector3 layPoint;
        public Vector3 layEndPoint;
    }

    bool busy;

    [SerializeField]
    public float sittingTime = 0.6f;

    //滞在時間
    [SerializeField]
    public float minLayTime = 20.0f;
    [SerializeField]
    public float maxLayTime = 40.0f;
    
    /// <summary>
    /// 開始ポイントを取得
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }
    public override bool IsBusy()
    {
        return busy;
    }
    /// <summary>
    /// The bed has one shared state, so every entry point reports the same busy value.
    /// </summary>
    public override bool IsAllBusy()
    {
        return IsBusy();
    }
    public override bool IsPlayingAnimation() {
        return IsBusy();
    }
    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return IsBusy();
    }

    /// <summary>
    /// awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }
    
    /// <summary>
    /// 終了通知
    /// </summary>
    public void Finish()
    {
        // Makes every entry point available again.
        busy = false;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Here the character's offset is mirrored by RevisionTurn and compared against the
        // unmirrored entryPoints.
        Vector3 lp = RevisionTurn(chara.transform.localPosition - transform.localPosition);

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = entryPoints[i];
            float sqrDiff = (entryPoint - lp).sqrMagnitude;
            if (sqrDiff > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // Once busy is set, every in-range entry is skipped and the method returns null.
            if(busy)
            {
                continue;
            }

            busy = true;

            RoutineParam param = new RoutineParam();
            param.entryPoint = TransformPoint(entryPoint);
            // layStartPoints, layPoints and layEndPoints are parallel to entryPoints and need at
            // least as many elements.
            param.layStartPoint = TransformPoint(layStartPoints[i]);
            param.layPoint = TransformPoint(layPoints[i]);
            param.layEndPoint = TransformPoint(layEndPoints[i]);
            return CreateParam(CharacterState.Decoparts_KashiwaMochiBed, param);
        }

        return null;
    }
    /// <summary>
    /// Shows the open bed and hides the closed one; CloseBed reverses this.
    /// </summary>
    public void OpenBed()
    {
        closeBed.SetActive(false);
        openBed.SetActive(true);
    }
    public void CloseBed()
    {
        openBed.SetActive(false);
        closeBed.SetActive(true);
    }
}
