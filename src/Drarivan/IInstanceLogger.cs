namespace Drarivan
{
    /// <summary>
    /// An object that logs through its own Logger (see IInstanceLoggerExtensions).
    /// </summary>
    public interface IInstanceLogger
    {
        Logger logger { get; }
    }
}
