namespace Drarivan
{
    /// <summary>
    /// An attribute that carries a human-readable description of what it marks.
    /// </summary>
    public interface IHasDescriptionAttribute
    {
        string description { get; }
    }
}
