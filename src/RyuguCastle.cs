/*
 * Switches a castle model between two layouts by toggling door and starfish objects, skipping any
 * that are unassigned. In the cover layout both doors are closed and the starfish are hidden. In
 * the start layout the 2F door is open, the starfish are shown, and the 1F door is open only when
 * requested.
 */
using UnityEngine;

/// <summary>
/// 竜宮城のギミック.
/// </summary>
public class RyuguCastle : MonoBehaviour 
{
	[SerializeField]
	GameObject m_1FDoorClose;

	[SerializeField]
	GameObject m_1FDoorOpen;

	[SerializeField]
	GameObject m_2FDoorClose;

	[SerializeField]
	GameObject m_2FDoorOpen;

	[SerializeField]
	GameObject m_StarFish1;

	[SerializeField]
	GameObject m_StarFish2;

	public void CoverInit()
	{
		if(m_1FDoorClose != null) {
			m_1FDoorClose.SetActive(true);
		}
		if(m_1FDoorOpen != null) {
			m_1FDoorOpen.SetActive(false);
		}
		
		if(m_2FDoorClose != null) {
			m_2FDoorClose.SetActive(true);
		}
		if(m_2FDoorOpen != null) {
			m_2FDoorOpen.SetActive(false);
		}

		if(m_StarFish1 != null) {
			m_StarFish1.SetActive(false);
		}

		if(m_StarFish2 != null) {
			m_StarFish2.SetActive(false);
		}
	}
	
	public void StartInit(bool open = false)
	{
		if(m_2FDoorClose != null) {
			m_2FDoorClose.SetActive(false);
		}
		if(m_2FDoorOpen != null) {
			m_2FDoorOpen.SetActive(true);
		}
		
		if(m_StarFish1 != null) {
			m_StarFish1.SetActive(true);
		}
		
		if(m_StarFish2 != null) {
			m_StarFish2.SetActive(true);
		}

		// Only the 1F door depends on the argument; RyuguBook's Clear calls this with the default,
		// so that door starts closed.
		if(open == true) {
			// 開いた時.
			if(m_1FDoorClose != null) {
				m_1FDoorClose.SetActive(false);
			}
			if(m_1FDoorOpen != null) {
				m_1FDoorOpen.SetActive(true);
			}
		}else {
			// 閉じた時.
			if(m_1FDoorClose != null) {
				m_1FDoorClose.SetActive(true);
			}
			if(m_1FDoorOpen != null) {
				m_1FDoorOpen.SetActive(false);
			}
		}


		
	}
}
