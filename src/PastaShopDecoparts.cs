using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Seat at the pasta shop: while the shop (its ProcessingFacilityManager) is cooking, one cat walks
/// in past the threshold points, sits with a plate of pasta and stays until the cooking ends.
/// </summary>
public class PastaShopDecoparts : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public List<Vector3> threthouldPoints;
		public Vector3 sitPoint;
	}

	[SerializeField]
	public Vector3 m_EntryPoint;
	[SerializeField]
	public List<Vector3> m_ThrethouldPoints = new List<Vector3>();
	[SerializeField]
	public Vector3 m_SitPoint;
	[SerializeField]
	private GameObject m_Pasta;

	/// <summary>Seconds the sitting down and standing up take.</summary>
	[SerializeField]
	public float m_SitTime = 0.8f;
	[SerializeField]
	public float m_MinSitTime = 10f;
	[SerializeField]
	public float m_MaxSitTime = 20f;

	private bool m_Using;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_Using;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_Using = false;
		HidePasta();
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_Using || !IsFacilityPlayable())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		m_Using = true;
		RoutineParam param = new RoutineParam();
		param.entryPoint = TransformPoint(m_EntryPoint);
		param.threthouldPoints = TransformPointList(m_ThrethouldPoints);
		param.sitPoint = TransformPoint(m_SitPoint);
		return CreateParam(CharacterState.Decoparts_PastaShopDecoparts, param);
	}

	public ProcessingFacilityManager GetFacilityManager()
	{
		return GetComponent<ProcessingFacilityManager>();
	}

	/// <summary>A cat is served only while the shop cooks.</summary>
	public bool IsFacilityPlayable()
	{
		ProcessingFacilityManager facility = GetFacilityManager();
		return facility != null && facility.IsCreating;
	}

	public void ShowPasta()
	{
		if (m_Pasta != null)
		{
			m_Pasta.SetActive(true);
		}
	}

	public void HidePasta()
	{
		if (m_Pasta != null)
		{
			m_Pasta.SetActive(false);
		}
	}

	public void Finish()
	{
		m_Using = false;
	}
}
