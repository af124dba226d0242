/*
 * Runs a street stall with clerk and customer slots, one per entry point, tracked as bits in used
 * and as running states in charas. IsUsable gives a nearby character the first free slot in reach
 * and returns a Decoparts_StreetStall parameter with its points, role, eating interval and, for a
 * customer slot, its food. The state then calls Assign, may call Release and GetPartner, and ends
 * with Finish, which frees the slot. SummonVisitor sends nearby free cats in as visitors and sets
 * Playing, which LeaveVisitor and Finish reset.
 */
using System;
using UnityEngine;

/// <summary>
/// 出店
/// </summary>
public class StreetStall : DecopartsManager
{
    #region 定数
    #region PublicEnum
    public enum ActionType
    {
        Clerk = 0,
        Customer
    }
    #endregion
    #region PublicClass
    [Serializable]
    public class Food
    {
        public Animation animation;
        public string AppearAnimName;
        public string VanishAnimName;
        public string[] EatAnimNames;
    }
    /// <summary>
    /// characterIndex is the slot index; Finish, Release and GetPartner all read it.
    /// </summary>
    public class RoutineParam
    {
        public int characterIndex;
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public ActionType type;
        public Food food;
        public ObjectManager objManager;
        public float minEatInterval;
        public float maxEatInterval;
    }

	/// <summary>
	/// Handed to each summoned visitor, with the points already passed through RevisionTurn.
	/// </summary>
	public class VisitorParam
	{
		public StreetStall m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
        public Vector3 m_ExitPoint;
	}
    #endregion
    #endregion
    #region SerializeField
    #region Points
    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Vector3[] middlePoints;
    [SerializeField]
    public Vector3[] actionPoints;
    [SerializeField]
    private ActionType[] types;
    #endregion
    #region Foods
    [SerializeField]
    public Food[] m_Foods;
    [SerializeField]
    public GameObject[] m_FoodObjects;
    [SerializeField]
    private float m_MinEatInterval;
    [SerializeField]
    private float m_MaxEatInterval;
    [SerializeField]
    private Vector3[] m_DefaultPosition;
    [SerializeField]
    private Vector3[] m_DefaultRotation;
    #endregion
    #region VisitorPoints
    [SerializeField]
    // お客様到着地点
    private Vector3[] m_VisitorPoints;
    [SerializeField]
    // お客さん発生地点
    private Vector3[] m_VisitorStartPoints;
    [SerializeField]
    // お客さん退場地点
    private Vector3[] m_VisitorExitPoints;
    #endregion
    #endregion
    // メンバ --------------------
    #region 状態
    private CharacterState_Decoparts_StreetStall[] charas;
    /// <summary>
    /// Bit i is set while slot i is claimed.
    /// </summary>
    private int used;

    private Animation foodAnimation;
    private Vector3 foodDefaultPos;

	public bool Playing { get; private set; }
    #endregion
    #region 同時にお客と店員が使用できるかどうか
    [SerializeField]
    private bool simultaneousUse = true;
    #endregion

    //設定で出せるやつ
	[SerializeField]
	public float waitActionInterval = 0.5f;
	[SerializeField]
	public float maxWaitTime = 10f;
	[SerializeField]
	public float winningRate = 0.5f;
	[SerializeField]
	public int minActionCount = 20;
	[SerializeField]
	public int maxActionCount = 30;

	//==========================================================================================
	/// <summary>
	/// 食べ物の位置や回転を初期化する
	/// </summary>
	public void ResetFoodParam()
	{
		//食べ物
		for(int i = 0; i < m_FoodObjects.Length; i++)
		{
			// m_DefaultPosition and m_DefaultRotation are read by the same index as m_FoodObjects,
			// so they need at least as many entries.
			m_FoodObjects[i].transform.localPosition = RevisionTurn(m_DefaultPosition[i]);
			m_FoodObjects[i].transform.localRotation = Quaternion.Euler(m_DefaultRotation[i]);
		}
	}

	/// <summary>
	/// 食べ物を表示、または非表示
	/// </summary>
	public void SetActiveFood(bool active)
	{
		for(int i = 0; i < m_FoodObjects.Length; i++)
		{
			m_FoodObjects[i].SetActive(active);
		}
	}

