/*
 * Deposit achievement result: an added ruby count and two deposit flags.
 */
using System;

[Serializable]
public class DepositAchievementModel : BaseModel<DepositAchievementModel>
{
    public int addRubyNum;
    public bool isDeposit;
    public bool alreadyDeposit;
}
