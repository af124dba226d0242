namespace Facebook.Unity
{
    /// <summary>
    /// Enumeration of the different platforms we currently support.
    /// </summary>
    internal enum FacebookUnityPlatform
    {
        /// <summary>
        /// Zero is the default, so an unset platform field reads as Unknown.
        /// </summary>
        Unknown = 0,  // Should never be the platform used by the SDK
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
