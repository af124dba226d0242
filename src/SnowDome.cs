/*
 * Runs a dome decoration with one seat per entry point, tracked as bits in a mask shared by the
 * busy checks, IsUsable and Finish. IsUsable reserves the first free entry point within reach and
 * gives the cat its seat and sitting time range. Finish releases the seat and calls OnComplete
 * once no seat is held. The virtual hooks and protected fields let subclasses add their own
 * behaviour.
 */
using UnityEngine;

//	スノードーム
public class SnowDome : DecopartsManager {

    public class RoutineParam {
        public Vector3 entryPoint;          //	エントリーポイント
		public Vector3 sitPoint;            //	座る椅子/固定点
		public int useMask;                 //	使用するイスのマスク
        public float minActionTime;         //  イスに座っている時間の下限値
        public float maxActionTime;         //  イスに座っている時間の上限値
        public int sleepPro;                // 寝る確率
    }

    [SerializeField]
    protected Vector3[] entryPoints;        //	ドームの入り口位置
    [SerializeField]
    protected Vector3[] sitPoints;          //	ねこが座る場所

    //---------------------------------------------
    [SerializeField]
    protected SnowDomeEffect snowDomeEffect;
    [SerializeField]
    protected CharacterState changeState = CharacterState.Decoparts_SnowDome;

    [SerializeField]
    protected float sideSitTime = 0.8f;                 //	横にすわってる
    [SerializeField]
    protected float sideSitStartTiming = 0.7f;          //	横にすわるタイミング
    [SerializeField]
    protected float minSitTime = 5.0f;    //	上で座っているときの座っている時間の下限値
    [SerializeField]
    protected float maxSitTime = 10.0f;   //  上で座っているときの座っている時間の上限値
    [SerializeField]
    protected int sleepPro = 50;           //  寝る確率

	//----------------------------------------------

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return (sits != 0);
    }

	public override bool IsAllBusy()
	{
		int target = (1 << sitPoints.Length) - 1;
		// For 2 sit points the target is 0b11 = 3, and the dome is full only when both bits are
		// set.
		return ((sits & target) == target);
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
	
	/// <summary>
	/// Protected, so subclasses can read and change which seats are held.
	/// </summary>
	protected int sits;

	protected override void Awake()
	{
		base.Awake();

		sits = 0;
	}

	public virtual void Finish(int useMask)
	{
		// Clearing the caller's mask frees its seat; OnComplete fires only when the last seat
		// empties, for example when sits goes from 0b01 to 0.
		sits &= ~useMask;
		if (sits == 0)
		{
			OnComplete();
		}
	}

	protected override Param IsUsable(Character chara)
    {
		Vector3 entriedCharaPos = chara.transform.localPosition - transform.localPosition;

        for (int i=0; i<entryPoints.Length; i++)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int mask = (1 << i);
			if ((sits & mask) != 0)
			{
				continue;
			}

			float dif = (entryPoint - entriedCharaPos).sqrMagnitude;
			if (dif > ENTRY_DISTANCE_LIMIT_SQR)
			{
				// An entry point that is too far away is skipped, and the next one is tried.
				continue;
			}

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            // sitPoints is read at the same index, so it needs at least as many entries as
            // entryPoints.
            param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = mask;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
            param.sleepPro = sleepPro;
			// Reserving the bit here keeps a second cat from being handed the same seat.
			sits |= param.useMask;

            return CreateParam(changeState, param);
        }

		return null;
	}



	//-----------
	//	子クラスマネージャ用
	//	ねこをタッチすると、起動するアクションを設定。
	public override void TapAction()
	{
		// Tapping does nothing when no effect is assigned.
		if (snowDomeEffect != null)
		{
			snowDomeEffect.EffectStart();
		}
	}

    //	SnowDomeTacoを子クラスで使用しているので追加。
    public virtual void OnActionStart()
    {
    }

    //	SnowDomeTacoを子クラスで使用しているので追加。
    public virtual void OnActionEnd()
    {
    }

	/// <summary>
	/// Called from Finish when the dome becomes empty; the base version does nothing.
	/// </summary>
	protected virtual void OnComplete()
	{
	}
}
