/*
 * Seek request for the hide-seek event. It posts an object id and an island id and reads a
 * HideSeekEventSeekModel back.
 */
using Drarivan.Models;
using Drarivan.Networking;
using Drarivan.Models.Apis.Responses;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-hide-seek/seek")]
    public class HideSeekEventSeek : Api<HideSeekEventSeekModel>
    {
        [PostParam("hideSeekObjectId", "かくれんぼobjectID")]
        protected int m_hideSeekObjectId;

        [PostParam("islandId", "島ID")]
        protected int m_islandId;

        public HideSeekEventSeek() { }

        public HideSeekEventSeek(UserHideSeekEventObjectModel hideSeekObject, int islandId)
        {
            // Only the object's id is sent; the rest of the model is ignored.
            m_hideSeekObjectId = hideSeekObject.id;
            m_islandId = islandId;
        }
    }
}
