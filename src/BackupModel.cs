/// <summary>
/// Reply of /save/backup and /save/backupdivided; it carries no data of its own.
/// </summary>
public class BackupModel : BaseModel<BackupModel>
{
}
