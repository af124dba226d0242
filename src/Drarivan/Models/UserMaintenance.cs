using System.Collections.Generic;

namespace Drarivan.Models
{
    /// <summary>
    /// Reply of /user-maintenance/execute: the save the server repaired, as common and island
    /// texts (empty when it had nothing to change). It is parsed raw, because the texts are JSON
    /// themselves.
    /// </summary>
    public class UserMaintenance : BaseModel<UserMaintenance>
    {
        public string common;
        public List<UserBackupIslandModel> islands;
    }
}
