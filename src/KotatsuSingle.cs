/*
 * Tracks which entries of a single kotatsu are taken and gives each arriving character world-space
 * points for sitting at that entry. busyBit holds one bit per entry index. IsUsable sets the bit
 * and Finish clears it, and once no entry is busy the on and off objects return to the off state.
 * ChangeSprite switches both objects together.
 */
using UnityEngine;

public class KotatsuSingle : DecopartsManager
{
	public enum ActionType
	{
		Sit,
	}

	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] sitStartPoints;
	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	public Vector3[] sitEndPoints;
	[SerializeField]
	public Vector3[] sitLookPoints;
	[SerializeField]
	public float sittingTime = 0.6f;
	[SerializeField]
	public float minSitTime = 20.0f;
	[SerializeField]
	public float maxSitTime = 40.0f;

	[SerializeField]
	public GameObject m_onObject;
	[SerializeField]
	public GameObject m_offObject;

	int busyBit;
	int allBusy;

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 sitEndPoint;
		public Vector3 lookPoint;
		public int index;
		public KotatsuSingle.ActionType actionType;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return busyBit != 0 ? true : false;
	}

	public override bool IsAllBusy()
	{
		return busyBit == allBusy ? true : false;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The bit is the entry index itself, with no route between entry and sit point.
		return (busyBit & (1 << entryPointIndex)) == 0 ? false : true;
	}

	public override bool IsAnimationEnable()
	{
		return IsBusy() == false;
	}

	/// <summary>
	/// isOn true shows m_onObject and hides m_offObject; false does the opposite. Objects that are
	/// not assigned are skipped.
	/// </summary>
	public void ChangeSprite(bool isOn)
    {
		if (m_onObject != null)
		{
			m_onObject.SetActive(isOn);
		}
		if (m_offObject != null)
		{
			m_offObject.SetActive(!isOn);
		}
	}

	public void AllResetKotatsu()
	{
		if (m_onObject != null)
		{
			m_onObject.SetActive(false);
		}
		if (m_offObject != null)
		{
			m_offObject.SetActive(true);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		allBusy = (1 << sitPoints.Length) - 1;
	}

	public void Finish(KotatsuSingle.RoutineParam param)
	{
		// The 0x1F mask keeps the shift within 0 to 31. After that, the objects are reset only if
		// every entry is free.
		busyBit &= ~(1 << (param.index & 0x1F));

		int resetCount = 0;
		for (int i = 0; i < entryPoints.Length; i++)
		{
			if (IsBusyByEntryPoint(i) == false)
			{
				resetCount++;
			}
		}
		if (resetCount == entryPoints.Length)
		{
			AllResetKotatsu();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// RevisionTurn is applied to the character's offset, and the stored entry points are
		// compared unchanged.
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = entryPoints[i];
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			int useMask = 1 << i;

			if ((busyBit & useMask) != 0)
			{
				continue;
			}
			// The entry is claimed before returning, so a later caller skips it. Every parallel
			// array is read at the same index i, so each must be at least as long as entryPoints.
			busyBit |= useMask;

			var routineParam = new KotatsuSingle.RoutineParam();
			routineParam.entryPoint = TransformPoint(entryPoint);
			routineParam.sitStartPoint = TransformPoint(sitStartPoints[i]);
			routineParam.sitPoint = TransformPoint(sitPoints[i]);
			routineParam.sitEndPoint = TransformPoint(sitEndPoints[i]);
			routineParam.lookPoint = TransformPoint(sitLookPoints[i]);
			routineParam.index = i;
			routineParam.actionType = ActionType.Sit;
			
			return CreateParam(CharacterState.Decoparts_KotatsuSingle, routineParam);
		}

		return null;
	}

}
