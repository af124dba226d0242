using UnityEngine;
using System;

/// <summary>
/// The achievements the game counts: the counter's name, the platform's achievement id, the
/// server's index and the count that completes it.
/// </summary>
public class AchievementList : DataClassBase
{
	[SerializeField]
	private	InnerClass		[]m_Param;
	public	InnerClass[] Param { get { return m_Param; } }

	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	int		m_ID;
		[SerializeField]
		private	string	m_AchievementName	= string.Empty;
		[SerializeField]
		private	string	m_AchievementID		= string.Empty;
		[SerializeField]
		private	int		m_Count;
		[SerializeField]
		private	bool	m_IsSupportsUnlock;

		//	Property.
		public	int		ID					{ get { return m_ID; }					set { m_ID = value; } }
		public	string	AchievementName		{ get { return m_AchievementName; }		set { m_AchievementName = value; } }
		public	string	AchievementID		{ get { return m_AchievementID; }		set { m_AchievementID = value; } }
		public	int		Count				{ get { return m_Count; }				set { m_Count = value; } }
		public	bool	IsSupportsUnlock	{ get { return m_IsSupportsUnlock; }	set { m_IsSupportsUnlock = value; } }
	}
}
