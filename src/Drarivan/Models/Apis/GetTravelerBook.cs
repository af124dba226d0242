/*
 * Parameterless request that fetches the travel-nya book data as a list of book items.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarivan.Networking;
using Drarivan.Models;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/data/travel-nya-book")]
    public class GetTravelerBook : Api<List<TravelerBookItemModel>>
    {
    }
}
