namespace Drarivan.Models
{
    /// <summary>
    /// A reward granted by the server.
    /// </summary>
    public class RewardModel
    {
    }
}
