/*
 * Wraps a deserialization failure together with a captured copy of the serialization context and
 * the original exception, and prints both.
 */
namespace Drarivan
{
    public class FailedToDeserializeException : System.Exception
    {
        public CapturedSerializationContext context;
        public System.Exception exception;

        /// <summary>
        /// FailedToDeserialize
        /// </summary>
        public FailedToDeserializeException(SerializationContext context, System.Exception exception)
        {
            this.context = new CapturedSerializationContext(context);
            this.exception = exception;
        }

        public override string ToString()
        {
            // Prints the context, a blank line, then the wrapped exception. The wrapped exception
            // is kept in a field and is not passed on as InnerException.
            return string.Format("{0}\n\n{1}", context, exception);
        }
    }
}
