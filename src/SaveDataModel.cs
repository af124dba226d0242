using System;

/// <summary>
/// A save of the old format (version 1): one text that holds the common data and the first island
/// (the second island came with SaveDataModel_2, which keeps each part as a text of its own). Friends'
/// islands saved before the split still come in this form (/friendisland/getfriendisland).
/// </summary>
[Serializable]
public class SaveDataModel
{
	public SaveDataModel_2.CommonSaveData m_commonData = new SaveDataModel_2.CommonSaveData();
	public SaveDataModel_2.FirstIslandData m_firstIslandData = new SaveDataModel_2.FirstIslandData();
}
