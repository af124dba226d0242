/*
 * Lets one character at a time jump across stepping stones, from the entry point it stands at to
 * the paired point on the other side. IsUsable refuses the same character again for a short
 * cooldown, sets busy and returns a Decoparts_SteppingStone parameter. Finish clears busy, and
 * every busy query returns that one flag.
 */
using UnityEngine;

public class SteppingStone : DecopartsManager {
    #region 実体データ
    [System.Serializable]
    public class RoutineParam
	{
		public Vector3   entryPoint;
		public Vector3[] runningPath;
		public Vector3   jumpPoint;
		public Vector3	 endPoint;
	}
    #endregion
    #region FIELD
    [SerializeField] public Vector3[]   entryPoint;
    [SerializeField] public Vector3[]   runningPoint;
    [SerializeField] public Vector3     jumpPoint;
    #endregion
    #region MEMBER
    /// <summary>
	/// 利用中かどうか
	/// </summary>
    private bool    busy        = false;
    #endregion
    //==========================================================================================
    #region virtual
    public override Vector3[]   GetEntryPoints()    { return RevisionTurn(entryPoint); }
    public override bool        IsBusy()            { return busy; }
    public override bool        IsAllBusy()         { return IsBusy(); }
    public override bool        IsPlayingAnimation(){ return IsBusy(); }
    public override bool        IsBusyByEntryPoint(int entryPointIndex) { return IsBusy(); }
    #endregion
    /// <summary>
    /// 結果状態が終わったとき
    /// </summary>
    public  void    Finish()
    {
        busy = false;
    }
    //--------------------------------------------------
    protected override Param IsUsable(Character chara)
	{
		// A character that last used this part is turned away until GameController.GetDiffTime of
		// its last use time reaches 10.
		if (chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10)
			return null;
		
        if ( busy ) return null;
        
        // 現在の位置を取得
        Vector3 localPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
        //--------------------
        for (int i = 0; i < entryPoint.Length; i++)
        {
            // The raw point is compared because the character's offset was already passed through
            // RevisionTurn.
            Vector3 tmpPoint = entryPoint[i];
            //--------------------
            // 有効な位置かどうか判定
            if ((tmpPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
            //--------------------
            // 2つある位置のどちらを使用しているかによってデータを切り替える
            RoutineParam param      = new RoutineParam();
            param.entryPoint        = TransformPoint(tmpPoint);
            // Points come in pairs and the end point is the partner: entry 0 ends at 1 and 1 at 0,
            // while entry 2 ends at 5 - 2 = 3 and 3 at 2.
            if      (i < 2)
            {
                param.runningPath   = null;
                param.jumpPoint     = TransformPoint( jumpPoint );
                param.endPoint      = TransformPoint( entryPoint[1 - i] );
            }
            else
            {
                param.runningPath   = null;
                param.jumpPoint     = TransformPoint( jumpPoint );
                param.endPoint      = TransformPoint( entryPoint[5 - i] );
                }
            // Set before returning, so no other character can start until Finish.
            busy = true;
            return CreateParam( CharacterState.Decoparts_SteppingStone, param );
		}
		return null;
	}
}
