/// <summary>
/// The islands' save texts as /save/backupdivided sends them; island_2 is empty while the second
/// island does not exist.
/// </summary>
public class BackupIslandList
{
	public string island_1;
	public string island_2;
}
