/// <summary>
/// The island's objects that answer an item-count event's reached goal (WebRequest.
/// SetItemGetCountEventParameters): the cat shop's event board and its balloon.
/// </summary>
public class EventObjectsController
{
	private static EventObjectsController m_Instance = null;

	private EventObjectsController()
	{
	}

	public static EventObjectsController I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new EventObjectsController();
			}
			return m_Instance;
		}
	}

	public void EnableBoardAction()
	{
		EventBoard board = GetBoard();
		if (board != null)
		{
			board.EnableAchieveAction();
		}
	}

	public void ShowBalloon()
	{
		EventBoard board = GetBoard();
		if (board != null)
		{
			board.ShowBalloon();
		}
	}

	private static EventBoard GetBoard()
	{
		return GameController.sInstance != null ? GameController.sInstance.m_EventBoard : null;
	}
}
