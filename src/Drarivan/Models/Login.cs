using System.Collections.Generic;

namespace Drarivan.Models
{
    /// <summary>
    /// What the server returns on login: whether client exceptions are reported (logger), and the
    /// user: the save kept on the server, the account's settings, the traveler and the
    /// hide-and-seek events.
    /// </summary>
    public class Login
    {
        public class User
        {
            public UserBackupModel data;
            public UserSettingModel setting = new UserSettingModel();
            public TravelerModel traveNya;
            public List<UserHideSeekEventModel> hideSeeks;
        }

        public bool logger;
        public User user = new User();
    }
}
