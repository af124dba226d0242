namespace Facebook.Unity
{
    /// <summary>
    /// Delegate for SDK response
    /// </summary>
    /// <param name="result">Result from server</param>
    /// <typeparam name="T">A derivate of IResult</typeparam>
    public delegate void FacebookDelegate<T>(T result)
        where T : IResult;
}
