using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The present box (opened by name "DialogPresentBox"): the presents the server keeps for the player.
/// Each list the server sends (/present/list, WebRequest.GetPresentList) is handed here
/// (SetPresentData, then SetPresentInfo for the present icon and the count). A present is taken with
/// its row's button, or all of them with "AcceptAllButton", through /present/accept: its item goes to
/// the player (ItemUtility.AddItem) and its id is kept (PlayerController.AddPresentId) and sent with
/// the next list, which lets it go once the server no longer holds the present.
/// </summary>
public class PresentBoxDialog : DialogBase
{
	private const float ROW_HEIGHT = 60f;

	/// <summary>The row each present is shown in (kept hidden; a copy is made for each present).</summary>
	public PresentBoxItem m_ItemPrefab;
	public Transform m_ItemRoot;
	public TextMeshHelper m_CountText;
	/// <summary>Shown while the box is empty.</summary>
	public GameObject m_EmptyText;

	private List<PresentListModel.Present> m_Presents = new List<PresentListModel.Present>();
	private List<PresentBoxItem> m_Items = new List<PresentBoxItem>();

	protected override void Awake()
	{
		base.Awake();
		m_ItemPrefab.gameObject.SetActive(false);
	}

	/// <summary>
	/// Takes the server's list. A list asked for with the kept ids (not an accept's answer) shows
	/// which of them the server has let go: those are no longer kept.
	/// </summary>
	public void SetPresentData(PresentListModel data, bool isAccepted)
	{
		if (!isAccepted)
		{
			foreach (long id in PlayerController.GetPresentIds().ToArray())
			{
				if (!data.list.Exists(present => present.id == id))
				{
					PlayerController.RemovePresentId(id);
				}
			}
		}
		m_Presents = new List<PresentListModel.Present>(data.list);
		if (IsOpening())
		{
			ShowItems();
		}
	}

	/// <summary>
	/// The present icon of the island screen shows while the box holds presents; the dialog shows
	/// how many.
	/// </summary>
	public void SetPresentInfo(PresentListModel data)
	{
		UIController.SetPresentIconVisibility(0 < data.list.Count);
		m_CountText.SetText(data.list.Count.ToString());
		m_EmptyText.SetActive(data.list.Count == 0);
	}

	protected override void StartOpen()
	{
		ShowItems();
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		case "AcceptAllButton":
			Accept(new List<PresentListModel.Present>(m_Presents));
			break;
		case "AcceptButton":
			if (iButton.ButtonNo < m_Presents.Count)
			{
				Accept(new List<PresentListModel.Present> { m_Presents[iButton.ButtonNo] });
			}
			break;
		}
	}

	private void Accept(List<PresentListModel.Present> presents)
	{
		if (presents.Count == 0)
		{
			return;
		}
		List<string> ids = presents.ConvertAll(present => present.id.ToString());
		WebRequest.sInstance.AcceptPresent(string.Join(",", ids.ToArray()), delegate(PresentListModel result)
		{
			foreach (PresentListModel.Present present in presents)
			{
				ItemUtility.AddItem(present.item, present.itemCount);
				PlayerController.AddPresentId(present.id);
			}
			SetPresentData(result, true);
			SetPresentInfo(result);
		});
	}

	/// <summary>
	/// One row a present, from the top.
	/// </summary>
	private void ShowItems()
	{
		foreach (PresentBoxItem item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
		for (int i = 0; i < m_Presents.Count; i++)
		{
			PresentBoxItem item = (PresentBoxItem)Instantiate(m_ItemPrefab);
			item.transform.parent = m_ItemRoot;
			item.transform.localPosition = new Vector3(0f, -ROW_HEIGHT * i, 0f);
			item.transform.localScale = Vector3.one;
			item.gameObject.SetActive(true);
			item.SetData(m_Presents[i], i, gameObject);
			m_Items.Add(item);
		}
	}
}
