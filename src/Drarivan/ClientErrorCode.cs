namespace Drarivan
{
    /// <summary>
    /// Client-side error codes. The number is only shown to the player, as "[1-n]".
    /// </summary>
    public enum ClientErrorCode
    {
        NONE,
        SIMULATED_ERROR,
        UNKNOWN,
        FAILED_TO_DESERIALIZE,
        FAILED_TO_CREATE_WEBSOCKET_CONNECTION,
        FAILED_TO_WAIT_TO_SERVER_CALLBACK_WEBSOCKET_CONNECTION,
        IP_UNREACHABLE,
        PING_TIME_OUT,
        NETWORK_ERROR,
        ASSET_LOADING_ERROR,
        FAILED_TO_DESERIALIZE_API_RESPONSE,
        COULD_NOT_PARSE_RESPONSE,
        TIME_OUT,
        RECEIVE_ERROR_FROM_SERVER,
    }
}
