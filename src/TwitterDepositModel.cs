/// <summary>
/// Reply of the SNS deposit call; only its error code is read.
/// </summary>
public class TwitterDepositModel : BaseModel<TwitterDepositModel>
{
}
