/*
 * Describes the outcome of an operation with an error type, a display message, an extra message,
 * an optional exception and a numeric code. The static constructor builds shared instances for
 * common client and network failures once, and AssignCode tags each with a client code.
 * NetworkError and ClientError replace the display message with a localized string and build their
 * code from the assigned client code, while the base class uses its id field. CreateUnknown sorts
 * a raw message into a network or client error by its text.
 */
using System;

namespace Drarivan
{
    public class Error
    {
        /// <summary>
        /// Only the fields tagged SerializableField are filled, under the keys type, message and
        /// id; m_clientMessage and the flags are not tagged.
        /// </summary>
        [SerializableField("type")]
        protected ErrorType m_errorType;
        [SerializableField("message")]
        protected string m_message;
        private string m_clientMessage;
        [SerializableField("id")]
        protected int id;

        public static Error SimulatedError;
        public static Error None;
        public static Error Unknown;
        public static Error FailedToDeserialize;
        public static Error FailedToCreateWebSocketConnection;
        public static Error FailedToWaitToServerCallbackWebSocketConnection;
        public static Error IPUnreachable;
        public static Error PingTimeOut;
        public static Error NetworkError;
        public static Error AssetLoadingError;

        private bool m_isClientError;
        protected ClientErrorCode m_code;

        public Error()
        {
        }

        /// <summary>
        /// Assigning message goes through the property setter, so the text lands in m_clientMessage
        /// and the getter returns it ahead of m_message.
        /// </summary>
        protected Error(string message, string extMessage, ErrorType errorType, bool isWWWError = false, System.Exception exception = null)
        {
            this.message = message;
            this.extMessage = extMessage;
            this.m_errorType = errorType;
            this.isWWWError = isWWWError;
            this.exception = exception;
        }


        /// <summary>
        /// AssignCode returns the same instance, so each static field holds the object with its
        /// client code already set. None and AssetLoadingError leave isWWWError false; the other
        /// instances set it to true.
        /// </summary>
        static Error()
        {
            SimulatedError = new ClientError("Simulated Error", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.SIMULATED_ERROR);
            None = new Error("OK", "None", ErrorType.NONE).AssignCode(ClientErrorCode.NONE);
            Unknown = new ClientError("Unknown", ErrorType.UNKNOWN, true).AssignCode(ClientErrorCode.UNKNOWN);
            FailedToDeserialize = new ClientError("Failed to deserialize", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.FAILED_TO_DESERIALIZE);
            FailedToCreateWebSocketConnection = new NetworkError("Failed to create websocket connection", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.FAILED_TO_CREATE_WEBSOCKET_CONNECTION);
            FailedToWaitToServerCallbackWebSocketConnection = new NetworkError("Failed to wait to server callback websocket connection", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.FAILED_TO_WAIT_TO_SERVER_CALLBACK_WEBSOCKET_CONNECTION);
            IPUnreachable = new NetworkError("IPUnreachable", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.IP_UNREACHABLE);
            PingTimeOut = new NetworkError("PingTimeOut", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.PING_TIME_OUT);
            NetworkError = new NetworkError("NetworkError", ErrorType.CRITICAL, true).AssignCode(ClientErrorCode.NETWORK_ERROR);
            AssetLoadingError = new ClientError("AssetLoadingError", ErrorType.CRITICAL).AssignCode(ClientErrorCode.ASSET_LOADING_ERROR);
        }

        public bool hasError
        {
            get
            {
                return m_errorType != ErrorType.NONE;
            }
        }

        /// <summary>
        /// Four types count as critical. NONE, NON_CRITICAL and any other type do not.
        /// </summary>
        public bool hasCriticalError
        {
            get
            {
                return m_errorType == ErrorType.CRITICAL ||
                   m_errorType == ErrorType.UNKNOWN ||
                   m_errorType == ErrorType.FORCE_UPDATE ||
                   m_errorType == ErrorType.BANNED;

            }
        }

        public bool hasUpdateRequest
        {
            get
            {
                return m_errorType == ErrorType.FORCE_UPDATE;
            }
        }

        public bool isWWWError { get; private set; }

