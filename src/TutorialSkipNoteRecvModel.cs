/// <summary>
/// Reply of /tutorialskip/getskipnote; no field of it is read.
/// </summary>
public class TutorialSkipNoteRecvModel : BaseModel<TutorialSkipNoteRecvModel>
{
}
