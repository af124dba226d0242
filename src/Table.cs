/*
 * Lets characters sit at a table and drives optional teapot and tea animations while they sit.
 * IsUsable picks the first entry point, in array order, that is within reach and leads to a free
 * seat, marks that seat in busyBit and returns a RoutineParam with the points to walk through.
 * Finish later clears the same bit, puts both teapots back to rest and restores that seat's
 * default tea clip. Awake must run before Finish or any Play method, since it caches the Animation
 * components and teapot rest positions they use.
 */
using UnityEngine;
using System;

public class Table : DecopartsManager
{
	/// <summary>
	/// routes[i] belongs to entryPoints[i]; sitPointIndex picks the seat in sitPoints and
	/// sitLookPoints and the busyBit bit for it.
	/// </summary>
	[Serializable]
	public class Route 
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}

	/// <summary>
	/// Passed to the character through CreateParam; index is the seat's sitPointIndex and must come
	/// back unchanged to Finish.
	/// </summary>
	[Serializable]
	public class RoutineParam 
	{
		public bool teaPourFlag;
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 lookPoint;
		public int index;
	}

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Route[] routes;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] sitLookPoints;
	[SerializeField] public float sittingTime = 0.6f;
	[SerializeField] public float minSitTime = 20f;
	[SerializeField] public float maxSitTime = 40f;
	[SerializeField] public bool teaPourFlag = false;
	[SerializeField] public GameObject teapotL = null;
	[SerializeField] public GameObject teapotR = null;
	[SerializeField] public GameObject[] teaParents = null;

	private Vector3 m_teapotDefaultPositionL = default(Vector3);
	private Vector3 m_teapotDefaultPositionR = default(Vector3);
	private Animation m_TeapotAnimationL = null;
	private Animation m_TeapotAnimationR = null;
	/// <summary>
	/// Four slots indexed by seat and filled in order from teaParents; Finish skips seats numbered
	/// 4 or more.
	/// </summary>
	private Animation[] m_TeaAnimations = new Animation[4];


	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }

	/// <summary>
	/// Bit n is set while sit point n is taken; for four sit points allBusy is (1 &lt;&lt; 4) - 1 =
	/// 15, binary 1111.
	/// </summary>
	private int busyBit = 0;
	private int allBusy = 0;

	/// <summary>
	/// Indexed like entryPoints, not by seat; when null or empty, every seat takes the table-wide
	/// teaPourFlag.
	/// </summary>
	[SerializeField]
	private bool[] m_UsedTeaAnimationList = null;

	public override bool IsBusy() {
		return busyBit == 0 ? false : true;
	}
	public override bool IsAllBusy() {
		return busyBit == allBusy;
	}
	public override bool IsPlayingAnimation()
	{
		return false;
	}
	/// <summary>
	/// Two entry points that share a sitPointIndex report busy together.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (1 << routes[entryPointIndex].sitPointIndex & busyBit) == 0 ? false : true;
	}
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	protected override void Awake()
	{
		base.Awake();
		allBusy = (1 << sitPoints.Length) - 1;

		if (teaPourFlag)
		{
			m_teapotDefaultPositionL = teapotL.transform.localPosition;
			m_teapotDefaultPositionR = teapotR.transform.localPosition;
			m_TeapotAnimationL = teapotL.GetComponent<Animation>();
			m_TeapotAnimationR = teapotR.GetComponent<Animation>();
			for (int i = 0; i < teaParents.Length; i++)
			{
				m_TeaAnimations[i] = teaParents[i].GetComponent<Animation>();
			}
		}
	}

	public void Finish(RoutineParam param)
    {
		// For index 2 the mask is ~(1 << 2), which keeps every bit except binary 100.
		busyBit &= ~(1 << (param.index & 0x1f));

		if (teaPourFlag)
		{
			if (m_TeapotAnimationL.isPlaying)
			{
				m_TeapotAnimationL.Stop();
			}
			// Stopping the clip leaves the teapot where it ended, so position and rotation are
			// reset by hand.
			teapotL.transform.localPosition = m_teapotDefaultPositionL;
			teapotL.transform.localEulerAngles = Vector3.zero;

			if (m_TeapotAnimationR.isPlaying)
			{
				m_TeapotAnimationR.Stop();
			}
			teapotR.transform.localPosition = m_teapotDefaultPositionR;
			teapotR.transform.localEulerAngles = Vector3.zero;

			if (param.index > m_TeaAnimations.Length - 1)
				return;

			if (m_TeaAnimations[param.index].isPlaying)
			{
				m_TeaAnimations[param.index].Stop();
			}
			PlayTeaAnimationDefault(param.index);

		}
	}
	protected override Param IsUsable (Character chara) {
		// The offset goes through RevisionTurn, like the entry points in GetEntryPoints, so both
		// are compared the same way.
		var relativePos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for (int i = 0; i < entryPoints.Length; i++) {
			var entryPoint = entryPoints[i];
			if ((entryPoint - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			var route = routes[i];
			int bit = 1 << route.sitPointIndex;
			if ((busyBit & bit) != 0) {
				continue;
			}
			// The seat is claimed before the character arrives, so later calls skip it until
			// Finish clears the bit.
			busyBit |= bit;
			var retParam = new RoutineParam ();
			
			if (m_UsedTeaAnimationList != null && m_UsedTeaAnimationList.Length > 0)
			{
				retParam.teaPourFlag = m_UsedTeaAnimationList[i];
			}
			else
			{
				retParam.teaPourFlag = teaPourFlag;
			}
			
			retParam.entryPoint = TransformPoint (entryPoint);
			retParam.sitStartPoint = TransformPoint (route.sitStartPoint);
			retParam.sitPoint = TransformPoint (sitPoints [route.sitPointIndex]);
			retParam.lookPoint = TransformPoint (sitLookPoints [route.sitPointIndex]);
			retParam.index = route.sitPointIndex;
			return CreateParam (CharacterState.Decoparts_Table, retParam);
		}
		return null;
	}

	/// <summary>
	/// Picks the ___turn clip when objManager.HasTurned; the other teapot methods follow the same
	/// pattern with their own clip names.
	/// </summary>
	public void PlayTeapotBeginAnimationL()
	{
		if (!m_TeapotAnimationL.IsPlaying("L_Teapot_Begin") || !m_TeapotAnimationL.IsPlaying ("L_Teapot_Begin___turn")) 
		{
			if (objManager.HasTurned) 
			{
				m_TeapotAnimationL.Play ("L_Teapot_Begin___turn");
			} else 
			{
				m_TeapotAnimationL.Play ("L_Teapot_Begin");
			}
		}
	}
		
	public void PlayTeapotMiddleAnimationL()
	{
		if (!m_TeapotAnimationL.IsPlaying("L_Teapot_Middle") || !m_TeapotAnimationL.IsPlaying ("L_Teapot_Middle___turn")) 
		{
			if (objManager.HasTurned) 
			{
				m_TeapotAnimationL.Play ("L_Teapot_Middle___turn");
			} else 
			{
				m_TeapotAnimationL.Play ("L_Teapot_Middle");
			}
		}
	}

	public void PlayTeapotEndAnimationL()
	{
		if (!m_TeapotAnimationL.IsPlaying("L_Teapot_End") || !m_TeapotAnimationL.IsPlaying ("L_Teapot_End___turn")) 
		{
			if (objManager.HasTurned) 
			{
				m_TeapotAnimationL.Play ("L_Teapot_End___turn");
			} else 
			{
				m_TeapotAnimationL.Play ("L_Teapot_End");
			}
		}
	}

	public void PlayTeapotBeginAnimationR()
	{
		if (!m_TeapotAnimationL.IsPlaying("R_Teapot_Begin") || !m_TeapotAnimationR.IsPlaying ("R_Teapot_Begin___turn")) 
		{
			if (objManager.HasTurned) 
			{
				m_TeapotAnimationR.Play ("R_Teapot_Begin___turn");
			} else 
			{
				m_TeapotAnimationR.Play ("R_Teapot_Begin");
			}
		}
	}

	public void PlayTeapotMiddleAnimationR()
	{
		if (!m_TeapotAnimationL.IsPlaying("R_Teapot_Middle") || !m_TeapotAnimationR.IsPlaying ("R_Teapot_Middle___turn")) 
		{
			if (objManager.HasTurned) 
			{
				m_TeapotAnimationR.Play ("R_Teapot_Middle___turn");
			} else 
			{
				m_TeapotAnimationR.Play ("R_Teapot_Middle");
			}
		}
	}

	public void PlayTeapotEndAnimationR()
	{
		if (!m_TeapotAnimationL.IsPlaying("R_Teapot_End") || !m_TeapotAnimationR.IsPlaying ("R_Teapot_End___turn")) 
		{
			if (objManager.HasTurned) 
			{
				m_TeapotAnimationR.Play ("R_Teapot_End___turn");
			} else 
			{
				m_TeapotAnimationR.Play ("R_Teapot_End");
			}
		}
	}

	/// <summary>
	/// The clip name carries the seat index: index 1 plays TeaAnimation_Begin1 or
	/// TeaAnimation_Begin1___turn.
	/// </summary>
	public void PlayTeaAnimationBegin(int index)
	{
		if (!m_TeaAnimations[index].IsPlaying("TeaAnimation_Begin" + index)) 
		{
			if (objManager.HasTurned) 
			{
				m_TeaAnimations[index].Play ("TeaAnimation_Begin" + index + "___turn");
			}
			else
			{
				m_TeaAnimations[index].Play ("TeaAnimation_Begin" + index);
			}
		}
	}

	/// <summary>
	/// This clip has no turned variant; Finish calls it to leave the seat's tea at rest.
	/// </summary>
	public void PlayTeaAnimationDefault(int index)
	{
		if (!m_TeaAnimations[index].IsPlaying("TeaAnimation_Default" + index)) 
		{
			m_TeaAnimations[index].Play ("TeaAnimation_Default" + index);
		}
	}

	public void PlayTeaAnimationEnd(int index)
	{
		if (!m_TeaAnimations[index].IsPlaying("TeaAnimation_End" + index)) 
		{
			if (objManager.HasTurned) {
				m_TeaAnimations[index].Play ("TeaAnimation_End" + index + "___turn");
			} 
			else 
			{
				m_TeaAnimations[index].Play ("TeaAnimation_End" + index);
			}
		}
	}

}
