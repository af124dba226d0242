/// <summary>
/// The fishery tuning the server may send (set from /parameter/get, like FlowerBedSettingsModel and
/// ExplorerParameterModel); while it is not enabled the fishery runs on its own tables (FisherySettings).
/// </summary>
public class FisherySettingsModel
{
	public static bool IsEnable = false;

	/// <summary>
	/// Takes the fishery parameters from the server's answer. The parameter answer carries none, so the
	/// fishery's own tables stay in force.
	/// </summary>
	public static void SetServerFisheryParameters(ServerParameterModel param)
	{
		IsEnable = false;
	}
}
