namespace Drarivan.Models.Apis.Responses
{
    /// <summary>
    /// Response of the typed /user/login API.
    /// </summary>
    public class Login : Drarivan.Models.Login
    {
    }
}
