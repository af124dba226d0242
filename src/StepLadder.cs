/*
 * Lets a single character at a time use a step ladder, guarded by the one flag m_IsUsing. IsUsable
 * sets the flag and returns a Decoparts_StepLadder parameter carrying the points and the
 * look-around and sit timings, and Finish clears it. Every busy query reports that same flag, so
 * the ladder is either wholly free or wholly taken.
 */
using UnityEngine;

public class StepLadder : DecopartsManager
{
	#region 定数
	public class RoutineParam
    {
		public Vector3 entryPoint;
		public Vector3 stepPoint;
		public Vector3 sitPoint;
		
		public float lookAroundMinTime;
		public float lookAroundMaxTime;
		public float sitParsent;
		public float minSitTime;
		public float maxSitTime;
	}
	#endregion

	#region SerializeField
	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3[] m_StepPoints;
	[SerializeField] private Vector3[] m_SitPoints;
	[SerializeField] private float m_MaxSitTime;
	
	[SerializeField] private float m_LookAroundMinTime = 1.5f;
	[SerializeField] private float m_LookAroundMaxTime = 5.0f;
	[SerializeField] private float m_SitParsent = 0.5f;
	[SerializeField] private float m_MinSitTime = 5;
    #endregion

	#region 変数
	bool m_IsUsing = false;
	#endregion
	
	#region functions
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}
	
	public override bool IsBusy()
	{
		return m_IsUsing;
	}
	
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	
	/// <summary>
	/// The index is ignored because one flag covers all entry points.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsAllBusy();
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_IsUsing = false;
	}
	
	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 localPosition = chara.transform.localPosition - transform.localPosition;
		
		for(int i=0; i<m_EntryPoints.Length; ++i)
		{
			// Once the flag is set no entry point can pass, and the loop ends in null.
			if(m_IsUsing) continue;
			
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// Full 3D distance against the base class limit.
			if((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			
			RoutineParam param = new RoutineParam();
			
			param.entryPoint = entryPoint;
			// The first step and sit points are used whichever entry point matched.
			param.stepPoint = RevisionTurn(m_StepPoints[0]);
			param.sitPoint = RevisionTurn(m_SitPoints[0]);
			
			param.lookAroundMinTime	= m_LookAroundMinTime;
			param.lookAroundMaxTime	= m_LookAroundMaxTime;
			param.sitParsent			= m_SitParsent;
			param.minSitTime			= m_MinSitTime;
			param.maxSitTime			= m_MaxSitTime;
			
			m_IsUsing = true;
			
			return CreateParam( CharacterState.Decoparts_StepLadder, param );
		}
		
		return null;
	}
    #endregion
}
