/*
 * Runs a crepe shop where customers take seats. While the attached ProcessingFacilityManager
 * reports wrapping or building, IsUsable turns everyone away. Otherwise it gives the first free
 * seat to any character with a Customer component, without checking distance, and returns the seat
 * bit in RoutineParam so Finish can release it. IsPlayingAnimation is true when every seat is
 * taken or the shop is closed.
 */
using UnityEngine;


public class CrepeShop : DecopartsManager
{
	[SerializeField]
	Vector3[] entryPoints;
	[SerializeField]
	Vector3[] sitPoints;
	[SerializeField]
	Vector3 sleepPoint;


	/// <summary>
	/// Bit i set means seat i is taken; entry point i and sit point i share that bit.
	/// </summary>
	int sits;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_CrepeShop;

	[SerializeField]
	float sitTime = 0.8f;
	[SerializeField]
	float sitStartTimiing = 0.7f;
	[SerializeField]
	float sideSitTime = 0.8f;
	[SerializeField]
	float sideSitStartTiming = 0.7f;
	[SerializeField]
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	

	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return sits != 0;
	}
	
	public override bool IsAllBusy()
	{
		// Based on sitPoints.Length; for example, two seats give MaxUsed 3.
		var MaxUsed = (1 << sitPoints.Length) - 1;
		return (sits & MaxUsed) == MaxUsed;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		if( IsAllBusy() || IsCrepeShopClose())
		{
			return true;
		}
		else
		{
			return false;
		}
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

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsCrepeShopClose())	//準備中なら。
		{
			return null;
		}

		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int mask = (1 << i);
			
			if ((sits & mask) != 0)	//既に処理が使用されているならば何もしない
			{
				continue; 
			}

			// Checked inside the loop, so a character without a Customer component skips every
			// iteration and gets null.
			Customer customer = chara.GetComponent<Customer>();

			if (customer == null)	//存在しない
			{
				continue;
			}

			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			param.sitStartTiming = sitStartTimiing;
			param.sitTime = sitTime;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = mask;
			// Every seat claimed here sets sleep to false.
			param.sleep = false;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			// Looked up on each claim; the value is null when no such component is attached.
			param.facility = GetComponent<ProcessingFacilityManager>();

			sits |= param.useMask;

			return CreateParam(changeState, param);
		}
		return null;
	}

	public bool IsCrepeShopClose()
	{
		// A missing ProcessingFacilityManager counts as open.
		ProcessingFacilityManager manager = GetComponent<ProcessingFacilityManager>();
		if (manager != null)
		{
			if (manager.IsWrapping() || manager.IsBuilding)	//更新中なら。
			{
				return true;
			}
		}
		return false;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool sleep;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public ProcessingFacilityManager facility;
	}
}
