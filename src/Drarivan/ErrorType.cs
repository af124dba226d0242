namespace Drarivan
{
    /// <summary>
    /// Kind of an Error. The server sends it as a number in the envelope's error.type, so the order
    /// of the members is the wire value.
    /// </summary>
    public enum ErrorType
    {
        NONE,
        NON_CRITICAL,
        CRITICAL,
        UNKNOWN,
        FORCE_UPDATE,
        BANNED,
    }
}
