/*
 * Models a single-occupant baby cradle decoration. IsUsable accepts a character only when it is
 * near the turned entry point and the cradle is free, marks the cradle taken, and hands the
 * character state a RoutineParam of turned entry, sit and sleep offsets. Finish frees it again.
 * The busy queries all report the same sleep flag, and SetCradleRotate lets outside code rock the
 * cradle model about its Z axis.
 */
using UnityEngine;

public class BabyCradle : DecopartsManager
{
    [SerializeField]
    public Vector3 entryPoint;
    [SerializeField]
    public Vector3 sitPoint;
    [SerializeField]
    public Vector3 sleepPoint;

    /// <summary>
    /// True from a successful IsUsable until Finish is called; while true, IsUsable turns every
    /// character away.
    /// </summary>
    private bool sleep;

    [SerializeField]
    private GameObject cradle;
    [SerializeField]
    private	CharacterState changeState = CharacterState.Decoparts_BabyCradle;
    [SerializeField]
    public float sitTime = 0.8f;
    [SerializeField]
    public float sitStartTiming = 0.7f; // SitStartになってからSitに変化するまでの時間

    [SerializeField]
    public float minSleepTime = 10.0f; // 寝る最短時間
    [SerializeField]
    public float maxSleepTime = 20.0f; // 寝る最長時間

    [SerializeField]
	public float maxSwingSpeed = 30.0f;
    [SerializeField]
    public float swingAccele = 10.0f;   // 加速度
    [SerializeField]
    public float swingCofficient = 1.2f;   // 励振係数
    [SerializeField]
    public float firstSwingSpeed = 10.0f;   // 振り系の初速度
	[SerializeField]
	public float maxSwingAngle = 60.0f;   // 振り系の最大角度

	[SerializeField]
	public float swingOffset = 1.2f;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { entryPoint });
    }

    public override bool IsBusy()
    {
        return sleep;
    }

    public override bool IsAllBusy()
    {
        return sleep;
    }

    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public void Finish()
    {
        sleep = false;
    }

    protected override void Awake()
    {
        base.Awake();
        sleep = false;
    }

    protected override Param IsUsable(Character chara)
    {
        if (sleep)
        {
            return null;
        }

        // Position of the character relative to the cradle, in local coordinates. It is compared
        // with the entry point after RevisionTurn, so a character standing exactly on that point
        // gives a zero difference.
        var distance = chara.transform.localPosition - this.transform.localPosition;
        var reviseEntryPoint = RevisionTurn(entryPoint);
        var diff = reviseEntryPoint - distance;


        if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) // 近くにいない
        {
            return null;
        }
        // The cradle is claimed before the parameters are built, so a second character checked in
        // the same frame is turned away.
        sleep = true;

        // The points are only passed through RevisionTurn and are not transformed, so the
        // character state receives them as offsets from the cradle.
        var p = new BabyCradle.RoutineParam();
        p.entryPoint = reviseEntryPoint;
        p.sitPoint = RevisionTurn(sitPoint);
        p.sleepPoint = RevisionTurn(sleepPoint);
        return CreateParam(changeState, p);
    }

    public void SetCradleRotate(float angle)
    {
        // Replaces the whole local rotation, so any X or Y rotation on the cradle object is reset
        // to zero.
        cradle.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public Vector3 sleepPoint;
    }
}
