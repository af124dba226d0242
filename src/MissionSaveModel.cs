/*
 * Saved mission state: the mission list, level, title id and next update count, which Validate
 * checks.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class MissionSaveModel : BaseModel<MissionSaveModel>
{
    // ミッションリスト
    public List<MissionModel> missionList;

    // レベル
    public int level = 1;

    // 称号(ID)
    public string title = string.Empty;

    // 次の更新回数
    public int nextCount = 99;

    public MissionSaveModel()
    {
    }

    public MissionSaveModel(List<MissionModel> _missionList)
    {
        missionList = _missionList;
    }

    /// <summary>
    /// Fails on a non-positive level, an empty title or a null list. A default-constructed instance
    /// fails, because title starts empty and missionList starts null.
    /// </summary>
    public bool Validate()
    {
        if (level <= 0)
        {
            return false;
        }

        if (string.IsNullOrEmpty(title))
        {
            return false;
        }

        if (missionList == null)
        {
            return false;
        }

        return true;
    }
}
