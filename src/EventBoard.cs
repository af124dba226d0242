using UnityEngine;

/// <summary>
/// The event board of the cat shop (GameController.m_EventBoard, set by EventFunction.InitEventBoard
/// when the shop is made): it stands while the server shows it (EventController.IS_EVENT_BOARD_ENABLE)
/// with the running event's picture, and plays its achievement animation when an item-count event's
/// goal is reached (EventObjectsController). Its balloon flies while the server shows it
/// (IS_EVENT_BALLOON_ENABLE) and once such a goal is reached.
/// </summary>
public class EventBoard : EventBreedBoard
{
	public GameObject m_Board;
	public GameObject m_BoardImages;
	public GameObject m_Balloon;
	public GameObject m_BalloonImages;

	private bool m_IsBalloonShown;

	private void Awake()
	{
		UIController.MakePlaceholder(this);
	}

	private void Start()
	{
		EventFunction.InitEventBoard(gameObject);
	}

	private void Update()
	{
		m_Board.SetActive(EventController.IS_EVENT_BOARD_ENABLE);
		if (m_Board.activeSelf)
		{
			EventFunction.UpdateBoardInnerPic(m_BoardImages);
		}
		m_Balloon.SetActive(EventController.IS_EVENT_BALLOON_ENABLE || m_IsBalloonShown);
		if (m_Balloon.activeSelf)
		{
			EventFunction.UpdateBalloonInnerPic(m_BalloonImages);
		}
	}

	public void ShowBalloon()
	{
		m_IsBalloonShown = true;
	}
}
