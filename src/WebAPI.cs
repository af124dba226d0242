/// <summary>
/// Result codes of the form API under the names the friend-island code uses.
/// </summary>
public static class WebAPI
{
	public static class Response
	{
		public static class UserError
		{
			public const ErrorCode SUCCESS = ErrorCode.SUCCESS;
		}
	}
}
