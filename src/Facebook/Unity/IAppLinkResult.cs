namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Result interface for AppLink results.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the url.
        /// </summary>
        /// <value>The url.</value>
        string Url { get; }

        /// <summary>
        /// Gets the target url.
        /// </summary>
        /// <value>The target url.</value>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the ref.
        /// </summary>
        /// <value>The ref.</value>
        string Ref { get; }

        /// <summary>
        /// Gets the extras.
        /// </summary>
        /// <value>The extras.</value>
        IDictionary<string, object> Extras { get; }
    }
}
