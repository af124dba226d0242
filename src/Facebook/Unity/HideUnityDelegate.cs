namespace Facebook.Unity
{
    /// <summary>
    /// Delegate for Unity hide messages.
    /// </summary>
    /// <param name="isUnityShown">If set to <c>true</c> unity is shown.</param>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
