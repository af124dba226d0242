/// <summary>
/// The explorer tuning the server may send (read through ExplorerParameterSettings while IsEnable is
/// set).
/// </summary>
public class ExplorerParameterModel
{
	public static bool IsEnable = false;

	/// <summary>
	/// Takes the explorer parameters from the server's answer. The parameter answer carries none, so the
	/// built-in values of ExplorerParameterSettings stay in force.
	/// </summary>
	public static void SetServerExplorerParameters(ServerParameterModel param)
	{
		IsEnable = false;
	}
}
