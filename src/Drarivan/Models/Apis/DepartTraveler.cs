/*
 * Departure request that posts a time, a color as a hex string, and the object ids of the head and
 * body items.
 */
using Drarivan.Models;
using Drarivan.Networking;
using UnityEngine;

namespace Drarivan.Models.Apis
{
    [EntryPoint("/user-travel-nya/go")]
    public class DepartTraveler : Api<Null>
    {
        [PostParam("time")]
        protected int m_time;

        [PostParam("travelNyaColorCode", "トラベニャーの色")]
        protected string m_colorCode;

        [PostParam("headId", "ようふく頭のobjectId")]
        protected int m_headId;

        [PostParam("bodyId", "ようふく体のobjectId")]
        protected int m_bodyId;

        public DepartTraveler() { }

        public DepartTraveler(int time)
        {
            m_time = time;
            // The default color becomes "FFFEA9", six hex digits with no leading #. The head and
            // body ids stay 0 in this constructor.
            m_colorCode = ColorUtility.ToHtmlStringRGB(new Color(1.0f, 254f / 255f, 169f / 255f));
        }

        public DepartTraveler(int time, Color travelNyaColor, ItemList head = ItemList.NONE, ItemList body = ItemList.NONE)
        {
            m_time = time;
            m_colorCode = ColorUtility.ToHtmlStringRGB(travelNyaColor);
            // ItemList.NONE is sent as -1. The single-argument constructor differs: it leaves both
            // ids at 0.
            m_headId = head == ItemList.NONE ? -1 : GameController.GetItemParam(head).ObjectId;
            m_bodyId = body == ItemList.NONE ? -1 : GameController.GetItemParam(body).ObjectId;
        }
    }
}
