using System.Collections.Generic;

namespace Drarivan.Models
{
    /// <summary>
    /// The player's traveler as the server returns it when it comes home: its likes and the
    /// presents it brought, its mail, and the other travelers met.
    /// </summary>
    public class UserTravelerModel
    {
        public class Self
        {
            public int goodCount;
            public List<ItemRewardModel> presents;
        }

        public Self self;
        public List<UserTravelerMailModel> mails;
        public List<UserTravelerCharacterModel> others;
    }
}
