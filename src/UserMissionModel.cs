// <summary>
// 最近達成ミッションで送信するモデル
// </summary>
public class UserMissionModel
{
    // id
    public int id;

    // 種類
    public MissionModel.Category type;

    // カウント
    public int count;

    public UserMissionModel()
    {
    }

    /// <summary>
    /// Copies all three values as given. The parameterless constructor leaves id and count at 0.
    /// </summary>
    public UserMissionModel(int _id, MissionModel.Category _type, int _count)
    {
        this.id = _id;
        this.type = _type;
        this.count = _count;
    }
}
