namespace Drarivan.Models
{
    /// <summary>
    /// A reward of itemCount of one item.
    /// </summary>
    public class ItemRewardModel : RewardModel
    {
        public ItemList item;
        public int itemCount;
    }
}
