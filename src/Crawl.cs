/*
 * Runs a crawl decoration with one slot per entry point, where each index pairs entry, middle,
 * crawl and exit points with a crawl time. IsUsable returns null early when every slot is taken.
 * Otherwise it claims the first free entry point within ENTRY_DISTANCE_LIMIT_SQR and sets its bit
 * in used. The RoutineParam carries that bit so Finish can clear it.
 */
using UnityEngine;
using System.Linq;

public class Crawl : DecopartsManager
{
	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField]
	Vector3[] m_MiddlePoints;	//お客さん用の地点
	[SerializeField]
	Vector3[] m_CrawlPoints;
	[SerializeField]
	Vector3[] m_ExitPoints;
	/// <summary>
	/// This array and the middle, crawl and exit arrays must each be at least as long as
	/// m_EntryPoints, because IsUsable indexes them all with the same i.
	/// </summary>
	[SerializeField]
	float[]	m_CrawlTimes;


	/// <summary>
	/// Bit i set means entry point i is in use.
	/// </summary>
	int used;

	
	public override Vector3[] GetEntryPoints()
	{
		// ToArray hands RevisionTurn a copy of the serialized array.
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		var MaxUsed = (1 << m_EntryPoints.Length) - 1;
		return (used & MaxUsed) == MaxUsed;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Cheap early exit that avoids computing the relative position when no slot is free.
		if (IsAllBusy())
		{
			return null;
		}
		
		var pos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			//使用中ならば。
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			var entryPoint = RevisionTurn(m_EntryPoints[i]);

			//一定距離より遠い場合、リストを使わない
			if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			param.middlePoint = RevisionTurn(m_MiddlePoints[i]);
			param.crawlPoint = RevisionTurn(m_CrawlPoints[i]);
			param.exitPoint = RevisionTurn(m_ExitPoints[i]);
			param.crawlTime = m_CrawlTimes[i];
			param.useMask = 1 << i;
			used |= param.useMask;

			return CreateParam(CharacterState.Decoparts_Crawl, param);
		}
		return null;
	}

	public class RoutineParam
	{
		public int useMask;	//何番目のEntryPointを使っているか
		public Vector3 entryPoint;	//! 入場時の座標
		public Vector3 middlePoint;
		public Vector3 crawlPoint;	//  ステージ上の待機地点
		public Vector3 exitPoint; //ステージの降り口
		public float crawlTime;	//クロール時間
	}
}
