/*
 * Manages a house that up to m_MaxEnteringCount characters enter through a single entry point,
 * walking through a threshold point to a stay point. Every instance adds itself to a static list
 * in Awake and removes itself in OnDestroy, and GetRandomDecoHouse samples that list. IsUsable
 * counts a character in and turns on the particles for the first one; Finish counts it out,
 * updates the lit windows and turns the particles off when the house is empty. OpenDoor and
 * CloseDoor keep a reference count of door requests, and each CloseDoor starts a timed run of
 * random clips and a sub-animation loop that lasts while anyone is inside.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DecoHouse : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 thresholdPoint;

		public Vector3 stayPoint;

		public float thresholdPointReachTime;

		public float stayPointReachTime;

		public float stayAnimTime;

		public bool isAutoDirection;

		public int minStayCount;

		public int maxStayCount;
	}

	/// <summary>
	/// Shared by every instance; a house is in this list from Awake until OnDestroy.
	/// </summary>
	private static List<DecoHouse> decoHouses = new List<DecoHouse>();

	[SerializeField]
	protected Vector3 m_EntryPoint;

	[SerializeField]
	protected Vector3 m_ThresholdPoint;

	[SerializeField]
	protected Vector3 m_StayPoint;

	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;

	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;

	[SerializeField]
	protected float m_StayAnimTime = 0.8f;

	[SerializeField]
	protected GameObject m_CloseDoorObject;

	[SerializeField]
	protected GameObject m_OpenDoorObject;

	[SerializeField]
	protected GameObject m_LightUpWindow;

	[SerializeField]
	protected GameObject m_LightDownWindow;

	[SerializeField]
	protected Animation[] m_AnimationList;

	[SerializeField]
	private bool m_isAutoDirection;

	[SerializeField]
	protected int m_MaxEnteringCount = 2;

	[SerializeField]
	protected int m_MinStayCount = 3;

	[SerializeField]
	protected int m_MaxStayCount = 5;

	[SerializeField]
	protected float m_ExitRoomInterval = 1f;

	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_DecoHouse;

	[SerializeField]
	private float m_AnimeMinTime = 4f;

	[SerializeField]
	private float m_AnimeMaxTime = 20f;

	[SerializeField]
	private bool m_isStayAnimation = true;

	[SerializeField]
	private List<GameObject> m_lightObjects = new List<GameObject>();

	[SerializeField]
	private List<GameObject> m_particles = new List<GameObject>();

	[SerializeField]
	private int m_subAnimeProb = 20;

	[SerializeField]
	private List<Animation> m_subAnimation = new List<Animation>();

	protected int m_EnteringCount;

	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor; the door object switches back to closed
	/// only when this returns to zero, and ResetDoor forces it to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;

	/// <summary>
	/// Animation stays locked while this is above zero, so RequestLockAnimation(true) and
	/// RequestLockAnimation(false) must be called in pairs.
	/// </summary>
	private int m_LockRequestCount;

	private float m_LastExitTime;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[1] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// The house has one entry point, so the index is ignored and the answer is whether the house
	/// is full.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		// Must follow one successful IsUsable; the decrement comes before ToggleLightUp so that
		// the windows reflect the remaining count.
		m_EnteringCount--;
		ToggleLightUp();
		if (!IsBusy())
		{
			foreach (GameObject particle in m_particles)
			{
				particle.SetActive(false);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static DecoHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}
		// Keeps only houses that still exist, have an object manager that reports IsFixed, and
		// have room left; the int overload of Random.Range excludes its upper bound, so each
		// remaining house is equally likely.
		DecoHouse[] source = (from house in decoHouses
			where !(house == null) && !(house.objManager == null) && house.objManager.IsFixed() && !house.IsAllBusy()
			select house).ToArray();
		if (source.Length == 0)
		{
			return null;
		}
		return source[UnityEngine.Random.Range(0, source.Length)];
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		if (0 >= m_MaxEnteringCount)
		{
			return null;
		}
		if ((entryPoint - charaOffset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		// Particles start only for the first character in, because this check runs before the
		// increment; Finish switches them off when the count returns to zero.
		if (!IsBusy())
		{
			foreach (GameObject particle in m_particles)
			{
				particle.SetActive(true);
			}
		}
		m_EnteringCount++;
		RoutineParam routineParam = new RoutineParam();
		routineParam.entryPoint = entryPoint;
		routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint);
		routineParam.stayPoint = RevisionTurn(m_StayPoint);
		routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
		routineParam.stayPointReachTime = m_StayPointReachTime;
		routineParam.stayAnimTime = m_StayAnimTime;
		routineParam.isAutoDirection = m_isAutoDirection;
		routineParam.minStayCount = m_MinStayCount;
		routineParam.maxStayCount = m_MaxStayCount;
		return CreateParam(changeState, routineParam);
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
		foreach (GameObject lightObject in m_lightObjects)
		{
			lightObject.SetActive(true);
		}
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
		ToggleLightUp();
		// Both coroutines start on every CloseDoor, including calls that leave the door open for
		// other characters.
		StartCoroutine(RandomAnimationPlay());
		StartCoroutine(RandomSubAnimation());
	}

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		if (m_LightDownWindow != null && m_LightUpWindow != null)
		{
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
		foreach (GameObject lightObject in m_lightObjects)
		{
			lightObject.SetActive(false);
		}
		StopAnimate();
	}

	public bool CanExitRoom()
	{
		// Returns true at most once per m_ExitRoomInterval seconds and records the time only on
		// success; with an interval of 1 after an exit at time 0, calls at 0.5 and 1.0 fail
		// because the test is strict, and a call at 1.5 succeeds.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		// Tap clips are skipped while any clip on this object is playing or while a lock request
		// is held.
		if (IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
		if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	public virtual void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation() && m_isStayAnimation)
		{
			// The int overload of Random.Range excludes its upper bound, so with 4 clips the index
			// is 0, 1 or 2, and the clip named DecoHouse plus that number is played.
			int animeIndex = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + animeIndex);
		}
	}

	public virtual void ToggleLightUp()
	{
		if (m_LightDownWindow != null && m_LightUpWindow != null)
		{
			// Lit windows and light objects follow IsBusy, so they switch off when the last
			// character leaves; the window pair is changed only when both objects are set.
			m_LightUpWindow.SetActive(IsBusy());
			m_LightDownWindow.SetActive(!IsBusy());
		}
		foreach (GameObject lightObject in m_lightObjects)
		{
			lightObject.SetActive(IsBusy());
		}
	}

	public virtual IEnumerator RandomAnimationPlay()
	{
		if (m_AnimationList.Length != 0)
		{
			// Elapsed time only adds the frame delta of each loop pass, not the time spent waiting
			// for a clip. A pass that picks a clip that is already playing waits one frame before the
			// next pass.
			float time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
			float t = 0f;
			while (t < time)
			{
				t += Time.deltaTime;
				int count = UnityEngine.Random.Range(0, m_AnimationList.Length);
				if (!m_AnimationList[count].isPlaying)
				{
					m_AnimationList[count].Play();
					yield return new WaitForSeconds(m_AnimationList[count].clip.length);
				}
				else
				{
					yield return null;
				}
			}
		}
		yield return null;
	}

	public virtual IEnumerator RandomSubAnimation()
	{
		if (m_subAnimation.Count == 0)
		{
			yield break;
		}
		while (IsBusy())
		{
			foreach (Animation anim in m_subAnimation)
			{
				if (anim.isPlaying)
				{
					continue;
				}
				int prob = UnityEngine.Random.Range(0, 100);
				// Range(0, 100) yields 0 to 99 and the test is inclusive, so with m_subAnimeProb
				// at 20 each idle sub animation starts with a chance of 21 in 100 every half
				// second.
				if (prob <= m_subAnimeProb)
				{
					anim.Play();
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	private void StopAnimate()
	{
		// Stops every clip in m_AnimationList; ResetDoor calls this after closing the door and
		// dimming the lights.
		if (m_AnimationList.Length != 0 && m_AnimationList != null)
		{
			for (int i = 0; i < m_AnimationList.Length; i++)
			{
				m_AnimationList[i].Stop();
			}
		}
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
