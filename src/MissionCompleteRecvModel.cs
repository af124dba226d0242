using System.Collections.Generic;

/// <summary>
/// ゲーム開始時にサーバへ報酬受け取り済みの情報を送信し　そのレスポンスがこのクラス
/// </summary>
public class MissionCompleteRecvModel : BaseModel<MissionCompleteRecvModel>
{
    /// <summary>
    /// 報酬受け取り済み情報
    /// </summary>
    public List<MissionReceiveModel.ReceiveModel> missions = new List<MissionReceiveModel.ReceiveModel>();
}
