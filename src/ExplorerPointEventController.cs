/// <summary>
/// The player's progress in the explorer point event (points, their count, the presents got), kept
/// for the event whose key it was started with; a new key starts it again.
/// </summary>
public class ExplorerPointEventController
{
	private static ExplorerPointEventController m_Instance = null;

	public ExplorerPointEventSaveModel m_SaveData = new ExplorerPointEventSaveModel();

	private ExplorerPointEventController()
	{
	}

	public static ExplorerPointEventController I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new ExplorerPointEventController();
			}
			return m_Instance;
		}
	}

	public bool IsNewEvent(string key)
	{
		return m_SaveData.key != key;
	}

	public void Initialize(string key)
	{
		m_SaveData = new ExplorerPointEventSaveModel();
		m_SaveData.key = key;
	}
}
