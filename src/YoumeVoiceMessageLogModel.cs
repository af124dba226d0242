/// <summary>
/// Reply of the chat voice-message log call; the client ignores it.
/// </summary>
public class YoumeVoiceMessageLogModel : BaseModel<YoumeVoiceMessageLogModel>
{
}
