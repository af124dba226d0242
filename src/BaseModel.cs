using System;
using System.Collections.Generic;

/// <summary>
/// Base of every form API response (HTTPRequest2.RequestAPI). The server reports a failure inside
/// the body as "error": [code, message], where code is an ErrorCode number; "m": true switches the
/// client into maintenance mode. Subclasses are flat models of public fields.
/// </summary>
[Serializable]
public class BaseModel<T> : IErrorResponseModel where T : BaseModel<T>, new()
{
	public List<string> error;
	public bool m;

	/// <summary>
	/// NON_ERROR when no error was sent; ERR_UNKNOWN when the code is not a number.
	/// </summary>
	public ErrorCode GetErrorCode()
	{
		if (error == null || error.Count == 0)
		{
			return ErrorCode.NON_ERROR;
		}
		int code;
		if (!int.TryParse(error[0], out code))
		{
			return ErrorCode.ERR_UNKNOWN;
		}
		return (ErrorCode)code;
	}

	public string GetErrorNumber()
	{
		return (error != null && error.Count > 0) ? error[0] : string.Empty;
	}

	public string GetErrorMessage()
	{
		return (error != null && error.Count > 1) ? error[1] : string.Empty;
	}

	public bool IsError()
	{
		return GetErrorCode() != ErrorCode.NON_ERROR;
	}
}
