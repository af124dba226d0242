/*
 * Shows one friend entry. SetParam keeps the friend model, points this object's button callback at
 * the enclosing SearchMeowingDialog, and writes the friend's level and name into the text fields.
 * FriendModel returns the stored model, or null before SetParam has been called.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
//ともだち一覧　表示データのみ
//////////////////////////////////////////////////////////////////////
public class MeowingFriendList : MonoBehaviour {
    [SerializeField] TextMeshHelper m_Lv;
    [SerializeField] TextMeshHelper m_IslandName;
    
    FriendListInfoModel m_FriendModel = null;

    //初期データセット
    public void SetParam(FriendListInfoModel model)
    {
        m_FriendModel = model;
        InitObject();
    }
    
    //初期化
    void InitObject()
    {
        GetComponent<ButtonManager>().CallBackClass = this.gameObject.GetComponentInParents<SearchMeowingDialog>().gameObject;
        m_Lv.SetText(m_FriendModel.friendDetail.lv.ToString());
        m_IslandName.SetText(m_FriendModel.friendDetail.name);
    }
    
    // モデル
    public FriendListInfoModel FriendModel 
    {
        get {
            return m_FriendModel;
        }
    }
}
