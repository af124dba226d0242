namespace Drarivan.Models
{
    /// <summary>
    /// One island's save text in a server backup; islandId is 1 for the first island, 2 for the
    /// second.
    /// </summary>
    public class UserBackupIslandModel
    {
        public int islandId;
        public string data;
    }
}
