using System;
using System.Collections.Generic;

/// <summary>
/// Serializable table of string keys to boolean flags, starting empty.
/// </summary>
[Serializable()]
public class FunctionNoteSaveModel
{
	public Dictionary<string, bool> data = new Dictionary<string, bool>();
}
