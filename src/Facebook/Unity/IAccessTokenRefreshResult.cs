namespace Facebook.Unity
{
    /// <summary>
    /// Interface for results returned from Access Token Refresh calls <See cref="FacebookBase.RefreshCurrentAccessToken" /> />
    /// </summary>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// The new Access Token.
        /// </summary>
        AccessToken AccessToken { get; }
    }
}
