using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rod box's dialog (the object "FishingRodPopUp" under the UI, opened by that name when the rod
/// box beside the fishing place is tapped): one button a rod the player owns (Menu/FrontPage/Button_&lt;i&gt;,
/// in the order of FishingController.m_RodList, as GetUsingRodIndex counts them), and the chosen rod's
/// panel (Info): its casts left, the time left on its repair, EquipButton (a rod that is not broken is
/// equipped) and RepairButton (a broken rod is repaired, one rod at a time; FishingRodRepairer).
/// The fishing tutorials are told of each tap.
/// </summary>
public class FishingRodDialog : DialogBase
{
	public const string DIALOG_NAME = "FishingRodPopUp";

	/// <summary>The rod list.</summary>
	[Serializable]
	public class MenuParts
	{
		public Transform m_FrontPage;
	}

	/// <summary>The chosen rod's panel.</summary>
	[Serializable]
	public class InfoParts
	{
		public TextMeshHelper m_CountText;
		public TextMeshHelper m_TimeText;
		public GameObject m_EquipButton;
		public GameObject m_RepairButton;
	}

	private const float BUTTON_SPACE = 1.2f;

	private static FishingRodDialog s_Instance;

	/// <summary>The button each rod is shown with (kept hidden; a copy is made for each rod).</summary>
	public ButtonManager m_RodButtonPrefab;
	public MenuParts m_Menu;
	public InfoParts m_Info;

	private List<ItemList> m_Rods = new List<ItemList>();
	private List<ButtonManager> m_RodButtons = new List<ButtonManager>();
	private ItemList m_SelectRod = ItemList.NONE;

	/// <summary>The dialog (made under the UI the first time it is asked for).</summary>
	public static new FishingRodDialog sInstance
	{
		get
		{
			if (s_Instance == null && UIController.sInstance != null)
			{
				s_Instance = UIController.GetDialog<FishingRodDialog>(DIALOG_NAME);
			}
			return s_Instance;
		}
	}

	protected override void Awake()
	{
		s_Instance = this;
		base.Awake();
		m_RodButtonPrefab.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	/// <summary>
	/// Brings the rods' repairs up to now (ends those whose time has passed, also while the game was
	/// closed) and shows the chosen rod's time left.
	/// </summary>
	public void GetDiffTime()
	{
		FishingController.ResumeRodRepaier();
		_ShowInfo();
	}

	protected override void StartOpen()
	{
		// The dialog opens on a tap on the rod box.
		Tutorial_FishingEquipRod.OnTapRodButton();
		Tutorial_FishingRepairRod.OnTapRodRepairPoint();
		m_SelectRod = FishingController.GetEquipRod();
		_ShowRods();
		GetDiffTime();
	}

	protected override void Opened()
	{
		CheckTouch();
		_ShowInfo();
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(name);
			break;
		case "EquipButton":
			if (_CanEquip(m_SelectRod))
			{
				FishingController.EquipRod(m_SelectRod);
				Tutorial_FishingEquipRod.OnTapEquipRod();
				_ShowInfo();
			}
			break;
		case "RepairButton":
			if (_CanRepair(m_SelectRod))
			{
				FishingController.StartRepairRod(m_SelectRod);
				Tutorial_FishingRepairRod.OnTapRepairButton();
				_ShowInfo();
			}
			break;
		default:
			if (iButton.name.StartsWith("Button_") && iButton.ButtonNo < m_Rods.Count)
			{
				m_SelectRod = m_Rods[iButton.ButtonNo];
				Tutorial_FishingEquipRod.OnTapRod();
				Tutorial_FishingRepairRod.OnTapRod(m_SelectRod);
				_ShowInfo();
			}
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	private static bool _CanEquip(ItemList rod)
	{
		return rod != ItemList.NONE && rod != FishingController.GetEquipRod() && !FishingController.IsRodBroken(rod.ToString());
	}

	private static bool _CanRepair(ItemList rod)
	{
		return rod != ItemList.NONE && FishingController.IsRodBroken(rod.ToString()) && !FishingController.IsRepairingRodExist();
	}

	/// <summary>One button a rod the player owns, from the top.</summary>
	private void _ShowRods()
	{
		foreach (ButtonManager button in m_RodButtons)
		{
			Destroy(button.gameObject);
		}
		m_RodButtons.Clear();
		m_Rods.Clear();
		foreach (string rodName in FishingController.sInstance.m_RodList.Keys)
		{
			int index = m_Rods.Count;
			m_Rods.Add(GameController.GetItemNameByName(rodName));
			ButtonManager button = (ButtonManager)Instantiate(m_RodButtonPrefab);
			button.name = "Button_" + index;
			button.ButtonNo = index;
			button.transform.parent = m_Menu.m_FrontPage;
			button.transform.localPosition = new Vector3(0f, -BUTTON_SPACE * index, 0f);
			button.transform.localScale = Vector3.one;
			button.gameObject.SetActive(true);
			m_RodButtons.Add(button);
		}
	}

	private void _ShowInfo()
	{
		if (m_SelectRod == ItemList.NONE)
		{
			m_Info.m_CountText.SetText(string.Empty);
			m_Info.m_TimeText.SetText(string.Empty);
			m_Info.m_EquipButton.SetActive(false);
			m_Info.m_RepairButton.SetActive(false);
			return;
		}
		string rodName = m_SelectRod.ToString();
		m_Info.m_CountText.SetText(FishingController.GetRodCount(rodName) + "/" + FishingController.GetRodParam(m_SelectRod).MaxCount);
		m_Info.m_TimeText.SetText(FishingController.GetRepairTime(rodName));
		m_Info.m_EquipButton.SetActive(_CanEquip(m_SelectRod));
		m_Info.m_RepairButton.SetActive(_CanRepair(m_SelectRod));
	}
}
