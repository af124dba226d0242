using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// A save as the server holds it: format version (1: one text in common; 2: common plus one text
/// per island), the common text and the islands.
/// </summary>
public class UserBackupModel
{
	public int version;
	public string common;
	public List<UserBackupIslandModel> islands;

	public List<UserBackupIslandModel> GetIslands()
	{
		return islands != null ? islands : new List<UserBackupIslandModel>();
	}
}
