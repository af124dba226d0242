/// <summary>
/// States of the chat login (YoumeIMController.LoginState) by the names the chat screens use.
/// </summary>
public static class LoginState
{
	public const ProcessState NotLogined = ProcessState.Init;
}
