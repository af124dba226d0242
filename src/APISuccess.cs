/// <summary>
/// Callback with a parsed server response: a BaseModel from HTTPRequest2, or an Api's response
/// passed on by WebRequest.
/// </summary>
public delegate void APISuccess<T>(T result);
