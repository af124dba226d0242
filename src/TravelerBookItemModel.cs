/// <summary>
/// One treasure of the traveler book (/data/travel-nya-book).
/// </summary>
public class TravelerBookItemModel
{
}
