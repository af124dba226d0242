/*
 * Adds level-named logging calls to any IInstanceLogger. Each call is compiled away unless its
 * symbol is defined, and only Error writes anything.
 */
namespace Drarivan
{
    public static class IInstanceLoggerExtensions
    {
        [System.Diagnostics.Conditional("TRACE_LOG_ENABLED")]
        public static void Trace(this IInstanceLogger logger, string obj, params object[] args)
        {
        }
        [System.Diagnostics.Conditional("DEBUG_LOG_ENABLED")]
        public static void Debug(this IInstanceLogger logger, string obj, params object[] args)
        {
        }
        [System.Diagnostics.Conditional("WARNING_LOG_ENABLED")]
        public static void Warning(this IInstanceLogger logger, string obj, params object[] args)
        {
        }
        [System.Diagnostics.Conditional("ERROR_LOG_ENABLED")]
        public static void Error(this IInstanceLogger logger, string obj, params object[] args)
        {
            // The instance's string form is added as a bracketed prefix, so "x" logged from an
            // instance printing as "Room" becomes "[Room]x".
            logger.logger.Error(string.Format("[{0}]", logger) + obj, args);
        }
    }
}
