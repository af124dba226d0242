/// <summary>
/// Result code of a form API response (BaseModel.GetErrorCode). The server sends the number as
/// the first entry of the "error" list. NON_ERROR, SUCCESS and NONE all mean success, and so does
/// Success, the value the chat SDK stand-in (YIMEngine) returns for a call that went through.
/// </summary>
public enum ErrorCode
{
	NON_ERROR = 0,
	SUCCESS = 0,
	NONE = 0,
	Success = 0,
	ERR_UNKNOWN = 1,
	ERR_USER_ALREADY_REGISTRY = 2,
	ERR_USERAGE_INVALID_BIRTH = 3,
	ERR_GOLD_LACK_GOLD = 4,
	ERR_FRIENDISLAND_ALREADY_LIKE = 5,
	ERR_FRIENDISLAND_ALREADY_REGISTERED = 6,
	ERR_FRIENDISLAND_LACK_GOLD = 7,
	ERR_SNS_TWITTER_ALREADY_DEPOSIT = 8,
	ERR_SNS_TWITTER_OUT_OF_TERM = 9,
}
