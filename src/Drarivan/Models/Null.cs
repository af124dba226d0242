namespace Drarivan.Models
{
    /// <summary>
    /// Response of a typed API that returns no data ("response": null or {}).
    /// </summary>
    public class Null
    {
    }
}
