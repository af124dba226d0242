/// <summary>
/// The player's progress in the flower point event (points, their count, the presents got), kept
/// for the event whose key it was started with; a new key starts it again.
/// </summary>
public class FlowerPointEventController
{
	private static FlowerPointEventController m_Instance = null;

	public FlowerPointEventSaveModel m_SaveData = new FlowerPointEventSaveModel();

	private FlowerPointEventController()
	{
	}

	public static FlowerPointEventController I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new FlowerPointEventController();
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
		m_SaveData = new FlowerPointEventSaveModel();
		m_SaveData.key = key;
	}
}
