using System;
using System.Collections.Generic;

/// <summary>
/// The player's last large spends (PlayerController._LogMoney), newest first, each written as
/// "MMddHHmm/amount in 10,000s/balance/tag"; kept in the common save data.
/// </summary>
[Serializable]
public class MoneyLog
{
	public List<string> logs = new List<string>();
}
