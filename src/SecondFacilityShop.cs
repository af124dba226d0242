/*
 * Hands customers seats at a facility shop and tracks seat use as bits in m_SitFlags, where bit i
 * stands for entry, sit and look point i. IsUsable sets the bit of the first free seat and passes
 * it on as useMask; the character gives that mask back to Finish, which clears it. While the
 * ProcessingFacilityManager on the same object is wrapping or building, the shop counts as closed.
 * In that state IsUsable refuses everyone and IsPlayingAnimation reports true.
 */
using UnityEngine;

public class SecondFacilityShop : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public float  sitTime;
        public float  sitStartTiming;
        public int useMask;
        public Vector3 lookPoint;
        public bool isSitPositionLeft;
        public float minActionTime;
        public float maxActionTime; 
        public ProcessingFacilityManager facility;
    }

	private int		m_SitFlags;

	[SerializeField] public		Vector3[]		m_EntryPoints;
	[SerializeField] public		Vector3[]		m_SitPoints;
	[SerializeField] public		Vector3[]		m_LookPoints;

	private float	sitTime				= 0.4f;
	private float	sitStartTimiing		= 0.7f;
	private float	sideSitTime			= 0.8f;
	private float	sideSitStartTiming	= 0.7f;

	// minSitTime=座ってアニメーション開始 maxSitTime=アニメーション終了後に数える座っている時間
	private float	minSitTime			= 30;
	private float	maxSitTime			= 60;

	// 表現の左右を変更できるように独自値を追加
	[SerializeField] public bool		m_IsSitPositionLeft;


	// 引き渡しポイント
	public override Vector3[] GetEntryPoints()
	{
		return(RevisionTurn(m_EntryPoints));
	}


	// あいさつ必要か
	public override bool IsBusy()
	{
		return(!(m_SitFlags==0));
	}

	// 全部使用中か
	public override bool IsAllBusy()
	{
		// This mask has one low bit per sit point: with 3 sit points, (1 << 3) - 1 = 7, so the
		// shop is full only when bits 0 to 2 are all set.
		int		flags	=(1 << m_SitPoints.Length) - 1;

		return((m_SitFlags & flags)==flags);
	}

	// 特定の引き渡しポインタを使用しているか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return(!((m_SitFlags & (1 << entryPointIndex))==0));
	}

	/// <summary>
	/// 現在のデコパーツでアニメーションしているか?
	/// アニメーションが完了するまで次のルーチンに移行したい場合に使用する。
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		// オブジェが全部操作済みか
		if( IsAllBusy() || IsCrepeShopClose() ) {
			return(true);
		}
		return(false);
	}

	protected override void Awake()
	{
		base.Awake();
		m_SitFlags	=0;
	}

	public void Finish(int useMask)
	{
		m_SitFlags	&=~useMask;
	}
	/// <summary>
	/// No distance check is made here. The first free seat goes to any character carrying a
	/// Customer component, and every other character receives null.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsCrepeShopClose ()) {
			return(null);
		}

		// チェック
		for(int i=0;i < m_EntryPoints.Length;i++) {

			Vector3		pos		=RevisionTurn(m_EntryPoints[i]);
			int			flag	=1 << i;

			if(!((m_SitFlags & flag)==0)) {
				continue;
			}
			Customer		customer	=chara.GetComponent<Customer>();
			if(customer==null) {
				continue;
			}

			// パラメータを返す
			RoutineParam	param		=new RoutineParam();

			param.entryPoint			=pos;
			param.sitStartTiming		=sitStartTimiing;
			param.sitTime				=sitTime;
			param.sitPoint				=RevisionTurn(m_SitPoints[i]);
			param.lookPoint			    =RevisionTurn(m_LookPoints[i]);
			param.isSitPositionLeft     =m_IsSitPositionLeft;
			param.useMask				=flag;

			param.minActionTime		= minSitTime;
			param.maxActionTime     = maxSitTime; 
			      
			// The facility reference comes from this same object, the one IsCrepeShopClose checks.
			param.facility = this.GetComponent<ProcessingFacilityManager>();

			m_SitFlags	|=param.useMask;

			return(CreateParam(CharacterState.Decoparts_SecondFacilityShop,param));
		}

		// ない
		return(null);
	}
	public bool IsCrepeShopClose()
	{
        ProcessingFacilityManager manager = this.GetComponent<ProcessingFacilityManager>();
		if( manager != null ) {
			if( manager.IsWrapping() || manager.IsBuilding ) {
				return(true);
			}
		}
		return(false);
	}
}
