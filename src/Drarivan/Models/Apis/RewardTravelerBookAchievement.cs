using Drarivan.Models;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Collects the traveler book achievement for an item and count; the response is the item
    /// reward granted.
    /// </summary>
    [EntryPoint("/user-travel-nya-book-achievement/reward")]
    public class RewardTravelerBookAchievement : Api<ItemRewardModel>
    {
        [PostParam("itemId", "アイテムのobjectId")]
        protected int m_itemId;

        [PostParam("count")]
        protected int m_count;

        public RewardTravelerBookAchievement() { }

        public RewardTravelerBookAchievement(ItemList item, int count)
        {
            m_itemId = GameController.GetItemParam(item).ObjectId;
            m_count = count;
        }
    }
}
