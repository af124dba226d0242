using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The islands shown in the friend-island dialog (MoveFriendIslandDialog): one FriendIslandIcon
/// per slot for the page of islands it is given, the player's own among them when on the page.
/// A tap on a friend's island (FriendIslandIcon) visits it.
/// </summary>
public class IslandBox : MonoBehaviour
{
	[SerializeField] private FriendIslandIcon m_IconPrefab;
	/// <summary>Where each island of a page stands.</summary>
	[SerializeField] private Transform[] m_IslandPoints = new Transform[0];
	[SerializeField] private Vector2 m_IconScale = Vector2.one;

	private FriendIslandIcon[] m_Icons = new FriendIslandIcon[0];
	private FriendIslandIcon m_MyIsland;

	/// <summary>Shows the page of islands; myIslandIndex is the player's own, -1 when not on the page.</summary>
	public void SetIslands(FriendListInfoModel[] islands, int myIslandIndex)
	{
		ClearIslands();
		m_Icons = new FriendIslandIcon[m_IslandPoints.Length];
		for (int i = 0; i < islands.Length && i < m_IslandPoints.Length; i++)
		{
			if (islands[i] != null)
			{
				m_Icons[i] = _CreateIcon(i, islands[i], i == myIslandIndex);
			}
		}
	}

	public void ClearIslands()
	{
		foreach (FriendIslandIcon icon in m_Icons)
		{
			if (icon != null)
			{
				Destroy(icon.gameObject);
			}
		}
		m_Icons = new FriendIslandIcon[0];
		m_MyIsland = null;
	}

	/// <summary>Puts a friend found just now on the page, in the first free slot (else the last).</summary>
	public void SetNewFriendIsland(FriendListInfoModel info)
	{
		if (m_Icons.Length == 0)
		{
			m_Icons = new FriendIslandIcon[m_IslandPoints.Length];
		}
		int slot = System.Array.IndexOf(m_Icons, null);
		if (slot < 0)
		{
			slot = m_Icons.Length - 1;
		}
		if (slot < 0)
		{
			return;
		}
		if (m_Icons[slot] != null)
		{
			Destroy(m_Icons[slot].gameObject);
		}
		m_Icons[slot] = _CreateIcon(slot, info, false);
	}

	public FriendIslandIcon GetMyIsland()
	{
		return m_MyIsland;
	}

	public void ShowIslandName(bool show)
	{
		foreach (FriendIslandIcon icon in m_Icons)
		{
			if (icon != null)
			{
				icon.ShowName(show);
			}
		}
	}

	public void DisableFireworkTrail()
	{
		foreach (FriendIslandIcon icon in m_Icons)
		{
			if (icon != null)
			{
				icon.DisableFireworksTrail();
			}
		}
	}

	/// <summary>Goes to the island of this icon.</summary>
	public void Visit(FriendIslandIcon icon)
	{
		FriendIslandController.MoveIsland(icon.userId.ToString(), icon.DetailInfo, false);
	}

	FriendIslandIcon _CreateIcon(int slot, FriendListInfoModel info, bool myIsland)
	{
		FriendIslandIcon icon = (FriendIslandIcon)Instantiate(m_IconPrefab);
		icon.transform.parent = m_IslandPoints[slot];
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one;
		icon.Setup(this, info, myIsland, m_IconScale);
		if (myIsland)
		{
			m_MyIsland = icon;
		}
		return icon;
	}
}
