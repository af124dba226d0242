/// <summary>
/// The traveler book's rewards (/user-travel-nya-book-achievement/index).
/// </summary>
public class TravelerBookItemAchievementModel
{
}
