/*
 * Serializable progress of one achievement: its id, name, count toward a target and an unlocked
 * flag.
 */
using System;

[Serializable]
public class AchievementDetailModel
{
    public int m_ID;
    public string m_Name;
    public long m_Count;
    public long m_TargetCount;
    public bool m_HasUnlocked;
}
