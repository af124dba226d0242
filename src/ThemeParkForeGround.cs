/*
 * Lets characters sit at a foreground decoration, with each seat stored as one bit in sits.
 * IsUsable claims the first free seat whose turned entry point is within the distance limit. It
 * returns that seat's entry and sit positions along with the sit time range, sleepPro and bowl
 * type. Finish clears the given bits again.
 */
using UnityEngine;

public class ThemeParkForeGround : DecopartsManager
{
	[SerializeField]
	Vector3[] entryPoints;
    /// <summary>
    /// 配列ながら，1か0で判定する
    /// 条件: sitPoints.Length < 31
    /// </summary>
	int sits;
	[SerializeField]
	Vector3[] sitPoints;
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_ThemeParkForeGround;

	[SerializeField]
	float sideSitTime = 0.8f;
	[SerializeField]
	float sideSitStartTiming = 0.7f;
	[SerializeField]
	float minSitTime = 5f;
	[SerializeField]
	float maxSitTime = 10f;
	[SerializeField]
	int sleepPro = 50;

	[SerializeField]
	BowlType currentBowlType = BowlType.DEFAULT;

    public override Vector3[] GetEntryPoints ()
    {
		return RevisionTurn(entryPoints);
    }

    public override bool IsBusy ()
    {
        return (sits != 0);
    }

    /// <summary>
    /// 座席が全部埋まってるかどうか
    /// </summary>
    /// <returns></returns>
	public override bool IsAllBusy ()
	{
        // Seats are counted by sitPoints.Length: 2 seats give mask 0b11.
        var mask = (1 << sitPoints.Length) - 1;
        return (sits & mask) == mask;
	}

    /// <summary>
    /// その座標が埋まってるかどうか
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint (int entryPointIndex)
    {
        return (sits & (1 << entryPointIndex)) != 0;
	}

    /// <summary>
    /// アニメーション再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }  

    protected override void Awake()
    {
        base.Awake();
        sits = 0;
    }

    public void Finish(int useMask)
    {
        sits &= ~useMask;
	}

    /// <summary>
    /// 侵入するキャラが使えるかどうか
    /// </summary>
    /// <param name="chara"></param>
    /// <returns>DecopartsManager.Param旧引数フォーマット</returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
    {
        var charaPos = chara.transform.localPosition - transform.localPosition;

		// Loops over entryPoints but reads sitPoints[i] with the same index, so sitPoints needs at
		// least as many entries.
		for(int i=0; i< entryPoints.Length; i++)
		{
			Vector3 startPoint = RevisionTurn(this.entryPoints[i]);
            // Seat i is bit i; a set bit means taken.
            var flag = 1 << i;
			if((sits & flag) != 0)
			{
				continue;
			}

			//入口側で判定: 判定に入口と入る座標で同じ値を使用する
			if ((startPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
            }

			RoutineParam info = new RoutineParam();
            // Both the entry and sit points go through RevisionTurn before they are handed out.
            info.entryPoint = startPoint;
            info.sitPoint = RevisionTurn(sitPoints[i]);
			info.useMask = flag;

            info.minActionTime = minSitTime;
            info.maxActionTime = maxSitTime;
            info.sleepPro = sleepPro;

            info.bowlType = currentBowlType;
            info.index = i;

            // The bit is claimed before returning; Finish(info.useMask) releases it.
            sits |= info.useMask;
			return CreateParam(changeState, info);
		}

        return null;
	}

	/// <summary>
    /// 侵入処理の為の座標群を定義する
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 sitPoint;
        public int useMask;

		public float minActionTime;
		public float maxActionTime;
        public int sleepPro;
		
		public BowlType bowlType;

		public int index;
	}
	
	public enum BowlType
	{
		DEFAULT,
		GRASSFLOAT
	}
}
