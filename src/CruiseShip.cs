/*
 * Drives one cruise ship's door, flag, wave and particle visuals by switching child GameObjects on
 * and off. The door is reference-counted: each non-tap OpenDoor must be matched by a CloseDoor,
 * whether called directly or queued through AsyncDoorClose and fired later by Update. Player taps
 * toggle the door only when no counted opens are pending. Update also shows the new-customer flag
 * instead of the normal flag while an effect object, handed in by SetEffect, is set.
 */
using UnityEngine;
using System.Collections.Generic;

//=========================================================
/// <summary>
/// 泥申入の社本牢...
/// </summary>
//=========================================================
public class CruiseShip : MonoBehaviour
{
	/// <summary>
	/// The open and closed door objects are always switched as a pair, so only one of them is
	/// visible at a time.
	/// </summary>
	public GameObject DoorOpenObj;
	public GameObject DoorCloseObj;
	public Transform DoorPoint;

	public GameObject WaveObj;
	public GameObject FlagObj;
	public GameObject FlagNewCustomerObj;
	public GameObject ParticleObj;

	/// <summary>
	/// Count of outstanding non-tap OpenDoor calls. For example, two OpenDoor calls followed by one
	/// CloseDoor leave it at 1, so the door stays open.
	/// </summary>
	private int m_DoorRef = 0;

	/// <summary>
	/// Set only by a player tap. Every counted open or close resets it to false, so the next tap
	/// after one of those opens the door.
	/// </summary>
	private bool m_DoorOpen = false;

	/// <summary>
	/// Non-null while a new-customer effect is attached. Update reads it every frame to pick which
	/// flag is shown.
	/// </summary>
	private GameObject m_EffectObj;

	private List<Customer> m_CustomerList = new List<Customer>();
	/// <summary>
	/// Remaining seconds for each queued delayed close. Each entry produces exactly one counted
	/// CloseDoor when it reaches zero.
	/// </summary>
	private List<float> m_DoorCloseList = new List<float>();

	//=========================================================
	/// <summary>
	/// 兎守...
	/// </summary>
	//=========================================================
	private void Start()
	{
		Clear();
	}

	//=========================================================
	/// <summary>
	/// 兎守...
	/// </summary>
	//=========================================================
	private void Update()
	{
		if (m_EffectObj != null)
		{
			if (FlagObj.gameObject.activeInHierarchy == true)
			{
				FlagObj.gameObject.SetActive(false);
			}

			if (FlagNewCustomerObj.gameObject.activeInHierarchy == false)
			{
				FlagNewCustomerObj.gameObject.SetActive(true);
			}
		}
		else
		{
			if (FlagObj.gameObject.activeInHierarchy == false)
			{
				FlagObj.gameObject.SetActive(true);
			}

			if (FlagNewCustomerObj.gameObject.activeInHierarchy == true)
			{
				FlagNewCustomerObj.gameObject.SetActive(false);
			}
		}

		// Counts every timer down by the frame time. An expired entry is removed and triggers
		// CloseDoor, and i is stepped back so the entry that shifts into slot i is not skipped
		// this frame.
		for (int i = 0; i < m_DoorCloseList.Count; i++)
		{
			float trg_time = m_DoorCloseList[i];
			trg_time -= Time.deltaTime;

			if (trg_time <= 0f)
			{
				trg_time = 0f;

				m_DoorCloseList.RemoveAt(i);

				CloseDoor();
				i--;
			}
			else
			{
				m_DoorCloseList[i] = trg_time;
			}
		}
	}

	//=========================================================
	/// <summary>
	/// 歖嵎...
	/// </summary>
	//=========================================================
	public void Clear()
	{
		m_DoorOpen = false;

		m_DoorRef = 0;

		m_EffectObj = null;

		m_DoorCloseList.Clear();

		// Called with the counter already at zero, so the decrement goes negative, is clamped back
		// to 0, and the closed door visuals are forced on.
		CloseDoor();
	}

