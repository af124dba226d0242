/*
 * Holds one friend's id, name, image address, UI flags and portrait. When a texture load finishes,
 * CallBackTextureLoad clears the downloading flag, stores the texture and calls any subscriber
 * with the texture and this friend's id.
 */
using System;
using UnityEngine;

public class FriendInfo : INotifyPropertyChange
{
    public string image_url;
    public string id;
    public string name;
    public bool invited = false;
    public bool selected = false;
    public bool downloading = false;
    public Texture portrait;
    private Action<object, string> _OnPropertyChange;
    public object json_obj;
    
    public Action<object, string> OnPropertyChange
    {
        get { return _OnPropertyChange; }
        set { _OnPropertyChange = value; }
    }

    public void CallBackTextureLoad(Texture text)
    {
        downloading = false;
        portrait = text;
        if (OnPropertyChange != null)
            OnPropertyChange(text, id);
    }
}
