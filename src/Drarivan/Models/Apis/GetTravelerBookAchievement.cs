/*
 * Parameterless request to the book-achievement index endpoint, read as one achievement model.
 */
using UnityEngine;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-travel-nya-book-achievement/index")]
    public class GetTravelerBookAchievement : Api<TravelerBookItemAchievementModel>
    {
    }
}
