using UnityEngine;

/// <summary>
/// The ANIMAL popup over a pen (Tutorial.PopupType.ANIMAL): a tap on the pen takes the items its
/// animals gave, else opens this popup with its animals' feed and the count held (its item
/// "Dialog"). Pressed, the feed is taken up: dragged over the pen's hungry animals it feeds each
/// (AnimalManager.Feed); let go, the popup closes. It reports to TutorialController as
/// ProcessingFacilityUI does.
/// </summary>
public class AnimalPopup : Popup
{
	public static AnimalPopup sInstance;

	public ItemIconSprite m_FeedIcon;
	public TextMeshHelper m_FeedCount;

	private DomesticAnimalManager m_Pen;
	private bool m_Holding;

	void Awake()
	{
		sInstance = this;
		gameObject.SetActive(false);
	}

	/// <summary>A tap on a pen or on one of its animals.</summary>
	public static void OnTapPen(DomesticAnimalManager pen)
	{
		if (pen.HasCompletionItem)
		{
			pen.GetCompletionItem();
			AutoSave.SaveWhenNextFrame();
			return;
		}
		pen.PopUpOpen();
		AnimalManager animal = pen.m_AnimalsObject.GetComponentInChildren<AnimalManager>(true);
		if (sInstance == null || animal == null)
		{
			return;
		}
		sInstance.m_Pen = pen;
		sInstance.OpenByWorldPosition(pen.transform.position + Vector3.up * 3f, true);
		sInstance.m_FeedIcon.SetSprite(animal.FeedItem);
		sInstance.m_FeedCount.SetText(Util.FormatItemCount(PlayerController.GetItemCount(animal.FeedItem)));
		TutorialController.OnPopUpOpen(Tutorial.PopupType.ANIMAL, pen.name);
	}

	/// <summary>The feed is pressed: it is taken up.</summary>
	void ButtonPressed(ButtonManager button)
	{
		m_Holding = true;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
		TutorialController.OnTapPopupItem(button.name);
	}

	protected override void Update()
	{
		base.Update();
		if (!m_Holding)
		{
			return;
		}
		Vector3 position = Input.mousePosition;
		bool held = Input.GetMouseButton(0);
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			held = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
		}
		if (!held)
		{
			Close();
			return;
		}
		RaycastHit hit;
		if (Physics.Raycast(GameCamera.Get().ScreenPointToRay(position), out hit))
		{
			AnimalManager animal = hit.transform.GetComponent<AnimalManager>();
			if (animal != null && animal.transform.IsChildOf(m_Pen.transform) && animal.Feed())
			{
				m_FeedCount.SetText(Util.FormatItemCount(PlayerController.GetItemCount(animal.FeedItem)));
				AutoSave.SaveWhenNextFrame();
			}
		}
	}

	public override void Close()
	{
		m_Holding = false;
		m_Pen = null;
		base.Close();
		TutorialController.OnPopUpClose(Tutorial.PopupType.ANIMAL);
	}
}
