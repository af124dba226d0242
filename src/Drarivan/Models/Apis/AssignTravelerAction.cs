/*
 * Request that posts a traveler action type to the assign endpoint and expects a Null response.
 * The parameterless constructor leaves the action type unset.
 */
using Drarivan.Models;
using Drarivan.Networking;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-travel-nya-port/assign")]
    public class AssignTravelerAction : Api<Null>
    {
        [Networking.PostParam("actionType")]
        protected UserTravelerActionTypeModel m_actionType;

        public AssignTravelerAction() { }

        public AssignTravelerAction(UserTravelerActionTypeModel actionType)
        {
            m_actionType = actionType;
        }
    }
}
