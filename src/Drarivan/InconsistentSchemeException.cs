/*
 * Exceptions for data that does not match the expected type layout: a required field that is
 * missing, or a subclass label that is not known. The abstract base keeps the serialization
 * context and builds Message from the subclass text, a separator line and the stack trace.
 */
using System;

namespace Drarivan
{
    public abstract class InconsistentSchemeException : Exception
    {
        public SerializationContext context;

        protected abstract string CreateMessage();

        /// <summary>
        /// InconsistentScheme
        /// </summary>
        public InconsistentSchemeException(SerializationContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// StackTrace is null until the exception has been thrown, so reading Message before the
        /// throw gives an empty detail part.
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format("{0}\n============\n{1}", CreateMessage(), CreateDetailedMessage());
            }
        }

        private string CreateDetailedMessage()
        {
            return this.StackTrace;
        }
    }

    public class FieldNotFoundException : InconsistentSchemeException
    {
        public System.Type type;
        public string field;

        /// <summary>
        /// FieldNotFound
        /// </summary>
        public FieldNotFoundException(SerializationContext context, System.Type type, string field) : base(context)
        {
            this.type = type;
            this.field = field;
        }

        protected override string CreateMessage()
        {
            // The Japanese text says the field has not been set on the type.
            return string.Format("{0}に{1}がセットされていません", type, field);
        }
    }

    public class SubClassNotFoundException : InconsistentSchemeException
    {
        public System.Type type;
        public object label;

        /// <summary>
        /// SubClassNotFound
        /// </summary>
        public SubClassNotFoundException(SerializationContext context, System.Type type, object label) : base(context)
        {
            this.type = type;
            this.label = label;
        }

        protected override string CreateMessage()
        {
            // The Japanese text says an invalid subclass was given for the type.
            return string.Format("{0}に対して不正なサブクラス({1})が指定されています", type, label);
        }
    }
}
