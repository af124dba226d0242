/// <summary>What premium currency is spent on in UseRubyDialog.</summary>
public enum CautionDetailType
{
	SKIPTIME,
	EXTEND,
	BUY_COIN,
	/// <summary>Buying the items a CautionDialog found missing.</summary>
	SHORTAGE,
}