        public ErrorType type
        {
            get
            {
                return m_errorType;
            }
        }
        /// <summary>
        /// Returns the value set through the setter if there is one, otherwise the deserialized
        /// m_message. Setting null makes the getter fall back to m_message again.
        /// </summary>
        public virtual string message
        {
            get
            {
                if (m_clientMessage != null)
                {
                    return m_clientMessage;
                }
                return m_message;
            }
            set
            {
                m_clientMessage = value;
            }
        }
        /// <summary>
        /// The base form uses only the id, so id 42 gives "[42]". Both subclasses switch to
        /// GetAssignedErrorString.
        /// </summary>
        public virtual string code
        {
            get
            {
                return "[" + id + "]";
            }
        }

        /// <summary>
        /// Sets the client flag on this object and returns it for chaining. It changes the object
        /// in place, including the shared static instances.
        /// </summary>
        public Error AssignCode(ClientErrorCode code)
        {
            m_isClientError = true;
            m_code = code;
            return this;
        }

        /// <summary>
        /// A client code is shown with a 1- prefix: a code whose enum value is 7 gives "[1-7]".
        /// Without the flag, the id form is used.
        /// </summary>
        protected string GetAssignedErrorString()
        {
            if (m_isClientError)
            {
                return "[1-" + (int)m_code + "]";
            }
            return "[" + id + "]";
        }

        public string extMessage { get; private set; }
        public System.Exception exception { get; private set; }

        /// <summary>
        /// Builds a new error on each call so the exception is attached without touching the shared
        /// instance. FailedToDeserialize.message goes through ClientError's override, so the new
        /// extMessage is the localized string.
        /// </summary>
        public static Error CreateFailedToDeserialize(System.Exception e)
        {
            return new ClientError(FailedToDeserialize.message, FailedToDeserialize.type, false, e, code: ClientErrorCode.FAILED_TO_DESERIALIZE);
        }

        /// <summary>
        /// Messages matched by IsCommonNetworkError become non-critical network errors. All others
        /// become UNKNOWN client errors, which hasCriticalError counts as critical.
        /// </summary>
        public static Error CreateUnknown(string message, System.Exception ex = null)
        {
            if (IsCommonNetworkError(message))
            {
                return new NetworkError(message, ErrorType.NON_CRITICAL, true, exception: ex);
            }
            return new ClientError(message, ErrorType.UNKNOWN, isWWWError: true, exception: ex);
        }

        /// <summary>
        /// A null message never matches. Any message containing "host" matches, as do the two Java
        /// I/O exception names.
        /// </summary>
        private static bool IsCommonNetworkError(string message)
        {
            if (message == null)
            {
                return false;
            }

            return message.Contains("Could not resolve host")
                || message.Contains("Resolving host timed out")
                || message.Contains("Unable to resolve host")
                || message.Contains("host")
                || message.Contains("java.io.FileNotFoundException")
                || message.Contains("java.io.EOFException");
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}, {2}", this.message, this.extMessage, this.exception);
        }
    }

    public class NetworkError : Error
    {
        /// <summary>
        /// The base receives an empty message, and the message override ignores it in any case; the
        /// caller's text is kept only in extMessage.
        /// </summary>
        public NetworkError(string extMessage, ErrorType errorType, bool isWWWError = false, System.Exception exception = null) : base(string.Empty, extMessage, errorType, isWWWError, exception)
        {
        }

        public override string message
        {
            get
            {
                return GameString.GetString("NETWORK_ERROR_FATAL");
            }
        }
        public override string code
        {
            get
            {
                return GetAssignedErrorString();
            }
        }
    }

    public class ClientError : Error
    {
        /// <summary>
        /// Stores code but leaves the client flag unset. Only AssignCode sets the flag, and the
        /// code property switches to the 1- form only after that.
        /// </summary>
        public ClientError(string extMessage, ErrorType errorType, bool isWWWError = false, System.Exception exception = null, ClientErrorCode code = ClientErrorCode.NONE) : base(string.Empty, extMessage, errorType, isWWWError, exception)
        {
            m_code = code;
        }

        public override string code
        {
            get
            {
                return GetAssignedErrorString();
            }
        }

        public override string message
        {
            get
            {
                return GameString.GetString("MAINTENANCE_ERROR");
            }
        }
    }
}
