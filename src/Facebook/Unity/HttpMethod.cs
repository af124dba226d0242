namespace Facebook.Unity
{
    /// <summary>
    /// HTTP Methods for SDK's internal web requests
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// HTTP GET
        /// </summary>
        GET,

        /// <summary>
        /// HTTP POST
        /// </summary>
        POST,

        /// <summary>
        /// HTTP Delete
        /// </summary>
        DELETE,
    }
}
