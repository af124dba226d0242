/// <summary>
/// Answers whether the server has told this user to skip a tutorial (TutorialBase2.Setup asks
/// before each tutorial starts; a skipped one ends at once). The server's skip note
/// (/tutorialskip/getskipnote, TutorialSkipNoteRecvModel) names no tutorial that the client reads
/// and nothing asks for it, so no tutorial is skipped.
/// </summary>
public class TutorialSkipController
{
	private static TutorialSkipController s_Instance;

	public static TutorialSkipController I
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new TutorialSkipController();
			}
			return s_Instance;
		}
	}

	public bool IsTutorialSkip(string tutorialName, int userId)
	{
		return false;
	}
}
