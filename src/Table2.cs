/*
 * Same seating and tea logic as a table with four teapot-driven seats. The difference is that
 * every tea step is guarded by checks that both teapots are assigned, and reach is measured only
 * in the x and y plane. IsUsable claims a free seat in busyBit and hands back a RoutineParam, and
 * Finish releases it and resets the teapots. Awake must run first to cache the Animation
 * components and rest positions.
 */
using UnityEngine;
using System;

public class Table2 : DecopartsManager
{
	/// <summary>
	/// routes[i] belongs to entryPoints[i]; sitPointIndex picks the seat's sit point, look point
	/// and busyBit bit.
	/// </summary>
	[Serializable]
	public class Route 
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}

	/// <summary>
	/// index holds the seat's sitPointIndex and must be passed back unchanged to Finish.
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

	/// <summary>
	/// Rest positions captured in Awake and restored by Finish after a pour has moved the teapots.
	/// </summary>
	private Vector3 m_teapotDefaultPositionL = default(Vector3);
	private Vector3 m_teapotDefaultPositionR = default(Vector3);
	private Animation m_TeapotAnimationL = null;
	private Animation m_TeapotAnimationR = null;
	/// <summary>
	/// Four slots indexed by seat, filled in order from teaParents.
	/// </summary>
	private Animation[] m_TeaAnimations = new Animation[4];


	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }

	/// <summary>
	/// Bit n is set while sit point n is taken; allBusy has one bit per sit point, e.g. three seats
	/// give binary 111 = 7.
	/// </summary>
	private int busyBit = 0;
	private int allBusy = 0;

	/// <summary>
	/// Per-entry-point tea setting, indexed like entryPoints; when null or empty, the table-wide
	/// teaPourFlag applies.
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
	/// Two entry points that share a seat report busy together.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (1 << routes[entryPointIndex].sitPointIndex & busyBit) == 0 ? false : true;
	}
	/// <summary>
	/// Animations are allowed only while no seat is taken.
	/// </summary>
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	protected override void Awake()
	{
		base.Awake();
		allBusy = (1 << sitPoints.Length) - 1;

		// Both teapots must be assigned for setup to run. Without them no Animation is cached, and
		// Finish and each Play method skip their tea work under the same null test.
		if (teaPourFlag && teapotL != null && teapotR != null)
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
		// For index 1 the mask is ~(binary 10), which keeps every other seat's bit.
		busyBit &= ~(1 << (param.index & 0x1f));

		if (teaPourFlag && teapotL != null && teapotR != null)
		{
			if (m_TeapotAnimationL.isPlaying)
			{
				m_TeapotAnimationL.Stop();
			}
			// Stopping leaves the teapot where the clip ended, so position and rotation are reset
			// by hand.
			teapotL.transform.localPosition = m_teapotDefaultPositionL;
			teapotL.transform.localEulerAngles = Vector3.zero;

			if (m_TeapotAnimationR.isPlaying)
			{
				m_TeapotAnimationR.Stop();
			}
			teapotR.transform.localPosition = m_teapotDefaultPositionR;
			teapotR.transform.localEulerAngles = Vector3.zero;

			// Seats numbered 4 or more have no tea slot and stop here, after the teapots are
			// reset.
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
		var relativePos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for (int i = 0; i < entryPoints.Length; i++) {
			var entryPoint = entryPoints[i];
			// Casting to Vector2 drops z, so only the x and y offset counts; an offset of (1, 0,
			// 5) gives sqrMagnitude 1.
			var sqrD = (Vector2)(entryPoint - relativePos);
			if (sqrD.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			var route = routes[i];
			int bit = 1 << route.sitPointIndex;
			if ((busyBit & bit) != 0) {
				continue;
			}
			// The seat is claimed here, so later calls skip it until Finish clears the bit.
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
			return CreateParam (CharacterState.Decoparts_Table2, retParam);
		}
		// Null when no entry point is in reach or every reachable seat is taken.
		return null;
	}

	/// <summary>
	/// Uses the ___turn clip when objManager.HasTurned; the other teapot methods repeat this with
	/// their own clip names.
	/// </summary>
	public void PlayTeapotBeginAnimationL()
	{
		if (teapotL != null && teapotR != null)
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
	}
		
	public void PlayTeapotMiddleAnimationL()
	{
		if (teapotL != null && teapotR != null)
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
	}

	public void PlayTeapotEndAnimationL()
	{
		if (teapotL != null && teapotR != null)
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
	}

	public void PlayTeapotBeginAnimationR()
	{
		if (teapotL != null && teapotR != null)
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
	}

	public void PlayTeapotMiddleAnimationR()
	{
		if (teapotL != null && teapotR != null)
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
	}

	public void PlayTeapotEndAnimationR()
	{
		if (teapotL != null && teapotR != null)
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
	}

	/// <summary>
	/// The clip name carries the seat index, e.g. TeaAnimation_Begin2 or TeaAnimation_Begin2___turn
	/// for index 2.
	/// </summary>
	public void PlayTeaAnimationBegin(int index)
	{
		if (teapotL != null && teapotR != null)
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
	}

	/// <summary>
	/// This clip has no turned variant; Finish calls it to put the seat's tea back at rest.
	/// </summary>
	public void PlayTeaAnimationDefault(int index)
	{
		if (teapotL != null && teapotR != null)
		{
			if (!m_TeaAnimations[index].IsPlaying("TeaAnimation_Default" + index)) 
			{
				m_TeaAnimations[index].Play ("TeaAnimation_Default" + index);
			}
		}
	}

	/// <summary>
	/// No call is made while this seat's end clip is already playing.
	/// </summary>
	public void PlayTeaAnimationEnd(int index)
	{
		if (teapotL != null && teapotR != null)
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

}
