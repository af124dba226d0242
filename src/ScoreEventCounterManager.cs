using UnityEngine;

/// <summary>
/// The score event counter of the island screen (UI/DefaultUI/UIScoreEvent): its Objects show while
/// a score event takes reports, with the points gathered in it (UIPositionSetter places the counters
/// that show). The reward items of the breeding events fly to it (EventBreedManager).
/// </summary>
public class ScoreEventCounterManager : MonoBehaviour
{
	public static ScoreEventCounterManager sInstance;

	public GameObject m_Objects;
	public TextMeshHelper m_PointText;

	private void Awake()
	{
		sInstance = this;
		UIController.MakePlaceholder(this);
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	private void Update()
	{
		int scoreEventId = ScoreEventUtil.GetScoreEventReportableId();
		m_Objects.SetActive(0 <= scoreEventId);
		if (0 <= scoreEventId)
		{
			m_PointText.SetText(ScoreEventPrefsAccessor.GetTotalPoint(scoreEventId).ToString());
		}
	}
}
