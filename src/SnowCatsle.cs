/*
 * Runs a castle decoration in which each entry point owns one seat, tracked as one bit in an
 * integer mask. IsUsable finds the first free entry point near the cat and chooses between sitting
 * at the seat or walking round a fixed point. It then sets that bit and returns the settings
 * through CreateParam. Finish clears whichever bits it is handed, and the busy checks read the
 * same mask.
 */
using UnityEngine;

//	スノーキャッスル
public class SnowCatsle : DecopartsManager {

	public class RoutineParam {
		public Vector3 entryPoint;          //	エントリーポイント
		public Vector3 actionPoint;         //	座る椅子/固定点
		public int useMask;                 //	使用するイスのマスク
		public float minActionTime;         //  イスに座っている時間の下限値
		public float maxActionTime;         //  イスに座っている時間の上限値
		public int sleepPro;                // 寝る確率
		public int minTermCount;        // 立ち止まる回数の下限値
		public int maxTermCount;        // 立ち止まる回数の上限値
		public int minActionCount;      // 動く回数の下限値
		public int maxActionCount;      // 動く回数の上限値
		public bool fixedFlag;              // 固定モードかどうか
	}

	//	確率での固定点
	[SerializeField]
	float fixedParsent = 0.5f; //	確率参照

	//	キャッスルの入り口位置
	[SerializeField]
	Vector3[] entryPoints;

	//	ねこが座る場所
	[SerializeField]
	Vector3[] sitPoints;

	//	ねこがとどまる回りを歩く点
	[SerializeField]
	Vector3[] fixedPoints;

    //---------------------------------------------
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_SnowCatsle;

	//	横にすわってる
	[SerializeField]
	float sideSitTime = 0.8f;

	//	横にすわるタイミング
	[SerializeField]
	float sideSitStartTiming = 0.7f;

	//	上で座っているときの座っている時間の下限値
	[SerializeField]
	float minSitTime = 5.0f;

	//  上で座っているときの座っている時間の上限値
	[SerializeField]
	float maxSitTime = 10.0f;

	//  寝る確率
	[SerializeField]
	int sleepPro = 50;

    [SerializeField]
    int minTermCount = 2;   // 立ち止まる回数の下限値
    [SerializeField]
    int maxTermCount = 5;   // 立ち止まる回数の上限値

    [SerializeField]
    int minActionCount = 2; // 動く回数の下限値
    [SerializeField]
    int maxActionCount = 5; // 動く回数の上限値


    //---------------------------------------------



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
		// Builds a mask with one bit per sit point: 3 sit points give 0b111 = 7, and the castle is
		// full only when all three bits are set.
		int target = (1 << sitPoints.Length) - 1;
		return ((sits & target) == target);
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Bit i stands for entry point i, so index 2 tests 0b100.
		return (sits & (1 << entryPointIndex)) != 0;
	}

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
	
	/// <summary>
	/// Occupancy mask; bit i is set while a cat holds entry point i.
	/// </summary>
	int sits;

	protected override void Awake()
	{
		base.Awake();

		sits = 0;
	}

	public void Finish(int useMask)
	{
		// Clears only the given bits, so passing the useMask from a RoutineParam frees exactly
		// that seat.
		sits &= ~useMask;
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
				// Unlike the brick house, an entry point that is too far away only moves the
				// search on to the next one.
				continue;
			}


            bool sitMode = true;
            // A zero vector in sitPoints or fixedPoints marks that index as having no such point.
            bool sitHare = ((i < sitPoints.Length) && (sitPoints[i] != Vector3.zero));
            bool fixedHare = ((i < fixedPoints.Length) && (fixedPoints[i] != Vector3.zero));
			if(sitHare && fixedHare != false)
			{
                // When both kinds of point exist, a Random.value below fixedParsent picks fixed
                // mode; at 0.5, each mode comes up about half the time.
                sitMode = (Random.value >= fixedParsent);
            }
            else
			{
                // Otherwise, sit mode is used exactly when a seat exists, and fixed mode is the
                // fallback.
                sitMode = sitHare;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            if (sitMode)
            {
                param.actionPoint = RevisionTurn(sitPoints[i]);
                param.useMask = mask;
                param.minActionTime = minSitTime;
                param.maxActionTime = maxSitTime;
                param.sleepPro = sleepPro;
                param.fixedFlag = false;
            }
            else
            {
                param.actionPoint = RevisionTurn(fixedPoints[i]);
                param.useMask = mask;
                // Fixed mode reuses the sit times as its action times and adds the ranges for stop
                // and move counts.
                param.minActionTime = minSitTime;
                param.maxActionTime = maxSitTime;

                param.minTermCount = minTermCount;
                param.maxTermCount = maxTermCount;
                param.minActionCount = minActionCount;
                param.maxActionCount = maxActionCount;

                param.sleepPro = sleepPro;
                param.fixedFlag = true;
            }

            // The bit is set before returning, so a second cat checked in the same frame sees this
            // seat as taken.
            sits |= param.useMask;

            return CreateParam(changeState, param);
        }

		return null;
	}
}
