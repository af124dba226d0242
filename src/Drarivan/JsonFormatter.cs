using System.Net;

namespace Drarivan
{
    /// <summary>
    /// Text helpers for showing JSON in logs.
    /// </summary>
    public static class JsonFormatter
    {
        /// <summary>
        /// Turns character entity references such as "&amp;lt;" back into the characters they
        /// stand for.
        /// </summary>
        public static string ReplaceEntityReference(string text)
        {
            return WebUtility.HtmlDecode(text);
        }
    }
}