	//=========================================================
	/// <summary>
	/// 湛で侭垂...
	/// </summary>
	//=========================================================
	public void OpenDoor(bool tap = false)
	{
		// Taps skip the counter. Only the call that takes the count from 0 to 1 changes the
		// visuals; later nested opens just add to the count.
		if (tap == false)
		{
			m_DoorOpen = false;

			m_DoorRef++;
			if (m_DoorRef != 1)
			{
				return;
			}
		}

		if (DoorCloseObj != null)
		{
			DoorCloseObj.SetActive(false);
		}

		if (DoorOpenObj != null)
		{
			DoorOpenObj.SetActive(true);
		}
	}

	//=========================================================
	/// <summary>
	/// 湛で侭垂...
	/// </summary>
	//=========================================================
	public void CloseDoor(bool tap = false)
	{
		if (tap == false)
		{
			m_DoorOpen = false;
			
			m_DoorRef--;
			// The door stays open while other counted opens remain. At zero or below, the count is
			// clamped to 0 before the closed visuals are shown.
			if (m_DoorRef > 0)
			{
				return;
			}

			m_DoorRef = 0;
		}

		if (DoorOpenObj != null)
		{
			DoorOpenObj.SetActive(false);
		}

		if (DoorCloseObj != null)
		{
			DoorCloseObj.SetActive(true);
		}
	}

	//=========================================================
	/// <summary>
	/// Set Wave アクション 垂...
	/// </summary>
	//=========================================================
	public void SetWaveAct(bool act)
	{
		if (WaveObj != null)
		{
			WaveObj.SetActive(act);
		}
	}


	//=========================================================
	/// <summary>
	/// 兜掴を確す...
	/// </summary>
	//=========================================================
	public void ReleaseCutomer()
	{
		foreach(var customer in m_CustomerList)
		{
			// Hands every customer tracked by this ship back to the customer manager, then empties
			// the list.
			CustomerManager.sInstance.Release(customer);
		}

		m_CustomerList.Clear();
	}

	//=========================================================
	/// <summary>
	/// タップアクション...
	/// </summary>
	//=========================================================
	public void TapAction()
	{
		if (Singleton<WelComeManager>.I.EffectStart() == true)
		{
			return;
		}

		// Taps are ignored while the welcome effect runs or while any counted open is outstanding.
		// Otherwise each tap plays the door sound and flips the door state.
		if (m_DoorRef == 0)
		{
			if (m_DoorOpen == false)
			{
				SoundManager.SE pse = SoundManager.SE.SHIPDOOR;
				SoundManager.GetInstance().Play((SoundManager.SE)pse);

				m_DoorOpen = true;

				OpenDoor(true);
			}
			else
			{
				SoundManager.SE pse = SoundManager.SE.SHIPDOOR;
				SoundManager.GetInstance().Play((SoundManager.SE)pse);

				m_DoorOpen = false;

				CloseDoor(true);
			}
		}
	}

	//=========================================================
	/// <summary>
	/// ☆...
	/// </summary>
	//=========================================================
	public void SetPosition(Vector3 pos)
	{
		this.transform.position = pos;
	}

	//=========================================================
	/// <summary>
	/// エフェクト...
	/// </summary>
	//=========================================================
	public void SetEffect(GameObject effect)
	{
		m_EffectObj = effect;
	}

	//=========================================================
	/// <summary>
	/// 湛で侭垂...
	/// </summary>
	//=========================================================
	public bool AsyncDoorClose(float time)
	{
		// Only queues the timer, which Update consumes. The return value is always true.
		m_DoorCloseList.Add(time);

		return true;
	}

	//=========================================================
	/// <summary>
	/// 銚...
	/// </summary>
	//=========================================================
	private Vector3 GetFlagPosition()
	{
		// Returns the position of whichever flag is active, checking the normal flag first.
		// Returns Vector3.zero when neither flag is active.
		if (FlagObj != null && FlagObj.activeInHierarchy == true)
		{
			return FlagObj.transform.position;
		}

		if (FlagNewCustomerObj != null && FlagNewCustomerObj.activeInHierarchy == true)
		{
			return FlagNewCustomerObj.transform.position;
		}

		return Vector3.zero;
	}

	//=========================================================
	/// <summary>
	/// パーティクル...
	/// </summary>
	//=========================================================
	public void SetParticleObj(bool act)
	{
		if(ParticleObj != null)
		{
			ParticleObj.SetActive(act);
		}
	}
}
