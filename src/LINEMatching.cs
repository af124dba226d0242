/// <summary>
/// Invitations between players through the messaging apps. A friend's invitation link leads to the
/// game's invitation page, which hands the app the inviting player's token: it is kept in the
/// preferences ("lt", with the app it came through in "pf") until the matching menu has shown that
/// player's island (LineMatchingMenuDialog) and the invitation has been reported
/// (WebRequest.SaveFriendInviteData).
/// </summary>
public static class LINEMatching
{
	private const string TOKEN_KEY = "lt";
	private const string PLATFORM_KEY = "pf";
	private const string INVITATION_PATH = "/web/sns/c";

	public static bool CheckLineMatchingToken()
	{
		return !string.IsNullOrEmpty(GetPartnerLineToken());
	}

	public static string GetPartnerLineToken()
	{
		return UnityEngine.PlayerPrefs.GetString(TOKEN_KEY, string.Empty);
	}

	public static void ClearPartnerLineToken()
	{
		UnityEngine.PlayerPrefs.DeleteKey(TOKEN_KEY);
		UnityEngine.PlayerPrefs.DeleteKey(PLATFORM_KEY);
		UnityEngine.PlayerPrefs.Save();
	}

	/// <summary>
	/// The link a player shares to invite friends: the invitation page with the player's user id and
	/// the way it is shared.
	/// </summary>
	public static string GetInvitationUrl(string userId, MatchingType type)
	{
		return HTTP.CreateNonAjaxURL(false, INVITATION_PATH + "?u=" + userId + "&t=" + (int)type);
	}
}
