/*
 * Parameterless request to the book-achievement index endpoint, read as a list of item rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan.Networking;
using Drarivan.Models;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-travel-nya-book-achievement/index")]
    public class GetPuzzleAchievement : Api<List<ItemRewardModel>>
    {
    }
}
