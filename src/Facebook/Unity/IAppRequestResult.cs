namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface for results returned from app requests calls <see cref="FacebookBase.AppRequest"/>
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the ID of the request.
        /// </summary>
        /// <value>The ID of the request.</value>
        string RequestID { get; }

        /// <summary>
        /// Gets the user IDs of the people who were sent the app request.
        /// </summary>
        /// <value>The enumerator of user IDs.</value>
        IEnumerable<string> To { get; }
    }
}
