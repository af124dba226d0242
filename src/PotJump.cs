using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// つぼ
/// </summary>
public class PotJump : DecopartsManager
{
	//正面、側面が使う入口
	public Vector3[]	entryPoints;
	//立っているときの場所
	public Vector3		sitPoint;
	
	/// <summary>
	/// Bit i marks entry i as claimed.
	/// </summary>
	private int m_Used = 0;
	private int m_PrevUsed = 0;


	private float m_WaitTime    = 1.0f;		//!<現在待機中の時間
	private float m_WaitTimeMax = 1.0f;		//!<最大の待機時間
	
	/// <summary>
	/// Characters holding an entry; Finish and Clear remove them.
	/// </summary>
	private List< Character > m_CharaList = new List<Character>();
	

	public enum ActionType
	{
		NUM = 0,
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	private void Clear()
	{
		
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime    = 1.0f;
		m_WaitTimeMax = 1.0f;
		m_CharaList.Clear();
	}

	/// <summary>
	/// Gets the entry points.
	/// </summary>
	/// <returns>The entry points.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.Clear();
	}
	
	/// <summary>
	/// Raises the change position event.
	/// </summary>
	protected override void OnChangePosition()
	{
		// Moving or turning the pot drops every claim and character record.
		this.Clear();
	}
	
	/// <summary>
	/// Raises the change turn event.
	/// </summary>
	protected override void OnChangeTurn()
	{
		this.Clear();
	}

	/// <summary>
	/// Finish 
	/// </summary>
	/// <param name="useFlag">Use flag.</param>
	public void Finish(int useFlag ,Character chara,int index)
	{
		m_Used &= ~useFlag;
		if ( this.m_CharaList.Contains(chara) )
		{
			this.m_CharaList.Remove(chara);
		}

		// When the last entry is released everything resets, including the wait timers.
		if ( m_Used == 0 )
		{
			this.Clear();
		}
	}
	
	/// <summary>
	/// This routine is used.
	/// </summary>
	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public int index = 0;
		public int useFlag = 0;

	}
	
	/// <summary>
	/// Determines whether this instance is usable the specified chara.
	/// </summary>
	/// <param name="chara">Chara.</param>
	protected override Param IsUsable(Character chara)
	{
		var charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		for( int i=0; i<entryPoints.Length; i++ )
		{
			int index = i;
			var entry = RevisionTurn( entryPoints[index] );
			var useFlag = 1 << (index);
			if ( (useFlag & m_Used) != 0 )
			{ // 使用済み.
				continue;
			}
			
			
			Vector3 to = entry - charaPos;
			// Only x and y count toward distance; z is ignored.
			Vector2 to_2d = new Vector2(to.x,(entry-charaPos).y);
			float distance =  to_2d.sqrMagnitude;
			// The pot uses its own squared limit of 1.3 instead of ENTRY_DISTANCE_LIMIT_SQR, about
			// 1.14 units.
			if( distance >1.3f)
			{
				continue;
			}
			
			m_Used |= useFlag;
			
			var param = new RoutineParam();
			param.index = index;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.sitPoint   = TransformPoint(sitPoint);
			if ( this.m_CharaList.Contains(chara) == false )
			{
				this.m_CharaList.Add(chara);
			}
			return CreateParam( CharacterState.Decoparts_PotJump, param );
		}
		
		return null;
	}
	


	/// 毎フレーム更新する
	protected override void Update()
	{

		base.Update();
		
	}
}
