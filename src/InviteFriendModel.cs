/*
 * Supplies friend entries as a sequence. In the editor it returns whatever TestData already holds.
 * Otherwise it copies FacebookManager's list for that FriendGroup key into a fresh array on each
 * call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class InviteFriendModel : MonoBehaviour
{
    private FriendInfo[] TestData;

    public IEnumerable<object> GetModelData()
    {
        if (Application.isEditor)
        {
            return TestData;
        }
        else
        {
            List<FriendInfo> list_infos = null;
            list_infos = FacebookManager.Instance.FriendGroupList[FriendGroup.可邀請的朋友];

            // The array is rebuilt on every call, so an empty list gives an empty array rather
            // than earlier entries.
            TestData = new FriendInfo[list_infos.Count];

            for (int i = 0; i < list_infos.Count; i++)
            {
                TestData[i] = list_infos[i];
            }
        }
        
        return TestData;
    }
}
