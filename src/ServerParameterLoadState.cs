/// <summary>
/// Shared flags recording whether the server parameter request finished and succeeded.
/// </summary>
public static class ServerParameterLoadState
{
	public static bool m_HasServerParamLoaded = false;
	public static bool m_IsServerRequestSuccess = false;
}
