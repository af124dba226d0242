using System;

/// <summary>
/// Serializable model deriving from BaseModel that stores whether the serial button appears.
/// </summary>
[Serializable()]
public class SerialButtonEnabledModel : BaseModel<SerialButtonEnabledModel> {
	/// <summary>
	/// シリアルボタンの出現状態
	/// </summary>
	public bool isEnabled;
}