    #region virtual
    public override Vector3[]   GetEntryPoints() { return RevisionTurn(entryPoints); }
    public override bool        IsBusy()         { return used != 0; }
    /// <summary>
    /// With two entry points all is (1 &lt;&lt; 2) - 1 = 3, so both bits must be set.
    /// </summary>
    public override bool        IsAllBusy()      { return used == (1 << entryPoints.Length) - 1; }
    public override bool        IsPlayingAnimation() { return IsAllBusy(); }
    public override bool        IsBusyByEntryPoint(int entryPointIndex) { return (1 << entryPointIndex & used) != 0; }
    #endregion
    #region
    /// <summary>
    /// ネコが終了したことを報告してくる
    /// </summary>
    public  void    Finish(RoutineParam param)
    {
        int i       =   param.characterIndex;
        // The & 0x1f keeps the shift within 0 to 31; index 1 clears bit value 2.
        used        &=  ~( 1 << ( i & 0x1f ) );
        charas[i]   =   null;

		//販売員が食べていたら終了させる
		LeaveVisitor();
    }
    
    protected override void Awake()
    {
        base.Awake();
        // One state slot per entry point, matching the bits in used.
        charas = new CharacterState_Decoparts_StreetStall[entryPoints.Length];
        used   = 0;
        Playing = false;
    }
    
    /// <summary>
    /// ネコが使用したいことを報告してくる( 起動のステップが始まったとき )
    /// </summary>
    public  void    Assign( CharacterState_Decoparts_StreetStall chara, RoutineParam param )
    {
        // Records the state for this slot so GetPartner can find it from the other slot.
        charas[param.characterIndex] = chara;
    }

    /// <summary>
    /// お客が店員を、店員をお客をニャアと返すとき
    /// </summary>
	public  void    Release( CharacterState_Decoparts_StreetStall chara, RoutineParam param )
    {
        int i =  param.characterIndex;
        // Only the state that holds the slot can empty it, so a newer occupant is left in place.
        if (charas[i] == chara) charas[i] = null;
    }
    
    /// <summary>
    /// パートナーを取得する
    /// </summary>
    public  CharacterState_Decoparts_StreetStall GetPartner( RoutineParam param )
    {
        int i = param.characterIndex;
        // Pairs slot 0 with slot 1, so this assumes two slots; index 0 returns charas[1], which
        // may be null.
        return charas[ 1 - i ];
    }

	/// <summary>
	/// おきゃくさまに使ってもらう
	/// </summary>
	public void SummonVisitor(Character player)
	{
        Playing = true;

		// At most one cat per start point is asked for, with player excluded.
		Character[] chara = CatController.GetNearFreeCat(transform.localPosition, m_VisitorStartPoints.Length, new Character[]{player}, false);
		ArrayUtility_.Shuffle(m_VisitorStartPoints);

		for(int i = 0; i < chara.Length; i ++ )
		{
			VisitorParam param = new VisitorParam();
			param.m_Instance = this;
			// After the shuffle visitor i takes start point i but keeps arrival point i and exit
			// point i.
			param.m_Offset = RevisionTurn(m_VisitorStartPoints[i]);
			param.m_ActionPoint = RevisionTurn(m_VisitorPoints[i]);
            param.m_ExitPoint = RevisionTurn(m_VisitorExitPoints[i]);

			// A cat already running the stall state is left alone and is not made a visitor.
			if(chara[i].State != CharacterState.Decoparts_StreetStall)
			{
				chara[i].ChangeState(CharacterState.Decoparts_StreetStallVisitor, param, false);
			}
		}
	}

	/// <summary>
	/// おきゃくさまを退場させる
	/// </summary>
	public void LeaveVisitor()
	{
		Playing = false;
	}
	#endregion

    #region DecopartsManager
	protected override Param    IsUsable( Character chara )
	{
		// The offset is turned so it can be compared with the raw entryPoints entries.
		Vector3 localPosition   =   RevisionTurn(chara.transform.localPosition - transform.localPosition)  ;
        for (int i = 0; i < entryPoints.Length; i++)
        {
            int bit     =   1 << i;
            if ((bit & used) != 0) continue;

            if ((entryPoints[i] - localPosition).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR)
            {
                // The slot is claimed at once, so a later call skips it until Finish clears the
                // bit.
                used    |=  bit;
                RoutineParam param  = new RoutineParam();
                param.entryPoint    = TransformPoint(entryPoints[i]);
                param.middlePoint   = TransformPoint(middlePoints[i]);
                param.actionPoint   = TransformPoint(actionPoints[i]);
                param.characterIndex= i;
                param.type          = types[i];
                param.objManager    = objManager;
                param.minEatInterval= m_MinEatInterval;
                param.maxEatInterval= m_MaxEatInterval;
                // Only customer slots get food, picked by the slot index from m_Foods.
                if (types [i] == ActionType.Customer)
                    param.food = m_Foods[i];
                return CreateParam(CharacterState.Decoparts_StreetStall, param);
            }
        }
        return null;
	}
    #endregion
}
