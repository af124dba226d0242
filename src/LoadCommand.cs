/// <summary>
/// A batch of downloads started together; WWWAllRequestCompleted names the batch that finished.
/// </summary>
public class LoadCommand
{
}
